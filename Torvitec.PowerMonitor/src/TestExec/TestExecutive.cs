/*
 * Puts the selected test executive behind one class. Only the TestStand type gets a
 * TestExecTestStand backend and user management. ATEasy and SSI leave the backend null, so socket,
 * pause, resume and stop calls fall back to defaults or do nothing. The constructor starts a
 * background loop that periodically forces garbage collection for TestStand, and Dispose runs if
 * that task ends faulted or canceled. RunStates compares each new list with the last one and
 * raises RunStateChanged only on a real change.
 */
using Torvitec.Common;
using Torvitec.Common.Logger;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TestExec
{
    using CommonServiceLocator;
    using Service = PowerMonitorService.PowerMonitorService;
    using SocketType = PowerMonitorService.Socket;

    using NationalInstruments.TestStand.Interop.API;



    /// <summary>
    /// Carries the current run states, and one instance is reused for every RunStateChanged raise.
    /// </summary>
    public class RunStateEventArgs : EventArgs
    {
        public List<TestExecutive.RunState> runStates { get; set; }
    }

    /// <summary>
    /// Observable counterpart of the service's socket struct, where Set raises PropertyChanged only
    /// when the new value differs from the stored field.
    /// </summary>
    [Serializable]
    public class Socket : GalaSoft.MvvmLight.ObservableObject
    {
        private int _socketId;
        private string _partNumber;
        private string _serialNumber;
        private string _powerTime;
        private bool _powerOn;

        public int             SocketId    { get => _socketId;  set => Set(() => SocketId, ref _socketId, value);  }
        public string          PartNumber   { get => _partNumber;   set => Set(() => PartNumber, ref _partNumber, value);   }
        public string          SerialNumber { get => _serialNumber; set => Set(() => SerialNumber, ref _serialNumber, value); }
        public string          PowerTime    { get => _powerTime;    set => Set(() => PowerTime, ref _powerTime, value);    }
        public bool            PowerOn      { get => _powerOn;      set => Set(() => PowerOn, ref _powerOn, value);       }
    }

    public class TestExecutive : IDisposable
    {
        /// <summary>
        /// With these defaults the loop wakes every 500 ms and collects garbage every 1000 / 500 =
        /// 2 iterations, about once a second.
        /// </summary>
        private int _monitorLoopPeriodMs = 500;
        private int _garbageCollectionMs = 1000;


        public enum TestExecTypes
        {
            TestStand             = 0,
            ATEasy                = 1,
            SSI                   = 2
        };

        public enum RunState
        {
            Running               = 0,
            Paused                = 1,
            Idle                  = 2,
            Unknown               = 3
        }

        private TestExecTypes _testExecType;
        private TestStand.TestExecTestStand _testExec;
        private CancellationTokenSource     _token;
        private List<RunState>              _runStates;
        private RunStateEventArgs           _runStateArgs = new RunStateEventArgs();

        public event EventHandler<RunStateEventArgs> RunStateChanged;

        public bool HasUserManagement { get; set; }

        public TestExecTypes TestExecType
        {
            get => _testExecType;
            set => _testExecType = value;
        }

        public List<RunState> RunStates
        {
            get => _runStates;
            // Empty lists are ignored. A first list, a list of different length, or any element
            // that differs replaces the stored list and raises the event. For example, [Running,
            // Idle] followed by [Running, Paused] fires, while an equal list keeps the old
            // reference and raises nothing.
            set
            {
                if(value.Count == 0)
                    return;

                if(_runStates == null || value.Count != _runStates.Count)
                {
                    _runStates = value;
                    FireRunStateChange();
                    return;
                }

                for(int i = 0; i < value.Count; i++)
                {
                    if(value[i] != _runStates[i])
                    {
                        _runStates = value;
                        FireRunStateChange();
                        return;
                    }
                }
            }
        }

        private void FireRunStateChange()
        {
            // Copying the delegate first means a handler that unsubscribes on another thread
            // cannot cause a null call between the check and the invoke.
            var eh = RunStateChanged;
            _runStateArgs.runStates = _runStates;
            eh?.Invoke( this, _runStateArgs );
        }

        

        public TestExecutive(TestExecTypes testExecType)
        {
            _testExecType = testExecType;

            // Only TestStand creates a backend; ATEasy and SSI leave _testExec null, and the
            // null-conditional calls below rely on that.
            switch(_testExecType)
            {
                case TestExecTypes.TestStand:
                    _testExec = new TestStand.TestExecTestStand();
                    HasUserManagement = true;
                    break;
                case TestExecTypes.ATEasy:
                    break;
                case TestExecTypes.SSI:
                    break;
                default:
                    Log<TestExecutive>.Error( "Undefined Test Executive Type" );
                    break;
            }

            _token = new CancellationTokenSource();

            // The continuation runs only when the started task faults or is canceled, and it then
            // disposes this executive.
            Task.Factory.StartNew( () => MonitorLoop(_monitorLoopPeriodMs)).ContinueWith( MoinitorShutdown, TaskContinuationOptions.NotOnRanToCompletion );
        }

        // might be called using LanServer/LanClient with no way of knowing if user authenticated
        // if user doesn't have privileges to access TestStand, then the default privilege group, Operator
        // will be returned
        internal AccessLevels Login(string username, string password, ref bool loginSuccessful)
        {
            AccessLevels accessLevel = AccessLevels.Operator;

            if(_testExecType == TestExecTypes.TestStand)
            {
                accessLevel = (AccessLevels)TestStand.UserManagement.Login(username, password, ref loginSuccessful);
            }

            return accessLevel;
        }

        /// <summary>
        /// Returns false at once for non-TestStand types without touching TestStand user data.
        /// </summary>
        public bool IsUserAdmin(string userName)
        {
            return (TestExecType == TestExecTypes.TestStand) && TestStand.UserManagement.UserIsInAdminGroup(userName);
        }

        public Socket UpdateSocket(SocketType data)
        {
            // Without a backend, an empty Socket with default values is returned.
            if(_testExec != null)
                return _testExec.GetSocketStatus(data);

            return new Socket();
        }
 
        public void Pause()
        {            
            _testExec?.Pause();
        }

        public void Resume()
        {
           _testExec?.Resume();
        }

        public void Stop()
        {
            _testExec?.Stop();
        }

        /// <summary>
        /// Requires the TestStand type, because this method and ClearSequenceContext call _testExec
        /// without a null check.
        /// </summary>
        public bool SetSequenceContext(SequenceContext sequenceContext)
        {
            return _testExec.SetSequenceContext(sequenceContext);
        }

        public void ClearSequenceContext()
        {
            _testExec.ClearSequenceContext();
        }

        private async void MonitorLoop(int monitorLoopPeriodMs)
        {
            // This is integer division, so a period longer than _garbageCollectionMs gives 0. The
            // modulo below then throws, and the loop ends through the general catch.
            int collectionInterval = _garbageCollectionMs / monitorLoopPeriodMs;
            uint loopCount = 0;
            try
            {
                while(!_token.IsCancellationRequested)
                {
                    // Waiting on the token means cancellation ends the wait with
                    // TaskCanceledException, which is logged below as a normal stop.
                    await Task.Delay( _monitorLoopPeriodMs, _token.Token );


                    if(_testExecType == TestExecTypes.TestStand)
                    {
                        if(++loopCount % collectionInterval == 0)
                        {
                            _testExec.CollectGarbage();
                            // Resetting the count keeps the uint from growing without bound.
                            loopCount = 0;
                        }
                    }
                   
                }
            }
            
            catch(TaskCanceledException)
            {
                Log<TestExecutive>.Info( "Stopping Test Executive Monitor Loop" );
            }
            catch (Exception ex)
            {
                Log<TestExecutive>.Error($"Test Executive Monitor Stopped with excpetion: {ex}");
            }

        }
        private void MoinitorShutdown(Task task)
        {
            Dispose();
        }

        /// <summary>
        /// Disposing the backend releases every registered sequence context.
        /// </summary>
        public void Dispose()
        {
            _token.Dispose();
            _testExec?.Dispose();
        }
    }
}
