/*
 * A plain serializable record of an error's message, stack trace and creation time. It is not
 * itself an Exception, and it is built from an optional message, an optional exception, or both.
 */
using System;

namespace Torvitec.Communication.Rpc
{
    [Serializable]
    public class UmsException
    {
        public DateTime TimeStamp { get; set; }
        
        public string Message { get; set; }

        public string StackTrace { get; set; }

        public UmsException()
            : this(null, null)
        {

        }

        public UmsException(string message)
            : this(message, null)
        {
            TimeStamp = DateTime.Now;
        }

        public UmsException(Exception ex)
            : this(null, ex)
        {
            
        }

        /// <summary>
        /// An explicit message replaces the exception's message unless it is null or whitespace: ("
        /// ", ex) keeps ex.Message, while ("Failed", ex) keeps "Failed". With no exception,
        /// StackTrace is empty.
        /// </summary>
        public UmsException(string message, Exception ex)
        {
            TimeStamp = DateTime.Now;
            Message = String.Empty;

            if (ex != null)
            {
                Message = ex.Message;
                StackTrace = ex.StackTrace;
            }
            else
            {
                StackTrace = String.Empty;
            }

            if (!String.IsNullOrWhiteSpace(message))
            {
                Message = message;
            }
        }

        /// <summary>
        /// Joins the two with no separator, so the stack trace follows straight after the message
        /// text.
        /// </summary>
        public override string ToString()
        {
            return Message + StackTrace;
        }
    }
}
