/*
 * Presents two hardware modules, a 6020a and a 9100, as one driver object whose subsystem
 * properties all return this same instance typed as a narrower interface. Setup options only store
 * resource names and worker settings in fields. InitializeIdentification opens one session per
 * module whose name is set, and InitNode sets up the 9100 message-checking worker when that
 * session exists. Hardware members take the shared driver lock, check for disposal, fetch the
 * matching session through Get6020aSession or Get9100Session, and forward the call, so calls from
 * different threads run one at a time. CloseIO stops the worker, ends both sessions and clears the
 * names.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    #region Using Directives

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Threading;

    using ZennoVex.Nimbus;

    using Ivi.Driver;
	
	#endregion

	/// <summary>
	/// One object implements every subsystem interface, and the subsystem properties hand out this
	/// instance as that interface. The 6020a session backs the dewar interface emulator and the
	/// 6020a low-level members. The 9100 session backs the IMU, encryptor/decryptor, GsKw SDLC,
	/// discrete, test-control and 9100 low-level members.
	/// </summary>
	[DriverMetadataAttribute(NimbusDriverSubsystem.Instrument)]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", 
		Justification="Done so by code generator")]
	public sealed class GuidedElectronicsUnit : Driver, IGuidedElectronicsUnit, IIviDriverIdentity, IIviDriverOperation, IIviDriverUtility, IGuidedElectronicsUnitDiscrete, 
		IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator, 
		IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA, 
		IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS, 
		IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT, 
		IGuidedElectronicsUnitGsKwSyncronousDataLinkControl, 
		IGuidedElectronicsUnitInertialMeasurementUnitEmulator, 
		IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator, 
		IGuidedElectronicsUnitLowLevel, 
		IGuidedElectronicsUnitLowLevelHSSub6020a, 
		IGuidedElectronicsUnitLowLevelHSSub9100, 
		IGuidedElectronicsUnitTestControl, 
		System.IDisposable
	{
        /// <summary>
        /// Both fields are null until InitializeIdentification opens the sessions, and null again
        /// after CloseIO. Members that need a session read it through Get6020aSession or
        /// Get9100Session; only the reset methods and CloseIO test for null directly.
        /// </summary>
        private HardwareSession6020a _hardwareSession6020a = null;
        /// <summary>
        /// The 9100 session also carries the messageChecker background worker. InitNode configures
        /// that worker, and CloseIO cancels it, waits for it and disposes it before this reference
        /// is dropped.
        /// </summary>
        private HardwareSession9100 _hardwareSession9100 = null;
        /// <summary>
        /// This value is captured from the constructor's reset argument. Both sessions are opened
        /// with it.
        /// </summary>
        private readonly bool _hardwareSessionReset;

        #region Construction

        /// <summary>
        /// Passes empty options, so the 6020a is opened on resourceName and no 9100 session is
        /// created.
        /// </summary>
        public GuidedElectronicsUnit(string resourceName, bool idQuery, bool reset)
            : this(resourceName, idQuery, reset, string.Empty)
        {
            // By the time this body runs, the chained constructor has already stored the same flag
            // and run Initialize. Sessions opened during that call therefore saw the value set
            // there, not this second assignment.
            _hardwareSessionReset = reset;
        }

		/// <summary>
		/// These defaults are overwritten by the PollingInterval and MessageBufferSize setup
		/// options. Field initializers run before any constructor body, so the defaults are in
		/// place before options are processed.
		/// </summary>
		private int PollingInterval = 100;
		/// <summary>
		/// 10485760 = 10 × 1024 × 1024. The MessageBufferSize option can lower this, but never
		/// below 1024.
		/// </summary>
		private int MessageBufferSize = 10485760; // 10 megabytes
		/// <summary>
		/// Both names stay empty until set by the HSSub6020a and HSSub9100 setup options. The 6020a
		/// name can also come from the resource descriptor.
		/// </summary>
		private string _hsSub6020aResourceName = string.Empty;
		/// <summary>
		/// Unlike the 6020a name, this one has no fallback, so only the HSSub9100 option can make a
		/// 9100 session exist. CloseIO sets it back to empty.
		/// </summary>
		private string _hsSub9100ResourceName = string.Empty;

        /// <summary>
        /// Passes LockType.None and an empty access key. The options string goes to Initialize
        /// unchanged.
        /// </summary>
        public GuidedElectronicsUnit(string resourceName, bool idQuery, bool reset, string options)
        {
            // The start entry is written before the try, and the finally block writes the end
            // entry even when Initialize throws, so a failed construction still logs both entries.
            CallLoggingHelper.FunctionStart(GetType(), "ctor", "resourceName", resourceName, "idQuery",idQuery, "reset", 
                reset, "options", options);
            try
            {
                // The reset flag is assigned before Initialize, so it is already in place if
                // sessions are opened during initialization.
                _hardwareSessionReset = reset;
                // The timeout and the two numeric arguments are the same literals as in the
                // lockType overload; only the lock type and access key differ between the two
                // calls.
                Initialize(resourceName, idQuery, reset, options, LockType.None, String.Empty, IOConstants.DefaultTimeout, 
                    2000, 5000);
            }
            finally
            {
                // GetType() is evaluated again here. Because the class is sealed, it names
                // GuidedElectronicsUnit in both log calls.
                CallLoggingHelper.FunctionEnd(GetType(), "ctor");
            }
        }

        /// <summary>
        /// Same as the options overload, but with a caller-supplied lockType and accessKey.
        /// </summary>
        public GuidedElectronicsUnit(string resourceName, bool idQuery, bool reset, LockType lockType, 
            string accessKey, string options)
        {
            // This overload makes no CallLoggingHelper calls, so construction through it leaves no
            // start or end entry. The reset flag is still stored before Initialize, as in the
            // options overload.
            _hardwareSessionReset = reset;
            Initialize(resourceName, idQuery, reset, options, lockType, accessKey, IOConstants.DefaultTimeout, 2000, 
                5000);
        }

        #endregion

        #region Cleanup Methods

        /// <summary>
        /// Nothing is freed here; the hardware sessions are released in CloseIO.
        /// </summary>
        protected override void CleanupUnmanagedResources()
        {
			
		}

        #endregion

		#region Initialization, Close, Clear Methods

        /// <summary>
        /// No I/O is opened here; the sessions are created in InitializeIdentification.
        /// </summary>
        protected override void InitializeIO()
        {
			
		}

        /// <summary>
        /// Order matters here: the 6020a is released first, then the 9100 worker is stopped, and
        /// only then is the 9100 session ended. If ending the 6020a session throws, none of the
        /// 9100 steps below run and the 9100 fields keep their values.
        /// </summary>
        internal override void CloseIO()
        {
			// This call is made whether or not a 6020a session was opened. Clearing the name
			// afterwards lets InitializeIdentification fall back to the session resource
			// descriptor on the next initialization.
			HardwareSessionFactory.EndHardwareSession(this, _hsSub6020aResourceName);
			// Once these fields are null, every member that goes through Get6020aSession or
			// Get9100Session throws InvalidOperationException.
			_hardwareSession6020a = null;
			// After this, the IsNullOrWhiteSpace test in InitializeIdentification is true again,
			// so a later open uses the session resource descriptor unless an HSSub6020a option
			// sets the name first.
			_hsSub6020aResourceName = string.Empty;

			// The message checker belongs to the 9100 session. With no 9100 session there is
			// nothing to cancel or dispose.
			if (_hardwareSession9100 != null)
			{
				// The worker is stopped before the 9100 session is ended, so it never polls a
				// session that is already gone.
				_hardwareSession9100.messageChecker.CancelAsync();
				// CancelAsync only asks the worker to stop. This loop waits until the worker has
				// really returned before it is disposed and the session is ended. There is no
				// timeout, so Close blocks for as long as the worker takes to notice the
				// cancellation.
				while (_hardwareSession9100.messageChecker.IsBusy)
				{
					// The 1 ms sleep keeps the wait from spinning a core at full speed. IsBusy is
					// read again on each pass, so the loop ends on the first check after the
					// worker returns.
					Thread.Sleep(1);
				}
				// Disposed only once IsBusy is false, so the worker object is never torn down
				// while its work method is still running.
				_hardwareSession9100.messageChecker.Dispose();
			}

			// Called whether or not a 9100 session was opened, in the same way as the 6020a call
			// above. When no HSSub9100 option was given, the name passed here is empty.
			HardwareSessionFactory.EndHardwareSession(this, _hsSub9100ResourceName);
			// From here on, every 9100-backed member fails in Get9100Session, and InitNode skips
			// worker setup until a new session is assigned.
			_hardwareSession9100 = null;
			// Cleared so that a later InitializeIdentification opens a 9100 session only if the
			// HSSub9100 option sets the name again.
			_hsSub9100ResourceName = string.Empty;
		}

        /// <summary>
        /// Neither hardware session nor the 9100 worker is touched when I/O is cleared.
        /// </summary>
        protected override void ClearIO()
        {
			
		}

		/// <summary>
		/// Throws when no 6020a session was opened, or after CloseIO, so a missing module fails at
		/// the call itself rather than with a NullReferenceException further on.
		/// </summary>
		private HardwareSession6020a Get6020aSession()
		{
			// The field is read under the caller's driver lock. CloseIO is the only method shown
			// that sets it back to null.
			if (_hardwareSession6020a == null)
			{
				// The message names the 6020a module, which tells this failure apart from the
				// matching 9100 message below.
				throw new System.InvalidOperationException("Hardware session to HSSub 6020A not initialized");
			}

			return _hardwareSession6020a;
		}

		/// <summary>
		/// Throws when no 9100 session was opened, or after CloseIO. Most subsystems depend on this
		/// session.
		/// </summary>
		private HardwareSession9100 Get9100Session()
		{
			// Same guard as Get6020aSession, applied to the 9100 field. The IMU,
			// encryptor/decryptor, GsKw SDLC, discrete, test-control and 9100 low-level members
			// all call it.
			if (_hardwareSession9100 == null)
			{
				throw new System.InvalidOperationException("Hardware session to HSSub 9100 not initialized");
			}

			return _hardwareSession9100;
		}

		/// <summary>
		/// Opens at most one session per module. A module whose resource name is empty or
		/// whitespace gets no session, and the matching Get6020aSession or Get9100Session call then
		/// throws.
		/// </summary>
		protected override void InitializeIdentification()
		{
			// With no HSSub6020a setup option, the 6020a module is opened on the resource name
			// given to the constructor. The 9100 below has no such fallback.
			if (string.IsNullOrWhiteSpace(_hsSub6020aResourceName))
			{
				// For example, with options that set only HSSub9100, the 6020a name becomes the
				// session resource descriptor, so both modules are opened, the 6020a on the
				// constructor's resourceName.
				_hsSub6020aResourceName = this.Session.ResourceDescriptor;
			}

			// Tested again because the descriptor itself may be empty or whitespace. In that case
			// no 6020a session is created, and the dewar emulator and 6020a low-level members
			// throw InvalidOperationException.
			if (!string.IsNullOrWhiteSpace(_hsSub6020aResourceName))
			{
				// Both sessions take the simulation flag from the init options and the reset flag
				// captured in the constructor.
				_hardwareSession6020a = HardwareSessionFactory.NewHardwareSession<HardwareSession6020a>(this, 
					_hsSub6020aResourceName, this.Session.InitOptions.SimulationEnabled, _hardwareSessionReset);
			}

			// A 9100 session exists only when the HSSub9100 option was given. Without it, every
			// IMU, encryptor/decryptor, GsKw SDLC, discrete, test-control and 9100 low-level
			// member throws InvalidOperationException.
			if (!string.IsNullOrWhiteSpace(_hsSub9100ResourceName))
			{
				// If the factory throws, _hardwareSession9100 stays null, while a 6020a session
				// opened above remains assigned.
				_hardwareSession9100 = HardwareSessionFactory.NewHardwareSession<HardwareSession9100>(this, 
					_hsSub9100ResourceName, this.Session.InitOptions.SimulationEnabled, _hardwareSessionReset);
			}
		}

        internal override void InitNode()
        {
            // The base node is initialized first. The worker is set up only when a 9100 session
            // exists, so with no 9100 resource there is no background polling.
            base.InitNode();

			if (_hardwareSession9100 != null)
			{
				// Both ints are passed by value, so the worker keeps the values it gets here even
				// if the fields change afterwards.
				_hardwareSession9100.SetupBackgroundWorker(MessageBufferSize, PollingInterval);
			}
        }

		/// <summary>
		/// The override is empty, so the PollInstrumentErrors calls made after each module access
		/// report nothing.
		/// </summary>
		protected override void PollInstrumentErrors()
        {
        }
		
		#endregion

		#region IIviDriver members
		/// <summary>
		/// The members below follow one pattern: take the driver lock, fail if disposed, then
		/// forward. Members marked Lock=false skip the lock and only check for disposal.
		/// </summary>
		[DriverProperty("", SuppressPollInstrumentErrors=true)]
		public IIviDriverOperation DriverOperation
		{
			[NimbusCompilerModified]
			get
			{
				// Every getter of this shape stores the result in a local inside the using block
				// and returns it after the block. The lock is therefore released before the caller
				// sees the value, and it is also released if CheckDisposed throws.
				IIviDriverOperation driverOperationReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					// The IVI inherent members are answered by DefaultImplementation.Inherent, not
					// by either hardware session, so they need no module to be open.
					driverOperationReturn = DefaultImplementation.Inherent.DriverOperation;
				}
				return driverOperationReturn;
			}
			
		}

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
		public IIviDriverIdentity Identity
		{
			[NimbusCompilerModified]
			get
			{
				IIviDriverIdentity identityReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					// Same lock-then-forward shape as DriverOperation; no hardware session is
					// involved.
					identityReturn = DefaultImplementation.Inherent.Identity;
				}
				return identityReturn;
			}
			
		}

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
		public IIviDriverUtility Utility
		{
			[NimbusCompilerModified]
			get
			{
				IIviDriverUtility utilityReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					// Same lock-then-forward shape as DriverOperation; no hardware session is
					// involved.
					utilityReturn = DefaultImplementation.Inherent.Utility;
				}
				return utilityReturn;
			}
			
		}

		#endregion

		#region IIviDriver methods
		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		public void Close()
		{

			// The hardware sessions and the 9100 worker are released in CloseIO, not in this
			// method body.
			using (AcquireLock())
			{
				CheckDisposed();
				DefaultImplementation.Inherent.Close();
			}
		}
		#endregion

		#region IIviDriverIdentity members
		/// <summary>
		/// Identity values are read without taking the driver lock.
		/// </summary>
		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		string IIviDriverIdentity.InstrumentManufacturer
		{
			[NimbusCompilerModified]
			get
			{
				// Because these identity reads take no lock, they can run while another thread
				// holds it, for example during a long WaitForMsg call.
				CheckDisposed();
				return DefaultImplementation.Inherent.InstrumentManufacturer;
			}
		}

		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		string IIviDriverIdentity.InstrumentModel
		{
			[NimbusCompilerModified]
			get
			{
				// Lock-free like InstrumentManufacturer; only the disposal check guards it.
				CheckDisposed();
				return DefaultImplementation.Inherent.InstrumentModel;
			}
		}

		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		string IIviDriverIdentity.InstrumentFirmwareRevision
		{
			[NimbusCompilerModified]
			get
			{
				// Lock-free like InstrumentManufacturer. The revision comes from the default
				// implementation, not from GetFirmwareInfo on either module.
				CheckDisposed();
				return DefaultImplementation.Inherent.InstrumentFirmwareRevision;
			}
		}

		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		string IIviDriverIdentity.Identifier
		{
			[NimbusCompilerModified]
			get
			{
				CheckDisposed();
				// Lock-free like InstrumentManufacturer; only the disposal check guards it.
				return DefaultImplementation.Inherent.Identifier;
			}
		}

		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		int IIviDriverIdentity.SpecificationMajorVersion
		{
			[NimbusCompilerModified]
			get
			{
				CheckDisposed();
				// Lock-free, and answered without touching either module.
				return DefaultImplementation.Inherent.SpecificationMajorVersion;
			}
		}

		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		int IIviDriverIdentity.SpecificationMinorVersion
		{
			[NimbusCompilerModified]
			get
			{
				CheckDisposed();
				// Lock-free, and answered without touching either module.
				return DefaultImplementation.Inherent.SpecificationMinorVersion;
			}
		}
		#endregion

		#region IIviDriverIdentity methods
		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		string[] IIviDriverIdentity.GetSupportedInstrumentModels()
		{
			string[] getSupportedInstrumentModelsReturn;
			// Unlike the identity properties above, this method takes the lock, even though it
			// also only reads from DefaultImplementation.Inherent.
			using (AcquireLock())
			{
				CheckDisposed();
				getSupportedInstrumentModelsReturn = DefaultImplementation.Inherent.GetSupportedInstrumentModels();
			}
			return getSupportedInstrumentModelsReturn;
		}

		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		string[] IIviDriverIdentity.GetGroupCapabilities()
		{
			string[] getGroupCapabilitiesReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Same locked forwarding as GetSupportedInstrumentModels.
				getGroupCapabilitiesReturn = DefaultImplementation.Inherent.GetGroupCapabilities();
			}
			return getGroupCapabilitiesReturn;
		}
		#endregion

		#region IIviDriverOperation events
		[DriverEvent("", SuppressPollInstrumentErrors=true)]
		event EventHandler<WarningEventArgs> IIviDriverOperation.Warning
		{
			[NimbusCompilerModified]
			add
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// The handler is added to a Warning member of this driver, not to a session
					// object, so CloseIO does not affect this subscription, unlike the GsKw SDLC
					// events.
					Warning += value;
				}
			}
			[NimbusCompilerModified]
			remove
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// Removal takes the lock as well, so an add and a remove from two threads
					// never interleave.
					Warning -= value;
				}
			}
		}

		[DriverEvent("", SuppressPollInstrumentErrors=true)]
		event EventHandler<CoercionEventArgs> IIviDriverOperation.Coercion
		{
			[NimbusCompilerModified]
			add
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// Stored on the driver like Warning, not on a hardware session.
					Coercion += value;
				}
			}
			[NimbusCompilerModified]
			remove
			{
				using (AcquireLock())
				{
					CheckDisposed();
					Coercion -= value;
				}
			}
		}

		[DriverEvent("", SuppressPollInstrumentErrors=true)]
		event EventHandler<InterchangeCheckWarningEventArgs> IIviDriverOperation.InterchangeCheckWarning
		{
			[NimbusCompilerModified]
			add
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// Stored on the driver like Warning, not on a hardware session.
					InterchangeCheckWarning += value;
				}
			}
			[NimbusCompilerModified]
			remove
			{
				using (AcquireLock())
				{
					CheckDisposed();
					InterchangeCheckWarning -= value;
				}
			}
		}
		#endregion

		#region IIviDriverOperation properties
		[DriverProperty("", SuppressPollInstrumentErrors=true)]
        string IIviDriverOperation.LogicalName
        {
			[NimbusCompilerModified]
			get
            {
			    string logicalNameReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Only a getter is exposed, so the logical name cannot be changed through this
                    // driver.
                    logicalNameReturn = DefaultImplementation.Inherent.LogicalName;
                }
                return logicalNameReturn;
            }
        }

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
        string IIviDriverOperation.IOResourceDescriptor
        {
			[NimbusCompilerModified]
			get
            {
			    string iOResourceDescriptorReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Only a getter is exposed. InitializeIdentification reads
                    // Session.ResourceDescriptor, not this property, for the 6020a fallback.
                    iOResourceDescriptorReturn = DefaultImplementation.Inherent.IOResourceDescriptor;
                }
                return iOResourceDescriptorReturn;
            }
        }

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
        bool IIviDriverOperation.Cache
        {
			[NimbusCompilerModified]
			get
            {
			    bool cacheReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    cacheReturn = DefaultImplementation.Inherent.Cache;
                }
                return cacheReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
                    // The new value is stored under the lock, so it cannot change partway through
                    // another locked member of this driver.
                    DefaultImplementation.Inherent.Cache = value;
                }
            }
        }

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
        bool IIviDriverOperation.QueryInstrumentStatus
        {
			[NimbusCompilerModified]
			get
            {
			    bool queryInstrumentStatusReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    queryInstrumentStatusReturn = DefaultImplementation.Inherent.QueryInstrumentStatus;
                }
                return queryInstrumentStatusReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Set under the lock, like Cache. None of the forwarding members shown here
                    // read this flag themselves.
                    DefaultImplementation.Inherent.QueryInstrumentStatus = value;
                }
            }
        }

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
        bool IIviDriverOperation.RangeCheck
        {
			[NimbusCompilerModified]
			get
            {
			    bool rangeCheckReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // The FramePeriod setter decides whether to check its bounds from
                    // Session.InitOptions.RangeCheckingEnabled, not by reading this property.
                    rangeCheckReturn = DefaultImplementation.Inherent.RangeCheck;
                }
                return rangeCheckReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
                    DefaultImplementation.Inherent.RangeCheck = value;
                }
            }
        }

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
        bool IIviDriverOperation.Simulate
        {
			[NimbusCompilerModified]
			get
            {
			    bool simulateReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    simulateReturn = DefaultImplementation.Inherent.Simulate;
                }
                return simulateReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
                    // This setter only changes the default implementation's flag. Both hardware
                    // sessions were opened with Session.InitOptions.SimulationEnabled, and this
                    // setter does not touch either of them.
                    DefaultImplementation.Inherent.Simulate = value;
                }
            }
        }

		[DriverProperty("", SuppressPollInstrumentErrors=true)]
        string IIviDriverOperation.DriverSetup
        {
			[NimbusCompilerModified]
			get
            {
			    string driverSetupReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Only a getter is exposed, so the setup string cannot be replaced through
                    // this property.
                    driverSetupReturn = DefaultImplementation.Inherent.DriverSetup;
                }
                return driverSetupReturn;
            }
        }
		#endregion

		#region IIviDriverOperation methods
		[DriverMethod("", SuppressPollInstrumentErrors=true)]
		[NimbusCompilerModified]
        void IIviDriverOperation.ResetInterchangeCheck()
        {
			using (AcquireLock())
			{
				CheckDisposed();
				// Forwarded to the default implementation; neither hardware session is involved.
				DefaultImplementation.Inherent.ResetInterchangeCheck();
			}
		}

		[DriverMethod("", SuppressPollInstrumentErrors=true)]
		[NimbusCompilerModified]
        void IIviDriverOperation.InvalidateAllAttributes()
        {
			using (AcquireLock())
			{
				CheckDisposed();
				// Forwarded to the default implementation; neither hardware session is involved.
				DefaultImplementation.Inherent.InvalidateAllAttributes();
			}
		}
		#endregion

		#region IIviDriverUtility methods
		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		ErrorQueryResult IIviDriverUtility.ErrorQuery()
		{
			ErrorQueryResult errorQueryReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Always reports (0, "No Error") without touching either module.
				errorQueryReturn = new ErrorQueryResult(0, "No Error");
			}
			return errorQueryReturn;
		}

		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		SelfTestResult IIviDriverUtility.SelfTest()
		{
			SelfTestResult selfTestReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Forwarded under the lock. Unlike Reset and ResetWithDefaults, this member does
				// not reach either hardware session here.
				selfTestReturn = DefaultImplementation.Inherent.SelfTest();
			}
			return selfTestReturn;
		}

		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		void IIviDriverUtility.Disable()
		{

			using (AcquireLock())
			{
				CheckDisposed();
				// Only forwards to the default implementation; neither module is reset or closed
				// by this body.
				DefaultImplementation.Inherent.Disable();
			}
		}

		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		void IIviDriverUtility.ResetWithDefaults()
		{

			// Each module that has a session is reset, the 6020a first. A missing session is
			// skipped rather than treated as an error, so with neither session this does nothing.
			// If the 6020a reset throws, the 9100 is not reset.
			using (AcquireLock())
			{
				CheckDisposed();

				if (_hardwareSession6020a != null)
				{
					// Goes straight to the session's LowLevel.Reset with no PollInstrumentErrors
					// call afterwards. By contrast, LowLevel.HSSub6020a.Reset throws
					// InvalidOperationException when this session is missing.
					_hardwareSession6020a.LowLevel.Reset();
				}

				if (_hardwareSession9100 != null)
				{
					// Runs only after the 6020a reset has returned. The 9100 message-checking
					// worker set up in InitNode is left as it is across this reset.
					_hardwareSession9100.LowLevel.Reset();
				}
			}
		}

		[DriverMethod("", SuppressPollInstrumentErrors=true)]
        [NimbusCompilerModified]
		void IIviDriverUtility.Reset()
		{
			// Behaves the same as ResetWithDefaults: only modules with a session are reset, the
			// 6020a before the 9100.
			using (AcquireLock())
			{
				CheckDisposed();

				// Same skip-if-null rule and the same 6020a-then-9100 order as ResetWithDefaults,
				// so the two members behave the same.
				if (_hardwareSession6020a != null)
				{
					_hardwareSession6020a.LowLevel.Reset();
				}

				if (_hardwareSession9100 != null)
				{
					// As in ResetWithDefaults, an exception from the 6020a reset above prevents
					// this call.
					_hardwareSession9100.LowLevel.Reset();
				}
			}
		}

		/// <summary>
		/// Returns a lock object to the caller. This method takes no driver lock of its own.
		/// </summary>
		[DriverMethod("", Lock=false, SuppressPollInstrumentErrors=true)]
		[NimbusCompilerModified]
		IIviDriverLock IIviDriverUtility.Lock()
		{
			// CheckDisposed still runs, so a disposed driver throws instead of handing out a lock
			// object.
			CheckDisposed();
			return DefaultImplementation.Inherent.Lock();
		}

		[DriverMethod("", Lock=false, SuppressPollInstrumentErrors=true)]
		[NimbusCompilerModified]
		IIviDriverLock IIviDriverUtility.Lock(PrecisionTimeSpan maxTime)
		{
			CheckDisposed();
			// maxTime is passed straight through with no check in this method.
			return DefaultImplementation.Inherent.Lock(maxTime);
		}
		#endregion

		#region IIviComponentIdentity members
		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		string IIviComponentIdentity.Description
		{
			[NimbusCompilerModified]
			get
			{
				// Component identity is read without the lock, like the IIviDriverIdentity
				// properties.
				CheckDisposed();
				return DefaultImplementation.Inherent.Description;
			}
		}

		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		string IIviComponentIdentity.Revision
		{
			[NimbusCompilerModified]
			get
			{
				// Lock-free like Description; only the disposal check guards it.
				CheckDisposed();
				return DefaultImplementation.Inherent.Revision;
			}
		}

		[DriverProperty("", Lock=false, SuppressPollInstrumentErrors=true)]
		string IIviComponentIdentity.Vendor
		{
			[NimbusCompilerModified]
			get
			{
				// Lock-free like Description; only the disposal check guards it.
				CheckDisposed();
				return DefaultImplementation.Inherent.Vendor;
			}
		}
		#endregion

        #region Custom driver setup options

        /// <summary>
        /// Each option only stores a value in a field. Nothing here opens a session or starts the
        /// worker, so the values take effect only when InitializeIdentification and InitNode read
        /// those fields. A null name throws NullReferenceException from ToLower.
        /// </summary>
        internal override void ProcessCustomDriverSetupOption(string name, string value)
        {
            // Option names match regardless of case. Unrecognised names are ignored without an
            // error.
            switch (name.ToLower())
            {
				// Because of ToLower, both HSSub6020a and hssub6020a reach this case. A non-blank
				// value is used by InitializeIdentification instead of the resource descriptor.
				case "hssub6020a":
					{
						// The last value given wins. An empty or whitespace value leaves the 6020a
						// falling back to the resource descriptor.
						_hsSub6020aResourceName = value;
						break;
					}
				// Only a non-blank value here makes InitializeIdentification open a 9100 session,
				// and with it the worker that InitNode sets up.
				case "hssub9100":
					{
						// An empty or whitespace value means no 9100 session is opened.
						_hsSub9100ResourceName = value;
						break;
					}
				case "pollinginterval":
					{
						// No bounds are applied, so the parsed int goes to the worker as given.
						// Convert.ToInt32 throws FormatException for non-numeric text and
						// OverflowException outside the int range. A null value parses as 0.
						PollingInterval = Convert.ToInt32(value);
						break;
					}
				case "messagebuffersize":
					{
						// For example, "4096" is kept as 4096, while "-1" and "512" become 1024.
						// "abc" throws FormatException before the assignment completes, so the
						// previous value stays in place.
						MessageBufferSize = Convert.ToInt32(value);
						// Values below 1024 are raised to 1024, so "512" and "0" both become 1024.
						// Larger values are kept unchanged.
						if (MessageBufferSize < 1024 ) 
						{
							MessageBufferSize = 1024;
						}
						break;
					}
            }
        }

        #endregion

        #region Subsystems

        /// <summary>
        /// Each subsystem accessor returns this instance. The lock covers only the disposal check,
        /// and no session is needed until a member of the returned interface is used.
        /// </summary>
        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        public IGuidedElectronicsUnitDiscrete Discrete
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitDiscrete discreteReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // driver.Discrete.NcDacsKwOrdEn first returns this object cast to the discrete
                    // interface and only then reads the 9100 session. Only that second step can
                    // fail when the module is missing.
                    discreteReturn = this;
                }
                return discreteReturn;
            }
        }

        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        public IGuidedElectronicsUnitInertialMeasurementUnitEmulator InertialMeasurementUnitEmulator
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitInertialMeasurementUnitEmulator inertialMeasurementUnitEmulatorReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // This is the IMU emulator view. Each of its members goes to the ImuEmulator
                    // object of the 9100 session.
                    inertialMeasurementUnitEmulatorReturn = this;
                }
                return inertialMeasurementUnitEmulatorReturn;
            }
        }

        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        public IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator EncryptorDecryptorAssemblyEmulator
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator encryptorDecryptorAssemblyEmulatorReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Only ChannelA is reachable from this view, and ChannelA also returns this
                    // object.
                    encryptorDecryptorAssemblyEmulatorReturn = this;
                }
                return encryptorDecryptorAssemblyEmulatorReturn;
            }
        }

        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        public IGuidedElectronicsUnitLowLevel LowLevel
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitLowLevel lowLevelReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // The LowLevel view splits further into HSSub6020a and HSSub9100, and both of
                    // them are this object again.
                    lowLevelReturn = this;
                }
                return lowLevelReturn;
            }
        }

        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        public IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator IntegratedDewarAssemblyInterfaceEmulator
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator integratedDewarAssemblyInterfaceEmulatorReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // The dewar interface view is the one emulator view here that is backed by the
                    // 6020a session.
                    integratedDewarAssemblyInterfaceEmulatorReturn = this;
                }
                return integratedDewarAssemblyInterfaceEmulatorReturn;
            }
        }

        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        public IGuidedElectronicsUnitGsKwSyncronousDataLinkControl GsKwSyncronousDataLinkControl
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitGsKwSyncronousDataLinkControl gsKwSyncronousDataLinkControlReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // In the GsKw SDLC view, handlers of the two events are stored on the 9100
                    // session rather than on this driver.
                    gsKwSyncronousDataLinkControlReturn = this;
                }
                return gsKwSyncronousDataLinkControlReturn;
            }
        }

        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        public IGuidedElectronicsUnitTestControl TestControl
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitTestControl testControlReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // The test-control view exposes WaitForMsg, which holds the driver lock for
                    // the whole time it waits.
                    testControlReturn = this;
                }
                return testControlReturn;
            }
        }

        #endregion

        #region IGuidedElectronicsUnitLowLevel members
        [DriverProperty("", SuppressPollInstrumentErrors=true)]
        IGuidedElectronicsUnitLowLevelHSSub6020a IGuidedElectronicsUnitLowLevel.HSSub6020a
        {
			[NimbusCompilerModified]
			get
			{
			    IGuidedElectronicsUnitLowLevelHSSub6020a hSSub6020aReturn;
				using (AcquireLock())
					{
						CheckDisposed();
						// The 6020a and 9100 low-level members have identical names, so the
						// interface type the caller holds is the only thing that selects the
						// module.
						hSSub6020aReturn = this;
					}
				return hSSub6020aReturn;
			}
		}

        [DriverProperty("", SuppressPollInstrumentErrors=true)]
        IGuidedElectronicsUnitLowLevelHSSub9100 IGuidedElectronicsUnitLowLevel.HSSub9100
        {
			[NimbusCompilerModified]
			get
			{
			    IGuidedElectronicsUnitLowLevelHSSub9100 hSSub9100Return;
				using (AcquireLock())
					{
						CheckDisposed();
						// Returns this object as the 9100 view; from here on, each call goes
						// through Get9100Session.
						hSSub9100Return = this;
					}
				return hSSub9100Return;
			}
		}
		#endregion

		#region IGuidedElectronicsUnitLowLevelHSSub6020a methods

		/// <summary>
		/// Every 6020a member below takes the lock, checks for disposal, makes the session call and
		/// then calls PollInstrumentErrors inside the lock. A missing session throws
		/// InvalidOperationException from Get6020aSession.
		/// </summary>
		[DriverMethod()]
		[NimbusCompilerModified]
        FirmwareInformation IGuidedElectronicsUnitLowLevelHSSub6020a.GetFirmwareInfo()
		{
	        FirmwareInformation getFirmwareInfoReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// If the session is missing, the exception leaves the using block before
				// PollInstrumentErrors runs, and the lock is released on the way out.
				getFirmwareInfoReturn = Get6020aSession().LowLevel.GetFirmwareInfo();
				PollInstrumentErrors();
			}
			return getFirmwareInfoReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        TdfPllStatus IGuidedElectronicsUnitLowLevelHSSub6020a.GetPllStatus()
		{
	        TdfPllStatus getPllStatusReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// The PLL status comes straight from the 6020a session's low-level object; this
				// driver does not cache it.
				getPllStatusReturn = Get6020aSession().LowLevel.GetPllStatus();
				PollInstrumentErrors();
			}
			return getPllStatusReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        uint IGuidedElectronicsUnitLowLevelHSSub6020a.ReadRegister(uint address)
		{
	        uint readRegisterReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// address is passed unchanged; this method applies no range or alignment check.
				readRegisterReturn = Get6020aSession().LowLevel.ReadRegister(address);
				PollInstrumentErrors();
			}
			return readRegisterReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitLowLevelHSSub6020a.WriteRegister(uint address, uint data)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// address and data go to the session unchanged, and this method does not read the
				// register back.
				Get6020aSession().LowLevel.WriteRegister(address, data);
				PollInstrumentErrors();
			}
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitLowLevelHSSub6020a.Reset()
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// Unlike IIviDriverUtility.Reset, this throws InvalidOperationException when the
				// 6020a session is missing instead of skipping it.
				Get6020aSession().LowLevel.Reset();
				PollInstrumentErrors();
			}
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitLowLevelHSSub6020a.ReadModifyWrite(uint address, uint data, uint mask)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// The whole read-modify-write runs while the driver lock is held, so no other
				// locked member of this driver can run between its read and its write.
				Get6020aSession().LowLevel.ReadModifyWrite(address, data, mask);
				PollInstrumentErrors();
			}
		}

        /// <summary>
        /// In simulation the value still comes from the 6020a session, which was opened with the
        /// simulation flag.
        /// </summary>
        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        int IGuidedElectronicsUnitLowLevelHSSub6020a.Chassis
        {
			[NimbusCompilerModified]
			get
            {
			    int chassisReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Each read goes to the session; no value is kept in this driver between
                    // calls.
                    chassisReturn = Get6020aSession().LowLevel.Chassis;
				    PollInstrumentErrors();
                }
                return chassisReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        string IGuidedElectronicsUnitLowLevelHSSub6020a.Descriptor
        {
			[NimbusCompilerModified]
			get
            {
			    string descriptorReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read from the 6020a session's low-level object under the lock, like Chassis.
                    descriptorReturn = Get6020aSession().LowLevel.Descriptor;
				    PollInstrumentErrors();
                }
                return descriptorReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        string IGuidedElectronicsUnitLowLevelHSSub6020a.SerialNumber
        {
			[NimbusCompilerModified]
			get
            {
			    string serialNumberReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    serialNumberReturn = Get6020aSession().LowLevel.SerialNumber;
				    PollInstrumentErrors();
                }
                return serialNumberReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        int IGuidedElectronicsUnitLowLevelHSSub6020a.Slot
        {
			[NimbusCompilerModified]
			get
            {
			    int slotReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read from the 6020a session's low-level object under the lock, like Chassis.
                    slotReturn = Get6020aSession().LowLevel.Slot;
				    PollInstrumentErrors();
                }
                return slotReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        double IGuidedElectronicsUnitLowLevelHSSub6020a.DieTemp
        {
			[NimbusCompilerModified]
			get
            {
			    double dieTempReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read anew from the session on every get, so two successive reads can differ.
                    dieTempReturn = Get6020aSession().LowLevel.DieTemp;
				    PollInstrumentErrors();
                }
                return dieTempReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        double IGuidedElectronicsUnitLowLevelHSSub6020a.VccInt
        {
			[NimbusCompilerModified]
			get
            {
			    double vccIntReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read anew from the session on every get, like DieTemp.
                    vccIntReturn = Get6020aSession().LowLevel.VccInt;
				    PollInstrumentErrors();
                }
                return vccIntReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        double IGuidedElectronicsUnitLowLevelHSSub6020a.VccAux
        {
			[NimbusCompilerModified]
			get
            {
			    double vccAuxReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read anew from the session on every get, like DieTemp.
                    vccAuxReturn = Get6020aSession().LowLevel.VccAux;
				    PollInstrumentErrors();
                }
                return vccAuxReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        bool IGuidedElectronicsUnitLowLevelHSSub6020a.IsSimulated
        {
			[NimbusCompilerModified]
			get
            {
			    bool isSimulatedReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    isSimulatedReturn = Get6020aSession().LowLevel.IsSimulated;
				    PollInstrumentErrors();
                }
                return isSimulatedReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        ControlState IGuidedElectronicsUnitLowLevelHSSub6020a.EnableIO
        {
			[NimbusCompilerModified]
			get
            {
			    ControlState enableIOReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    enableIOReturn = Get6020aSession().LowLevel.EnableIO;
				    PollInstrumentErrors();
                }
                return enableIOReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
					// The setter writes under the lock and does not read the value back.
					Get6020aSession().LowLevel.EnableIO = value;
					PollInstrumentErrors();
                }
            }
        }

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitLowLevelHSSub6020a.ResetEmStatus()
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// No value is returned; reading EmStatus afterwards is a separate locked call.
				Get6020aSession().LowLevel.ResetEmStatus();
				PollInstrumentErrors();
			}
		}

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        EmStatus IGuidedElectronicsUnitLowLevelHSSub6020a.EmStatus
        {
			[NimbusCompilerModified]
			get
            {
			    EmStatus emStatusReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read from the session on every get, like the other 6020a properties.
                    emStatusReturn = Get6020aSession().LowLevel.EmStatus;
				    PollInstrumentErrors();
                }
                return emStatusReturn;
            }
        }

		#endregion

		#region IGuidedElectronicsUnitLowLevelHSSub9100 methods

		/// <summary>
		/// The 9100 members follow the same pattern as the 6020a ones. A missing 9100 session
		/// throws InvalidOperationException from Get9100Session.
		/// </summary>
		[DriverMethod()]
		[NimbusCompilerModified]
        FirmwareInformation IGuidedElectronicsUnitLowLevelHSSub9100.GetFirmwareInfo()
		{
	        FirmwareInformation getFirmwareInfoReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Same shape as the 6020a GetFirmwareInfo, but against the 9100 session.
				getFirmwareInfoReturn = Get9100Session().LowLevel.GetFirmwareInfo();
				PollInstrumentErrors();
			}
			return getFirmwareInfoReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        TdfPllStatus IGuidedElectronicsUnitLowLevelHSSub9100.GetPllStatus()
		{
	        TdfPllStatus getPllStatusReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				getPllStatusReturn = Get9100Session().LowLevel.GetPllStatus();
				PollInstrumentErrors();
			}
			return getPllStatusReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        uint IGuidedElectronicsUnitLowLevelHSSub9100.ReadRegister(uint address)
		{
	        uint readRegisterReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// address is passed unchanged to the 9100 session; this method applies no check.
				readRegisterReturn = Get9100Session().LowLevel.ReadRegister(address);
				PollInstrumentErrors();
			}
			return readRegisterReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitLowLevelHSSub9100.WriteRegister(uint address, uint data)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// address and data go to the 9100 session unchanged, and the register is not read
				// back here.
				Get9100Session().LowLevel.WriteRegister(address, data);
				PollInstrumentErrors();
			}
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitLowLevelHSSub9100.Reset()
		{
	        using (AcquireLock())
			{
				CheckDisposed();
				// Throws InvalidOperationException when no 9100 session exists, whereas
				// IIviDriverUtility.Reset would skip the 9100.
				Get9100Session().LowLevel.Reset();
				PollInstrumentErrors();
			}
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitLowLevelHSSub9100.ReadModifyWrite(uint address, uint data, uint mask)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// Like the 6020a version, the whole read-modify-write happens inside one hold of
				// the driver lock.
				Get9100Session().LowLevel.ReadModifyWrite(address, data, mask);
				PollInstrumentErrors();
			}
		}

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        int IGuidedElectronicsUnitLowLevelHSSub9100.Chassis
        {
			[NimbusCompilerModified]
			get
            {
			    int chassisReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read from the 9100 session's low-level object under the lock, like the 6020a
                    // Chassis.
                    chassisReturn = Get9100Session().LowLevel.Chassis;
				    PollInstrumentErrors();
                }
                return chassisReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        string IGuidedElectronicsUnitLowLevelHSSub9100.Descriptor
        {
			[NimbusCompilerModified]
			get
            {
			    string descriptorReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    descriptorReturn = Get9100Session().LowLevel.Descriptor;
				    PollInstrumentErrors();
                }
                return descriptorReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        string IGuidedElectronicsUnitLowLevelHSSub9100.SerialNumber
        {
			[NimbusCompilerModified]
			get
            {
			    string serialNumberReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    serialNumberReturn = Get9100Session().LowLevel.SerialNumber;
				    PollInstrumentErrors();
                }
                return serialNumberReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        int IGuidedElectronicsUnitLowLevelHSSub9100.Slot
        {
			[NimbusCompilerModified]
			get
            {
			    int slotReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    slotReturn = Get9100Session().LowLevel.Slot;
				    PollInstrumentErrors();
                }
                return slotReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        double IGuidedElectronicsUnitLowLevelHSSub9100.DieTemp
        {
			[NimbusCompilerModified]
			get
            {
			    double dieTempReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // Read anew from the 9100 session on every get.
                    dieTempReturn = Get9100Session().LowLevel.DieTemp;
				    PollInstrumentErrors();
                }
                return dieTempReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        double IGuidedElectronicsUnitLowLevelHSSub9100.VccInt
        {
			[NimbusCompilerModified]
			get
            {
			    double vccIntReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    vccIntReturn = Get9100Session().LowLevel.VccInt;
				    PollInstrumentErrors();
                }
                return vccIntReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        double IGuidedElectronicsUnitLowLevelHSSub9100.VccAux
        {
			[NimbusCompilerModified]
			get
            {
			    double vccAuxReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    vccAuxReturn = Get9100Session().LowLevel.VccAux;
				    PollInstrumentErrors();
                }
                return vccAuxReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        bool IGuidedElectronicsUnitLowLevelHSSub9100.IsSimulated
        {
			[NimbusCompilerModified]
			get
            {
			    bool isSimulatedReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    isSimulatedReturn = Get9100Session().LowLevel.IsSimulated;
				    PollInstrumentErrors();
                }
                return isSimulatedReturn;
            }
        }

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        ControlState IGuidedElectronicsUnitLowLevelHSSub9100.EnableIO
        {
			[NimbusCompilerModified]
			get
            {
			    ControlState enableIOReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    enableIOReturn = Get9100Session().LowLevel.EnableIO;
				    PollInstrumentErrors();
                }
                return enableIOReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
					// The setter writes under the lock and does not read the value back.
					Get9100Session().LowLevel.EnableIO = value;
					PollInstrumentErrors();
                }
            }
        }

        [DriverMethod()]
		[NimbusCompilerModified]
        AuroraStatus IGuidedElectronicsUnitLowLevelHSSub9100.GetAuroraStatus()
		{
	        AuroraStatus getAuroraStatusReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Only the 9100 low-level view has this member. AuroraStatus has internal setters,
				// so code outside this assembly can read the returned flags but cannot set them.
				getAuroraStatusReturn = Get9100Session().LowLevel.GetAuroraStatus();
				PollInstrumentErrors();
			}
			return getAuroraStatusReturn;
		}

		#endregion

		#region IGuidedElectronicsUnitInertialMeasurementUnitEmulator methods

        /// <summary>
        /// The IMU emulator shares the 9100 session and the one driver lock with the GsKw SDLC and
        /// encryptor/decryptor members, so their calls never overlap.
        /// </summary>
        [DriverMethod()]
		[NimbusCompilerModified]
        SdlcStatus IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchStatus()
		{
	        SdlcStatus fetchStatusReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// This reads ImuEmulator, while the GsKw FetchStatus of the same name reads
				// GsKwSDLC; the explicit interface decides which object is used.
				fetchStatusReturn = Get9100Session().ImuEmulator.FetchStatus();
				PollInstrumentErrors();
			}
			return fetchStatusReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.SetDataWord(ImuMessageWord word, uint data)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// word selects the message word, and data is written unchanged; this method checks
				// neither.
				Get9100Session().ImuEmulator.SetDataWord(word, data);
				PollInstrumentErrors();
			}
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        ImuMessage IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchMessageData()
		{
	        ImuMessage fetchMessageDataReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Returns an ImuMessage, not the RxSdlcMessage that ReadMessage returns.
				fetchMessageDataReturn = Get9100Session().ImuEmulator.FetchMessageData();
				PollInstrumentErrors();
			}
			return fetchMessageDataReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.Configure(ImuConfigure control, ControlState state)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// control and state are forwarded as a pair with no check in this method.
				Get9100Session().ImuEmulator.Configure(control, state);
				PollInstrumentErrors();
			}
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        ImuConfig IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchConfiguration()
		{
	        ImuConfig fetchConfigurationReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// The returned ImuConfig is decoded by the session.
				fetchConfigurationReturn = Get9100Session().ImuEmulator.FetchConfiguration();
				PollInstrumentErrors();
			}
			return fetchConfigurationReturn;
		}

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        double IGuidedElectronicsUnitInertialMeasurementUnitEmulator.EODSampleWidth
        {
			[NimbusCompilerModified]
			get
            {
			    double eODSampleWidthReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    eODSampleWidthReturn = Get9100Session().ImuEmulator.EODSampleWidth;
				    PollInstrumentErrors();
                }
                return eODSampleWidthReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
					// Unlike FramePeriod, this setter has no range check, so any double reaches
					// the module.
					Get9100Session().ImuEmulator.EODSampleWidth = value;
					PollInstrumentErrors();
                }
            }
        }

        [DriverMethod()]
		[NimbusCompilerModified]
        ImuDiscreteInput IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchDiscreteInput()
		{
	        ImuDiscreteInput fetchDiscreteInputReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Read from the IMU emulator on the 9100 session under the lock.
				fetchDiscreteInputReturn = Get9100Session().ImuEmulator.FetchDiscreteInput();
				PollInstrumentErrors();
			}
			return fetchDiscreteInputReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.SdlcControl(SdlcControlBits control, ControlState state)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// Forwarded to the IMU emulator's SDLC control. The GsKw, CS and PT buses each
				// have their own SdlcControl member.
				Get9100Session().ImuEmulator.SdlcControl(control, state);
				PollInstrumentErrors();
			}
		}

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        SdlcFifoWrCount IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FifoWrCount
        {
			[NimbusCompilerModified]
			get
            {
			    SdlcFifoWrCount fifoWrCountReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // This is the IMU bus's own packed count; the GsKw, CS and PT buses each
                    // return their own.
                    fifoWrCountReturn = Get9100Session().ImuEmulator.FifoWrCount;
				    PollInstrumentErrors();
                }
                return fifoWrCountReturn;
            }
        }

        [DriverMethod()]
		[NimbusCompilerModified]
        RxSdlcMessage IGuidedElectronicsUnitInertialMeasurementUnitEmulator.ReadMessage()
		{
	        RxSdlcMessage readMessageReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// The read happens under the driver lock, so it cannot interleave with a
				// SendMessage made through this driver from another thread.
				readMessageReturn = Get9100Session().ImuEmulator.ReadMessage();
				PollInstrumentErrors();
			}
			return readMessageReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        RxSdlcMessage[] IGuidedElectronicsUnitInertialMeasurementUnitEmulator.ReadAllMessages()
		{
	        RxSdlcMessage[] readAllMessagesReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Same lock and 9100 session as ReadMessage; which messages come back is decided
				// by the session.
				readAllMessagesReturn = Get9100Session().ImuEmulator.ReadAllMessages();
				PollInstrumentErrors();
			}
			return readAllMessagesReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.SendMessage(uint[] data)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();

	            // The null check follows CheckDisposed but comes before Get9100Session. A null
	            // array is therefore reported as ArgumentNullException even when no 9100 session
	            // exists.
	            if (data == null)
	                throw new System.ArgumentNullException("data");

				// The array reference is handed over as it is. An empty array passes the null
				// check and is forwarded.
				Get9100Session().ImuEmulator.SendMessage(data);
				PollInstrumentErrors();
			}
		}

        [DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        ControlState IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FrameEnable
        {
			[NimbusCompilerModified]
			get
            {
			    ControlState frameEnableReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    // FrameEnable is read from the IMU emulator under the lock.
                    frameEnableReturn = Get9100Session().ImuEmulator.FrameEnable;
				    PollInstrumentErrors();
                }
                return frameEnableReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
					// Written under the lock with no read-back in this method.
					Get9100Session().ImuEmulator.FrameEnable = value;
					PollInstrumentErrors();
                }
            }
        }

		/// <summary>
		/// These bounds must match the literals in the setter check and in the OutOfRange call.
		/// </summary>
		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		[RangeCheckMinMax(1e-8, 2.68435455, MinInclusive = true, MaxInclusive = true)]
		double IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FramePeriod
		{
			[NimbusCompilerModified]
			get
			{
				double framePeriodReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					// The getter does no range check; it returns whatever the module reports.
					framePeriodReturn = Get9100Session().ImuEmulator.FramePeriod;
					PollInstrumentErrors();
				}
				return framePeriodReturn;
			}
			[NimbusCompilerModified]
			set
			{
				using (AcquireLock())
				{
					// Disposal is checked before the range check, so a disposed driver throws its
					// disposal error even for an out-of-range value.
					CheckDisposed();

					// The check runs only when range checking is enabled. Otherwise any double,
					// including zero or a negative value, is written to the module.
					if (Session.InitOptions.RangeCheckingEnabled)
					{
						// The bounds are inclusive and compared with AlmostEqual, so a value that
						// differs from 1e-8 or 2.68435455 only by rounding is accepted. For
						// example, 2.68435455 passes, while 2.7 and 0 throw. The upper bound is
						// 268435455 × 1e-8.
						if ((!DriverNode.AlmostEqual(value, 1e-8) && value < 1e-8) || (!DriverNode.AlmostEqual(value, 2.68435455) && value > 2.68435455))
						{
							// When this throws, nothing is written to the module, and the using
							// block still releases the lock.
							throw ErrorService.OutOfRange("value", value.ToString(CultureInfo.CurrentCulture), 1e-8, 2.68435455, true, true);
						}
					}

					// Reached when range checking is off or the value is in range. Because the
					// lock is still held, no other locked member runs between the check and the
					// write.
					Get9100Session().ImuEmulator.FramePeriod = value;
					PollInstrumentErrors();
				}
			}
		}
		#endregion
		#region IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator members

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        ControlState IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator.Control
		{
			[NimbusCompilerModified]
			get
            {
			    ControlState controlReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// The dewar interface emulator lives on the 6020a session; every other
					// emulator uses the 9100.
					controlReturn = Get6020aSession().IdaEmulator.Control;
				    PollInstrumentErrors();
                }
                return controlReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
					// Written to the 6020a session's dewar emulator under the lock, with no
					// read-back.
					Get6020aSession().IdaEmulator.Control = value;
					PollInstrumentErrors();
                }
            }
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        IdaStatus IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator.Status
		{
			[NimbusCompilerModified]
			get
            {
			    IdaStatus statusReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// Read from the 6020a session. A setup with only the HSSub9100 option still
					// opens the 6020a from the resource descriptor, so this works unless that
					// descriptor is blank.
					statusReturn = Get6020aSession().IdaEmulator.Status;
				    PollInstrumentErrors();
                }
                return statusReturn;
            }
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        UInt32 IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator.Version
		{
			[NimbusCompilerModified]
			get
            {
			    uint versionReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// Also from the 6020a session, so it needs no 9100 resource.
					versionReturn = Get6020aSession().IdaEmulator.Version;
				    PollInstrumentErrors();
                }
                return versionReturn;
            }
		}
		#endregion
		#region IGuidedElectronicsUnitDiscrete members

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        SignalState IGuidedElectronicsUnitDiscrete.NcDacsKwOrdEn
		{
			[NimbusCompilerModified]
			get
            {
			    SignalState ncDacsKwOrdEnReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// This discrete signal is read from the 9100 session, not the 6020a.
					ncDacsKwOrdEnReturn = Get9100Session().Discrete.NcDacsKwOrdEn;
				    PollInstrumentErrors();
                }
                return ncDacsKwOrdEnReturn;
            }
		}
		#endregion

		#region  IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator members

        /// <summary>
        /// ChannelA returns this instance too, so ChannelA, PT and CS all share this object and its
        /// lock.
        /// </summary>
        [DriverProperty("", SuppressPollInstrumentErrors = true)]
        IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator.ChannelA
        {
            [NimbusCompilerModified]
            get
            {
                IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA channelAReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
                    channelAReturn = this;
                }
                return channelAReturn;
            }
        }

		#endregion

		#region  IGuidedElectronicsUnitGsKwSyncronousDataLinkControl members

		[DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.SdlcControl(SdlcControlBits control, ControlState state)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// SDLC control for the GsKw bus of the 9100 session, separate from the IMU, CS and
				// PT buses.
				Get9100Session().GsKwSDLC.SdlcControl(control, state);
				PollInstrumentErrors();
			}
		}

		[DriverMethod()]
		[NimbusCompilerModified]
        SdlcStatus IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.FetchStatus()
		{
	        SdlcStatus fetchStatusReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Reads GsKwSDLC status; the IMU FetchStatus with the same name reads a different
				// object.
				fetchStatusReturn = Get9100Session().GsKwSDLC.FetchStatus();
				PollInstrumentErrors();
			}
			return fetchStatusReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.SendMessage(uint[] data)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();

	            // Checked before Get9100Session, in the same order as the IMU SendMessage.
	            if (data == null)
	                throw new System.ArgumentNullException("data");

				// Like the IMU SendMessage, the array reference is passed on unchanged, and an
				// empty array is forwarded.
				Get9100Session().GsKwSDLC.SendMessage(data);
				PollInstrumentErrors();
			}
		}

		/// <summary>
		/// Handlers are attached to the session's GsKwSDLC object, not to this driver. Subscribing
		/// therefore needs a 9100 session, and the subscription stays with that session object when
		/// CloseIO drops it.
		/// </summary>
		[DriverEvent()]
		event EventHandler<SdlcEventArgs> IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.
			AutoForwardBufferCapacityWarning
        {
			[NimbusCompilerModified]
			add
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// Adding a handler with no 9100 session throws InvalidOperationException, so
					// subscriptions can only be made after InitializeIdentification has opened
					// that session.
					Get9100Session().GsKwSDLC.AutoForwardBufferCapacityWarning += value;
					PollInstrumentErrors();
				}
			}
			[NimbusCompilerModified]
			remove
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// Removal also goes through Get9100Session, so once the 9100 field is null,
					// removing a handler throws InvalidOperationException rather than doing
					// nothing.
					Get9100Session().GsKwSDLC.AutoForwardBufferCapacityWarning -= value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        SdlcFifoWrCount IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.FifoWrCount
		{
			[NimbusCompilerModified]
			get
            {
			    SdlcFifoWrCount fifoWrCountReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// The GsKw bus's own packed write count.
					fifoWrCountReturn = Get9100Session().GsKwSDLC.FifoWrCount;
				    PollInstrumentErrors();
                }
                return fifoWrCountReturn;
            }
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        bool IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.Sync
		{
			[NimbusCompilerModified]
			get
            {
			    bool syncReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// Sync is read from GsKwSDLC under the lock.
					syncReturn = Get9100Session().GsKwSDLC.Sync;
				    PollInstrumentErrors();
                }
                return syncReturn;
            }
			[NimbusCompilerModified]
			set
            {
                
                using (AcquireLock())
                {
                    CheckDisposed();
					// Written to GsKwSDLC under the lock, with no read-back in this method.
					Get9100Session().GsKwSDLC.Sync = value;
					PollInstrumentErrors();
                }
            }
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        byte[] IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.FetchMessageData()
		{
	        byte[] fetchMessageDataReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Returns a byte array, unlike the uint array that SendMessage takes.
				fetchMessageDataReturn = Get9100Session().GsKwSDLC.FetchMessageData();
				PollInstrumentErrors();
			}
			return fetchMessageDataReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        RxSdlcMessage IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.ReadMessage()
		{
	        RxSdlcMessage readMessageReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Reads from GsKwSDLC, not ImuEmulator, even though the member name is the same;
				// the interface the caller holds selects the bus.
				readMessageReturn = Get9100Session().GsKwSDLC.ReadMessage();
				PollInstrumentErrors();
			}
			return readMessageReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        RxSdlcMessage[] IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.ReadAllMessages()
		{
	        RxSdlcMessage[] readAllMessagesReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Same lock and GsKwSDLC object as ReadMessage.
				readAllMessagesReturn = Get9100Session().GsKwSDLC.ReadAllMessages();
				PollInstrumentErrors();
			}
			return readAllMessagesReturn;
		}

		/// <summary>
		/// Handlers live on the session's GsKwSDLC object, as with
		/// AutoForwardBufferCapacityWarning.
		/// </summary>
		[DriverEvent()]
		event EventHandler<SdlcEventArgs> IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.AutoForwardProcessExited
        {
			[NimbusCompilerModified]
			add
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// Same rule as AutoForwardBufferCapacityWarning: adding a handler throws when
					// no 9100 session exists.
					Get9100Session().GsKwSDLC.AutoForwardProcessExited += value;
					PollInstrumentErrors();
				}
			}
			[NimbusCompilerModified]
			remove
			{
				using (AcquireLock())
				{
					CheckDisposed();
					// Like the other event, removal throws InvalidOperationException when the 9100
					// field is null.
					Get9100Session().GsKwSDLC.AutoForwardProcessExited -= value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        RxSdlcAutoForwardBuffer IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.SdlcAutoForwardBuffer
		{
			[NimbusCompilerModified]
			get
            {
			    RxSdlcAutoForwardBuffer sdlcAutoForwardBufferReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// The buffer figures come from GsKwSDLC on each get; this driver keeps no
					// copy.
					sdlcAutoForwardBufferReturn = Get9100Session().GsKwSDLC.SdlcAutoForwardBuffer;
				    PollInstrumentErrors();
                }
                return sdlcAutoForwardBufferReturn;
            }
		}
		#endregion

		#region IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA Members
		/// <summary>
		/// PT and CS also return this instance. The two channels are told apart only by which
		/// interface the caller holds.
		/// </summary>
		[DriverProperty("", SuppressPollInstrumentErrors = true)]
		IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.PT
		{
			[NimbusCompilerModified]
			get
			{
				IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT pTReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					// Returns this object as the PT view, so PT and CS calls also take the one
					// driver lock.
					pTReturn = this;
				}
				return pTReturn;
			}
		}

		[DriverProperty("", SuppressPollInstrumentErrors = true)]
		IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.CS
		{
			[NimbusCompilerModified]
			get
			{
				IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS cSReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					// Returns this object as the CS view; the calls then go to
					// EdaEmulator.ChannelA.CS on the 9100 session.
					cSReturn = this;
				}
				return cSReturn;
			}
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		Scoreboard IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchScoreboard()
		{
			Scoreboard fetchScoreboardReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Every ChannelA member reaches EdaEmulator.ChannelA on the 9100 session.
				fetchScoreboardReturn = Get9100Session().EdaEmulator.ChannelA.FetchScoreboard();
				PollInstrumentErrors();
			}
			return fetchScoreboardReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
		KwdlStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchKwdlStatus()
		{
	        KwdlStatus fetchKwdlStatusReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Read from the encryptor/decryptor ChannelA under the lock.
				fetchKwdlStatusReturn = Get9100Session().EdaEmulator.ChannelA.FetchKwdlStatus();
				PollInstrumentErrors();
			}
			return fetchKwdlStatusReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		CvcwData IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchCVCWData()
		{
			CvcwData fetchCVCWData;
			using (AcquireLock())
			{
				CheckDisposed();
				// Read from the encryptor/decryptor ChannelA under the lock.
				fetchCVCWData = Get9100Session().EdaEmulator.ChannelA.FetchCVCWData();
				PollInstrumentErrors();
			}
			return fetchCVCWData;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
        byte[] IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchCVData()
		{
	        byte[] fetchCVDataReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// The byte array comes from the session; this method does not copy or check it.
				fetchCVDataReturn = Get9100Session().EdaEmulator.ChannelA.FetchCVData();
				PollInstrumentErrors();
			}
			return fetchCVDataReturn;
		}

        [DriverMethod()]
		[NimbusCompilerModified]
		EdaStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchEdaStatus()
		{
			EdaStatus fetchStatusReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Read from the encryptor/decryptor ChannelA under the lock.
				fetchStatusReturn = Get9100Session().EdaEmulator.ChannelA.FetchEdaStatus();
				PollInstrumentErrors();
			}
			return fetchStatusReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.Configure(EdaConfig configuration)
		{
			using (AcquireLock())
			{
				CheckDisposed();
				// configuration is passed to the session as a whole. The flag properties below
				// each change one part of the configuration through their own call.
				Get9100Session().EdaEmulator.ChannelA.Configure(configuration);
				PollInstrumentErrors();
			}
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		EdaConfig IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchConfiguration()
		{
			EdaConfig fetchConfigurationReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Read back from the session; nothing is cached from an earlier Configure call.
				fetchConfigurationReturn = Get9100Session().EdaEmulator.ChannelA.FetchConfiguration();
				PollInstrumentErrors();
			}
			return fetchConfigurationReturn;
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaPbitValid
		{
			[NimbusCompilerModified]
			get
			{
				bool edaPbitValidReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					edaPbitValidReturn = Get9100Session().EdaEmulator.ChannelA.EdaPbitValid;
					PollInstrumentErrors();
				}
				return edaPbitValidReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Each flag setter is a separate locked call, so setting several flags from
					// one thread gives other threads a chance to run between them.
					Get9100Session().EdaEmulator.ChannelA.EdaPbitValid = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaPbitPass
		{
			[NimbusCompilerModified]
			get
			{
				bool edaPbitPassReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					edaPbitPassReturn = Get9100Session().EdaEmulator.ChannelA.EdaPbitPass;
					PollInstrumentErrors();
				}
				return edaPbitPassReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.EdaPbitPass = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVReadyValid
		{
			[NimbusCompilerModified]
			get
			{
				bool edaCVReadyValidReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					edaCVReadyValidReturn = Get9100Session().EdaEmulator.ChannelA.EdaCVReadyValid;
					PollInstrumentErrors();
				}
				return edaCVReadyValidReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.EdaCVReadyValid = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVReady
		{
			[NimbusCompilerModified]
			get
			{
				bool edaCVReadyReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					edaCVReadyReturn = Get9100Session().EdaEmulator.ChannelA.EdaCVReady;
					PollInstrumentErrors();
				}
				return edaCVReadyReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.EdaCVReady = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVClearPassFailValid
		{
			[NimbusCompilerModified]
			get
			{
				bool edaCVClearPassFailValidReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					edaCVClearPassFailValidReturn = Get9100Session().EdaEmulator.ChannelA.EdaCVClearPassFailValid;
					PollInstrumentErrors();
				}
				return edaCVClearPassFailValidReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.EdaCVClearPassFailValid = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVClearPassFail
		{
			[NimbusCompilerModified]
			get
			{
				bool edaCVClearPassFailReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					edaCVClearPassFailReturn = Get9100Session().EdaEmulator.ChannelA.EdaCVClearPassFail;
					PollInstrumentErrors();
				}
				return edaCVClearPassFailReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.EdaCVClearPassFail = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		Int16 IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaNumCVClear
		{
			[NimbusCompilerModified]
			get
			{
				short edaNumCVClearReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					edaNumCVClearReturn = Get9100Session().EdaEmulator.ChannelA.EdaNumCVClear;
					PollInstrumentErrors();
				}
				return edaNumCVClearReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// The short is passed on unchanged. This method makes no 0 to 15 check, so a
					// value such as 20 or -1 still reaches the session.
					Get9100Session().EdaEmulator.ChannelA.EdaNumCVClear = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		Int16 IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlRFTemp
		{
			[NimbusCompilerModified]
			get
			{
				short kwdlRFTempReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					kwdlRFTempReturn = Get9100Session().EdaEmulator.ChannelA.KwdlRFTemp;
					PollInstrumentErrors();
				}
				return kwdlRFTempReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// This method makes no 0 to 255 check; a negative short is forwarded as it is.
					Get9100Session().EdaEmulator.ChannelA.KwdlRFTemp = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlMbitPass
		{
			[NimbusCompilerModified]
			get
			{
				bool kwdlMbitPassReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					kwdlMbitPassReturn = Get9100Session().EdaEmulator.ChannelA.KwdlMbitPass;
					PollInstrumentErrors();
				}
				return kwdlMbitPassReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.KwdlMbitPass = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlMbitComplete
		{
			[NimbusCompilerModified]
			get
			{
				bool kwdlMbitCompleteReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					kwdlMbitCompleteReturn = Get9100Session().EdaEmulator.ChannelA.KwdlMbitComplete;
					PollInstrumentErrors();
				}
				return kwdlMbitCompleteReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.KwdlMbitComplete = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlPbitPass
		{
			[NimbusCompilerModified]
			get
			{
				bool kwdlPbitPassReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					kwdlPbitPassReturn = Get9100Session().EdaEmulator.ChannelA.KwdlPbitPass;
					PollInstrumentErrors();
				}
				return kwdlPbitPassReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.KwdlPbitPass = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		KwdlState IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlState
		{
			[NimbusCompilerModified]
			get
			{
				KwdlState kwdlStateReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					kwdlStateReturn = Get9100Session().EdaEmulator.ChannelA.KwdlState;
					PollInstrumentErrors();
				}
				return kwdlStateReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// The KwdlState value is forwarded without any check in this method.
					Get9100Session().EdaEmulator.ChannelA.KwdlState = value;
					PollInstrumentErrors();
				}
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlLinkUp
		{
			[NimbusCompilerModified]
			get
			{
				bool kwdlLinkUpReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					kwdlLinkUpReturn = Get9100Session().EdaEmulator.ChannelA.KwdlLinkUp;
					PollInstrumentErrors();
				}
				return kwdlLinkUpReturn;
			}
			[NimbusCompilerModified]
			set
			{  
				using (AcquireLock())
				{
					CheckDisposed();
					// Written under the lock with no read-back, like EdaPbitValid.
					Get9100Session().EdaEmulator.ChannelA.KwdlLinkUp = value;
					PollInstrumentErrors();
				}
			}
		}
		#endregion

		#region IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS members

		[DriverMethod()]
		[NimbusCompilerModified]
		SdlcStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.FetchSdlcStatus()
		{
	        SdlcStatus fetchSdlcStatusReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Forwarded to EdaEmulator.ChannelA.CS; the PT member of the same name below goes
				// to ChannelA.PT.
				fetchSdlcStatusReturn = Get9100Session().EdaEmulator.ChannelA.CS.FetchSdlcStatus();
				PollInstrumentErrors();
			}
			return fetchSdlcStatusReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.
			SdlcControl(SdlcControlBits control, ControlState state)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();
				// control and state go to the CS bus unchanged.
				Get9100Session().EdaEmulator.ChannelA.CS.SdlcControl(control, state);
				PollInstrumentErrors();
			}
		}

		[DriverMethod()]
		[NimbusCompilerModified]
        RxSdlcMessage[] IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.ReadAllMessages()
		{
	        RxSdlcMessage[] readAllMessagesReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Reads from the CS bus only; PT messages come from the PT member with the same
				// name.
				readAllMessagesReturn = Get9100Session().EdaEmulator.ChannelA.CS.ReadAllMessages();
				PollInstrumentErrors();
			}
			return readAllMessagesReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
        RxSdlcMessage IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.ReadMessage()
		{
	        RxSdlcMessage readMessageReturn;
	        using (AcquireLock())
			{
				CheckDisposed();
				// Reads from the CS bus only, under the driver lock.
				readMessageReturn = Get9100Session().EdaEmulator.ChannelA.CS.ReadMessage();
				PollInstrumentErrors();
			}
			return readMessageReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
        void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.SendMessage(uint[] data)
		{
	        
	        using (AcquireLock())
			{
				CheckDisposed();

	            // Checked before Get9100Session, in the same order as the IMU SendMessage.
	            if (data == null)
	                throw new System.ArgumentNullException("data");

				// Sent on the CS bus; an empty array is forwarded unchanged.
				Get9100Session().EdaEmulator.ChannelA.CS.SendMessage(data);
				PollInstrumentErrors();
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
        SdlcFifoWrCount IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.FifoWrCount
		{
			[NimbusCompilerModified]
			get
            {
			    SdlcFifoWrCount fifoWrCountReturn;
                using (AcquireLock())
                {
                    CheckDisposed();
					// The CS bus's own packed write count.
					fifoWrCountReturn = Get9100Session().EdaEmulator.ChannelA.CS.FifoWrCount;
				    PollInstrumentErrors();
                }
                return fifoWrCountReturn;
            }
		}
		#endregion

		#region IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT members

		[DriverMethod()]
		[NimbusCompilerModified]
		void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.SdlcControl(SdlcControlBits control, ControlState state)
		{

			using (AcquireLock())
			{
				CheckDisposed();
				// control and state go to the PT bus unchanged.
				Get9100Session().EdaEmulator.ChannelA.PT.SdlcControl(control, state);
				PollInstrumentErrors();
			}
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		SdlcStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.FetchSdlcStatus()
		{
			SdlcStatus fetchSdlcStatusReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Forwarded to EdaEmulator.ChannelA.PT, the counterpart of the CS FetchSdlcStatus.
				fetchSdlcStatusReturn = Get9100Session().EdaEmulator.ChannelA.PT.FetchSdlcStatus();
				PollInstrumentErrors();
			}
			return fetchSdlcStatusReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		RxSdlcMessage[] IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.ReadAllMessages()
		{
			RxSdlcMessage[] readAllMessagesReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Reads from the PT bus only; CS messages come from the CS member with the same
				// name.
				readAllMessagesReturn = Get9100Session().EdaEmulator.ChannelA.PT.ReadAllMessages();
				PollInstrumentErrors();
			}
			return readAllMessagesReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		RxSdlcMessage IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.ReadMessage()
		{
			RxSdlcMessage readMessageReturn;
			using (AcquireLock())
			{
				CheckDisposed();
				// Reads from the PT bus only, under the driver lock.
				readMessageReturn = Get9100Session().EdaEmulator.ChannelA.PT.ReadMessage();
				PollInstrumentErrors();
			}
			return readMessageReturn;
		}

		[DriverMethod()]
		[NimbusCompilerModified]
		void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.SendMessage(uint[] data)
		{

			using (AcquireLock())
			{
				CheckDisposed();

				// Checked before Get9100Session, in the same order as the IMU SendMessage.
				if (data == null)
					throw new System.ArgumentNullException("data");

				// Sent on the PT bus; an empty array is forwarded unchanged.
				Get9100Session().EdaEmulator.ChannelA.PT.SendMessage(data);
				PollInstrumentErrors();
			}
		}

		[DriverProperty()]
		[Simulation(SimulationMode.Manual)]
		SdlcFifoWrCount IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.FifoWrCount
		{
			[NimbusCompilerModified]
			get
			{
				SdlcFifoWrCount fifoWrCountReturn;
				using (AcquireLock())
				{
					CheckDisposed();
					// The PT bus's own packed write count.
					fifoWrCountReturn = Get9100Session().EdaEmulator.ChannelA.PT.FifoWrCount;
					PollInstrumentErrors();
				}
				return fifoWrCountReturn;
			}
		}
		#endregion
		#region IGuidedElectronicsUnitTestControl members

		/// <summary>
		/// The driver lock is held for the whole call, so every other member of this driver waits
		/// until WaitForMsg returns. count is passed through unchanged, including 0.
		/// </summary>
		[DriverMethod()]
		[NimbusCompilerModified]
		void IGuidedElectronicsUnitTestControl.WaitForMsg(ushort count)
		{

			using (AcquireLock())
			{
				CheckDisposed();
				// count is a ushort, so the largest request is 65535. This call returns only when
				// the session's Test object returns, and PollInstrumentErrors runs after that.
				Get9100Session().Test.WaitForMsg(count);
				PollInstrumentErrors();
			}
		}

		#endregion
	}
}
