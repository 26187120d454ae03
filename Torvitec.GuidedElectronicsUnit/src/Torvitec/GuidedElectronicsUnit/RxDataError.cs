/*
 * Serializable exception for receive-data errors, with the four usual constructors, each passing
 * straight to Exception.
 */
using System;
using System.Runtime.Serialization;
namespace Torvitec.GuidedElectronicsUnit
{
    [Serializable]
    public class RxDataError : Exception
    {
        public RxDataError()
        {

        }
    
        public RxDataError(string message)
            : base(message)
        {

        }

        public RxDataError(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        protected RxDataError(SerializationInfo info, StreamingContext context)
            : base (info,context)
        {

        }
    }
}
