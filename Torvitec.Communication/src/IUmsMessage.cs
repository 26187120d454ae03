using System.Collections.Generic;

namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS message interface.
    /// </summary>
    public interface IUmsMessage
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the message.
        /// </summary>
        string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the id of the sender.
        /// </summary>
        string SenderId { get; set; }

        /// <summary>
        /// Gets the name of the sender.
        /// </summary>
        string SenderName { get; set; }

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        string Timestamp { get; }

        /// <summary>
        /// Gets the message id.
        /// </summary>
        string MessageId { get; }

        /// <summary>
        /// expected  time to complete a task
        /// </summary>
        int ETOC { get; set; }

        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        UmsMessageType MessageType { get; }

        /// <summary>
        /// Gets the parameter count.
        /// </summary>
        int ParameterCount { get; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        ICollection<IUmsMessageParameter> Parameters { get; }

        /// <summary>
        /// Gets a UMS message parameter from the index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        IUmsMessageParameter Parameter(int index);

        /// <summary>
        /// Gets a UMS message parameter from the name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        IUmsMessageParameter Parameter(string name);

        /// <summary>
        /// Gets all UMS message parameter from the name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        ICollection<IUmsMessageParameter> ParametersByName(string name);

        /// <summary>
        /// Gets all UMS message parameter from the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        ICollection<IUmsMessageParameter> ParametersByType(string type);

        /// <summary>
        /// Gets a boolean value indicating whether the parameter exists.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        bool ParameterExists(string name);

        /// <summary>
        /// Gets the message parameter value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        object ParameterValue(int index);

        /// <summary>
        /// Gets the message parameter value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        object ParameterValue(string name);

        #endregion

        #region Methods

        /// <summary>
        /// Adds a message parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="units">The units.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        IUmsMessageParameter AddParameter(string name, string type, string units, object value);

        /// <summary>
        /// Adds a message parameter.
        /// </summary>
        /// <param name="messageParameter">The message parameter.</param>
        IUmsMessageParameter AddParameter(IUmsMessageParameter messageParameter);

        /// <summary>
        /// Deletes a message parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        bool DeleteParameter(string name);

        /// <summary>
        /// Deletes a message parameter.
        /// </summary>
        /// <param name="index">The index.</param>
        bool DeleteParameter(int index);

        /// <summary>
        /// Clears the message parameters.
        /// </summary>
        bool ClearParameters();

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        string ToLog();

        #endregion
    }
}
