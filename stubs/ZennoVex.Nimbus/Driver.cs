// Stand-in part of the ZennoVex.Nimbus driver framework: the driver base class. Initialize reads
// the IVI option string, hands the DriverSetup pairs to the driver and calls its hooks in order.
using System;
using System.Collections.Generic;
using System.Globalization;
using Ivi.Driver;

namespace ZennoVex.Nimbus
{
    /// <summary>
    /// What the framework knows about an open session.
    /// </summary>
    internal sealed class SessionInfo
    {
        internal string ResourceDescriptor { get; set; }
        internal InitOptions InitOptions { get; set; }
        internal string DriverSetup { get; set; }
        internal string InstrumentManufacturer { get; set; }
        internal string InstrumentModel { get; set; }
        internal string InstrumentFirmwareRevision { get; set; }
        internal string InstrumentSerialNumber { get; set; }
    }

    public abstract class Driver : DriverNode, IDisposable
    {
        private const string DriverSetupKey = "DriverSetup=";

        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        internal readonly InherentImplementation _iviInherentImpl;

        protected Driver()
        {
            DriverSynchronizer = new NodeSynchronizer();
            CollectionStyleRepCaps = new Dictionary<Type, object>();
            _iviInherentImpl = new InherentImplementation(this);
            DefaultImplementation = new DefaultDriverImplementation(_iviInherentImpl);
        }

        internal NodeSynchronizer DriverSynchronizer { get; private set; }
        internal SessionInfo Session { get; private set; }
        internal DefaultDriverImplementation DefaultImplementation { get; private set; }
        internal Dictionary<Type, object> CollectionStyleRepCaps { get; private set; }
        internal bool IsClosed { get; private set; }

        internal event EventHandler<WarningEventArgs> Warning;
        internal event EventHandler<CoercionEventArgs> Coercion;
        internal event EventHandler<InterchangeCheckWarningEventArgs> InterchangeCheckWarning;

        /// <summary>
        /// This stub uses only resourceName, idQuery and options and ignores reset, lockType,
        /// accessKey and the three timeouts. By contrast, an IVI.NET driver resets the instrument
        /// during initialization when reset is true.
        /// </summary>
        protected void Initialize(string resourceName, bool idQuery, bool reset, string options, LockType lockType,
            string accessKey, int ioTimeout, int lockTimeout, int initTimeout)
        {
            SessionInfo session = new SessionInfo();
            session.ResourceDescriptor = resourceName;
            session.InitOptions = new InitOptions();
            session.InitOptions.InitializeToIviDefinedDefaults();
            session.InstrumentModel = FirstInstrumentModel();
            session.DriverSetup = string.Empty;
            Session = session;

            options = options ?? string.Empty;
            int setupStart = options.IndexOf(DriverSetupKey, StringComparison.OrdinalIgnoreCase);
            string initOptions = setupStart < 0 ? options : options.Substring(0, setupStart);
            foreach (string option in initOptions.Split(','))
            {
                if (option.Trim().Length > 0)
                {
                    SetInitOption(option);
                }
            }

            if (setupStart >= 0)
            {
                session.DriverSetup = options.Substring(setupStart + DriverSetupKey.Length).Trim();
                foreach (string pair in session.DriverSetup.Split(';'))
                {
                    string item = pair.Trim();
                    if (item.Length == 0)
                    {
                        continue;
                    }
                    int equals = item.IndexOf('=');
                    string name = (equals < 0 ? item : item.Substring(0, equals)).Trim();
                    string value = equals < 0 ? string.Empty : item.Substring(equals + 1).Trim();
                    if (string.Equals(name, "Model", StringComparison.OrdinalIgnoreCase))
                    {
                        session.InstrumentModel = value;
                    }
                    else if (!string.Equals(name, "Trace", StringComparison.OrdinalIgnoreCase))
                    {
                        ProcessCustomDriverSetupOption(name, value);
                    }
                }
            }

            InitializeIO();
            InitializeIdentification();
            CheckInstrumentSupported(idQuery);
            InitNode();
        }

        private void SetInitOption(string option)
        {
            int equals = option.IndexOf('=');
            string name = (equals < 0 ? option : option.Substring(0, equals)).Trim();
            string text = equals < 0 ? string.Empty : option.Substring(equals + 1).Trim();
            bool value;
            if (!bool.TryParse(text, out value))
            {
                throw new InvalidOptionValueException(name, text);
            }
            InitOptions flags = Session.InitOptions;
            switch (name.ToLowerInvariant())
            {
                case "simulate": flags.SimulationEnabled = value; break;
                case "rangecheck": flags.RangeCheckingEnabled = value; break;
                case "cache": flags.CachingEnabled = value; break;
                case "queryinstrstatus": flags.QueryInstrumentStatusEnabled = value; break;
                case "recordcoercions": flags.CoercionRecordingEnabled = value; break;
                case "interchangecheck": flags.InterchangeCheckingEnabled = value; break;
                default: throw new UnknownOptionException("The option string contains an option name that it does not recognize", name);
            }
        }

        /// <summary>
        /// The [InstrumentModels] string on a type of the driver's assembly, as a list.
        /// </summary>
        internal string[] SupportedInstrumentModels()
        {
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                InstrumentModelsAttribute models = (InstrumentModelsAttribute)Attribute.GetCustomAttribute(type, typeof(InstrumentModelsAttribute));
                if (models != null)
                {
                    List<string> names = new List<string>();
                    foreach (string name in models.Models.Split(','))
                    {
                        names.Add(name.Trim());
                    }
                    return names.ToArray();
                }
            }
            return new string[0];
        }

        private string FirstInstrumentModel()
        {
            string[] models = SupportedInstrumentModels();
            return models.Length > 0 ? models[0] : string.Empty;
        }

        /// <summary>
        /// Builds each collection-style repeated capability of the driver's assembly, named after
        /// its item class less the driver class name ("eDigitalChannel" gives "Channel").
        /// </summary>
        internal override void InitNode()
        {
            base.InitNode();
            string driverName = GetType().Name;
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                if (type.IsAbstract || !type.IsClass)
                {
                    continue;
                }
                for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(RepCapCollection<>))
                    {
                        Type itemType = baseType.GetGenericArguments()[0];
                        string name = itemType.Name.StartsWith(driverName, StringComparison.Ordinal)
                            ? itemType.Name.Substring(driverName.Length)
                            : itemType.Name;
                        CollectionStyleRepCaps[itemType] = Activator.CreateInstance(type, this, name);
                        break;
                    }
                }
            }
        }

        protected abstract void CleanupUnmanagedResources();
        protected abstract void InitializeIO();
        protected abstract void ClearIO();
        protected abstract void PollInstrumentErrors();
        protected abstract void InitializeIdentification();

        internal virtual void CloseIO()
        {
        }

        internal virtual void ProcessCustomDriverSetupOption(string name, string value)
        {
        }

        internal virtual void CheckInstrumentSupported(bool idQuery)
        {
        }

        internal void AddService(Type serviceType, object service)
        {
            _services[serviceType] = service;
        }

        internal void SendWarningEvent(WarningEventArgs args)
        {
            EventHandler<WarningEventArgs> handler = Warning;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Closes the session once: CloseIO, then CleanupUnmanagedResources.
        /// </summary>
        internal void CloseSession()
        {
            lock (DriverSynchronizer.LockObject)
            {
                if (IsClosed)
                {
                    return;
                }
                try
                {
                    CloseIO();
                    CleanupUnmanagedResources();
                }
                finally
                {
                    IsClosed = true;
                }
            }
        }

        public void Dispose()
        {
            CloseSession();
        }
    }
}
