// Stand-in part of the ZennoVex.Nimbus driver framework: the default implementation of the IVI
// inherent members, reached as DefaultImplementation.Inherent and as _iviInherentImpl.
using System;
using System.Reflection;
using System.Threading;
using Ivi.Driver;

namespace ZennoVex.Nimbus
{
    internal sealed class DefaultDriverImplementation
    {
        internal DefaultDriverImplementation(InherentImplementation inherent)
        {
            Inherent = inherent;
        }

        internal InherentImplementation Inherent { get; private set; }
    }

    internal sealed class InherentImplementation
    {
        private readonly Driver _driver;

        internal InherentImplementation(Driver driver)
        {
            _driver = driver;
        }

        // The sub-interfaces are the driver's own explicit members.
        public IIviDriverOperation DriverOperation { get { return (IIviDriverOperation)_driver; } }
        public IIviDriverIdentity Identity { get { return (IIviDriverIdentity)_driver; } }
        public IIviDriverUtility Utility { get { return (IIviDriverUtility)_driver; } }

        public void Close()
        {
            _driver.CloseSession();
        }

        public string InstrumentManufacturer { get { return _driver.Session.InstrumentManufacturer; } }
        public string InstrumentModel { get { return _driver.Session.InstrumentModel; } }
        public string InstrumentFirmwareRevision { get { return _driver.Session.InstrumentFirmwareRevision; } }
        public string Identifier { get { return _driver.GetType().Name; } }
        public int SpecificationMajorVersion { get { return 1; } }
        public int SpecificationMinorVersion { get { return 0; } }

        public string[] GetSupportedInstrumentModels()
        {
            return _driver.SupportedInstrumentModels();
        }

        public string[] GetGroupCapabilities()
        {
            return new string[0];
        }

        /// <summary>
        /// This stub always returns an empty string. An IVI.NET driver that was opened through an
        /// IVI logical name reports that name here.
        /// </summary>
        public string LogicalName { get { return string.Empty; } }
        public string IOResourceDescriptor { get { return _driver.Session.ResourceDescriptor; } }
        public string DriverSetup { get { return _driver.Session.DriverSetup; } }

        public bool Cache
        {
            get { return _driver.Session.InitOptions.CachingEnabled; }
            set { _driver.Session.InitOptions.CachingEnabled = value; }
        }

        public bool QueryInstrumentStatus
        {
            get { return _driver.Session.InitOptions.QueryInstrumentStatusEnabled; }
            set { _driver.Session.InitOptions.QueryInstrumentStatusEnabled = value; }
        }

        public bool RangeCheck
        {
            get { return _driver.Session.InitOptions.RangeCheckingEnabled; }
            set { _driver.Session.InitOptions.RangeCheckingEnabled = value; }
        }

        public bool Simulate
        {
            get { return _driver.Session.InitOptions.SimulationEnabled; }
            set { _driver.Session.InitOptions.SimulationEnabled = value; }
        }

        public void ResetInterchangeCheck()
        {
        }

        /// <summary>
        /// This stub's empty body invalidates nothing. In IVI.NET, this call marks every cached
        /// attribute value as invalid.
        /// </summary>
        public void InvalidateAllAttributes()
        {
        }

        public SelfTestResult SelfTest()
        {
            return new SelfTestResult(0, "Self test passed");
        }

        public void Disable()
        {
        }

        public IIviDriverLock Lock()
        {
            return new DriverLock(_driver.Synchronizer.LockObject, Timeout.Infinite);
        }

        /// <summary>
        /// Waits at most maxTime for the driver lock; MaxValue waits without limit.
        /// </summary>
        public IIviDriverLock Lock(PrecisionTimeSpan maxTime)
        {
            double milliseconds = maxTime.TotalSeconds * 1000.0;
            int timeout = maxTime == PrecisionTimeSpan.MaxValue || milliseconds > int.MaxValue
                ? Timeout.Infinite
                : (int)Math.Max(0.0, milliseconds);
            return new DriverLock(_driver.Synchronizer.LockObject, timeout);
        }

        public string Description { get { return _driver.GetType().Assembly.GetName().Name; } }
        public string Revision { get { return _driver.GetType().Assembly.GetName().Version.ToString(); } }

        public string Vendor
        {
            get
            {
                AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(
                    _driver.GetType().Assembly, typeof(AssemblyCompanyAttribute));
                return company == null ? string.Empty : company.Company;
            }
        }

        private sealed class DriverLock : IIviDriverLock
        {
            private object _lockObject;

            internal DriverLock(object lockObject, int timeout)
            {
                if (!Monitor.TryEnter(lockObject, timeout))
                {
                    throw new TimeoutException("The driver lock was not acquired in the given time.");
                }
                _lockObject = lockObject;
            }

            public void Unlock()
            {
                if (_lockObject != null)
                {
                    Monitor.Exit(_lockObject);
                    _lockObject = null;
                }
            }

            public void Dispose()
            {
                Unlock();
            }
        }
    }
}
