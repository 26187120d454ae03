using Torvitec.Common.Logger;

using System;
using System.Collections.ObjectModel;
using System.Linq;

using NationalInstruments.TestStand.Interop.API;

namespace PowerMonitorApp.ViewModel
{
    using TestExec;
    using ServiceSocket = PowerMonitorService.Socket;
    using Socket = TestExec.Socket;

    /// <summary>
    /// The Power Monitor's view model: one row per socket, updated by the service, and the test
    /// executive that holds the sequence contexts. Service calls read true as failure.
    /// </summary>
    public class PowerViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly object _socketsLock = new object();
        private bool _isPowerOn;

        public PowerViewModel()
        {
            TestExecutive = new TestExecutive(TestExecutive.TestExecTypes.TestStand);
        }

        public event EventHandler ShowUIRequested;

        public TestExecutive TestExecutive { get; }

        public ObservableCollection<Socket> Sockets { get; } = new ObservableCollection<Socket>();

        // The lock Sockets changes under, for the window's grid to read the rows under it too.
        internal object SocketsLock => _socketsLock;

        public bool IsPowerOn
        {
            get => _isPowerOn;
            set => Set(ref _isPowerOn, value);
        }

        /// <summary>
        /// Adds the socket's row, or merges into it: text only when the update carries it, the
        /// power flag always.
        /// </summary>
        public bool SocketHandler(ServiceSocket data)
        {
            try
            {
                Socket socket = TestExecutive.UpdateSocket(data);

                lock (_socketsLock)
                {
                    Socket row = Sockets.FirstOrDefault(s => s.SocketId == socket.SocketId);
                    if (row == null)
                    {
                        Sockets.Add(socket);
                        return false;
                    }

                    if (socket.PartNumber != null)
                        row.PartNumber = socket.PartNumber;
                    if (socket.SerialNumber != null)
                        row.SerialNumber = socket.SerialNumber;
                    if (socket.PowerTime != null)
                        row.PowerTime = socket.PowerTime;
                    row.PowerOn = socket.PowerOn;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log<PowerViewModel>.Error($"SocketHandler: {ex}");
                return true;
            }
        }

        public bool ClearSocketTable()
        {
            lock (_socketsLock)
            {
                Sockets.Clear();
            }
            return false;
        }

        public bool SetSequenceContext(SequenceContext sequenceContext)
        {
            return TestExecutive.SetSequenceContext(sequenceContext);
        }

        public void ClearSequenceContext()
        {
            TestExecutive.ClearSequenceContext();
        }

        public void ShowUI()
        {
            Log<PowerViewModel>.Info("Show UI requested");
            ShowUIRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
