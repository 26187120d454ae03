using System;
using System.Runtime.Serialization;

namespace Torvitec.Communication.Rpc
{
    [Serializable]
    public class UmsBusyException : Exception
    {
        /// <summary>
        /// Marked Serializable so it can cross the messaging boundary; the data contract serializer
        /// takes it through ISerializable.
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
