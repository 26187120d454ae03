// Stand-in for the IVI.NET shared components (Ivi.Driver): the inherent interfaces the drivers
// implement (GuidedElectronicsUnit, eDigital). Own code, written from the drivers' members.
using System;
using System.Collections.Generic;

namespace Ivi.Driver
{
    public interface IIviDriver : IDisposable
    {
        IIviDriverOperation DriverOperation { get; }
        IIviDriverIdentity Identity { get; }
        IIviDriverUtility Utility { get; }
        void Close();
    }

    public interface IIviComponentIdentity
    {
        string Description { get; }
        string Revision { get; }
        string Vendor { get; }
    }

    public interface IIviDriverIdentity : IIviComponentIdentity
    {
        string InstrumentManufacturer { get; }
        string InstrumentModel { get; }
        string InstrumentFirmwareRevision { get; }
        string Identifier { get; }
        int SpecificationMajorVersion { get; }
        int SpecificationMinorVersion { get; }
        string[] GetSupportedInstrumentModels();
        string[] GetGroupCapabilities();
    }

    public interface IIviDriverOperation
    {
        string LogicalName { get; }
        string IOResourceDescriptor { get; }
        string DriverSetup { get; }
        bool Cache { get; set; }
        bool QueryInstrumentStatus { get; set; }
        bool RangeCheck { get; set; }
        bool Simulate { get; set; }
        void ResetInterchangeCheck();
        void InvalidateAllAttributes();
        event EventHandler<WarningEventArgs> Warning;
        event EventHandler<CoercionEventArgs> Coercion;
        event EventHandler<InterchangeCheckWarningEventArgs> InterchangeCheckWarning;
    }

    public interface IIviDriverUtility
    {
        ErrorQueryResult ErrorQuery();
        SelfTestResult SelfTest();
        void Disable();
        void Reset();
        void ResetWithDefaults();
        IIviDriverLock Lock();
        IIviDriverLock Lock(PrecisionTimeSpan maxTime);
    }

    /// <summary>
    /// A lock on a driver session, held until Unlock or Dispose.
    /// </summary>
    public interface IIviDriverLock : IDisposable
    {
        void Unlock();
    }

    public interface IIviRepeatedCapabilityIdentification
    {
        string Name { get; }
    }

    public interface IIviRepeatedCapabilityCollection<T> : IEnumerable<T>
    {
        T this[string name] { get; }
        int Count { get; }
    }

    public enum LockType
    {
        None,
        AppDomain,
        Machine
    }
}
