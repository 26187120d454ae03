namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS interface
    /// <para/>
    /// Concrete specifications requires generic complex types qualified by interface contractors.
    /// </summary>
    public interface IUms
    {
        #region Properties

        /// <summary>
        /// Gets a boolean value indicating the open state.
        /// </summary>
        bool IsOpened { get; }
        
        /// <summary>
        /// Gets or sets a boolean value indicating whether to deliver all responses or only the responses which belong to the messages of this UMS instance.
        /// </summary>
        bool RestrictResponsesToCurrentConversation { get; set; }

        /// <summary>
        /// Gets the media type e.g. iStream, SocketStream
        /// </summary>
        string MediaType { get; }

        /// <summary>
        /// Gets the type of the serializer.
        /// </summary>
        string SerializerType { get; }

        /// <summary>
        /// Gets the name of the host the UMS command service is running on.
        /// </summary>
        string HostName { get; }
        
        /// <summary>
        /// Gets the port the UMS command service is running on.
        /// </summary>
        string HostPort { get; }

        /// <summary>
        /// Gets the type of the instance's gender.
        /// </summary>
        UmsInstanceType Gender { get; }

        /// <summary>
        /// Gets the name of the sender.
        /// </summary>
        string SenderName { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the UMS channel.
        /// </summary>
        void Open();

        /// <summary>
        /// Opens the UMS channel by using the specified source URL.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="port">The port.</param>
        void Open(string source, string port);

        /// <summary>
        /// Closes the UMS channel.
        /// </summary>
        void Close();

        /// <summary>
        /// Creates a UMS message of the specified type.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <returns></returns>
        IUmsMessage CreateMessage(string name, UmsMessageType messageType);

        /// <summary>
        /// Creates a UMS message parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="units">The units.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        IUmsMessageParameter CreateParameter(string name, string type, string units, object value);

        /// <summary>
        /// Creates a UMS response message. The parameters are cloned.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        IUmsMessage CreateResponseMessage(IUmsMessage message);

        /// <summary>
        /// Sends the specified UMS message.
        /// </summary>
        /// <param name="message">The message.</param>
        void SendMessage(IUmsMessage message);

        #endregion

        #region Events

        /// <summary>
        /// Occurs when shutdown.
        /// </summary>
        event System.EventHandler<UmsAbortEventArgs> Abort;

        /// <summary>
        /// Occurs when emergency power off.
        /// </summary>
        event System.EventHandler<UmsEmergencyPowerOffEventArgs> EmergencyPowerOff;

        /// <summary>
        /// Occurs when closed.
        /// </summary>
        event System.EventHandler<UmsClosedEventArgs> Closed;

        /// <summary>
        /// Occurs when opened.
        /// </summary>
        event System.EventHandler<UmsOpenedEventArgs> Opened;

        /// <summary>
        /// Occurs when message received.
        /// </summary>
        event System.EventHandler<UmsMessageReceivedEventArgs> MessageReceived;

        #endregion
    }
}
