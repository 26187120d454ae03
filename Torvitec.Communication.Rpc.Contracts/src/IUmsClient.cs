using System;

namespace Torvitec.Communication.Rpc
{
    public interface IUmsClient
    {
        void Abort();
        
        /// <summary>
        /// Sends an emergency power-off at the given level, tagged with the sender name.
        /// </summary>
        void EmergencyPowerOff(int level, string name);
        
        void Open();

        void Close();

        #region Send Methods

        /// <summary>
        /// Sends a message to the configured endpoint.
        /// Wait for a response. Ignores response status, and returns the response from Ums.
        /// </summary>
        IUmsMessage SendMessage(IUmsMessage message);

        /// <summary>
        /// Sends a message to the configured endpoint.
        /// Wait for a response. Ignores response status, and returns the response.
        /// </summary>
        IUmsMessage SendMessage(string service, string method, params IUmsMessageParameter[] parameters);

        /// <summary>
        /// Send message to the configured endpoint.
        /// Don't wait for a response.
        /// </summary>
        void SendOneWayMessage(IUmsMessage message);

        /// <summary>
        /// Sends a message to the configured endpoint.
        /// Don't wait for a response.
        /// </summary>
        void SendOneWayMessage(string service, string method, params IUmsMessageParameter[] parameters);

        IUmsMessage CreateMessage(string name, UmsMessageType messageType);

        IUmsMessageParameter CreateParameter(string name, string type, string units, object value);
        #endregion

        /// <summary>
        /// Raised when the client disconnects from the remote host
        /// </summary>
        event EventHandler<UmsClosedEventArgs> Closed;

        /// <summary>
        /// Raised when the client sucessfully connects to the remote host
        /// </summary>
        event EventHandler<UmsOpenedEventArgs> Opened;
   
        event EventHandler<UmsAbortEventArgs> AbortReceived;

        event EventHandler<UmsEmergencyPowerOffEventArgs> EmergencyPowerOffReceived;

        /// <summary>
        /// The timeouts, retry count and connection settings are configuration read by the
        /// implementation; the contract does not say when changes take effect.
        /// </summary>
        TimeSpan OpenTimeout { get; set; }

        TimeSpan CloseTimeout { get; set; }

        TimeSpan SendTimeout { get; set; }

        TimeSpan WorkingTimeout { get; set; }

        TimeSpan TimeBetweenRetries { get; set; }

        string HostName { get; set; }

        string HostPort { get; set; }

        string MediaType { get; set; }

        string SerializerType { get; set; }

        /// <summary>
        /// Used together with TimeBetweenRetries to retry a failed connection or send.
        /// </summary>
        int RetryCount { get; set; }

        bool IsOpen { get; }

        /// <summary>
        /// Attaches a named value to the client's outgoing context.
        /// </summary>
        void AddProperty(string name, object value);
    }
}
