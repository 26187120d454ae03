/*
 * Wraps a plug-in instrument object behind the IVI driver interfaces. Setup options parsed into
 * private fields drive InitializeIdentification, which asks the plug-in factory for an instrument
 * and fills the session identity. InitNode then builds the setup, static pattern, pin, timing and
 * dynamic pattern helpers and loads any pinmap or state files the options name. Nearly every
 * member is an explicit interface implementation that takes the synchronizer lock, checks for
 * disposal, rejects null arguments and forwards to one helper object or to the plug-in instrument.
 * Most sub-interface properties return the driver itself, so one object serves them all. The
 * group-opcode helpers turn a bit value into per-pin opcodes for the pattern code.
 */
namespace Syrario.eDigital {
  using System;
  using System.Globalization;
  using System.ComponentModel;
  using Ivi.Driver;
  using ZennoVex.Nimbus;
  using Microsoft.Win32;
  using PlugIn = Syrario.Instruments.eDigital.PlugIn;

  /// <summary>
  /// Sealed, so the virtual overrides below, including the empty PollInstrumentErrors, are the
  /// final ones that each this.PollInstrumentErrors() call in this class reaches.
  /// </summary>
  [DriverClass(DefaultImplementation = typeof(eDigital))]
  public sealed class eDigital: Driver, IeDigital, IIviDriverIdentity, IIviDriverOperation, IIviDriverUtility, IPinmap, ISetup, IStatic, IStaticPattern, IStaticReadback, IInfo, IPin, IAlarm, IInstrument, IDynamic, IDynamicPattern, IDynamicPatternControl, IDynamicPatternModifiers, IDynamicReadback, IDynamicExecution, ITiming, ITimingAlignment, ITrigger {

    // Public Interface

    public eDigital(string resourceName, bool idQuery, bool reset)
        : this(resourceName, idQuery, reset, string.Empty) {
    }

    /// <summary>
    /// Holds the reset flag until InitializeIdentification passes it to the plug-in factory. Each
    /// option-taking constructor assigns it before calling Initialize, so the factory gets the
    /// caller's value rather than the initial true.
    /// </summary>
    bool _resetOnInit = true;
    /// <summary>
    /// The main constructor; the one without options forwards here with an empty options string. It
    /// uses no lock type and an empty access key, and passes the default IO timeout and the two
    /// numeric arguments to the base Initialize unchanged.
    /// </summary>
    public eDigital(string resourceName, bool idQuery, bool reset, string options) {
        _resetOnInit = reset;
        // The next line registers _instrument, which only InitializeIdentification assigns, so it
        // depends on identification having run during this call.
        Initialize(resourceName, idQuery, reset, options, LockType.None, string.Empty, IOConstants.DefaultTimeout, 2000, 5000);
        // Registers the plug-in instrument as a service keyed by the plug-in Instrument type, so
        // the underlying object can be fetched through the driver.
        this.AddService(typeof(PlugIn.Instrument), _instrument);
    }

    /// <summary>
    /// Same as the main constructor, except that the caller's lock type and access key go to
    /// Initialize; the timeout and the numeric arguments are identical.
    /// </summary>
    public eDigital(string resourceName, bool idQuery, bool reset, LockType lockType, string accessKey, string options) {
        _resetOnInit = reset;
        Initialize(
            resourceName,
            idQuery,
            reset,
            options,
            lockType,
            accessKey,
            IOConstants.DefaultTimeout,
            2000,
            5000);

        // Done after Initialize for the same reason as in the main constructor: _instrument is
        // only set during it.
        this.AddService(typeof(PlugIn.Instrument), _instrument);
    }

    #region Custom Functions

    #endregion // CustomFunctions

    #region Standard Overrides

    // Required for Custom Driver Setup
    string _resourceString = string.Empty;
    /// <summary>
    /// Starts at 1; the ModuleCount option replaces it, and the value is handed to the factory.
    /// </summary>
    int _moduleCount = 1;
    /// <summary>
    /// Family text for the factory; the Family option replaces it with the text exactly as given,
    /// with no checking here.
    /// </summary>
    string _family = "e6020";
    /// <summary>
    /// Internal, so other classes in the assembly can read the Option text; it also goes to the
    /// factory unchanged.
    /// </summary>
    internal string _option = string.Empty;
    /// <summary>
    /// This field and the next two hold file names from the Pinmap, ResetState and DisableState
    /// options; an empty name makes InitNode skip the matching load.
    /// </summary>
    string _pinmapFilename = string.Empty;
    string _resetStateFilename = string.Empty;
    string _disableStateFilename = string.Empty;
    /// <summary>
    /// Both depths stay -1 unless MaxPatternDepth or MaxResultsDepth is given, and go to the
    /// factory exactly as stored.
    /// </summary>
    internal int _maxPatternDepth = -1;
    internal int _maxResultsDepth = -1;
    /// <summary>
    /// Has no body; the plug-in instrument is released in CloseIO instead.
    /// </summary>
    protected override void CleanupUnmanagedResources() {
    }

    /// <summary>
    /// Has no body: nothing is opened here, because the plug-in instrument is created in
    /// InitializeIdentification.
    /// </summary>
    protected override void InitializeIO() {
    }

    /// <summary>
    /// Closes the plug-in instrument and drops the reference; a second call finds null and only
    /// reassigns null, so it does nothing further.
    /// </summary>
    internal override void CloseIO() {
        if (null != _instrument) {
            _instrument.Close();
        }
        _instrument = null;
    }

    /// <summary>
    /// Has no body; there is no I/O buffer held by this class to clear.
    /// </summary>
    protected override void ClearIO() {
    }

    /// <summary>
    /// Has no body, so the explicit PollInstrumentErrors calls in members not marked to suppress
    /// polling do no instrument query.
    /// </summary>
    protected override void PollInstrumentErrors() {
    }

    /// <summary>
    /// Null before InitializeIdentification and after CloseIO. Its Channels and Modules arrays are
    /// read once at creation and cached in the next two fields.
    /// </summary>
    internal PlugIn.Instrument _instrument;
    internal PlugIn.Channel[] _channels;
    internal PlugIn.Module[] _modules;

    /// <summary>
    /// Helper objects, each built with a back reference to this driver. _info and _pinmap are
    /// created in InitializeIdentification and the rest in InitNode, so InitNode's loads need
    /// identification to have run first.
    /// </summary>
    internal StaticPattern _staticPattern;
    internal PinmapImpl _pinmap;
    internal Info _info;
    internal Setup _setup;
    internal Pin _pin;
    /// <summary>
    /// Plug-in search folder read once per process by the static constructor; left empty, the
    /// factory's own folder setting is not touched.
    /// </summary>
    static string _plugInFolder = string.Empty;
    internal Timing _timing;
    internal DynamicPatternSet _dynamicPatternSet;

    /// <summary>
    /// Runs once before the type is first used. A missing key, a missing value or an empty value
    /// all leave _plugInFolder empty, because Convert.ToString of a null object gives an empty
    /// string.
    /// </summary>
    static eDigital() {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Syrario\eDigital");
        if (key != null) {
            string temp = Convert.ToString(key.GetValue("PlugInPath"), CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(temp)) {
                _plugInFolder = temp;
            }
        }
    }

