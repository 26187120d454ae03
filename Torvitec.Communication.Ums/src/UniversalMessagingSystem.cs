/*
 * Turns one media module and one serializer into a named messaging endpoint. Outgoing messages are
 * built by the serializer, stamped with the media's local identifier, serialized and handed to the
 * media as bytes. Incoming bytes travel the other way: media chunks go to the serializer, and each
 * message it completes is routed by name to EmergencyPowerOff, Abort or MessageReceived. Media
 * connect and close events surface as Opened and Closed. Every public event is raised through an
 * On method that logs, rather than rethrows, exceptions from subscribers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Torvitec.Communication.Media;
using Torvitec.Communication.Serialization;
using Torvitec.Logging;

namespace Torvitec.Communication.Ums
{
    public class UniversalMessagingSystem : IUms
    {
        #region Members

        #region Private Variables

        private const string _EPOIdentifier = "EmergencyPowerOff";
        private const string _AbortIdentifier = "Abort";
        /// <summary>
        /// Maps the media's gender back to the public instance type; static, so all instances share
        /// it and each constructor writes the same two entries again.
        /// </summary>
        private static Dictionary<UmsGenderType, UmsInstanceType> _typeMap = new Dictionary<UmsGenderType, UmsInstanceType>();
        /// <summary>
        /// Shared by all instances and replaced whenever the log manager reports a change.
        /// </summary>
        private static ILogger _logger = GetLogger();

        #endregion

        #region Event Handlers

        public event EventHandler<UmsAbortEventArgs> Abort;
        public event EventHandler<UmsClosedEventArgs> Closed;
        public event EventHandler<UmsEmergencyPowerOffEventArgs> EmergencyPowerOff;
        public event EventHandler<UmsMessageReceivedEventArgs> MessageReceived;
        public event EventHandler<UmsOpenedEventArgs> Opened;

        /// <summary>
        /// Runs once during static initialisation, so its Changed subscription swaps the shared
        /// logger for every instance from then on.
        /// </summary>
        private static ILogger GetLogger()
        {
            FusionLogManager.Changed += l => _logger = l.GetLogger();
            return _logger;
        }

        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed between the null check
        /// and the call cannot cause a null reference. A throwing handler is logged so the
        /// exception does not climb back into the media or serializer callback that raised the
        /// event; handlers after the throwing one in the invocation list do not run.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnAbort(UmsAbortEventArgs e)
        {
            var tmp = Abort;
            if (tmp != null)
            {
                try
                {
                    tmp(this, e);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException(ex, "Error in Abort event invocation");
                }
            }
        }

        /// <summary>
        /// Same raise-and-log pattern as OnAbort, for the media's close.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnClosed(UmsClosedEventArgs e)
        {
            var tmp = Closed;
            if (tmp != null)
            {
                try
                {
                    tmp(this, e);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException(ex, "Error in Closed event invocation");
                }
            }
        }

        /// <summary>
        /// Same raise-and-log pattern, for emergency power off messages.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnEmergencyPowerOff(UmsEmergencyPowerOffEventArgs e)
        {
            var tmp = EmergencyPowerOff;
            if (tmp != null)
            {
                try
                {
                    tmp(this, e);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException(ex, "Error in Emergency Stop event invocation");
                }
            }
        }

        /// <summary>
        /// Same raise-and-log pattern, for every completed message that is not an emergency stop or
        /// abort.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnMessageReceived(UmsMessageReceivedEventArgs e)
        {
            var tmp = MessageReceived;
            if (tmp != null)
            {
                try
                {
                    tmp(this, e);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException(ex, "Error in Message Received event invocation");
                }
            }
        }

        /// <summary>
        /// Same raise-and-log pattern, for the media's connect.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnOpened(UmsOpenedEventArgs e)
        {
            var tmp = Opened;
            if (tmp != null)
            {
                try
                {
                    tmp(this, e);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException(ex, "Error in Opened event invocation");
                }
            }
        }

        #endregion

        #region Public Members

        public IUmsMedia MediaModule { get; private set; }
        public IUmsSerializer MessageSerializer { get; private set; }
        public string SenderName { get; private set; }
        public bool RestrictResponsesToCurrentConversation { get; set; }

        #endregion

        #region Public Calculated Members

        /// <summary>
        /// Derived from the media's gender through the shared map; Client is the fallback when no
        /// media is set.
        /// </summary>
        public UmsInstanceType Gender
        {
            get { return MediaModule != null ? _typeMap[MediaModule.Gender] : UmsInstanceType.Client; }
        }

        public string HostName
        {
            get { return MediaModule != null ? MediaModule.HostIdentifier : string.Empty; }
        }

        public string HostPort
        {
            get { return MediaModule != null ? MediaModule.HostPort : string.Empty; }
        }

        public string MediaType
        {
            get { return MediaModule != null ? MediaModule.MediaType : string.Empty; }
        }

        public string SerializerType
        {
            get { return MessageSerializer != null ? MessageSerializer.SerializerType : string.Empty; }
        }

        #endregion

        #endregion

        #region Constructor, Gender Type Mapping

        /// <summary>
        /// Both dependencies are checked before any state is set, so a failed construction
        /// subscribes to nothing. The event wiring comes last, after both properties are assigned,
        /// because the handlers read MediaModule and MessageSerializer.
        /// </summary>
        public UniversalMessagingSystem(string senderName, IUmsMedia media, IUmsSerializer serializer)
        {
            if (media == null)
            {
                throw new ArgumentNullException("media", "Cannot create a ums object with a null media object");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer", "Cannot create a ums object with a null serializer");
            }

            FillGenderMap();

            SenderName = senderName;

            MediaModule = media;
            MessageSerializer = serializer;

            MediaModule.BytesReceived += MediaModule_BytesReceived;
            MediaModule.Closed += MediaModule_Closed;
            MediaModule.Connected += MediaModule_Connected;
            MessageSerializer.UmsMessageCompleted += MessageSerializer_UmsMessageCompleted;
        }

        private static void FillGenderMap()
        {
            _typeMap[UmsGenderType.Client] = UmsInstanceType.Client;
            _typeMap[UmsGenderType.Server] = UmsInstanceType.Server;
        }

        #endregion
  
        #region Public Methods

        public void Close()
        {
            MediaModule.Close();
        }

        /// <summary>
        /// The serializer fills in sender name, type and the media's local identifier; the message
        /// name is set afterwards on the returned object.
        /// </summary>
        public IUmsMessage CreateMessage(string name, UmsMessageType messageType)
        {
            var ret = MessageSerializer.CreateMessage(SenderName, messageType, MediaModule.LocalIdentifier);
            ret.Name = name;

            return ret;
        }

        public IUmsMessageParameter CreateParameter(string name, string type, string units, object value)
        {
            return MessageSerializer.CreateParameter(name, type, units, value);
        }

        /// <summary>
        /// The response reuses the incoming message's name and is addressed from this endpoint's
        /// SenderName.
        /// </summary>
        public IUmsMessage CreateResponseMessage(IUmsMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            return MessageSerializer.CreateResponse(message.Name, message, SenderName);
        }

        public bool IsOpened
        {
            get { return MediaModule != null && MediaModule.IsConnected(); }
        }

        /// <summary>
        /// Delegates to Open(), which connects with the host and port the media module was created
        /// with.
        /// </summary>
        public void Open(string source, string port)
        {
            Open();
        }

        public void Open()
        {
            MediaModule.Connect();
        }

        /// <summary>
        /// The connection check sits inside the try so that failure is logged like any other send
        /// error. The bare throw keeps the original stack trace. SenderId is overwritten with the
        /// media's local identifier, replacing any value the caller set. Logging happens only after
        /// the media accepts the bytes.
        /// </summary>
        public void SendMessage(IUmsMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            try
            {
                if (!MediaModule.IsConnected())
                {
                    throw new InvalidOperationException("Must open the connection first");
                }

                message.SenderId = MediaModule.LocalIdentifier;
                MediaModule.SendMessage(MessageSerializer.Serialize(message));
                _logger.Info(message.ToLog());

            }
            catch (Exception ex)
            {
                _logger.ErrorException(ex, "Error sending message {0}", message.Name);
                throw;
            }
        }
        
        #endregion
   
        #region Private Event Handlers

        #region Message Serializer

        /// <summary>
        /// Every completed message is logged first, then routed by its lower-cased name, so
        /// "EmergencyPowerOff" and "EMERGENCYPOWEROFF" both reach the emergency stop branch.
        /// </summary>
        private void MessageSerializer_UmsMessageCompleted(object sender, UmsMessageCompletedEventArgs e)
        {
            _logger.Info(e.Message.ToLog());

            switch (e.Message.Name.ToLower())
            {
                case "emergencypoweroff":
                    var stopLevel = GetEStopLevel(e);
                    var stopName = GetEPOName(e);
                    OnEmergencyPowerOff(new UmsEmergencyPowerOffEventArgs(stopLevel, stopName));

                    break;
                case "abort":
                    OnAbort(new UmsAbortEventArgs(e.Message));
                    break;
                default:
                    OnMessageReceived(new UmsMessageReceivedEventArgs(e.Message));
                    break;
            }
        }

        /// <summary>
        /// Defaults to level 1 in every failure case. A Level value of "3" gives 3, while "high"
        /// fails TryParse and gives 1 with an error logged. A missing parameter gives 1 silently,
        /// and an exception while reading it, such as a null Value, gives 1 with a logged error.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int GetEStopLevel(UmsMessageCompletedEventArgs e)
        {
            var retVal = 1;
            if (e.Message.ParameterExists("Level"))
            {
                try
                {
                    if (!int.TryParse(e.Message.Parameter("Level").Value.ToString(), out retVal))
                    {
                        retVal = 1;
                        _logger.Error("Couldn't parse E-Stop level, defaulting to 1.");
                    }
                }
                catch (Exception)
                {
                    retVal = 1;
                    _logger.Error("Error parsing E-Stop level, defaulting to 1.");
                }
            }
            else
            {
                retVal = 1;
            }
            return retVal;
        }

        /// <summary>
        /// Takes the Name parameter's text when present. When the parameter is missing, or reading
        /// it throws, it falls back to the message's sender name and logs an error in either case.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string GetEPOName(UmsMessageCompletedEventArgs e)
        {
            var retVal = string.Empty;
            if (e.Message.ParameterExists("Name"))
            {
                try
                {
                    retVal = e.Message.Parameter("Name").Value.ToString();
                }
                catch (Exception)
                {
                    retVal = e.Message.SenderName;
                    _logger.Error("Error parsing Emergency Stop Name, defaulting to client name.");
                }
            }
            else
            {
                retVal = e.Message.SenderName;
                _logger.Error("Error Emergency Stop Name parameter does not exist, defaulting to client name.");
            }
            return retVal;
        }

        #endregion

        #region Media Module

        private void MediaModule_Connected(object sender, UmsMediaOpenedEventArgs e)
        {
            OnOpened(new UmsOpenedEventArgs());
        }

        private void MediaModule_Closed(object sender, UmsMediaClosedEventArgs e)
        {
            OnClosed(new UmsClosedEventArgs());
        }

        /// <summary>
        /// Incoming bytes are only handed to the serializer, which assembles them; finished
        /// messages come back to this class solely through its UmsMessageCompleted event, handled
        /// above.
        /// </summary>
        private void MediaModule_BytesReceived(object sender, UmsMediaBytesReceivedEventArgs e)
        {
            MessageSerializer.AddChunk(e.Data);
        }

        #endregion

        #endregion

    }
}
