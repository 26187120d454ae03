using System;
using System.Runtime.Serialization;

namespace Torvitec.Communication.Rpc
{
    [Serializable]
    [DataContract]
    public class UmsBusyException : Exception
    {
        /// <summary>
        /// Marked DataContract as well as Serializable so it can cross the messaging boundary.
        /// </summary>
        public UmsBusyException()
        {

        }

        protected UmsBusyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public UmsBusyException(String message)
            : base(message)
        { }

        public UmsBusyException(String message, Exception ex)
            : base(message, ex)
        { }
    }
}