    /// <summary>
    /// Creates the plug-in instrument and fills the session identity. It reads the option fields,
    /// so the driver-setup options must already have been parsed when it runs.
    /// </summary>
    protected override void InitializeIdentification() {

      // Set on the static factory only when a folder was found, so an empty value never overwrites
      // the factory's process-wide folder.
      if (!string.IsNullOrEmpty(_plugInFolder)) {
         PlugIn.Factory.PlugInFolder = _plugInFolder;
      }
      // If the session model is the plain driver name an empty model is passed; any other model
      // name goes through as is. For example 'eDigital' gives an empty string, while a specific
      // model string is passed unchanged.
      string modelForSimulation = Session.InstrumentModel == "eDigital" ?
          string.Empty :
          Session.InstrumentModel;
      // All parsed options, the session resource descriptor and the simulation flag go into one
      // factory call; an exception thrown by it is not caught here.
      _instrument = PlugIn.Factory.Create(
          _family,
          modelForSimulation,
          _option,
          Session.ResourceDescriptor,
          _moduleCount,
          _resetOnInit,
          Session.InitOptions.SimulationEnabled,
          _maxPatternDepth,
          _maxResultsDepth);
      // The channel and module arrays are cached once here; later code in this class indexes these
      // fields rather than asking the instrument again.
      _channels = _instrument.Channels;
      _modules = _instrument.Modules;
      // Built here instead of in InitNode because InitNode loads the pinmap file into _pinmap and
      // needs it to exist.
      _info = new Info(this);
      _pinmap = new PinmapImpl(this);

       // The session model is overwritten with the model the plug-in reports, so the value
       // examined above for simulation is not what identity queries return later.
       Session.InstrumentManufacturer = "Syrario";
       Session.InstrumentModel = _instrument.Model;
       // Serial number and firmware come from module 0, so the factory must return at least one
       // module or this indexing throws.
       Session.InstrumentSerialNumber = _modules[0].SerialNumber;
       Session.InstrumentFirmwareRevision = _modules[0].FirmwareVersion;

       PlugIn.PlugInInformation info = _instrument.PlugInInformation;
    }

    /// <summary>
    /// Has no body: no identity check of the instrument is made, whatever idQuery holds.
    /// </summary>
    internal override void CheckInstrumentSupported(bool idQuery) {
    }

    /// <summary>
    /// Builds the remaining helpers after the base node setup, then loads the optional files.
    /// _setup must exist before its two load calls, and the pinmap is loaded before the reset and
    /// disable state files.
    /// </summary>
    internal override void InitNode() {
      base.InitNode();
      _setup = new Setup(this);
      _staticPattern = new StaticPattern(this);
      _pin = new Pin(this);
      _timing = new Timing(this);
      _dynamicPatternSet = new DynamicPatternSet(this);
      // Each load runs only when its option gave a non-empty name; an exception from a load is not
      // caught here.
      if (!string.IsNullOrEmpty(_pinmapFilename)) {
         _pinmap.Load(_pinmapFilename);
      }
      if (!string.IsNullOrEmpty(_resetStateFilename)) {
         _setup.LoadResetState(_resetStateFilename);
      }
      if (!string.IsNullOrEmpty(_disableStateFilename)) {
         _setup.LoadDisableState(_disableStateFilename);
      }
    }

    /// <summary>
    /// Called with one name/value pair from the driver-setup string. The name is lower-cased before
    /// matching, so 'ModuleCount' and 'MODULECOUNT' both match; any name not listed throws
    /// UnknownOptionException.
    /// </summary>
    internal override void ProcessCustomDriverSetupOption( string name, string value ) {

        switch (name.ToLower(CultureInfo.CurrentCulture)) {
            case ("modulecount"):
                // Integer options go through TryConvertIntegerValue: '4' stores 4, while 'four' or
                // a number too large for an int throws InvalidOptionValueException naming the
                // option and its text, leaving the field at int.MinValue.
                if(!TryConvertIntegerValue(value, out _moduleCount)) {
                    throw new InvalidOptionValueException(name, value);
                }
                break;
            case ("family"):
                // String options are stored as given, with no trimming or checking; when a name
                // appears twice, the later value overwrites the earlier one.
                _family = value;
                break;
            case ("option"):
                _option = value;
                break;
            case ("pinmap"):
                _pinmapFilename = value;
                break;
            case ("resetstate"):
                _resetStateFilename = value;
                break;
            case ("disablestate"):
                _disableStateFilename = value;
                break;
            case ("maxpatterndepth"):
                if(!TryConvertIntegerValue(value, out _maxPatternDepth)) {
                    throw new InvalidOptionValueException(name, value);
                }
                break;
            case ("maxresultsdepth"):
                if(!TryConvertIntegerValue(value, out _maxResultsDepth)) {
                    throw new InvalidOptionValueException(name, value);
                }
                break;
            default:
                throw new UnknownOptionException("The option string contains an option name that it does not recognize", name);
        }
    }

    /// <summary>
    /// Returns true with the parsed value, or false with int.MinValue in intValue. The
    /// invariant-string converter makes parsing independent of the machine locale, and any
    /// exception it throws counts as failure.
    /// </summary>
    bool TryConvertIntegerValue(string stringValue, out int intValue) {
        bool success = false;
        intValue = int.MinValue;
        try {

            intValue = (int)(new Int32Converter().ConvertFromInvariantString(stringValue));
            success = true;
        }
        catch {
            // just return false
        }
        return success;
    }

    /// <summary>
    /// Restores the two settings the driver writes itself after a plug-in reset: system enable on
    /// and the plug-in's static delay at its fixed value. Reset and ResetWithDefaults call it after
    /// the plug-in's own reset.
    /// </summary>
    private void DefaultResetState() {
      _instrument.SystemEnable = true;
      _instrument.Static.Delay = 0.0065536;
    }

    #region IeDigital Properties

    /// <summary>
    /// The three IVI inherent sub-objects come from the base class's inherent implementation and
    /// are read under the lock.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IIviDriverOperation DriverOperation { get { lock ( this.Synchronizer.LockObject ) { CheckDisposed(); return _iviInherentImpl.DriverOperation; } } }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IIviDriverIdentity Identity { get { lock ( this.Synchronizer.LockObject ) { CheckDisposed(); return _iviInherentImpl.Identity; } } }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IIviDriverUtility Utility { get { lock ( this.Synchronizer.LockObject ) { CheckDisposed(); return _iviInherentImpl.Utility; } } }

    #endregion


    #region IeDigital Methods

    


    #endregion


    #region IIviDriver Member

