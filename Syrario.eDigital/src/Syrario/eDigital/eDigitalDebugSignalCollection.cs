/*
 * Builds the debug signal collection with names DEBUG0 onward, one per signal the instrument
 * reports, and implements its interface by locking, checking disposal and delegating to the base
 * collection; it also exposes a single pulse width at collection level, stored on the instrument
 * in seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ivi.Driver;
using ZennoVex.Nimbus;

namespace Syrario.eDigital
{
    internal sealed class eDigitalDebugSignalCollection : RepCapCollection<eDigitalDebugSignal>, IeDigitalDebugSignalCollection
    {
        public eDigitalDebugSignalCollection(DriverNode parent, string repCapName)
            : base(parent, repCapName)
        {
        }

        protected override void GetDynamicRepCapNames(string repCapName, IList<string> physicalNames)
        {
            if (repCapName == "DebugSignal")
            {
                eDigital driver = (eDigital)Root;
                // The count is read from the instrument each time names are built; with 3 signals
                // the names are DEBUG0, DEBUG1 and DEBUG2, matching the number eDigitalDebugSignal
                // parses back out. A count of 0 leaves the list empty.
                for (int i = 0; i < driver._instrument.DebugSignalCount; i++)
                {
                    physicalNames.Add(String.Format("DEBUG{0}", i));
                }
            }
            else
                base.GetDynamicRepCapNames(repCapName, physicalNames);        
        }

        #region IChannels
        [DriverMethod(SuppressPollInstrumentErrors = true)]
        [NimbusCompilerModified]
        IEnumerator<IeDigitalDebugSignal> IEnumerable<IeDigitalDebugSignal>.GetEnumerator()
        {
            // Only creating the enumerator is under the lock; EnumerateDebugSignals is an iterator
            // whose loop runs on later MoveNext calls.
            using (AcquireLock())
            {
                CheckDisposed();
                return EnumerateDebugSignals();
            }
        }

        private IEnumerator<IeDigitalDebugSignal> EnumerateDebugSignals()
        {
            foreach (IeDigitalDebugSignal item in this)
                yield return item;
        }

        [DriverProperty(SuppressPollInstrumentErrors = true)]
        IeDigitalDebugSignal Ivi.Driver.IIviRepeatedCapabilityCollection<IeDigitalDebugSignal>.this[[NullAllowed] string name]
        {
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return this[name]; } }
        }

        [DriverProperty(SuppressPollInstrumentErrors = true)]
        int Ivi.Driver.IIviRepeatedCapabilityCollection<IeDigitalDebugSignal>.Count
        {
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return Count; } }
        }
        #endregion

        #region IeDigitalDebugSignalCollection

        [DriverProperty(SuppressPollInstrumentErrors = true)]
        Ivi.Driver.PrecisionTimeSpan IeDigitalDebugSignalCollection.PulseWidth
        {
            // The instrument keeps the width as a double in seconds, so the getter wraps it with
            // FromSeconds and the setter sends TotalSeconds back; a width of 1.5 ms is stored as
            // 0.0015.
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return Ivi.Driver.PrecisionTimeSpan.FromSeconds(((eDigital)Root)._instrument.DebugSignalPulseWidth); } }
            [NimbusCompilerModified]
            set { using (AcquireLock()) { CheckDisposed(); ((eDigital)Root)._instrument.DebugSignalPulseWidth = value.TotalSeconds; } }
        }
        #endregion
    }
}
