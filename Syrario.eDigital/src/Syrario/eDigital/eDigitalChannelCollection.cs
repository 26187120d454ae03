/*
 * Exposes the driver's channels as a repeated-capability collection whose names come from the pin
 * map, and implements the IChannel collection interface by taking the node lock, checking disposal
 * and then delegating to the base collection's indexer, count and enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using ZennoVex.Nimbus;

namespace Syrario.eDigital
{
    internal sealed class eDigitalChannelCollection : RepCapCollection<eDigitalChannel>, IChannelCollection
    {
        public eDigitalChannelCollection(DriverNode parent, string repCapName)
            : base(parent, repCapName)
        {
        }

        protected override void GetDynamicRepCapNames(string repCapName, IList<string> physicalNames)
        {
            // For "Channel" one name is added per channel index from 0 to ChannelCount - 1, each
            // mapped through the pin map; with 4 channels, indices 0 to 3 are looked up in order.
            // Any other name goes to the base class.
            if (repCapName == "Channel")
            {
                eDigital driver = (eDigital)Root;
                for (int i = 0; i < driver.Info.ChannelCount; i++)
                {
                    physicalNames.Add(driver.Pinmap.GetName(Pinmap.Channel(i)));
                }
            }
            else
                base.GetDynamicRepCapNames(repCapName, physicalNames);
        }

        #region IChannels
        [DriverMethod(SuppressPollInstrumentErrors = true)]
        [NimbusCompilerModified]
        IEnumerator<IChannel> IEnumerable<IChannel>.GetEnumerator()
        {
            // The lock covers only creating the enumerator: EnumerateChannels is an iterator, so
            // its loop runs later, on each MoveNext call.
            using (AcquireLock())
            {
                CheckDisposed();
                return EnumerateChannels();
            }
        }

        private IEnumerator<IChannel> EnumerateChannels()
        {
            foreach (IChannel item in this)
                yield return item;
        }

        [DriverProperty(SuppressPollInstrumentErrors = true)]
        IChannel Ivi.Driver.IIviRepeatedCapabilityCollection<IChannel>.this[[NullAllowed] string name]
        {
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return this[name]; } }
        }

        [DriverProperty(SuppressPollInstrumentErrors = true)]
        int Ivi.Driver.IIviRepeatedCapabilityCollection<IChannel>.Count
        {
            [NimbusCompilerModified]
            get { using (AcquireLock()) { CheckDisposed(); return Count; } }
        }
        #endregion
    }
}