    /// <summary>
    /// Forwards to the inherent implementation under the lock; in this class the plug-in instrument
    /// itself is closed only in CloseIO.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    public void Close() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _iviInherentImpl.Close();
      }
    }

    #endregion
    
    #region IIviDriverIdentity Members

    /// <summary>
    /// The identity properties carry Lock = false and their bodies take no lock; each checks only
    /// for disposal before reading its value.
    /// </summary>
    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    string IIviDriverIdentity.InstrumentManufacturer {
      get {
        CheckDisposed();
        // Manufacturer and firmware return the session values written in InitializeIdentification,
        // not values kept by the inherent implementation.
        return Session.InstrumentManufacturer;
      }
    }

    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    string IIviDriverIdentity.InstrumentModel {
      get {
        CheckDisposed();
        // Unlike manufacturer and firmware, the model is read through the inherent implementation.
        return _iviInherentImpl.InstrumentModel;
      }
    }

    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    string IIviDriverIdentity.InstrumentFirmwareRevision {
      get {
        CheckDisposed();
        return Session.InstrumentFirmwareRevision;
      }
    }

    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    string IIviDriverIdentity.Identifier {
      get {
        CheckDisposed();
        return _iviInherentImpl.Identifier;
      }
    }

    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    int IIviDriverIdentity.SpecificationMajorVersion {
      get {
        CheckDisposed();
        return _iviInherentImpl.SpecificationMajorVersion;
      }
    }

    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    int IIviDriverIdentity.SpecificationMinorVersion {
      get {
        CheckDisposed();
        return _iviInherentImpl.SpecificationMinorVersion;
      }
    }

    /// <summary>
    /// The model list comes from the loaded plug-in's information object rather than from a list
    /// kept in this class.
    /// </summary>
    [DriverMethod( SuppressPollInstrumentErrors = true )]
    string[] IIviDriverIdentity.GetSupportedInstrumentModels() {
       string[] models;
       lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          models = _instrument.PlugInInformation.GetSupportedModels();
       }
       return models;
    }

    [DriverMethod( SuppressPollInstrumentErrors = true )]
    string[] IIviDriverIdentity.GetGroupCapabilities() {
      lock (this.Synchronizer.LockObject) {
        CheckDisposed();
        return _iviInherentImpl.GetGroupCapabilities();
      }        
    }

    #endregion

    #region IIviDriverOperation Members

    /// <summary>
    /// The three IVI events are stored in base-class events; add and remove only wrap them in the
    /// lock and the disposal check.
    /// </summary>
    [DriverEvent(SuppressPollInstrumentErrors = true)]
    event EventHandler<WarningEventArgs> IIviDriverOperation.Warning {
      add {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          Warning += value;
        }
      }
      remove {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          Warning -= value;
        }
      }
    }

    [DriverEvent(SuppressPollInstrumentErrors = true)]
    event EventHandler<CoercionEventArgs> IIviDriverOperation.Coercion {
      add {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          Coercion += value;
        }
      }
      remove {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          Coercion -= value;
        }
      }
    }

    [DriverEvent(SuppressPollInstrumentErrors = true)]
    event EventHandler<InterchangeCheckWarningEventArgs> IIviDriverOperation.InterchangeCheckWarning {
      add {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          InterchangeCheckWarning += value;
        }
      }
      remove {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          InterchangeCheckWarning -= value;
        }
      }
    }

    /// <summary>
    /// Logical name, resource descriptor and driver setup are read-only pass-throughs to the
    /// inherent implementation.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    string IIviDriverOperation.LogicalName {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return _iviInherentImpl.LogicalName;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    string IIviDriverOperation.IOResourceDescriptor {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return _iviInherentImpl.IOResourceDescriptor;
        }
      }
    }

    /// <summary>
    /// Cache, RangeCheck and Simulate read and write the inherent implementation's values under the
    /// lock; nothing else in this class reads them.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IIviDriverOperation.Cache {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return _iviInherentImpl.Cache;
        }
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _iviInherentImpl.Cache = value;
        }
      }
    }

    /// <summary>
    /// Reading this never queries the instrument: it raises a Warning event with a fresh GUID and
    /// returns false. Setting it still stores the value in the inherent implementation, so a later
    /// read still gives false.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IIviDriverOperation.QueryInstrumentStatus {
      get {
          lock(Synchronizer.LockObject) {
              CheckDisposed();
              Guid warningGuid = Guid.NewGuid();
              WarningEventArgs warning = new WarningEventArgs(warningGuid, "Query Not Supported in .Net Driver");
              this.SendWarningEvent(warning);
              return (false);
        }
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _iviInherentImpl.QueryInstrumentStatus = value;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IIviDriverOperation.RangeCheck {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return _iviInherentImpl.RangeCheck;
        }
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _iviInherentImpl.RangeCheck = value;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IIviDriverOperation.Simulate {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return _iviInherentImpl.Simulate;
        }
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _iviInherentImpl.Simulate = value;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    string IIviDriverOperation.DriverSetup {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return _iviInherentImpl.DriverSetup;
        }
      }
    }

    /// <summary>
    /// Interchange-check reset and attribute invalidation are plain pass-throughs to the inherent
    /// implementation.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IIviDriverOperation.ResetInterchangeCheck() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _iviInherentImpl.ResetInterchangeCheck();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IIviDriverOperation.InvalidateAllAttributes() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _iviInherentImpl.InvalidateAllAttributes();
      }
    }

    #endregion

    #region IIviDriverUtility Members

    /// <summary>
    /// Always reports code 0 with 'No error' without asking the instrument, in line with the empty
    /// PollInstrumentErrors.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    ErrorQueryResult IIviDriverUtility.ErrorQuery() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return new ErrorQueryResult(0, "No error");
      }
    }

    /// <summary>
    /// In simulation no plug-in self test runs and the result is code 1 with 'Self-Test not run';
    /// otherwise the plug-in result's code and message are copied into the IVI result.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    SelfTestResult IIviDriverUtility.SelfTest() {
        lock (Synchronizer.LockObject) {
            CheckDisposed();
            int code = 1;
            string message = "Self-Test not run";
            if (!Session.InitOptions.SimulationEnabled) {
                PlugIn.SelfTestResult result = _instrument.SelfTest();
                code = result.Code;
                message = result.Message;
            }
            return new SelfTestResult(code, message);
        }
    }

    /// <summary>
    /// Only clears system enable on the plug-in; Reset and ResetWithDefaults turn it back on
    /// through DefaultResetState.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IIviDriverUtility.Disable() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _instrument.SystemEnable = false;
      }
    }

    /// <summary>
    /// Resets the plug-in to its defaults, restores the driver-owned settings, then resets the
    /// pinmap and reloads the file named by the Pinmap option if there is one. A file loaded later
    /// through IPinmap.Load is not reloaded here.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IIviDriverUtility.ResetWithDefaults() {
      lock (Synchronizer.LockObject) {
          CheckDisposed();
          _instrument.ResetWithDefaults();
          DefaultResetState();
          _pinmap.Reset();
          // Whitespace-only names are skipped here as well as empty ones.
          if (!string.IsNullOrWhiteSpace(_pinmapFilename)) {
              _pinmap.Load(_pinmapFilename);
          }
      }
    }

    /// <summary>
    /// Plug-in reset followed by the driver-owned settings; unlike ResetWithDefaults, the pinmap is
    /// left as it is.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IIviDriverUtility.Reset() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _instrument.Reset();
        DefaultResetState();
      }
    }

    /// <summary>
    /// Both Lock overloads carry Lock = false and take no synchronizer lock in the body; they
    /// return the inherent implementation's lock object.
    /// </summary>
    [DriverMethod(Lock = false, SuppressPollInstrumentErrors = true)]
    IIviDriverLock IIviDriverUtility.Lock() {
      CheckDisposed();
      return _iviInherentImpl.Lock();
    }

    [DriverMethod(Lock = false, SuppressPollInstrumentErrors = true)]
    IIviDriverLock IIviDriverUtility.Lock(PrecisionTimeSpan maxTime) {
      CheckDisposed();
      return _iviInherentImpl.Lock(maxTime);
    }

    #endregion

    #region IIviComponentIdentity Members

    /// <summary>
    /// Description, revision and vendor come straight from the inherent implementation with only a
    /// disposal check.
    /// </summary>
    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    string IIviComponentIdentity.Description {
      get {
        CheckDisposed();
        return _iviInherentImpl.Description;
      }
    }

    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    string IIviComponentIdentity.Revision {
      get {
        CheckDisposed();
        return _iviInherentImpl.Revision;
      }
    }

    [DriverProperty(Lock = false, SuppressPollInstrumentErrors = true)]
    string IIviComponentIdentity.Vendor {
      get {
        CheckDisposed();
        return _iviInherentImpl.Vendor;
      }
    }

    #endregion

    /// <summary>
    /// Each of these sub-interface properties returns this driver cast to the interface, so calls
    /// on the returned object land in the explicit implementations further down, each taking the
    /// lock again.
    /// </summary>
    [ DriverProperty( SuppressPollInstrumentErrors = true ) ]
    public IPinmap Pinmap {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IStatic Static {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public ISetup Setup {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IInfo Info {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    /// <summary>
    /// Channels is not the driver itself: the repeated-capability collection stored under the
    /// eDigitalChannel type is looked up and cast, and a collection of another type would make the
    /// cast throw.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IChannelCollection Channels {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return (IChannelCollection)(this.CollectionStyleRepCaps[typeof(eDigitalChannel)]);
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IPin Pin {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IAlarm Alarm {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IInstrument Instrument {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IDynamic Dynamic {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public ITiming Timing {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    /// <summary>
    /// Looked up the same way as Channels, under the eDigitalDebugSignal type.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public IeDigitalDebugSignalCollection DebugSignals {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return (IeDigitalDebugSignalCollection)(this.CollectionStyleRepCaps[typeof(eDigitalDebugSignal)]);
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    public ITrigger Trigger {
      get {
        lock (this.Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    /// <summary>
    /// Info members read from the Info helper created in InitializeIdentification.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    int IInfo.ChannelCount {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _info.ChannelCount;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    int IInfo.ModuleCount {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _info.ModuleCount;
        }
      }
    }

    /// <summary>
    /// No range check is made here; the index goes to the helper unchanged, as in GetModuleInfo.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    ChannelInfo IInfo.GetChannelInfo(int channelIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _info.GetChannelInfo(channelIndex);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    ModuleInfo IInfo.GetModuleInfo(int moduleIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _info.GetModuleInfo(moduleIndex);
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IInfo.IsSimulated {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _info.IsSimulated;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    string IInfo.Family {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _info.Family;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    string IInfo.PlugInVersion {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _info.PlugInVersion;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    string IInfo.PlugInInterfaceVersion {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _info.PlugInInterfaceVersion;
        }
      }
    }

    /// <summary>
    /// Pinmap members forward indices and names to the PinmapImpl helper. Null arrays and strings
    /// are rejected here with ArgumentNullException before the helper is reached; other checks are
    /// left to the helper.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPinmap.Clear(int pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _pinmap.Clear(pinmapIndex);
      }
    }

    /// <summary>
    /// With params, a call with no arguments passes an empty array rather than null, so only an
    /// explicit null reaches the throw.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int[] IPinmap.Expand(params int[] pinmapIndices) {
      int[] entryIndices;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndices) {
          throw new ArgumentNullException("pinmapIndices");
        }
        else {
          entryIndices = _pinmap.Expand(pinmapIndices);
        }
      }
      return entryIndices;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int IPinmap.Find(int initialPinmapIndex, int pinmapIndex, bool includeGroups) {
      int entryIndex;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        entryIndex = _pinmap.Find(initialPinmapIndex, pinmapIndex, includeGroups);
      }
      return entryIndex;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int IPinmap.Find(string name) {
      int entryIndex;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == name) {
          throw new ArgumentNullException("name");
        }
        else {
          entryIndex = _pinmap.Find(name);
        }
      }
      return entryIndex;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int IPinmap.GetChannelIndex(int pinmapIndex) {
      int channelIndex;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        channelIndex = _pinmap.GetChannelIndex(pinmapIndex);
      }
      return channelIndex;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int[] IPinmap.GetGroup(int pinmapIndex) {
      int[] groupPinmapIndices;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        groupPinmapIndices = _pinmap.GetGroup(pinmapIndex);
      }
      return groupPinmapIndices;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    string IPinmap.GetName(int pinmapIndex) {
      string name;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        name = _pinmap.GetName(pinmapIndex);
      }
      return name;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int IPinmap.GetValue(int pinmapIndex) {
      int value;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        value = _pinmap.GetValue(pinmapIndex);
      }
      return value;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    PinmapEntryType IPinmap.GetEntryType(int pinmapIndex) {
      PinmapEntryType entryType;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        entryType = _pinmap.GetEntryType(pinmapIndex);
      }
      return entryType;
    }

    /// <summary>
    /// Loads through the helper; ResetWithDefaults reloads only the file named in the Pinmap
    /// option, not one loaded through this call.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPinmap.Load(string filename) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == filename) {
          throw new ArgumentNullException("filename");
        }
        else {
          _pinmap.Load(filename);
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPinmap.Reset() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _pinmap.Reset();
      }
    }

    /// <summary>
    /// pins is checked before name, so a call with both null reports pins.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPinmap.Set(int pinmapIndex, string name, params int[] pins) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pins) {
          throw new ArgumentNullException("pins");
        }
        else if (null == name) {
          throw new ArgumentNullException("name");
        }
        else {
          _pinmap.Set(pinmapIndex, name, pins);
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPinmap.Save(string filename) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == filename) {
          throw new ArgumentNullException("filename");
        }
        else {
          _pinmap.Save(filename);
        }
      }
    }

    /// <summary>
    /// Not marked to suppress error polling and polls explicitly after the helper call, which with
    /// the empty override does nothing. Only name is checked; slot, socket and channel go to the
    /// helper unchecked.
    /// </summary>
    [DriverMethod]
    void IPinmap.SetByLocation(int pinmapIndex, string name, int slot, int socket, int channelOnModule) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == name) {
          throw new ArgumentNullException("name");
        }
        _pinmap.SetByLocation(pinmapIndex, name, slot, socket, channelOnModule);
        this.PollInstrumentErrors();
      }
    }

    /// <summary>
    /// Setup members forward to the Setup helper built in InitNode; filename arguments are checked
    /// for null first.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ISetup.Apply() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _setup.Apply();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ISetup.Deserialize(string filename) {
        lock (Synchronizer.LockObject) {
            CheckDisposed();
            if (null == filename) {
                throw new ArgumentNullException("filename");
            }
            else {
                _setup.Deserialize(filename);
            }
        }
    }

    /// <summary>
    /// The same helper call InitNode makes for the DisableState option; LoadResetState below
    /// matches the ResetState option likewise.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ISetup.LoadDisableState(string filename) {
      lock (Synchronizer.LockObject) {
          CheckDisposed();
          if(null == filename) {
              throw new ArgumentNullException("filename");
          }
          _setup.LoadDisableState(filename);
        }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ISetup.LoadResetState(string filename) {
      lock (Synchronizer.LockObject) {
          CheckDisposed();
          if(null == filename) {
              throw new ArgumentNullException("filename");
          }
          _setup.LoadResetState(filename);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ISetup.Serialize(string filename) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == filename) {
          throw new ArgumentNullException("filename");
        }
        else {
          _setup.Serialize(filename);
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ISetup.Sync() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _setup.Sync();
      }
    }

    /// <summary>
    /// Static members forward to the StaticPattern helper built in InitNode; results, failing pins
    /// and captured data are read back from it under the lock.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    PinResult IStatic.FetchPinResult(int pinmapIndex) {
      PinResult pinResult;
      lock (Synchronizer.LockObject) {
         CheckDisposed();
         pinResult = _staticPattern.FetchPinResult(pinmapIndex);
      }
      return pinResult;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    Result IStatic.FetchResult() {
      Result result;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        result = _staticPattern.FetchResult();
      }
      return result;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int[] IStatic.FetchFailingPins() {
      int[] failingPins;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        failingPins = _staticPattern.FetchFailingPins();
      }
      return failingPins;
    }

    /// <summary>
    /// Pattern and Readback return this driver, so chained pattern calls come back through the
    /// IStaticPattern wrappers below.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    IStaticPattern IStatic.Pattern {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    /// <summary>
    /// Delay goes through the StaticPattern helper, whereas DefaultResetState writes the plug-in's
    /// static delay directly.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    PrecisionTimeSpan IStatic.Delay {
      get {
        PrecisionTimeSpan delay;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          delay = _staticPattern.Delay;
        }
        return delay;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _staticPattern.Delay = value;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    IStaticReadback IStatic.Readback {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int IStatic.FetchCapturedData(int pinmapIndex) {
      int capturedData;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        capturedData = _staticPattern.FetchCapturedData(pinmapIndex);
      }
      return capturedData;
    }

    /// <summary>
    /// The byte overload checks value for null; the uint and ulong overloads take value types and
    /// need no check.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IStaticPattern IStaticPattern.SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, params byte[] value) {
      IStaticPattern pattern;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == value) {
          throw new ArgumentNullException("value");
        }
        else {
          pattern = _staticPattern.SetGroupOpcode(opcode, pinmapIndex, value);
        }
      }
      return pattern;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IStaticPattern IStaticPattern.SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, uint value) {
      IStaticPattern pattern;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        pattern = _staticPattern.SetGroupOpcode(opcode, pinmapIndex, value);
      }
      return pattern;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IStaticPattern IStaticPattern.SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, ulong value) {
      IStaticPattern pattern;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        pattern = _staticPattern.SetGroupOpcode(opcode, pinmapIndex, value);
      }
      return pattern;
    }

    /// <summary>
    /// Sets one opcode on each listed pinmap index and returns the pattern interface so calls can
    /// be chained.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IStaticPattern IStaticPattern.SetPinOpcode(PinOpcode opcode, params int[] pinmapIndex) {
      IStaticPattern pattern;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
          throw new ArgumentNullException("pinmapIndex");
        }
        else {
          pattern = _staticPattern.SetPinOpcode(opcode, pinmapIndex);
        }
      }
      return pattern;
    }

    /// <summary>
    /// Runs the static pattern under the lock and returns the helper's result.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    Result IStaticPattern.Run() {
      Result result;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        result = _staticPattern.Run();
      }
      return result;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    PinOpcode IStaticReadback.FetchPinOpcode(int pinmapIndex) {
      PinOpcode opcode;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        opcode = _staticPattern.FetchPinOpcode(pinmapIndex);
      }
      return opcode;
    }

    /// <summary>
    /// Shape of a plug-in setter that puts one opcode on a set of channels; SetGroupOpcodeHelper
    /// calls it once per group member, so each caller passes its own setter.
    /// </summary>
    internal delegate void SetChannelOpcodeDelegate(PlugIn.PinOpcode opcode, params PlugIn.Channel[] channels);

    /// <summary>
    /// Raises the IVI Warning event with a fresh GUID per call; internal, so other classes in the
    /// assembly can raise it.
    /// </summary>
    internal void SendWarning(string message) {
        Guid guid = Guid.NewGuid();
        WarningEventArgs ea = new WarningEventArgs(guid, message);
        SendWarningEvent(ea);
    }

    /// <summary>
    /// Decodes a little-endian bit value onto the members of a group. The opcode picks a pair: IG
    /// maps 0 to Low and 1 to High, MG 0 to Mask and 1 to Unmask, OG 0 to Off and 1 to On; any
    /// other opcode leaves both entries at the enum's default. Member i takes bit i%8 of byte i/8.
    /// </summary>
    internal void SetGroupOpcodeHelper(SetChannelOpcodeDelegate setChannelOpcodeHandler, GroupOpcode opcode, int pinmapIndex, params byte[] value) {
       PlugIn.PinOpcode[] pidOpcodes = new PlugIn.PinOpcode[2];
       switch (opcode) {
          case GroupOpcode.IG:
             pidOpcodes[0] = PlugIn.PinOpcode.Low;
             pidOpcodes[1] = PlugIn.PinOpcode.High;
             break;
          case GroupOpcode.MG:
             pidOpcodes[0] = PlugIn.PinOpcode.Mask;
             pidOpcodes[1] = PlugIn.PinOpcode.Unmask;
             break;
          case GroupOpcode.OG:
             pidOpcodes[0] = PlugIn.PinOpcode.Off;
             pidOpcodes[1] = PlugIn.PinOpcode.On;
             break;
       }
       // Expand gives the group's member indices in order; their count sets how many bits are
       // used.
       var groupIndices = _pinmap.Expand(new int[] { pinmapIndex });
       // Example: a 10-member group with value {0x05} gives numBits = min(10, 8) = 8; bits 0 and 2
       // are set, so members 0 and 2 get the second opcode and 1 and 3 to 7 the first. A 3-member
       // group with two bytes gives numBits 3, and the other 13 bits are ignored.
       var numBits = Math.Min(groupIndices.Length, value.Length * 8);
       for (int i = 0; i < numBits; i++) {
          var index = i / 8;
          var bit = i % 8;
          PlugIn.PinOpcode pidOpcode;
          // Tests one bit: byte 0 bit 0 drives the first member, byte 1 bit 0 the ninth.
          if ((value[index] & (1 << bit)) == 0) {
             pidOpcode = pidOpcodes[0];
          }
          else {
             pidOpcode = pidOpcodes[1];
          }
          // FetchEntry with false gives the channels behind one entry, which go to the caller's
          // setter with the chosen opcode.
          var pidChannels = _pinmap.FetchEntry(groupIndices[i], false);
          setChannelOpcodeHandler(pidOpcode, pidChannels);
       }
       // Members beyond the supplied bits get the 0-bit opcode, so in the 10-member example
       // members 8 and 9 receive it; an empty value array sends it to every member.
       for (int i = numBits; i < groupIndices.Length; i++) {
          var pidChannels = _pinmap.FetchEntry(groupIndices[i], false);
          setChannelOpcodeHandler(pidOpcodes[0], pidChannels);
       }
    }

    /// <summary>
    /// Splits the 64-bit value into 8 bytes, least significant first, and reuses the byte overload.
    /// For example 0x102 becomes {0x02, 0x01, 0, 0, 0, 0, 0, 0}, setting the 1-bit opcode on
    /// members 1 and 8; members past 63 get the 0-bit opcode.
    /// </summary>
    internal void SetGroupOpcodeHelper(SetChannelOpcodeDelegate setChannelOpcodeHandler, GroupOpcode opcode, int pinmapIndex, ulong value) {
       var sizeofValue = 8;
       byte[] dutValue = new byte[sizeofValue];
       for (int i = 0; i < sizeofValue; i++) {
          dutValue[i] = (byte)((value >> (i * 8)) & 0xff);
       }
       SetGroupOpcodeHelper(setChannelOpcodeHandler, opcode, pinmapIndex, dutValue);
    }

    /// <summary>
    /// Same as the ulong overload with 4 bytes: 0x01020304 becomes {0x04, 0x03, 0x02, 0x01}, so at
    /// most 32 members follow the value and the rest get the 0-bit opcode.
    /// </summary>
    internal void SetGroupOpcodeHelper(SetChannelOpcodeDelegate setChannelOpcodeHandler, GroupOpcode opcode, int pinmapIndex, uint value) {
       var sizeofValue = 4;
       byte[] dutValue = new byte[sizeofValue];
       for (int i = 0; i < sizeofValue; i++) {
          dutValue[i] = (byte)((value >> (i * 8)) & 0xff);
       }
       SetGroupOpcodeHelper(setChannelOpcodeHandler, opcode, pinmapIndex, dutValue);
    }

    /// <summary>
    /// Pin members forward relay, mode, format, freerun and edge-set settings to the Pin helper
    /// built in InitNode. Setters take one or more pinmap indices and reject only a null array;
    /// getters take a single index.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPin.SetDigitalConnect(RelayState relayState, params int[] pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
            throw new ArgumentNullException("pinmapIndex");
        } 
        _pin.SetDigitalConnect(relayState, pinmapIndex);
      }
    }


    [DriverMethod(SuppressPollInstrumentErrors = true)]
    RelayState IPin.GetDigitalConnect(int pinmapIndex) {
      RelayState relayState;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        relayState = _pin.GetDigitalConnect(pinmapIndex);
      }
      return relayState;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPin.SetHybridConnect(RelayState relayState, params int[] pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
            throw new ArgumentNullException("pinmapIndex");
        } 
        _pin.SetHybridConnect(relayState, pinmapIndex);
      }
    }


    [DriverMethod(SuppressPollInstrumentErrors = true)]
    RelayState IPin.GetHybridConnect(int pinmapIndex) {
      RelayState relayState;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        relayState = _pin.GetHybridConnect(pinmapIndex);
      }
      return relayState;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPin.SetChannelMode(ChannelMode channelMode, params int[] pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
            throw new ArgumentNullException("pinmapIndex");
        } 
        _pin.SetChannelMode(channelMode, pinmapIndex);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    ChannelMode IPin.GetChannelMode(int pinmapIndex) {
      ChannelMode channelMode;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        channelMode = _pin.GetChannelMode(pinmapIndex);
      }
      return channelMode;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPin.SetFormat(Format format, params int[] pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
            throw new ArgumentNullException("pinmapIndex");
        } 
        _pin.SetFormat(format, pinmapIndex);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    Format IPin.GetFormat(int pinmapIndex) {
      Format format;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        format = _pin.GetFormat(pinmapIndex);
      }
      return format;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPin.SetFreerun(bool freerun, params int[] pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
            throw new ArgumentNullException("pinmapIndex");
        } 
        _pin.SetFreerun(freerun, pinmapIndex);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    bool IPin.GetFreerun(int pinmapIndex) {
      bool freerun;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        freerun = _pin.GetFreerun(pinmapIndex);
      }
      return freerun;
    }

    /// <summary>
    /// The edge-set number and the index go to the helper unchecked, in both the getter and the
    /// setter below.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int IPin.GetEdgeSet(int pinmapIndex) {
      int edgeSet;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        edgeSet = _pin.GetEdgeSet(pinmapIndex);
      }
      return edgeSet;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IPin.SetEdgeSet(int edgeSet, params int[] pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
            throw new ArgumentNullException("pinmapIndex");
        } 
        _pin.SetEdgeSet(edgeSet, pinmapIndex);
      }
    }

    /// <summary>
    /// Report-only mode is read and written directly on the plug-in's Alarm object, with no helper
    /// in between.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IAlarm.OverCurrentReportOnly {
      get {
        bool reportOnly;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          reportOnly = _instrument.Alarm.OverCurrentReportOnly;
        }
        return reportOnly;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _instrument.Alarm.OverCurrentReportOnly = value;
        }
      }
    }

    /// <summary>
    /// Private store for IAlarm.Handler subscribers; only IAlarm.Simulate raises it.
    /// </summary>
    private event EventHandler<AlarmEventArgs> _alarmHandler;

    /// <summary>
    /// Adding or removing a handler polls for errors afterwards, which with the empty override does
    /// nothing.
    /// </summary>
    [DriverEvent]
    event EventHandler<AlarmEventArgs> IAlarm.Handler {
      add {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _alarmHandler += value;
          this.PollInstrumentErrors();
        }
      }
      remove {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _alarmHandler -= value;
          this.PollInstrumentErrors();
        }
      }
    }

    /// <summary>
    /// Raises the alarm event with the given type, source and index, without touching the
    /// instrument. Handlers run on the caller's thread while the driver lock is held, so other
    /// threads entering the driver wait until they return; with no subscribers nothing happens.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IAlarm.Simulate(AlarmType type, AlarmSource source, int sourceIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();

        if (_alarmHandler != null) {
          _alarmHandler(this, new AlarmEventArgs(type, source, sourceIndex));
        }
      }
    }

    /// <summary>
    /// System enable is read and written directly on the plug-in; Disable and DefaultResetState
    /// write the same property.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IInstrument.SystemEnable {
      get {
        bool systemEnabled;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          systemEnabled = _instrument.SystemEnable;
        }
        return systemEnabled;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _instrument.SystemEnable = value;
        }
      }
    }

    /// <summary>
    /// Dynamic result queries take a result index and forward to the DynamicPatternSet helper; no
    /// range check is made here.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int[] IDynamic.FetchFailingPins(int resultIndex) {
      int[] failingPins;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        failingPins = _dynamicPatternSet.FetchFailingPins(resultIndex);
      }
      return failingPins;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    DynamicPatternResult IDynamic.FetchPatternResult(int resultIndex) {
      DynamicPatternResult patternResult;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        patternResult = _dynamicPatternSet.FetchPatternResult(resultIndex);
      }
      return patternResult;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    PinResult IDynamic.FetchPinResult(int resultIndex, int pinmapIndex) {
      PinResult pinResult;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        pinResult = _dynamicPatternSet.FetchPinResult(resultIndex, pinmapIndex);
      }
      return pinResult;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    DynamicPatternSetResult IDynamic.FetchResult() {
      DynamicPatternSetResult patternSetResult;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        patternSetResult = _dynamicPatternSet.FetchResult();
      }
      return patternSetResult;
    }

    /// <summary>
    /// Starts pattern loading on the pattern set with the initialize flag unchanged; EndLoad below
    /// ends it.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamic.BeginLoad(bool initialize) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
         _dynamicPatternSet.BeginLoad(initialize);
      }
    }

    /// <summary>
    /// Timeout, loop expansion and timeout behavior are stored through the pattern set, not on the
    /// plug-in directly.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    PrecisionTimeSpan IDynamic.Timeout {
      get {
        PrecisionTimeSpan timeout;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          timeout = _dynamicPatternSet.Timeout;
        }
        return timeout;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _dynamicPatternSet.Timeout = value;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IDynamic.ExpandLoops {
      get {
        bool expandLoops;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          expandLoops = _dynamicPatternSet.ExpandLoops;
        }
        return expandLoops;
      }
      set {
          lock (Synchronizer.LockObject) {
            CheckDisposed();
            _dynamicPatternSet.ExpandLoops = value;
            }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamic.EndLoad() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
         _dynamicPatternSet.EndLoad();
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    DynamicTimeoutBehavior IDynamic.TimeoutBehavior {
      get {
        DynamicTimeoutBehavior timeoutBehavior;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          timeoutBehavior = _dynamicPatternSet.TimeoutBehavior;
        }
        return timeoutBehavior;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _dynamicPatternSet.TimeoutBehavior = value;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamic.Pattern {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    IDynamicReadback IDynamic.Readback {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    /// <summary>
    /// The driver lock is held until the pattern set's Run returns, so other threads entering the
    /// driver wait for the whole run.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    DynamicPatternSetResult IDynamic.Run() {
      DynamicPatternSetResult patternSetResult;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        patternSetResult = _dynamicPatternSet.Run();
      }
      return patternSetResult;
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    IDynamicExecution IDynamic.Execution {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int IDynamic.FetchCapturedData(int resultIndex, int pinmapIndex) {
      int capturedData;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        capturedData = _dynamicPatternSet.FetchCapturedData(resultIndex, pinmapIndex);
      }
      return capturedData;
    }

    /// <summary>
    /// Read-only here; SetPatternControllerSoftwareFlag below is the only way to set it through
    /// this class.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    bool IDynamic.PatternControllerSoftwareFlag {
      get {
        bool patternControllerSoftwareFlag;
        lock (Synchronizer.LockObject) {
           CheckDisposed();
           patternControllerSoftwareFlag = _dynamicPatternSet.PatternControllerSoftwareFlag;
        }
        return patternControllerSoftwareFlag;
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamic.SetPatternControllerSoftwareFlag() {
       lock (Synchronizer.LockObject) {
          CheckDisposed();
          _dynamicPatternSet.SetPatternControllerSoftwareFlag();
       }
    }

    /// <summary>
    /// Pipeline depth is read and written through the pattern set, unchecked here.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    int IDynamic.PassFailPipeline {
      get {
        int instrumentValue;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          instrumentValue = _dynamicPatternSet.PassFailPipeline;
        }
        return instrumentValue;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _dynamicPatternSet.PassFailPipeline = value;
        }
      }
    }

    /// <summary>
    /// MaxPatterns and MaxResults are not marked to suppress polling and poll explicitly inside the
    /// lock, at no cost with the empty override.
    /// </summary>
    [DriverProperty]
    int IDynamic.MaxPatterns {
      get {
        int maxPatterns;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          maxPatterns = _dynamicPatternSet.MaxPatterns;
          PollInstrumentErrors();
        }
        return maxPatterns;
      }
    }

    [DriverProperty]
    int IDynamic.MaxResults {
      get {
        int maxResults;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          maxResults = _dynamicPatternSet.MaxResults;
          PollInstrumentErrors();
        }
        return maxResults;
      }
    }

    /// <summary>
    /// Subscribers are added to the pattern set's own IDynamic event rather than to a field here,
    /// so the pattern set decides when NotifyHost fires.
    /// </summary>
    [DriverEvent]
    event EventHandler<eDigitalNotifyHostEventArgs> IDynamic.NotifyHost {
      add {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          ((IDynamic)_dynamicPatternSet).NotifyHost += value;
          PollInstrumentErrors();
        }
      }
      remove {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          ((IDynamic)_dynamicPatternSet).NotifyHost -= value;
          PollInstrumentErrors();
        }
      }
    }

    /// <summary>
    /// Control and modifier members forward to the pattern set and return its IDynamicPattern
    /// result for chaining; no argument is checked here.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Repeat(int count, ControlCondition condition) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Repeat(count, condition);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Repeat(int count) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Repeat(count);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Repeat(ControlCondition condition) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Repeat(condition);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Repeat() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Repeat();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Loop(int count) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Loop(count);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Loop() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Loop();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Halt() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Halt();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.Halt(ControlCondition condition) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.Halt(condition);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.EndLoop() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.EndLoop();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternControl.EndLoop(ControlCondition condition) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.EndLoop(condition);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternModifiers.SetTimingSet(int index) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.SetTimingSet(index);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternModifiers.SetResultsCapture(bool capture) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.SetResultsCapture(capture);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternModifiers.GenerateTrigger(TriggerLines trigger) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.GenerateTrigger(trigger);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPatternModifiers.NotifyHost() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.NotifyHost();
      }
    }

    /// <summary>
    /// The only modifier not marked to suppress polling; it keeps the pattern set's result, polls,
    /// then returns it.
    /// </summary>
    [DriverMethod]
    IDynamicPattern IDynamicPatternModifiers.SetCpp(int cpp) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        IDynamicPattern result = _dynamicPatternSet.SetCpp(cpp);
        PollInstrumentErrors();
        return result;
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamicPattern.End() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _dynamicPatternSet.End();
      }
    }

    /// <summary>
    /// Control and Modifiers come from the pattern set, unlike the other sub-interface properties
    /// here, which return this driver.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    IDynamicPatternControl IDynamicPattern.Control {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _dynamicPatternSet.Control;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    IDynamicPatternModifiers IDynamicPattern.Modifiers {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return _dynamicPatternSet.Modifiers;
        }
      }
    }

    /// <summary>
    /// Both End overloads close the current pattern on the pattern set, one with a test instruction
    /// attached.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamicPattern.End(TestInstruction test) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _dynamicPatternSet.End(test);
      }
    }

    /// <summary>
    /// The byte overload rejects a null value; the uint and ulong overloads pass their value on
    /// directly.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPattern.SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, params byte[] value) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == value) {
          throw new ArgumentNullException("value");
        }
        else {
          return _dynamicPatternSet.SetGroupOpcode(opcode, pinmapIndex, value);
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPattern.SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, uint value) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.SetGroupOpcode(opcode, pinmapIndex, value);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPattern.SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, ulong value) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        return _dynamicPatternSet.SetGroupOpcode(opcode, pinmapIndex, value);
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    IDynamicPattern IDynamicPattern.SetPinOpcode(PinOpcode opcode, params int[] pinmapIndex) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == pinmapIndex) {
          throw new ArgumentNullException("pinmapIndex");
        }
        else {
          return _dynamicPatternSet.SetPinOpcode(opcode, pinmapIndex);
        }
      }
    }

    /// <summary>
    /// Readback members take a pattern index, not a result index, and return what the pattern set
    /// stored for that pattern.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    PinOpcode IDynamicReadback.FetchPinOpcode(int patternIndex, int pinmapIndex) {
      PinOpcode pinOpcode;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        pinOpcode = _dynamicPatternSet.FetchPinOpcode(patternIndex, pinmapIndex);
      }
      return pinOpcode;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    DynamicPatternControl IDynamicReadback.FetchPatternControl(int patternIndex) {
      DynamicPatternControl control;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        control = _dynamicPatternSet.FetchPatternControl(patternIndex);
      }
      return control;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    DynamicPatternModifiers IDynamicReadback.FetchPatternModifiers(int patternIndex) {
      DynamicPatternModifiers modifiers;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        modifiers = _dynamicPatternSet.FetchPatternModifiers(patternIndex);
      }
      return modifiers;
    }

    /// <summary>
    /// Timing members forward to the Timing helper built in InitNode.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int ITiming.CreateEdgeSet() {
      int index;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        index = _timing.CreateEdgeSet();
      }
      return index;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    int ITiming.GetDefaultEdgeSet() {
      int index;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        index = _timing.GetDefaultEdgeSet();
      }
      return index;
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    PrecisionTimeSpan ITiming.Resolution {
      get {
        PrecisionTimeSpan value;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          value = _timing.Resolution;
        }
        return value;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _timing.Resolution = value;
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    ITimingSet ITiming.GetTimingSet(int timingSetIndex) {
      ITimingSet set;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        set = _timing.GetTimingSet(timingSetIndex);
      }
      return set;
    }

    /// <summary>
    /// Returns this driver, while the ITimingAlignment members below forward to the helper's own
    /// Alignment object.
    /// </summary>
    [DriverProperty(SuppressPollInstrumentErrors = true)]
    ITimingAlignment ITiming.Alignment {
      get {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          return this;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    int ITiming.MaxTimingSets {
      get {
        int value;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          value = _timing.MaxTimingSets;
        }
        return value;
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    ClockReference ITiming.ClockReference {
      get {
        ClockReference value;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          value = _timing.ClockReference;
        }
        return value;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _timing.ClockReference = value;
        }
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    ClockEdgeSelect ITiming.ExternalClockEdge {
      get {
        ClockEdgeSelect value;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          value = _timing.ExternalClockEdge;
        }
        return value;
      }
      set {
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          _timing.ExternalClockEdge = value;
        }
      }
    }

    /// <summary>
    /// Sets reference and edge in one helper call, instead of the two separate properties above.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ITiming.ConfigureClockReference(ClockReference reference, ClockEdgeSelect edge) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _timing.ConfigureClockReference(reference, edge);
      }
    }

    /// <summary>
    /// Starts execution through the pattern set; WaitForCompletion, Stop and IsRunning below work
    /// on that run.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamicExecution.Initiate() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _dynamicPatternSet.Initiate();
      }
    }

    /// <summary>
    /// The driver lock is held for the whole wait, so a Stop or IsRunning call from another thread
    /// blocks until this returns.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamicExecution.WaitForCompletion()
    {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
         
        _dynamicPatternSet.WaitForCompletion();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void IDynamicExecution.Stop()
    {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _dynamicPatternSet.Stop();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    bool IDynamicExecution.IsRunning()
    {
      bool isRunning;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        isRunning = _dynamicPatternSet.IsRunning();
      }
      return isRunning;
    }

    /// <summary>
    /// Alignment runs and reports status through the timing helper's Alignment object.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ITimingAlignment.Execute() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _timing.Alignment.Execute();       
      }
    }

    [DriverProperty(SuppressPollInstrumentErrors = true)]
    AlignmentStatus ITimingAlignment.Status {
      get {
        AlignmentStatus status;
        lock (Synchronizer.LockObject) {
          CheckDisposed();
          status = _timing.Alignment.Status;       
        }
        return status;
      }
    }

    /// <summary>
    /// Both file members reject only a null name; the name goes to the alignment object unchanged.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ITimingAlignment.WriteFile(string fileName) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == fileName) {
          throw new ArgumentNullException("fileName");
        }
        else {
          _timing.Alignment.WriteFile(fileName);
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ITimingAlignment.ReadFile(string fileName) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == fileName) {
          throw new ArgumentNullException("fileName");
        }
        else {
          _timing.Alignment.ReadFile(fileName);
        }
      }
    }

    /// <summary>
    /// Trigger routing goes straight to the plug-in instrument; source and sink names are only
    /// checked for null and otherwise passed on as given.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ITrigger.SetSource(TriggerLines line, string source) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == source) {
          throw new ArgumentNullException("source");
        }
        else {
          _instrument.SetTriggerSource(line, source);
        }
      }
    }

    /// <summary>
    /// Sends a software trigger through the plug-in with no argument checks.
    /// </summary>
    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ITrigger.SendSoftwareTrigger() {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        _instrument.GenerateSoftwareTrigger();
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    string ITrigger.GetSource(TriggerLines line) {
      string source;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        source = _instrument.GetTriggerSource(line);
      }
      return source;
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    void ITrigger.SetSink(TriggerLines line, string sink) {
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        if (null == sink) {
          throw new ArgumentNullException("sink");
        }
        else {
          _instrument.SetTriggerSink(line, sink);
        }
      }
    }

    [DriverMethod(SuppressPollInstrumentErrors = true)]
    string ITrigger.GetSink(TriggerLines line) {
      string sink;
      lock (Synchronizer.LockObject) {
        CheckDisposed();
        sink = _instrument.GetTriggerSink(line);
      }
      return sink;
    }

    #endregion

  }
}
