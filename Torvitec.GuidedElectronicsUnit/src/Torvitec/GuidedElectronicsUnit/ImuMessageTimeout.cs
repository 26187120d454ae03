/*
 * Two exception types for message reads, ReadMessageTimeout and ReadMessageIncomplete. Each has
 * the four usual constructors and passes every argument straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// The Serializable attribute and the protected constructor let the exception be serialised
    /// with its base fields.
    /// </summary>
    [Serializable]
    public class ReadMessageTimeout :Exception
    {
        public ReadMessageTimeout()
        {
            
        }
        public ReadMessageTimeout(string message)
            : base(message)
        {

        }

        public ReadMessageTimeout(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Needed by the serialisation formatter to rebuild the exception; it adds no fields of its
        /// own.
        /// </summary>
        protected ReadMessageTimeout(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }

    [Serializable]
    public class ReadMessageIncomplete : Exception
    {
        public ReadMessageIncomplete()
        {
            
        }
        public ReadMessageIncomplete(string message)
            : base(message)
        {

        }

        public ReadMessageIncomplete(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        protected ReadMessageIncomplete(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
