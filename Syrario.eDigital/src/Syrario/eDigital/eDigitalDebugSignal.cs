/*
 * Represents one debug signal, named "DEBUG" plus a number, and reads or writes its source on the
 * instrument; each access takes the node lock, checks disposal and passes the number parsed from
 * the name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ZennoVex.Nimbus;

namespace Syrario.eDigital
{
    [PhysicalNames("", UseQualifiedNames = false)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", MessageId = "ZennoVex.Nimbus.RepCap..ctor(ZennoVex.Nimbus.DriverNode,System.String)", Justification = "This is by design, DriverNode constructor calls virtual functions")]
    internal sealed class eDigitalDebugSignal : RepCap, IeDigitalDebugSignal
    {
        public eDigitalDebugSignal()
        {
        }

        #region IChannel
        [DriverProperty(SuppressPollInstrumentErrors = true)]
        string Ivi.Driver.IIviRepeatedCapabilityIdentification.Name
        {
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return Name; } }
        }

        [DriverProperty(SuppressPollInstrumentErrors = true)]
        DebugSignalSource IeDigitalDebugSignal.Source
        {
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return ((eDigital)Root)._instrument.GetDebugSignalSource(GetIndex()); } }
            [NimbusCompilerModified]
            set { using (AcquireLock()) { CheckDisposed(); ((eDigital)Root)._instrument.SetDebugSignalSource(GetIndex(), value); } }
        }

        /// <summary>
        /// Recovers the numeric part of the name given by the collection, so "DEBUG2" gives 2.
        /// </summary>
        private int GetIndex()
        {
            int index = -1;
            // When the suffix isn't a number, TryParse sets index to 0; a name shorter than
            // "DEBUG" makes Substring throw.
            Int32.TryParse(Name.Substring("DEBUG".Length), out index);
            return index;
        }

        #endregion IChannel
    }
}
