/*
 * Implements the TestStand backend by keeping a list of SequenceContext objects that client
 * sequences register. Pause and Resume break or resume each registered execution. Stop and Dispose
 * both release the COM objects, empty the list and force a garbage collection.
 */
using Torvitec.Common;
using Torvitec.Common.Logger;

using System;
using System.Collections.Generic;

namespace TestStand
{
    using CommonServiceLocator;
    using Service = PowerMonitorService.PowerMonitorService;
    using SocketType = PowerMonitorService.Socket;
    using ClientSocket = TestExec.Socket;
    using PowerMonitorApp.ViewModel;

    using NationalInstruments.TestStand.Interop.API;


    using TestExec;

    internal class TestExecTestStand : ITestExecutive
    {
        /// <summary>
        /// Static, so contexts registered through any instance are paused, resumed and released
        /// together.
        /// </summary>
        private static List<SequenceContext> _clientSequenceContexts = new List<SequenceContext>();

        public TestExecTestStand()
        {

        }

        public PowerViewModel MainVM
        {
            get { return ServiceLocator.Current.GetInstance<PowerViewModel>(); }
        }

        internal void ClearSequenceContext()
        {
            if (_clientSequenceContexts == null)
                return;

            foreach (var client in _clientSequenceContexts)
            {                
                // FinalReleaseComObject drops the runtime wrapper's references so the COM object
                // is released, while non-COM entries are only removed from the list.
                if (System.Runtime.InteropServices.Marshal.IsComObject(client))
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(client);
            }
            _clientSequenceContexts.Clear();

            CollectGarbage();
        }
        public void CollectGarbage()
        {
            GC.Collect();
            // Waiting for finalizers makes wrapper cleanup finish before the method returns.
            GC.WaitForPendingFinalizers();
        }

        public bool SetSequenceContext(SequenceContext sequenceContext)
        {
            // Returns true only when an exception was caught. The context is added before logging,
            // so it stays in the list even when reading Execution.Id or the UUT.SerialNumber local
            // fails and true is returned.
            bool hasError = false;


            try
            {
                _clientSequenceContexts.Add(sequenceContext);

                Log<TestExecTestStand>.Info($"Added SequenceContext to List with Execution Id {sequenceContext.Execution.Id}, " + 
                                            $"SerialNumber {sequenceContext.Locals.GetValString("UUT.SerialNumber", 0)}");

            }
            catch (Exception ex)
            {
                hasError = true;
                Log<TestExecTestStand>.Error(ex.ToString());
            }
            return hasError;
        }

        public ClientSocket GetSocketStatus(SocketType data)
        {            
            ClientSocket _socket = new ClientSocket();

            _socket.SocketId = data.SocketId;
            _socket.PartNumber = data.PartNumber;
            _socket.SerialNumber = data.SerialNumber;
            _socket.PowerTime = data.PowerTime;
            _socket.PowerOn = data.PowerOn;

            // Negative IDs are clamped, so -1 becomes 0; the other fields are copied unchanged.
            if (_socket.SocketId < 0)
                _socket.SocketId = 0;           // Force to first socket

            return _socket;
        }


        public void Pause()
        {
            if(_clientSequenceContexts != null)
            {
                foreach(SequenceContext context in _clientSequenceContexts)
                {
                    // Break is called on every registered execution in list order, and an
                    // exception on one stops the loop for the rest.
                    context.Execution.Break();
                }
            }
            
        }

        public void Resume()
        {
            if (_clientSequenceContexts != null)
            {
                foreach (SequenceContext context in _clientSequenceContexts)
                {
                    context.Execution.Resume();
                }
            }
        }

        public void Stop()
        {
            ClearSequenceContext();
            
        }
        public void Dispose()
        {
            ClearSequenceContext();
        }



    }
}
