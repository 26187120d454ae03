/*
 * An exception for an unrecognized command, carrying the command name and a message that overrides
 * the base Message. Both are written and read through ISerializable under the keys Command and
 * CommandMessage. The DataMember attributes mark the same data for data contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Torvitec.Communication.Rpc
{
    [Serializable]
    public class UnknownCommandException : Exception
    {
        [DataMember(Order = 0)]
        public string Command { get; set; }

        [DataMember(Order = 1)]
        private string _message = null;
        
        public override string Message
        {
            get
            {
                return _message;
            }
        }

        public UnknownCommandException()
            : this(string.Empty, string.Empty, null)
        {
        }

        /// <summary>
        /// For command "Reset", the message becomes "Unknown command 'Reset'".
        /// </summary>
        public UnknownCommandException(string command)
            : this(command, string.Format("Unknown command '{0}'", command), null)
        {
            Command = command;
        }

        /// <summary>
        /// This overload leaves Command as an empty string.
        /// </summary>
        public UnknownCommandException(string message, Exception innerException)
            : this(string.Empty, message, innerException)
        {
        }

        public UnknownCommandException(string command, string message, Exception innerException)
            : base(message, innerException)
        {
            Command = command;
            _message = message;
        }

        /// <summary>
        /// Returns only the message and leaves out the type name, inner exception and stack trace
        /// that Exception.ToString would include.
        /// </summary>
        public override string ToString()
        {
            return Message;
        }

        #region Serialization

        /// <summary>
        /// Restores Command and the overriding message from the keys that GetObjectData writes, so
        /// the two methods must use the same key names.
        /// </summary>
        protected UnknownCommandException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            Command = info.GetString("Command");
            _message = info.GetString("CommandMessage");
        }

        /// <summary>
        /// Adds the base data first, then both fields. CommandMessage is a separate key because the
        /// base class stores its own message under its own key.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("Command", Command);
            info.AddValue("CommandMessage", _message);
        }

        #endregion
    }
}
