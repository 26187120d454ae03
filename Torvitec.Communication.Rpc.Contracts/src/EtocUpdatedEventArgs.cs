/*
 * Carries an updated estimated time to completion for the EtocUpdated events and records the
 * SynchronizationContext that was current on the thread that built the arguments.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Order 1 is unused; Context is not serialized.
    /// </summary>
    [DataContract]
    public class EtocUpdatedEventArgs : EventArgs
    {
        private int _etoc = 0;
        
        /// <summary>
        /// Estimated Time To Completion
        /// </summary>
        [DataMember(Order = 0)]
        public int ETOC
        {
            get
            {
                return _etoc;
            }
            private set
            {
                _etoc = value;
            }
        }

        [IgnoreDataMember]
        public SynchronizationContext Context { get; private set; }

        public EtocUpdatedEventArgs(int updatedEtoc)
        {
            _etoc = updatedEtoc;
            // Null when the constructing thread has no synchronization context installed, such as
            // a plain thread-pool thread.
            this.Context = SynchronizationContext.Current;
        }
    }
}
