/*
 * Represents one channel that is selected by its pin name. Its index in the pinmap is found by
 * looking that name up again on each read, so it is not stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ZennoVex.Nimbus;

namespace Syrario.eDigital
{
    /// <summary>
    /// No physical names are fixed here. The channel names come at run time from the collection,
    /// which takes one pin name per channel from the pinmap.
    /// </summary>
    [PhysicalNames("", UseQualifiedNames = false)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", MessageId = "ZennoVex.Nimbus.RepCap..ctor(ZennoVex.Nimbus.DriverNode,System.String)", Justification = "This is by design, DriverNode constructor calls virtual functions")]
    internal sealed class eDigitalChannel : RepCap, IChannel
    {
        public eDigitalChannel()
        {
        }

        #region IChannel
        /// <summary>
        /// Each accessor takes the driver lock and checks for disposal before it reads, so a
        /// disposed session is never read.
        /// </summary>
        [DriverProperty(SuppressPollInstrumentErrors = true)]
        string Ivi.Driver.IIviRepeatedCapabilityIdentification.Name
        {
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return Name; } }
        }

        [DriverProperty(SuppressPollInstrumentErrors = true)]
        int IChannel.PinmapIndex
        {
            // Root is cast to eDigital to reach the pinmap. Find is given this channel's pin name,
            // which is the same name the collection built with GetName.
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return ((eDigital)Root).Pinmap.Find(Name); } }
        }
        #endregion
    }
}
