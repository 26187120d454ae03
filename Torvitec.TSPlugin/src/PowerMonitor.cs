/*
 * Tracks how long the test hardware on each socket may stay powered. While a test runs it counts
 * down the remaining on-time; while the hardware is off it buys on-time back at a cooling rate;
 * when on-time or cumulative run time runs out it forces a shutdown and a recovery period.
 * Per-socket state is kept in a static dictionary of StopWatchTaskObject entries: Initialize adds
 * them, and UsrPowerMonitor, CreateTimer, StopTimer and MonitorLoop read and update them.
 * UsrPowerMonitor is the entry point: it charges the time since its last call to the current
 * cycle, applies the client command, then starts or stops a background MonitorLoop task. Limits
 * come from model plugin options or from UsrPowerLimits, on-time and run time persist per unit
 * through DatabaseInterface, and progress goes to a separate Power Monitor UI process over a
 * net.tcp channel opened anew for each call.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.TestStand.Interop.API;
using PowerMonitorService;
using Logger = Torvitec.Common.Logger.Log<Torvitec.TSPlugin.PowerMonitor>;

#endregion

namespace Torvitec.TSPlugin
{
    /// <summary>
    /// Instance members keep the socket and unit being worked on (StopWatchTask, Uut), while
    /// limits, the model plugin and the socket table are static, so every instance shares them.
    /// </summary>
    public class PowerMonitor : IDisposable
    {
        /// <summary>
        /// Everything tracked for one socket: the TestStand objects used to read the unit and to
        /// terminate the test, the cancellation source and task of its MonitorLoop, and the
        /// persisted power counters.
        /// </summary>
        private class StopWatchTaskObject
        {
            /// <summary>
            /// Terminated when on-time expires (unless power is shared), and used to poll the
            /// TestStand termination monitor inside MonitorLoop.
            /// </summary>
            public Execution ExecutionObject;
            
            /// <summary>
            /// Supplies the runstate.root.locals.uut serial and part number, and its Engine is used
            /// to terminate all executions when power is shared.
            /// </summary>
            public SequenceContext SeqContext;
            
            /// <summary>
            /// Non-null only while a MonitorLoop is set up or running; CreateTimer creates it, and
            /// MonitorLoop's finally block disposes it and sets it to null so the next CreateTimer
            /// can start a new loop.
            /// </summary>
            public CancellationTokenSource TokenSource;
            
            /// <summary>
            /// The task running MonitorLoop for this socket; CreateTimer waits on it before
            /// replacing a cancelled loop.
            /// </summary>
            public Task StopWatchTask;
            
            /// <summary>
            /// Restarted when MonitorLoop begins and stopped in its finally block; StopTimer polls
            /// IsRunning to learn that the loop has ended.
            /// </summary>
            public Stopwatch Stopwatch = new Stopwatch();
            
            /// <summary>
            /// Survives repeated Initialize calls for the same socket index, so counters carry over
            /// from one test run to the next.
            /// </summary>
            public PowerMonitorData PowerMonitorState = new PowerMonitorData();
        }

        /****************************************
        * Power Monitor internal definitions
        ****************************************/
        #region Power Monitor internal definitions

        private class PowerMonitorData
        {
            /// <summary>
            /// Seconds of on-time accumulated since the last reset; once it reaches
            /// MaxCumulativeRunTime (with the secondary limit enabled) power is cut and the longer
            /// RecoverTime2 applies.
            /// </summary>
            public long CumulativeRunTime;

            /// <summary>
            /// Unix time in seconds of the last UsrPowerMonitor call for this socket. It starts at
            /// 0, so the first call sees the full Unix time as elapsed.
            /// </summary>
            public ulong LastUpdate;

            /// <summary>
            /// Defaults to TEX_POWER_OFF, the first enum member, which EvaluatePowerCycle handles
            /// only in its default branch. A TEX_POWER_RESET call or a database load sets a real
            /// INTERNAL_ cycle.
            /// </summary>
            public MachineState PowerCycle;

            /// <summary>
            /// Seconds spent off during a recovery cycle, compared against RecoverTime or
            /// RecoverTime2 in GetRecoveryTime; a database load sets it to the seconds since the
            /// stored time stamp.
            /// </summary>
            public long PowerOffCount;

            /// <summary>
            /// Seconds of on-time left. The code caps it at MaxTimeMinusMargin, and a negative
            /// value loaded from the database is reset to that ceiling.
            /// </summary>
            public long PowerOnCount;

            /// <summary>
            /// Off seconds collected but not yet turned into on-time by EvaluatePowerCycle.
            /// </summary>
            public long BuyBackTime = -1;
        }
        
        /// <summary>
        /// Negative codes returned in PowerMonitorError.Code by the public methods.
        /// </summary>
        public enum ErrorCodes
        {
            GenericErr               = -8000,
            PowerMonitorInitErr      = -8001,
            ClearSocketTableErr      = -8002,
            UpdateSocketTableErr     = -8003,
            SocketIndexInvalid       = -8004,
            NoDataForSocket          = -8005,
            ModelPluginNull          = -8006,
            MarginGreaterThanMax     = -8007,
            /// <summary>
            /// Has the same numeric value as PowerMonitorInitErr; SetModelPlugin returns it for a
            /// null argument and for a missing ModelType entry.
            /// </summary>
            PropertyObjectNullCode   = -8001
        }

        /// <summary>
        /// Result value returned by the public methods. Code and Msg are meaningful only when
        /// Occurred is true.
        /// </summary>
        public struct PowerMonitorError
        {
            public int Code;

            public string Msg;

            public bool Occurred;
        }

        private const int WarningLimit = 30;

        /// <summary>
        /// The on-timer in MonitorLoop treats a remaining count at or below this many seconds as
        /// expired.
        /// </summary>
        private const int TimeExpired = 0;

        /// <summary>
        /// Every service call builds its own ChannelFactory against this endpoint with an unsecured
        /// NetTcpBinding.
        /// </summary>
        private const string ServiceAddress = "net.tcp://localhost:7731/PowerMonitorService";

        private const int millisecsPerSec = 1000;

        /// <summary>
        /// Sleep between MonitorLoop ticks, so the UI receives roughly fifty updates per second
        /// plus the time each service call takes.
        /// </summary>
        private const int millisecondsDutyCycle = 20;
        #endregion


        /****************************************
        * Shared Properties
        ****************************************/
        #region Shared Properties

        private static Dictionary<int, StopWatchTaskObject> _stopWatchTaskDictionary = new Dictionary<int, StopWatchTaskObject>();
        /// <summary>
        /// Root path inside the model plugin PropertyObject under which all power options below are
        /// read and written.
        /// </summary>
        private const string PluginSpecificOptions = "PluginSpecific.Options";

        #region Plugin Options Names

        private const string Shared_Power_Option = PluginSpecificOptions + ".Shared_Power";

        private const string MaxPowerOnTime_Option = PluginSpecificOptions + ".Max_Power_On_Time";

        private const string MarginPowerTime_Option = PluginSpecificOptions + ".Margin_Power_Time";

        private const string RecoverTime_Option = PluginSpecificOptions + ".Recover_Time";

        private const string CoolingRateTimeToPass_Option = PluginSpecificOptions + ".Time_To_Pass";

        private const string CoolingRateTimeToBuyBack_Option = PluginSpecificOptions + ".Time_To_Buy_Back";


        private const string HasSecondaryTimeLimit_Option = PluginSpecificOptions + ".Has_Secondary_Time_Limit";

        private const string MaxCumulativeTime_Option = PluginSpecificOptions + ".Max_Cumulative_Time";

        private const string RecoverTime2_Option = PluginSpecificOptions + ".Recover_Time_2";

        private const string CoolingRateTimeToPass2_Option = PluginSpecificOptions + ".Time_To_Pass_2";

        private const string CoolingRateTimeToBuyBack2_Option = PluginSpecificOptions + ".Time_To_Buy_Back_2";
        #endregion

        /// <summary>
        /// Shared by all instances and sockets; set by Initialize, SetModelPlugin, and released and
        /// set to null by Dispose.
        /// </summary>
        private static PropertyObject ModelPlugin;

        /// <summary>
        /// When true, an expired socket terminates every execution in the engine instead of only
        /// its own.
        /// </summary>
        private static bool _sharedPower = false;

        /// <summary>
        /// Filled by SetModelPlugin from the model data's ModelType entry.
        /// </summary>
        private static string _modelType;

        // machine power metrologies
        private static long CoolingRateTimeToBuyBack = -1;

        /// <summary>
        /// The limits below are whole seconds. A value of -1 means unset, and the secondary-limit
        /// comparisons in GetCoolingRates and UsrPowerMonitor check that the values are positive
        /// first.
        /// </summary>
        private static long CoolingRateTimeToBuyBack2 = -1;

        private static long CoolingRateTimeToPass = -1;

        /// <summary>
        /// A cooling rate is the pair TimeToPass:TimeToBuyBack; TimeToPass seconds spent off earn
        /// TimeToBuyBack seconds of on-time.
        /// </summary>
        private static long CoolingRateTimeToPass2 = -1;

        /// <summary>
        /// Threshold on PowerMonitorData.CumulativeRunTime that triggers the secondary limit and
        /// its longer recovery.
        /// </summary>
        private static long MaxCumulativeRunTime = -1;

        /// <summary>
        /// Configured maximum on-time in seconds before the margin is taken off.
        /// </summary>
        private static long MaxTime = -1;

        /// <summary>
        /// Usable on-time: MaxTime less the margin. It is the full value a socket is given and the
        /// ceiling every buy-back is clamped to.
        /// </summary>
        private static long MaxTimeMinusMargin = -1;

        /// <summary>
        /// Minimum seconds a socket must stay off after a shutdown before its on-time is restored.
        /// </summary>
        private static long RecoverTime = -1;

        /// <summary>
        /// Recovery time used instead of RecoverTime once cumulative run time has passed
        /// MaxCumulativeRunTime with the secondary limit enabled.
        /// </summary>
        private static long RecoverTime2 = -1;

        private static object _powerOnTimerLock = new object();
        
        private static object _stopTimerLock = new object();

        private static object _recoverTimerLock = new object();

        #endregion

        /****************************************
        * Instance Properties
        ****************************************/
        #region Instance Properties

        private string Address { get; set; }

        /// <summary>
        /// Name of the entry read from the modelData PropertyObject in SetModelPlugin.
        /// </summary>
        private const string ModelTypeLookup = "ModelType";

        /// <summary>
        /// Static, so every instance sees the value set by the most recent SetModelPlugin call.
        /// </summary>
        public static string ModelType
        {
            get => _modelType;
            set => _modelType = value;
        }

        /// <summary>
        /// Executing assembly's simple name, prefixed to error messages.
        /// </summary>
        private object _assemblyName;

        /// <summary>
        /// Entry for the socket currently being processed. UsrPowerMonitor and
        /// AddSocketToPowerListView assign it, and the helpers that read it (EvaluatePowerCycle,
        /// ExecutePowerCommand, GetUutDataFromDatabase, WriteToDatabase, GetRecoveryTime) depend on
        /// that assignment happening first.
        /// </summary>
        private StopWatchTaskObject StopWatchTask;

        private string UutSN;

        private string UutPartNumber;

        /// <summary>
        /// The runstate.root.locals.uut object of the sequence context passed to the latest
        /// UsrPowerMonitor call; read by the database helpers.
        /// </summary>
        private PropertyObject Uut;

        private bool _disposed;

        #endregion

        /****************************************
         * Constructors and Destructors
         ****************************************/
        #region Constructors and Destructors

        public PowerMonitor()
        {
            // Every service channel this instance opens uses this address.
            Address = ServiceAddress;

            _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

            // Constructing an instance launches the Power Monitor UI process if it is not already
            // running, which can block for about three seconds.
            StartPowerMonitor();
        }

        /// <summary>
        /// The finalizer passes false, so the socket table and COM objects are left alone and only
        /// the garbage-collection steps of Dispose(bool) run.
        /// </summary>
        ~PowerMonitor()
        {
            Dispose(false);
        }
        #endregion

        /****************************************
         * Internal Power Monitor States
         ****************************************/
        #region Internal Power Monitor states

        public enum MachineState
        {
            TEX_POWER_OFF,
            TEX_POWER_ON,
            TEX_POWER_TIME,
            TEX_POWER_STATE,
            TEX_POWER_RESET,
            INTERNAL_POWER_ON,
            INTERNAL_POWER_OFF,
            INTERNAL_POWER_SHUTDOWN,
            INTERNAL_POWER_RECOVER
        }
        #endregion

        /****************************************
         * Public Properties
         ****************************************/
        #region Public Constants

        public const string Sequential = "Sequential";

        public const string Batch = "Batch";

        public const string Parallel = "Parallel";
        #endregion

        /****************************************
         * Public Functions
         ****************************************/
        #region Public Functions

        public PowerMonitorError Initialize(SequenceContext seqContext,
                                            Execution executionObject,
                                            PropertyObject modelPlugin,
                                            int socketIndex)
        {
            // Returned unchanged on success.
            PowerMonitorError error = new PowerMonitorError
            {
                Code = 0,
                Msg = string.Empty,
                Occurred = false
            };

            try
            {
                // Dispose sets the shared table to null, so it is rebuilt here before use.
                if (_stopWatchTaskDictionary == null)
                {
                    _stopWatchTaskDictionary = new Dictionary<int, StopWatchTaskObject>();
                }

                // A socket seen before keeps its existing entry, including power counters and any
                // running timer; only its TestStand context and execution are replaced.
                if (_stopWatchTaskDictionary.TryGetValue(socketIndex, out StopWatchTaskObject stopWatchTaskObj))
                {
                    stopWatchTaskObj.SeqContext = seqContext;
                    stopWatchTaskObj.ExecutionObject = executionObject;
                    _stopWatchTaskDictionary.Remove(socketIndex);
                }
                else
                {
                    stopWatchTaskObj = new StopWatchTaskObject
                    {
                        SeqContext = seqContext,
                        ExecutionObject = executionObject
                    };
                }
                // Add throws on a duplicate key, which is why an existing entry is removed first.
                _stopWatchTaskDictionary.Add(socketIndex, stopWatchTaskObj);

                // Overwrites the static plugin for all instances and sockets.
                ModelPlugin = modelPlugin;
            }
            catch (Exception ex)
            {
                // Any failure is reported with the UpdateSocketTableErr code.
                Logger.Error($"Initializing Power Monitor result in: {ex}");

                error.Code     = (int)ErrorCodes.UpdateSocketTableErr;
                error.Msg      = ex.Message;
                error.Occurred = true;
            }

            return error;
        }
        /// <summary>
        /// Asks the Power Monitor service to clear its sequence context. Failures go to the console
        /// only and are not returned.
        /// </summary>
        public void ClearSequenceContext()
        {
            // The factory is disposed when the using block ends; the channel itself is closed on
            // success and aborted on failure.
            using (ChannelFactory<IPowerMonitorService> factory = new ChannelFactory<IPowerMonitorService>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(Address)))
            {
                IPowerMonitorService service = null;

                try
                {
                    service = factory.CreateChannel();
                    
                    service.ClearSequenceContext();

                    ((ICommunicationObject)service).Close();
                }
                catch (Exception ex)
                {
                    (service as ICommunicationObject)?.Abort();

                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// The bool returned by the service is used directly as the failure flag. Occurred starts
        /// out true, so an exception on the call also counts as a failure.
        /// </summary>
        public PowerMonitorError ClearSocketTable()
        {
            PowerMonitorError error = new PowerMonitorError
            {
                Code     = 0,
                Msg      = string.Empty,
                Occurred = true
            };

            using (ChannelFactory<IPowerMonitorService> factory = new ChannelFactory<IPowerMonitorService>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(Address)))
            {
                IPowerMonitorService service = null;

                try
                {
                    service = factory.CreateChannel();

                    // Stored as Occurred: a true result from the service is reported as
                    // ClearSocketTableErr.
                    error.Occurred = service.ClearSocketTable();

                    ((ICommunicationObject)service).Close();
                }
                catch (Exception ex)
                {
                    (service as ICommunicationObject)?.Abort();

                    Logger.Error($"{ex}");
                }
            }

            if (error.Occurred)
            {
                // The message and code are set only after the channel has been handled, whichever
                // way the call ended.
                error.Msg = $"{_assemblyName}, ClearSocketTable() failed.";
                error.Code = (int)ErrorCodes.ClearSocketTableErr;
            }

            return error;
        }

        /// <summary>
        /// Formats seconds as mm:ss. For example, 125.4 rounds to 125, giving 2 minutes and 5
        /// seconds, shown as "02:05". A value that rounds below zero, such as -75, gets angle
        /// brackets: "&lt; 01:15 &gt;". Minutes are not capped, so 6000 seconds gives "100:00".
        /// </summary>
        public string FormatTime(decimal time)
        {
            try
            {
                // Math.Round on a decimal uses banker's rounding here, so 2.5 becomes 2, while the
                // sign test below rounds away from zero. As a result -0.4 shows no brackets and
                // -0.5 does.
                decimal absTime = Math.Round(Math.Abs(time));

                decimal minutes = Math.Floor(absTime / 60);

                decimal seconds = absTime - (minutes * 60m);

                return ((Math.Round(time, 0, MidpointRounding.AwayFromZero) < 0) ? "< " : "") +
                       ((minutes < 10) ? "0" : "") +
                       minutes + ":" +
                       ((seconds < 10) ? "0" : "") +
                       seconds +
                       ((Math.Round(time, 0, MidpointRounding.AwayFromZero) < 0) ? " >" : "");                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes socket data to the Power Monitor service, for updating the Power UI.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public PowerMonitorError SetSocketPowerData(Socket data)
        {
            // Occurred starts as true so that a thrown exception, which is swallowed below, still
            // reports failure.
            PowerMonitorError error = new PowerMonitorError
            {
                Code = 0,
                Msg = string.Empty,
                Occurred = true
            };

            using (ChannelFactory<IPowerMonitorService> factory = new ChannelFactory<IPowerMonitorService>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(Address)))
            {
                IPowerMonitorService service = null;

                try
                {
                    service = factory.CreateChannel();

                    // The service result is used as the failure flag, in the same way as in
                    // ClearSocketTable.
                    error.Occurred = service.UpdateSocket(data);

                    ((ICommunicationObject)service).Close();
                }
                catch
                {
                    (service as ICommunicationObject)?.Abort();
                }
            }

            if (error.Occurred)
            {
                // The message embeds the socket object's ToString output.
                error.Msg = $"{_assemblyName}, UpdateSocket({data}) failed.";
                error.Code = (int)ErrorCodes.UpdateSocketTableErr;
            }

            return error;
        }

        /// <summary>
        /// Passes the on/off flag to the service. Failures abort the channel and are not reported
        /// or logged.
        /// </summary>
        public void SetPowerOnFlag(bool isOn)
        {
            using (ChannelFactory<IPowerMonitorService> factory = new ChannelFactory<IPowerMonitorService>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(Address)))
            {
                IPowerMonitorService service = null;

                try
                {
                    service = factory.CreateChannel();

                    service.SetPowerOnFlag(isOn);

                    ((ICommunicationObject)service).Close();
                }
                catch
                {
                    (service as ICommunicationObject)?.Abort();
                }
            }
        }

        /// <summary>
        /// Asks the service to show its window; failures are logged as errors and otherwise
        /// ignored.
        /// </summary>
        public void ShowUI()
        {
            using (ChannelFactory<IPowerMonitorService> factory = new ChannelFactory<IPowerMonitorService>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(Address)))
            {
                IPowerMonitorService service = null;

                try
                {
                    service = factory.CreateChannel();

                    service.ShowUI();

                    ((ICommunicationObject)service).Close();
                }
                catch (Exception e)
                {
                    (service as ICommunicationObject)?.Abort();

                    Logger.Error(e.ToString());
                }
            }
        }

        //Called to initialize new Socket when buyback occurs
        public void AddSocketToPowerListView(int socketIndex)
        {
            // Negative indexes and a table already disposed return without doing anything.
            if (socketIndex < 0)
            {
                return;
            }
            
            if (_stopWatchTaskDictionary == null)
            {
                return;
            }

            try
            {
                // As a side effect this sets the instance's StopWatchTask field, so later helper
                // calls on this instance work on this socket.
                if (!_stopWatchTaskDictionary.TryGetValue(socketIndex, out StopWatchTask))
                {
                    Logger.Error($"AddSocketToPowerListView(): No Stop Watch Task for socket index {socketIndex}");
                    return;
                }
                // The case-insensitive lookup throws if the path is missing; the catch below turns
                // that into a warning.
                UutSN = StopWatchTask.SeqContext.AsPropertyObject().GetValString("runstate.root.locals.uut.serialnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                UutPartNumber = StopWatchTask.SeqContext.AsPropertyObject().GetValString("runstate.root.locals.uut.partnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);

                // A socket is sent to the UI only when the unit has a part number; the serial
                // number may still be empty.
                if (!string.IsNullOrEmpty(UutPartNumber))
                {
                    Socket data = new Socket()
                    {
                        SocketId = socketIndex,
                        PartNumber = UutPartNumber,
                        SerialNumber = UutSN
                    };

                    SetSocketPowerData(data);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"AddSocketToPower(): {ex}");
            }
        }

        /*------------------------------------------------------------------
         * SetModelPlugin()
         *
         * Stores the model plugin and reads the PowerMonitor options from it
         *------------------------------------------------------------------*/
        public PowerMonitorError SetModelPlugin(PropertyObject modelPlugin, PropertyObject modelData)
        {
            // Occurred stays false unless one of the checks below fails.
            PowerMonitorError error = new PowerMonitorError
            {
                Code = 0,
                Msg = string.Empty,
                Occurred = false
            };

            // A null plugin is recorded as an error but processing continues, and the previously
            // stored plugin remains in place.
            if (modelPlugin == null)
            {
                error.Code = 
                    (int)ErrorCodes.PropertyObjectNullCode;

                error.Msg =
                    "PropertyObject modelPlugin is null";

                Logger.Error("PowerMonitor.cs:SetModelPlugin(PropertyObject modelPlugin, ...): " + error.Msg);

                error.Occurred = true;
            }
            else
            {
                ModelPlugin = modelPlugin;
            }

            if (modelData == null)
            {
                error.Code =
                    (int)ErrorCodes.PropertyObjectNullCode;

                error.Msg =
                    "PropertyObject modelData is null";

                Logger.Error("PowerMonitor.cs:SetModelPlugin(..., PropertyObject modelData, ...): " + error.Msg);

                error.Occurred = true;
                // Without model data there is nothing more to read, so this is the only early
                // return.
                return error;
            }

            if (modelData.Exists(ModelTypeLookup, (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                ModelType = modelData.GetValString(ModelTypeLookup, (int)PropertyOptions.PropOption_CaseInsensitiveLookup);

                // This result replaces the error built so far, so an error for a null modelPlugin
                // above is overwritten. The options are then read from whichever plugin was stored
                // earlier.
                error = SetPowerOptionsFromPlugin();
            }
            else
            {
                error.Code =
                    (int)ErrorCodes.PropertyObjectNullCode;

                error.Msg =
                    "PropertyObject ModelType does not exist";

                Logger.Error("PowerMonitor.cs:SetModelPlugin(PropertyObject modelPlugin, ...): " + error.Msg);

                error.Occurred = true;
            }
            return error;
        }
        #endregion

        /****************************************
         * Private Functions
         ****************************************/
        #region Private Functions

        #region Support Functions

        /// <summary>
        /// This function gets the Cooling rates (Buy Back & Time To Pass). By default the cooling rate is determined by the
        /// "Time to Buy Back" and "Time to Pass" user inputs (in seconds). If the UUT was last tested within the secondary
        /// recovery time and its cumulative run time has surpassed the allowed maximum, the secondary cooling rate is used.
        /// Otherwise the cumulative run time is reset.
        /// </summary>
        /// <param name="pBuyBack"></param>
        /// <param name="pTimeToPass"></param>
        /// <param name="lastTestRunAt"></param>
        /// <returns></returns>
        private bool GetCoolingRates(StopWatchTaskObject stopWatchTaskObj, PropertyObject uut, ref long pBuyBack, ref long pTimeToPass, string lastTestRunAt = "")
        {
            // The primary rate is the default and stays in the ref outputs on every return path
            // unless the secondary rate is chosen below. A true return means failure.
            pTimeToPass = CoolingRateTimeToPass;
            pBuyBack    = CoolingRateTimeToBuyBack;

            // Callers that already hold the last-run value pass it in, which saves a database
            // read; the no-argument path in MonitorLoop and EvaluatePowerCycle reads it here.
            if (string.IsNullOrEmpty(lastTestRunAt) == true)
            {
                bool readFailed;

                int errorCode;

                string errorMessage;

                try
                {
                    readFailed = DatabaseInterface.ReadDatabaseFile(uut, ModelPlugin, out string timeStamp, out lastTestRunAt, out string powerCycle, out string powerOnCount, out string cumulativeRunTime, out errorCode,
                                                                    out errorMessage);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Reading database had exception: {ex}");
                    return true;
                }

                if (readFailed)
                {
                    Logger.Error($"Reading database had error, {errorCode}, {errorMessage}");
                    return readFailed;
                }
            }

            // Convert time UUT was last tested (long) to (UInt64)
            ulong lastUUTRun;

            try
            {
                // Convert.ToInt64 throws on a value that is not numeric. An empty value converts
                // to 0, which fails the lastUUTRun > 0 test below and so resets the cumulative run
                // time.
                lastUUTRun = (ulong)Convert.ToInt64(lastTestRunAt);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex}");
                return true;
            }

            // The next two conditionals determine the cooling rate when the previous run was within the secondary recovery time.
            // This determinant is whether or not cumulative run time has surpassed seconds allowed.
            if (lastUUTRun > 0 && RecoverTime2 > 0 && (stopWatchTaskObj.PowerMonitorState.LastUpdate - lastUUTRun) <= (ulong)RecoverTime2)
            {
                if (MaxCumulativeRunTime > 0 && CoolingRateTimeToPass2 > 0 && CoolingRateTimeToBuyBack2 > 0 &&
                    stopWatchTaskObj.PowerMonitorState.CumulativeRunTime > MaxCumulativeRunTime)
                {
                    pTimeToPass = CoolingRateTimeToPass2;
                    pBuyBack    = CoolingRateTimeToBuyBack2;
                }
            }
            else
            {
                // A unit idle longer than RecoverTime2, or with no valid last run, starts its
                // cumulative run time again from zero.
                stopWatchTaskObj.PowerMonitorState.CumulativeRunTime = 0;
            }
            return false;
        }

        /// <summary>
        /// Loads this socket's counters for the current Uut. It returns true on failure and false
        /// on success, and also returns false when the sequence lacks the UUT serial or part number
        /// locals, in which case nothing is loaded.
        /// </summary>
        private bool GetUutDataFromDatabase()
        {
            // These locals hide the static cooling-rate fields of the same name; they receive the
            // rates chosen by GetCoolingRates below.
            long CoolingRateTimeToBuyBack = -1;
            long CoolingRateTimeToPass    = -1;

            string UutPartNumber     = string.Empty;
            string UutSerialNumber   = string.Empty;

            if (StopWatchTask.SeqContext.AsPropertyObject().Exists("runstate.root.locals.uut.serialnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) &&
                StopWatchTask.SeqContext.AsPropertyObject().Exists("runstate.root.locals.uut.partnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                UutSerialNumber = StopWatchTask.SeqContext.AsPropertyObject().GetValString("runstate.root.locals.uut.serialnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                UutPartNumber   = StopWatchTask.SeqContext.AsPropertyObject().GetValString("runstate.root.locals.uut.partnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
            }
            else
            {
                return false;
            }

            Logger.Info("Retrieving UUT data from database. UutPartNumber:" + UutPartNumber + ", UutSN:" + UutSerialNumber);

            bool queryFailed = true;

            int ErrorCode;

            string ErrorMessage,
                   PowerCycle,
                   LastTestRunAt,
                   PowerOnCountString,
                   TimeStampString,
                   CumulativeRunTimeString;

            try
            {
                // ErrorCode and the strings are out parameters, so they are always assigned when
                // no exception is thrown.
                queryFailed = DatabaseInterface.ReadDatabaseFile(Uut, ModelPlugin, out TimeStampString, out LastTestRunAt, out PowerCycle, out PowerOnCountString, out CumulativeRunTimeString, out ErrorCode, out ErrorMessage);
            }
            catch (Exception ex)
            {
                Logger.Error($"Reading database had exception: {ex.ToString()}");
                return true;
            }

            // A failure with any code other than -1 is logged here, and the code then goes on to
            // parse the returned strings in the else branch.
            if (queryFailed && ErrorCode != -1)
            {
                Logger.Error($"Reading database had error: {ErrorCode}, {ErrorMessage}");
            }

            // ErrorCode -1 is treated as "unit not in the database": the socket gets full usable
            // on-time, and a record is created from these values straight away.
            if (ErrorCode == -1) //New UUT not found in database
            {
                Logger.Warn("Reading database: " + ErrorMessage);
                Logger.Warn("Assuming new UUT. Resetting Power-On time, Power-Off time, and Cumulative Run time. Creating database record for new UUT.");

                StopWatchTask.PowerMonitorState.PowerOnCount = MaxTimeMinusMargin;

                StopWatchTask.PowerMonitorState.PowerOffCount = 0;

                StopWatchTask.PowerMonitorState.CumulativeRunTime = 0;

                StopWatchTask.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_OFF;

                // WriteToDatabase returns true on failure, and that is turned into an exception
                // for the caller.
                if (WriteToDatabase() == true)
                {
                    throw new Exception("Error writing UUT 'Power' data to database");
                }
            }
            else
            {
                Logger.Info("Setting PowerMonitor UUT data from database.");

                long LastUUTRun;

                // All three strings must parse. TimeStampString holds the time of the last write,
                // which WriteToDatabase fills with the current time, so off time is measured from
                // that write.
                if (long.TryParse(CumulativeRunTimeString,out StopWatchTask.PowerMonitorState.CumulativeRunTime)  &&
                    long.TryParse(PowerOnCountString    ,out StopWatchTask.PowerMonitorState.PowerOnCount)        &&
                    long.TryParse(TimeStampString       ,out LastUUTRun))
                {
                    // LastTestRunAt is passed through so that GetCoolingRates does not read the
                    // database a second time.
                    if (GetCoolingRates(StopWatchTask, Uut, ref CoolingRateTimeToBuyBack, ref CoolingRateTimeToPass, LastTestRunAt))
                    {
                        return true;
                    }
                    if (StopWatchTask.PowerMonitorState.PowerOnCount < 0)
                    {
                        StopWatchTask.PowerMonitorState.PowerOnCount = MaxTimeMinusMargin;
                    }
                    else
                    {
                        long CurrentTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

                        // Both the stored off count and the local take the seconds since the last
                        // write.
                        long elapsedTime = StopWatchTask.PowerMonitorState.PowerOffCount = CurrentTime - LastUUTRun;

                        try
                        {
                            // Multiplication happens before the integer division, so 100 seconds
                            // off at a 3:1 rate gives 100*1/3 = 33 seconds back. A TimeToPass of
                            // zero throws DivideByZeroException, caught below.
                            StopWatchTask.PowerMonitorState.PowerOnCount += elapsedTime * CoolingRateTimeToBuyBack / CoolingRateTimeToPass;
                        }
                        catch (DivideByZeroException e)
                        {
                            Logger.Error($"Calculating PowerOnCount buy back result in:{e}.");
                            return true;
                        }

                        // The buy-back never raises on-time above the usable maximum.
                        if (StopWatchTask.PowerMonitorState.PowerOnCount > MaxTimeMinusMargin)
                        {
                            StopWatchTask.PowerMonitorState.PowerOnCount = MaxTimeMinusMargin;
                        }
                    }
                    Logger.Info("Last Test Run at = " + LastTestRunAt + ", " +
                                $"PowerOffCount = {StopWatchTask.PowerMonitorState.PowerOffCount}, " +
                                $"PowerOnCount = {StopWatchTask.PowerMonitorState.PowerOnCount}, " +
                                $"CumulativeRunTime = {StopWatchTask.PowerMonitorState.CumulativeRunTime}");

                }
                else
                {
                    Logger.Error("Parsing the returned UUT data failed.");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes this socket's counters for the current Uut and returns true on failure. The time
        /// stamp written is the current Unix time, the last-run value is LastUpdate, and the
        /// power-cycle field is written empty.
        /// </summary>
        private bool WriteToDatabase()
        {
            // Get UNIX timestamp (in seconds)
            long CurrentTime = DateTimeOffset.Now.ToUnixTimeSeconds();

            string ErrorMessage;

            int ErrorCode;

            bool error = DatabaseInterface.UpdateDatabaseFile(Uut,
                                                              ModelPlugin,
                                                              CurrentTime.ToString(),
                                                              StopWatchTask.PowerMonitorState.LastUpdate.ToString(),
                                                              "",
                                                              StopWatchTask.PowerMonitorState.PowerOnCount.ToString(),
                                                              StopWatchTask.PowerMonitorState.CumulativeRunTime.ToString(),
                                                              out ErrorCode,
                                                              out ErrorMessage);

            if (error)
            {
                Logger.Error(ErrorMessage);
                return error;
            }

            // The serial and part number are read again only for the log line; the write has
            // already happened.
            if (StopWatchTask.SeqContext.AsPropertyObject().Exists("runstate.root.locals.uut.serialnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && StopWatchTask.SeqContext.AsPropertyObject().Exists("runstate.root.locals.uut.partnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                string UutSerialNumber = StopWatchTask.SeqContext.AsPropertyObject().GetValString("runstate.root.locals.uut.serialnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                string UutPartNumber   = StopWatchTask.SeqContext.AsPropertyObject().GetValString("runstate.root.locals.uut.partnumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                Logger.Info("Writing UUT Data, UutPartNumber:" + UutPartNumber + ", UutSN:" + UutSerialNumber);
                Logger.Info($"timeStamp = {CurrentTime}, " +
                            $"Last UUT Update Time = {StopWatchTask.PowerMonitorState.LastUpdate}, " +
                            $"PowerOnCount = {StopWatchTask.PowerMonitorState.PowerOnCount}, " +
                            $"CumulativeRunTime = {StopWatchTask.PowerMonitorState.CumulativeRunTime}");
            }
            return error;
        }

        #endregion

        /// <summary>
        /// This is the engine of the machine power monitor functionality. This function will be called when the client
        /// sends a signal to power the system on or off or when the test has finished and the TestStand program will call this
        /// function with the 'off' command to update the internal timer. This function will deliver the time remaining of power
        /// that is euqal to the minimum 'off' time minus the time that the system has been 'off'. Responding to the client call,
        /// to power the system on, is straightforward. However, upon the power-off call, if power after this power-down will be
        /// lost due to "run" time surpassing the allotted "run" time limit, this function will
        /// signal to the client that the power has been lost in order for the client code to call the kill switch. Once internal
        /// power has been turned off, this function will continue to account for the 'off' time until the 'off' time is greater
        /// than the minimum off time, when power can be restored. It is important to note that any call to power the system on
        /// for the entire duration of the off time will signal to this function that power monitoring has stopped. Therefore,
        /// that call will initialize the countdown timer at the time of the call and respond to the client call that 'power' has
        /// been restored. This is important because it means that the duration between power-ups does not account for the portion
        /// of time that 'machine' power was not energized.
        /// </summary>
        /// <param name="powerCmd">
        ///     (CLIENT) requests power to be turned off or on or (POWER MONITOR) acknowledges power is/is not on
        /// </param>
        /// <param name="sequenceContext">
        ///     (CLIENT) sequence context holding the UUT being tested
        /// </param>
        /// <param name="socketIndex">
        ///     (CLIENT) socket index used to track how many remaining parallel tests exist
        /// </param>
        /// <returns>
        ///     remaining power time
        /// </returns>
        public long UsrPowerMonitor(MachineState powerCmd,
                                    SequenceContext sequenceContext,
                                    int socketIndex)
        {
            // Returns seconds: remaining on-time, a negative recovery countdown, 0 on error or
            // shutdown, or 1 or 0 for a TEX_POWER_STATE query. Any exception terminates the
            // current execution and cancels its timer.
            try
            {
                bool resultError = false;

                // Checking alignment between machine states
                if (Enum.IsDefined(typeof(MachineState), powerCmd) == false)
                {
                    Logger.Error($"UsrPowerMonitor(); {nameof(powerCmd)}={powerCmd} is not a valid MachineState");

                    resultError = true;
                }

                if (sequenceContext == null)
                {
                    Logger.Error("UsrPowerMonitor(); sequenceContext is null");

                    resultError = true;
                }

                if (socketIndex < 0)
                {
                    Logger.Error($"UsrPowerMonitor(); socket {socketIndex} is not valid");

                    resultError = true;
                }

                // All three checks run before returning, so each invalid argument is logged.
                if (resultError)
                {
                    return 0;
                }

                // Sets the StopWatchTask field that every helper below works on.
                if (_stopWatchTaskDictionary.TryGetValue(socketIndex, out StopWatchTask) == false)
                {
                    Logger.Error($"No Stop Watch Task for socket index {socketIndex}");

                    return 0;
                }

                ulong elapsedTime = 0;

                ulong CurrentTime = (ulong)DateTimeOffset.Now.ToUnixTimeSeconds();

                // If the clock has moved backwards since the last call, elapsed time stays 0
                // instead of wrapping around as an unsigned value.
                if (CurrentTime >= StopWatchTask.PowerMonitorState.LastUpdate)
                {
                    elapsedTime = CurrentTime - StopWatchTask.PowerMonitorState.LastUpdate;
                }

                // LastUpdate is advanced before the command is handled, so the next call measures
                // from this one even if handling fails.
                StopWatchTask.PowerMonitorState.LastUpdate = CurrentTime;

                _stopWatchTaskDictionary.Remove(socketIndex);

                _stopWatchTaskDictionary.Add(socketIndex, StopWatchTask);

                Logger.Info($"Current Time (in seconds): {CurrentTime}");

                Logger.Info($"Time elapsed since last call (in seconds): {elapsedTime}");
                
                // The case-insensitive lookup throws if the sequence has no locals.uut; the outer
                // catch then terminates the execution and returns 0.
                Uut = sequenceContext.AsPropertyObject().GetPropertyObject("runstate.root.locals.uut", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);

                // Reset reloads the counters from the database and returns the loaded on-time
                // without charging elapsed time to any cycle or starting a timer.
                if (powerCmd == MachineState.TEX_POWER_RESET) // This command is a "reset" -mostly-, but sets all the cooling rate multiples back to that of Time_To_Pass : Time_To_Buy_Back
                {
                    Logger.Info("Recovering Power-On Time adjusted from previous run.");

                    if (GetUutDataFromDatabase())
                    {
                        throw new Exception("Error in GetUutDataFromDataBase()");
                    }

                    // A socket in recovery stays there; any other socket is put into the power-off
                    // cycle, which buys time back.
                    if (StopWatchTask.PowerMonitorState.PowerCycle != MachineState.INTERNAL_POWER_RECOVER)
                    {
                        StopWatchTask.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_OFF;

                        _stopWatchTaskDictionary.Remove(socketIndex);

                        _stopWatchTaskDictionary.Add(socketIndex, StopWatchTask);
                    }

                    return StopWatchTask.PowerMonitorState.PowerOnCount;
                }

                // Based on the client's command, update the power cycle
                EvaluatePowerCycle(powerCmd, (long)elapsedTime);

                Logger.Info($"EvaluatePowerCycle: {nameof(powerCmd)} = {powerCmd.ToString()}. Current Power cycle = {StopWatchTask.PowerMonitorState.PowerCycle.ToString()}");

                // Execute power cycle
                bool powerRequested = ExecutePowerCommand(powerCmd, out MachineState powerState);

                Logger.Info($"ExecutePowerCommand: {nameof(powerCmd)} = {powerCmd.ToString()}. Next Power cycle = {StopWatchTask.PowerMonitorState.PowerCycle.ToString()}");

                _stopWatchTaskDictionary.Remove(socketIndex);

                _stopWatchTaskDictionary.Add(socketIndex, StopWatchTask);

                // Only TEX_POWER_STATE returns true, and the value returned is 1 for on or 0 for
                // off.
                if (powerRequested)// If the client requested whether Power is On or Off, then return the Power State without updating the associated time
                {
                    Logger.Info("Machine Power State was requested.");

                    return (int)powerState;
                }

                // From here the return value and timer depend on the cycle left by
                // ExecutePowerCommand.
                switch (StopWatchTask.PowerMonitorState.PowerCycle)
                {
                    // A shutdown stops the running timer, and 0 tells the client that no on-time
                    // is left.
                    case MachineState.INTERNAL_POWER_SHUTDOWN:
                    {
                        StopTimer(socketIndex);

                        return 0;
                    }
                    case MachineState.INTERNAL_POWER_RECOVER:
                    {
                        // This is negative while recovery is still due, so CreateTimer starts
                        // MonitorLoop in its count-up recovery mode.
                        long timeRemaining = GetRecoveryTime(); // remaining time until device is expected to "turn-off"

                        // CreateTimer does nothing if a loop for this socket is still active,
                        // because no StopTimer call comes first on this path.
                        CreateTimer(socketIndex, timeRemaining);

                        Logger.Info($"Recover Timer started: {timeRemaining}");

                        return timeRemaining;
                    }
                    case MachineState.INTERNAL_POWER_ON:
                    {
                        Logger.Info($"Remaining Power-On Time (in seconds): {StopWatchTask.PowerMonitorState.PowerOnCount}");

                        // The previous loop is cancelled and waited for first, so the new
                        // countdown starts from the updated PowerOnCount.
                        StopTimer(socketIndex);

                        CreateTimer(socketIndex, StopWatchTask.PowerMonitorState.PowerOnCount);

                        Logger.Info($"Power On Timer started: {StopWatchTask.PowerMonitorState.PowerOnCount}");

                        return StopWatchTask.PowerMonitorState.PowerOnCount;
                    }
                    case MachineState.INTERNAL_POWER_OFF:
                    {
                        Logger.Info($"Remaining Power-On Time (in seconds): {StopWatchTask.PowerMonitorState.PowerOnCount}");

                        StopTimer(socketIndex);

                        Logger.Info($"Power On Timer stopped: {StopWatchTask.PowerMonitorState.PowerOnCount}");

                        // An off timer that shows buy-back on the UI runs only while on-time is
                        // below its ceiling.
                        if (StopWatchTask.PowerMonitorState.PowerOnCount < MaxTimeMinusMargin)
                        {
                            CreateTimer(socketIndex, StopWatchTask.PowerMonitorState.PowerOnCount, true);
                        }

                        return StopWatchTask.PowerMonitorState.PowerOnCount;
                    }
                    // Covers TEX_ values left in PowerCycle, for example the default before any
                    // reset.
                    default:
                    {
                        Logger.Info($"Remaining Power-On Time (in seconds): {StopWatchTask.PowerMonitorState.PowerOnCount}");

                        return StopWatchTask.PowerMonitorState.PowerOnCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex}");

                // Null-conditional calls, because the exception may come before StopWatchTask is
                // set.
                StopWatchTask?.ExecutionObject?.Terminate();

                StopWatchTask?.TokenSource?.Cancel();
                
                return 0;
            }
        }

        /// <summary>
        /// Returns minus the seconds of recovery still owed. With RecoverTime 1200 and
        /// PowerOffCount 300 it returns -900, and 0 or more means recovery is complete. The longer
        /// RecoverTime2 applies once cumulative run time reaches MaxCumulativeRunTime and the
        /// plugin enables the secondary limit.
        /// </summary>
        private long GetRecoveryTime()
        {
            // This reads the static ModelPlugin, so it throws if the plugin has been released or
            // never set.
            long timeRemaining = StopWatchTask.PowerMonitorState.CumulativeRunTime >= MaxCumulativeRunTime && ModelPlugin.GetValBoolean(HasSecondaryTimeLimit_Option, 0) ? 
                -(RecoverTime2 - StopWatchTask.PowerMonitorState.PowerOffCount) :
                -(RecoverTime - StopWatchTask.PowerMonitorState.PowerOffCount);

            Logger.Info($"Remaining time to recover (in seconds): {timeRemaining}");

            return timeRemaining;
        }

        /// <summary>
        /// Sets limits from client strings, updates the static fields and writes the same values
        /// back into the plugin options. It returns true on error. An empty string leaves that
        /// limit unchanged. Cooling rates use the form "TimeToPass/TimeToBuyBack", for example
        /// "3/1".
        /// </summary>
        public static bool UsrPowerLimits(string usrMaxTime,
                                          string usrRecoverTime,
                                          string usrCoolingRate,
                                          string usrMaxCumTime,
                                          string usrRecoverTime2,
                                          string usrCoolingRate2,
                                          out bool errorOccurred,
                                          out int errorCode,
                                          out string errorMsg,
                                          string usrMarginTime = "0")
        {
            errorOccurred = false;

            errorCode = 0;

            errorMsg = string.Empty;

            Logger.Info(
                "Setting power limits in 'UsrPowerLimits': " +
                "usrMaxTime=" + usrMaxTime + ", " +
                "usrRecoverTime=" + usrRecoverTime + ", " +
                "usrCoolingRate=" + usrCoolingRate + ", " +
                "usrMaxCumTime=" + usrMaxCumTime + ", " +
                "usrRecoverTime2=" + usrRecoverTime2 + ", " +
                "usrCoolingRate2=" + usrCoolingRate2 + " " +
                "usrMarginTime=" + usrMarginTime);

            try
            {
                if (string.IsNullOrEmpty(usrMaxTime) == false)
                {
                    // Convert.ToInt32 throws on non-numeric input, and the catch below reports the
                    // exception's HResult as the error code.
                    MaxTime = Convert.ToInt32(usrMaxTime);

                    int marginTime = !string.IsNullOrEmpty(usrMarginTime) ? Convert.ToInt32(usrMarginTime) : 0;

                    // Example: MaxTime 600 with margin 30 gives 570 usable seconds. A margin of
                    // 700 is capped, giving 599 seconds, and is reported as MarginGreaterThanMax
                    // while the remaining limits are still applied.
                    if (marginTime >= MaxTime)
                    {
                        MaxTimeMinusMargin = (MaxTime - 1);  // Capping margin at Max Time - 1 second
                    
                        errorOccurred = true;

                        errorCode = (int)ErrorCodes.MarginGreaterThanMax;

                        errorMsg = $"Margin: {marginTime} must be less than Max Power On Time: {MaxTime}, setting Margin to {MaxTimeMinusMargin}";
                    }
                    else
                    {
                        MaxTimeMinusMargin = MaxTime - marginTime;
                    }
                    // A null static ModelPlugin throws here, and the catch below reports it.
                    ModelPlugin.SetValNumber(MaxPowerOnTime_Option, 0, MaxTime);

                    ModelPlugin.SetValNumber(MarginPowerTime_Option, 0, marginTime);
                }

                if (string.IsNullOrEmpty(usrRecoverTime) == false)
                {
                    RecoverTime = Convert.ToInt32(usrRecoverTime);

                    ModelPlugin.SetValNumber(RecoverTime_Option, 0, RecoverTime);
                }

                if (string.IsNullOrEmpty(usrCoolingRate) == false)
                {
                    // Input without a '/' makes the [1] index throw IndexOutOfRangeException,
                    // which is caught below.
                    string[] coolingRateTimes = usrCoolingRate.Split('/');

                    CoolingRateTimeToPass    = Convert.ToInt32(coolingRateTimes[0]);
                    CoolingRateTimeToBuyBack = Convert.ToInt32(coolingRateTimes[1]);

                    ModelPlugin.SetValNumber(CoolingRateTimeToPass_Option, 0, CoolingRateTimeToPass);

                    ModelPlugin.SetValNumber(CoolingRateTimeToBuyBack_Option, 0, CoolingRateTimeToBuyBack);
                }

                if (string.IsNullOrEmpty(usrMaxCumTime) == false)
                {
                    MaxCumulativeRunTime = Convert.ToInt32(usrMaxCumTime);

                    ModelPlugin.SetValNumber(MaxCumulativeTime_Option, 0, MaxCumulativeRunTime);
                }

                if (string.IsNullOrEmpty(usrRecoverTime2) == false)
                {
                    RecoverTime2 = Convert.ToInt32(usrRecoverTime2);

                    ModelPlugin.SetValNumber(RecoverTime2_Option, 0, RecoverTime2);
                }

                if (string.IsNullOrEmpty(usrCoolingRate2) == false)
                {
                    string[] coolingRateTimes = usrCoolingRate2.Split('/');

                    CoolingRateTimeToPass2    = Convert.ToInt32(coolingRateTimes[0]);
                    CoolingRateTimeToBuyBack2 = Convert.ToInt32(coolingRateTimes[1]);

                    ModelPlugin.SetValNumber(CoolingRateTimeToPass2_Option, 0, CoolingRateTimeToPass2);

                    ModelPlugin.SetValNumber(CoolingRateTimeToBuyBack2_Option, 0, CoolingRateTimeToBuyBack2);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception, setting power limits in 'UsrPowerLimits' from client sequence step {ex}");

                errorOccurred = true;

                errorCode = ex.HResult;

                errorMsg = ex.Message;

                return errorOccurred;  // ERROR DETECTED:
            }

            // If either core limit is still unset or not positive, every limit is reloaded from
            // the plugin options. That result replaces any error fields set above, including the
            // margin error.
            if (MaxTimeMinusMargin <= 0 || RecoverTime <= 0)
            {
                PowerMonitorError error = SetPowerOptionsFromPlugin();

                errorOccurred = error.Occurred;

                errorMsg = error.Msg;

                errorCode = error.Code;
            }

            return errorOccurred;
        }

        /// <summary>
        /// Launches the UI executable of this name from the assembly's directory unless a process
        /// with that name is already running. Failures are logged as warnings because timing works
        /// without the UI.
        /// </summary>
        private void StartPowerMonitor(string exeName = "Torvitec.PowerMonitor")
        {
            string path = string.Empty;

            PowerMonitorError error = new PowerMonitorError
            {
                Code = 0,
                Msg = string.Empty,
                Occurred = false
            };

            try
            {
                // Assume power monitor is executable is located in the same directory as this executable
                path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),  $"{exeName}.exe");

                // Only start the Power UI if not already present
                if (Process.GetProcessesByName(exeName).Length == 0)
                {
                    Process p = Process.Start(path);

                    // Fixed three-second wait before checking that the new process's UI responds.
                    Thread.Sleep(3000);

                    if (p.Responding == false)
                    {
                        throw new Exception($"Power Monitor UI not responding");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"There was a problem launching Power Monitor UI at path {path}. Exception: {ex}\n" +
                            $"The Power Monitor will still keep track of power timers but no feedback will be seen by the user.");
            }
        }
        /// <summary>
        /// Starts MonitorLoop on a worker task for one socket. A positive timeRemaining counts down
        /// on-time, a negative one counts recovery up to zero, and isOffTimer shows buy-back.
        /// </summary>
        private void CreateTimer(int socketIndex,
                                 long timeRemaining,
                                 bool isOffTimer = false)
        {
            try
            {
                if (_stopWatchTaskDictionary.TryGetValue(socketIndex, out StopWatchTaskObject stopWatchTaskObj) == false)
                {
                    return;
                }

                // A timer is started only if none is running for the socket. A stopped loop is waited
                // for first; a second CreateTimer call while a loop is active is ignored, not queued.
                if (stopWatchTaskObj.TokenSource?.IsCancellationRequested == true)
                {
                    try
                    {
                        // Waiting lets the cancelled loop's finally block finish, so that it does
                        // not null out a TokenSource that has just been replaced.
                        // AggregateException from a faulted or cancelled task is ignored.
                        stopWatchTaskObj.StopWatchTask?.Wait();
                    }
                    catch (AggregateException)
                    {
                    }

                    stopWatchTaskObj.TokenSource?.Dispose();

                    stopWatchTaskObj.TokenSource = null;
                }

                // A loop that is still active (its TokenSource is non-null and not cancelled)
                // causes this call to be ignored.
                if (_stopWatchTaskDictionary.ContainsKey(socketIndex) && stopWatchTaskObj.TokenSource == null)
                {
                    stopWatchTaskObj.TokenSource = new CancellationTokenSource();

                    // The loop reads this socket's unit, not the Uut field, which the next call may
                    // set to another socket's unit.
                    PropertyObject uut = Uut;

                    // The token is passed to StartNew, so a token cancelled before the task starts
                    // prevents MonitorLoop from running at all.
                    stopWatchTaskObj.StopWatchTask = Task.Factory.StartNew(() =>
                        {
                            MonitorLoop(socketIndex, timeRemaining, uut, isOffTimer);
                        },    // execute task on another thread
                        stopWatchTaskObj.TokenSource.Token);  // pass token
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex}");
                throw;
            }
        }

        /// <summary>
        /// Cancels the socket's loop and blocks until its finally block stops the Stopwatch,
        /// checking every 10 ms. After 60 seconds it gives up and returns while the loop may still
        /// be running.
        /// </summary>
        private void StopTimer(int socketIndex)
        {
            try
            {
                if (_stopWatchTaskDictionary.TryGetValue(socketIndex, out StopWatchTaskObject stopWatchTaskObj) == false)
                {
                    return;
                }

                // When no loop has been started the TokenSource is null, nothing is cancelled, and
                // the Stopwatch is already stopped, so the call returns at once.
                stopWatchTaskObj.TokenSource?.Cancel();

                DateTime startDateTime = DateTime.Now;

                double timeoutSeconds = 60;

                while (stopWatchTaskObj.Stopwatch.IsRunning)
                {
                    Thread.Sleep(10);

                    double elapsedTime = (DateTime.Now - startDateTime).TotalSeconds;

                    if (elapsedTime > timeoutSeconds)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex}");
                throw;
            }
        }

        /// <summary>
        /// Runs on a worker thread until its token is cancelled and updates the UI on every tick.
        /// Off mode adds buy-back time to startTime. A negative startTime counts up to zero and
        /// then ends recovery. Otherwise it counts on-time down, accrues cumulative run time and
        /// cuts power on expiry.
        /// </summary>
        private void MonitorLoop(int socketIndex, long startTime, PropertyObject uut, bool isOffTimer = false)
        {
            if (_stopWatchTaskDictionary == null || _stopWatchTaskDictionary.TryGetValue(socketIndex, out StopWatchTaskObject stopWatchTaskObj) == false)
            {
                return;
            }

            try
            {
                // Covers a direct call without CreateTimer; the loop condition needs a non-null
                // source.
                if (stopWatchTaskObj.TokenSource == null)
                {
                    stopWatchTaskObj.TokenSource = new CancellationTokenSource();
                }

                decimal powerCount = startTime;

                decimal elapsedSeconds = 0;

                decimal timeRemaining = 0;

                // Run time already counted before this loop; each tick adds whole elapsed seconds
                // on top of it.
                long cumulativeRunTimeOffset = stopWatchTaskObj.PowerMonitorState.CumulativeRunTime;

                long cooldownRateBuyBackTime = 1; // MINIMUM 1 -- USER WON'T LIKE A DIVIDE BY ZERO ERROR, THIS WILL PRODUCE A 1:1 COOLDOWN RATE

                long cooldownRateTimeToPass = 1;  // MINIMUM 1 -- USER WON'T LIKE A DIVIDE BY ZERO ERROR, THIS WILL PRODUCE A 1:1 COOLDOWN RATE

                // This overload reads the database for the unit's last run, and a failure lands in
                // the generic catch, which terminates the execution.
                if (GetCoolingRates(stopWatchTaskObj, uut, ref cooldownRateBuyBackTime, ref cooldownRateTimeToPass))
                {
                    throw new Exception("Error in GetCoolingRates");
                }

                // The monitor is polled in on-time mode only; with no execution it is null.
                PropertyObject terminationMonitor = stopWatchTaskObj.ExecutionObject?.InitTerminationMonitor();

                stopWatchTaskObj.Stopwatch.Restart(); // only 1 timer can be running at a time for the state... reset timer always

                while (stopWatchTaskObj.TokenSource != null && stopWatchTaskObj.TokenSource.IsCancellationRequested == false) // Continue executing until either:
                        //PowerOn time has reached zero (the cancellation token gets set within the conditional that tests PowerOn)
                        //or if PowerOff, the cancellation token gets set too once the stopwatch reaches user-defined PowerOff time (+ minimum recovery time)
                {
                    // Elapsed time is taken from the Stopwatch, not the wall clock, so only time
                    // since this loop started counts.
                    elapsedSeconds = stopWatchTaskObj.Stopwatch.ElapsedMilliseconds / (decimal)millisecsPerSec;

                    if (isOffTimer)
                    {
                        // accrue 'time until expired time' for an off timer
                        timeRemaining = startTime +
                                        elapsedSeconds * (cooldownRateBuyBackTime / (decimal)cooldownRateTimeToPass);  // Buy Back

                        // update on-time
                        Socket data = new Socket()
                        {
                            SocketId = socketIndex,
                            PowerTime = FormatTime(timeRemaining),
                            PowerOn = false
                        };

                        SetSocketPowerData(data);

                        // The loop ends at the usable ceiling. The counter itself is not changed
                        // here; EvaluatePowerCycle credits the off time on the next
                        // UsrPowerMonitor call.
                        if (timeRemaining >= MaxTimeMinusMargin)
                        {
                            // Cannot turn back on, otherwise cumulative run-time will be wrong.
                            stopWatchTaskObj.TokenSource?.Cancel();
                        }
                    }
                    else if (startTime < 0) // To maintain at least the minimum recovery time, this block counts the remaining recovery time up to zero
                    {
                        // Example: -900 reaches zero after 900 seconds.
                        timeRemaining = startTime + elapsedSeconds;

                        Socket data = new Socket()
                        {
                            SocketId = socketIndex,
                            PowerTime = FormatTime(timeRemaining),
                            PowerOn = false
                        };

                        SetSocketPowerData(data);

                        // At zero the UI shows full usable on-time and the cycle drops to
                        // power-off. PowerOnCount itself is restored by EvaluatePowerCycle's
                        // recovery branch.
                        if (timeRemaining >= 0)
                        {
                            data = new Socket()
                            {
                                SocketId = socketIndex,
                                PowerTime = FormatTime(MaxTimeMinusMargin),
                                PowerOn = false
                            };

                            SetSocketPowerData(data);

                            stopWatchTaskObj.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_OFF;

                            stopWatchTaskObj.TokenSource?.Cancel();
                        }
                    }
                    else
                    {
                        // accrue time remaining
                        powerCount = startTime - elapsedSeconds;

                        // The cast truncates, so 59.98 seconds adds 59.
                        stopWatchTaskObj.PowerMonitorState.CumulativeRunTime = cumulativeRunTimeOffset + (long)elapsedSeconds;

                        Socket data = new Socket()
                        {
                            SocketId = socketIndex,
                            PowerTime = FormatTime(powerCount),
                            PowerOn = true
                        };

                        SetSocketPowerData(data);

                        // Power is cut when on-time runs out, or when cumulative run time reaches
                        // its limit and the plugin enables the secondary limit.
                        if (powerCount <= TimeExpired ||
                           (stopWatchTaskObj.PowerMonitorState.CumulativeRunTime >= MaxCumulativeRunTime &&
                            ModelPlugin.GetValBoolean(HasSecondaryTimeLimit_Option, 0)))
                        {
                            if (_sharedPower)
                            {
                                stopWatchTaskObj.SeqContext?.Engine?.TerminateAll();
                            }
                            else
                            {
                                stopWatchTaskObj.ExecutionObject?.Terminate();
                            }
                            stopWatchTaskObj.TokenSource?.Cancel();

                            if (powerCount <= TimeExpired)
                            {
                                Logger.Info($"Timer has expired for socket {socketIndex}, power timer stopped");
                            }
                            else
                            {
                                Logger.Info($"Maximum run time {MaxCumulativeRunTime} reached for socket {socketIndex} = " +
                                            $"{stopWatchTaskObj.PowerMonitorState.CumulativeRunTime}, power timer stopped");
                            }
                            Logger.Info("Moving to SHUTDOWN cycle");

                            // The cycle becomes shutdown with both counters cleared. A following
                            // TEX_POWER_OFF moves it to recovery.
                            stopWatchTaskObj.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_SHUTDOWN;

                            stopWatchTaskObj.PowerMonitorState.PowerOnCount = 0;

                            stopWatchTaskObj.PowerMonitorState.PowerOffCount = 0;
                        }

                        // This call is not null-conditional, unlike the other uses of
                        // ExecutionObject.
                        if (stopWatchTaskObj.ExecutionObject.GetTerminationMonitorStatus(terminationMonitor))
                        {
                            Logger.Debug($"Test was terminated in {nameof(MonitorLoop)} from TestStand Termination Monitor");

                            stopWatchTaskObj.TokenSource?.Cancel();
                        }
                    }

                    // The delay is not cancellable, so a cancel is noticed within about one tick.
                    Thread.Sleep(millisecondsDutyCycle);
                }
            }
            catch (TaskCanceledException)
            {
                // The task body does not check the token itself, so the usual exit is the loop
                // condition rather than this catch.
                return;
            }
            catch (Exception ex)
            {
                // Any other failure terminates the execution, since its power can no longer be
                // tracked.
                stopWatchTaskObj.ExecutionObject?.Terminate();

                stopWatchTaskObj.TokenSource?.Cancel();

                Logger.Error(ex.ToString());
                return;
            }
            finally
            {
                // Stopping the Stopwatch is the signal StopTimer waits for, and nulling the source
                // lets CreateTimer start a new loop.
                stopWatchTaskObj.Stopwatch?.Stop();

                stopWatchTaskObj.TokenSource?.Dispose();

                stopWatchTaskObj.TokenSource = null;
            }
        }

        /// <summary>
        /// Reads every limit from the static ModelPlugin into the static fields. Returns
        /// ModelPluginNull without changing anything when no plugin is set.
        /// </summary>
        private static PowerMonitorError SetPowerOptionsFromPlugin()
        {
            PowerMonitorError error = new PowerMonitorError
            {
                Code     = 0,
                Msg      = string.Empty,
                Occurred = false
            };

            if (ModelPlugin != null)
            {
                _sharedPower    = ModelPlugin.GetValBoolean(Shared_Power_Option, 0);

                MaxTime            = (long)ModelPlugin.GetValNumber(MaxPowerOnTime_Option, 0);
                // Usable on-time is the maximum minus the configured margin; unlike
                // UsrPowerLimits, no cap is applied here.
                MaxTimeMinusMargin = MaxTime - (long)ModelPlugin.GetValNumber(MarginPowerTime_Option, 0);

                RecoverTime = (long)ModelPlugin.GetValNumber(RecoverTime_Option, 0);

                CoolingRateTimeToPass    = (long)ModelPlugin.GetValNumber(CoolingRateTimeToPass_Option, 0);
                CoolingRateTimeToBuyBack = (long)ModelPlugin.GetValNumber(CoolingRateTimeToBuyBack_Option, 0);

                // With no usable cooling rate configured, one is derived so that a fully used
                // socket buys back its on-time in about RecoverTime. TimeToPass becomes
                // RecoverTime divided by usable on-time, rounded up, and BuyBack becomes 1.
                if (CoolingRateTimeToPass <= 0 || CoolingRateTimeToBuyBack <= 0)
                {
                    try
                    {
                        // Zero usable on-time throws DivideByZeroException, which propagates to
                        // the caller.
                        CoolingRateTimeToPass = RecoverTime / MaxTimeMinusMargin;
                    }
                    catch (DivideByZeroException)
                    {
                        throw;   
                    }

                    // Example: RecoverTime 1200 and usable 570 give 1200/570 = 2 with remainder
                    // 60, rounded up to 3, so each 3 seconds off buys back 1 second.
                    if (RecoverTime % MaxTimeMinusMargin > 0)
                    {
                        CoolingRateTimeToPass += 1;
                    }
                    CoolingRateTimeToBuyBack = 1;
                }
            }
            else
            {
                string errorMsg = $"Class field \'{nameof(ModelPlugin)}\' is null. " +
                                  $"No Time Limits settings were set from plugin options";

                Logger.Error(errorMsg);

                error.Code = (int)ErrorCodes.ModelPluginNull;

                error.Msg = errorMsg;

                error.Occurred = true;

                return error;  // ERROR DETECTED:
            }

            // With the secondary limit disabled, all four secondary values are set to -1, and
            // GetCoolingRates never selects the secondary rate.
            if (ModelPlugin.GetValBoolean(HasSecondaryTimeLimit_Option, 0))
            {
                MaxCumulativeRunTime = (long)ModelPlugin.GetValNumber(MaxCumulativeTime_Option, 0);

                RecoverTime2 = (long)ModelPlugin.GetValNumber(RecoverTime2_Option, 0);

                CoolingRateTimeToPass2 = (long)ModelPlugin.GetValNumber(CoolingRateTimeToPass2_Option, 0);

                CoolingRateTimeToBuyBack2 = (long)ModelPlugin.GetValNumber(CoolingRateTimeToBuyBack2_Option, 0);
            }
            else
            {
                MaxCumulativeRunTime = -1;

                RecoverTime2 = -1;

                CoolingRateTimeToPass2 = -1;

                CoolingRateTimeToBuyBack2 = -1;
            }

            return error;
        }

        /// <summary>
        /// Charges elapsedTime, the seconds since the previous UsrPowerMonitor call, to the
        /// socket's current cycle. It must run before ExecutePowerCommand changes the cycle.
        /// </summary>
        private void EvaluatePowerCycle(MachineState powerCmd, long elapsedTime)
        {
            // These locals hide the static rate fields and receive the rate chosen by
            // GetCoolingRates.
            long CoolingRateTimeToBuyBack = -1;

            long CoolingRateTimeToPass    = -1;

            switch (StopWatchTask.PowerMonitorState.PowerCycle)
            {
                case MachineState.INTERNAL_POWER_ON:
                {
                    // No floor is applied here; UsrPowerMonitor returns the value as it stands.
                    StopWatchTask.PowerMonitorState.PowerOnCount -= elapsedTime;

                    Logger.Info($"PowerOnCount = {StopWatchTask.PowerMonitorState.PowerOnCount}. Cumulative Run = {StopWatchTask.PowerMonitorState.CumulativeRunTime}");

                    break;
                }
                case MachineState.INTERNAL_POWER_SHUTDOWN:
                {
                    // A shutdown socket starts recovering only when the client reports power off;
                    // other commands leave it in shutdown.
                    if (powerCmd == MachineState.TEX_POWER_OFF)
                    {
                        Logger.Info("Internal power is off; entering recovery cycle.");

                        StopWatchTask.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_RECOVER;
                    }
                    break;
                }
                case MachineState.INTERNAL_POWER_RECOVER:
                {
                    // Recovery time accumulates across calls.
                    StopWatchTask.PowerMonitorState.PowerOffCount += elapsedTime;

                    // Recovery is complete once accumulated off time reaches the recovery time
                    // used by GetRecoveryTime. On-time is then restored to the full usable amount.
                    if (GetRecoveryTime() >= 0)
                    {
                        Logger.Info("Minimum Recovery Time has been satisfied; setting cycle to power off.");

                        StopWatchTask.PowerMonitorState.PowerOnCount = MaxTimeMinusMargin;

                        StopWatchTask.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_OFF;
                    }
                    break;
                }
                case MachineState.INTERNAL_POWER_OFF:
                {
                    // Picks the primary or secondary rate for this unit; a failure throws, and
                    // UsrPowerMonitor's catch terminates the execution.
                    if (GetCoolingRates(StopWatchTask, Uut, ref CoolingRateTimeToBuyBack, ref CoolingRateTimeToPass))
                    {
                        throw new Exception("Error in GetCoolingRates");
                    }

                    if (StopWatchTask.PowerMonitorState.PowerOnCount < MaxTimeMinusMargin)
                    {
                        // A non-positive TimeToPass disables buy-back, so on-time stays as it is.
                        if (CoolingRateTimeToPass > 0)
                        {
                            // BuyBackTime collects off seconds across calls and pays them out only
                            // once a whole TimeToPass period has built up, so rates such as 3:1
                            // are not lost to integer rounding on short intervals. It is kept
                            // per socket in the power state. Its starting value of -1
                            // takes one second from the first accumulation.
                            StopWatchTask.PowerMonitorState.BuyBackTime += elapsedTime;

                            if (StopWatchTask.PowerMonitorState.BuyBackTime >= CoolingRateTimeToPass)
                            {
                                try
                                {
                                    // Example at 3:1 with BuyBackTime 10: PowerOnCount gains
                                    // 10*1/3 = 3 and BuyBackTime resets to 0.
                                    StopWatchTask.PowerMonitorState.PowerOnCount += StopWatchTask.PowerMonitorState.BuyBackTime * CoolingRateTimeToBuyBack / CoolingRateTimeToPass;
                                }
                                catch (DivideByZeroException)
                                {
                                    throw;
                                }
                                StopWatchTask.PowerMonitorState.PowerOnCount = StopWatchTask.PowerMonitorState.PowerOnCount > MaxTimeMinusMargin ?
                                    MaxTimeMinusMargin :
                                    StopWatchTask.PowerMonitorState.PowerOnCount;
                                StopWatchTask.PowerMonitorState.BuyBackTime = 0;
                            }
                        }
                    }
                    else
                    {
                        // A socket already at or above the ceiling is clamped to it and its
                        // pending buy-back is cleared.
                        StopWatchTask.PowerMonitorState.PowerOnCount = MaxTimeMinusMargin;
                        StopWatchTask.PowerMonitorState.BuyBackTime = 0;
                    }
                    break;
                }
                default:
                {
                    Logger.Warn($"No automatic change for this Power Cycle; " +
                                $"Expected: {MachineState.INTERNAL_POWER_ON}, " +
                                $"{MachineState.INTERNAL_POWER_OFF}, " +
                                $"{MachineState.INTERNAL_POWER_SHUTDOWN}, or " +
                                $"{MachineState.INTERNAL_POWER_RECOVER}; " +
                                $"Actual: {StopWatchTask.PowerMonitorState.PowerCycle}");
                    break;
                }
            }
        }

        /// <summary>
        /// Applies the client command to the cycle. Returns true only for TEX_POWER_STATE, whose
        /// powerState is then TEX_POWER_ON or TEX_POWER_OFF; otherwise powerState is the resulting
        /// cycle.
        /// </summary>
        private bool ExecutePowerCommand(MachineState powerCmd,
                                         out MachineState powerState)
        {
            switch (powerCmd)
            {
                case MachineState.TEX_POWER_OFF: // Update Database
                {
                    // End of test: an on socket goes off, and a socket in shutdown stays there
                    // until EvaluatePowerCycle moves it to recovery on the next call.
                    if (StopWatchTask.PowerMonitorState.PowerCycle == MachineState.INTERNAL_POWER_ON)
                    {
                        StopWatchTask.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_OFF;
                    }

                    Logger.Info("Writing to database (end of test).");

                    // The counters are saved on every power-off command, whatever the cycle.
                    if (WriteToDatabase() == true)
                    {
                        throw new Exception("Error writing UUT 'Power' data to database");
                    }
                    break;
                }
                case MachineState.TEX_POWER_ON:
                {
                    // Powering on during recovery is a violation: the socket goes back to shutdown
                    // with its counters cleared, so UsrPowerMonitor returns 0 and the recovery
                    // starts over.
                    if (StopWatchTask.PowerMonitorState.PowerCycle == MachineState.INTERNAL_POWER_RECOVER)
                    {
                        Logger.Info("Power was turned on during a recovery cycle.");

                        StopWatchTask.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_SHUTDOWN;
                            
                        StopWatchTask.PowerMonitorState.PowerOnCount = 0;
                            
                        StopWatchTask.PowerMonitorState.PowerOffCount = 0;
                    }
                    else if (StopWatchTask.PowerMonitorState.PowerCycle == MachineState.INTERNAL_POWER_OFF)
                    {
                        // Power-on from any other cycle, shutdown included, leaves the cycle
                        // unchanged.
                        StopWatchTask.PowerMonitorState.PowerCycle = MachineState.INTERNAL_POWER_ON;
                    }

                    break;
                }
                case MachineState.TEX_POWER_TIME:
                {
                    Logger.Info("Power Time requested.");

                    // Reloads counters from the database; UsrPowerMonitor then returns a value
                    // based on the loaded cycle.
                    if (GetUutDataFromDatabase())
                    {
                        throw new Exception("Error in GetUutDataFromDataBase()");
                    }
                    break;
                }
                case MachineState.TEX_POWER_STATE:
                {
                    Logger.Info("Power State requested.");

                    // Shutdown is reported as on, since it is only entered while powered.
                    powerState = (StopWatchTask.PowerMonitorState.PowerCycle == MachineState.INTERNAL_POWER_ON) ||
                                 (StopWatchTask.PowerMonitorState.PowerCycle == MachineState.INTERNAL_POWER_SHUTDOWN) ?
                        MachineState.TEX_POWER_ON :
                        MachineState.TEX_POWER_OFF;

                    return true;
                }
            }
            powerState = StopWatchTask.PowerMonitorState.PowerCycle;

            return false;
        }

        #endregion

        #region Dispose Pattern
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cancels every socket's timer, releases the TestStand COM objects and drops the static
        /// socket table, which affects every instance and socket. Initialize rebuilds the table,
        /// while UsrPowerMonitor fails with 0 until it does.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed == false)
            {
                if (disposing)
                {
                    // The loop changes only the entries' fields, never the dictionary, so
                    // enumerating it here is allowed.
                    foreach (KeyValuePair<int, StopWatchTaskObject> pair in _stopWatchTaskDictionary)
                    {
                        // Cancelling and then disposing the source here leaves any running
                        // MonitorLoop to see a null source and end.
                        pair.Value.TokenSource?.Cancel();

                        pair.Value.TokenSource?.Dispose();
                        
                        pair.Value.TokenSource = null;

                        // resolve any Managed interface objects
                        if (pair.Value.SeqContext != null && Marshal.IsComObject(pair.Value.SeqContext))
                        {
                            Marshal.FinalReleaseComObject(pair.Value.SeqContext);
                        }

                        if (pair.Value.ExecutionObject != null && Marshal.IsComObject(pair.Value.ExecutionObject))
                        {
                            Marshal.FinalReleaseComObject(pair.Value.ExecutionObject);
                        }

                        // ModelPlugin and Uut are shared, so they are released during the first
                        // entry and are null for the rest.
                        if (ModelPlugin != null && Marshal.IsComObject(ModelPlugin))
                        {
                            Marshal.FinalReleaseComObject(ModelPlugin);
                        }

                        if (Uut != null && Marshal.IsComObject(Uut))
                        {
                            Marshal.FinalReleaseComObject(Uut);
                        }

                        pair.Value.SeqContext = null;

                        pair.Value.ExecutionObject = null;

                        ModelPlugin = null;

                        Uut = null;
                    }
                    _stopWatchTaskDictionary?.Clear();

                    _stopWatchTaskDictionary = null;
                }

                // This runs on both the Dispose and the finalizer path, after the COM references
                // have been released.
                GC.Collect();
                
                GC.WaitForPendingFinalizers();

                _disposed = true;
            }
        }
        #endregion
    }
}
