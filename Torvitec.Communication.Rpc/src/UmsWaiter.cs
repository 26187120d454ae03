using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Timers;
using Torvitec.Communication;
using Torvitec.Logging;
using Timer = System.Timers.Timer;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Integration layer between the UMS and RPC to allow clients to block while making calls over the UMS and ensures that timeouts are handled
    /// </summary>
    internal class UmsWaiter : IDisposable
    {
        /// <summary>
        /// The logger starts as whatever GetLogger returns during static initialisation and is
        /// replaced each time FusionLogManager raises Changed, so calls made before the first
        /// Changed event use that initial value.
        /// </summary>
        private static ILogger _logger = GetLogger();
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

        private bool _disposed;
        private Stopwatch _latency = new Stopwatch();
        private Stopwatch _messageLatency = new Stopwatch();

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <returns></returns>
        private static ILogger GetLogger()
        {
            // The handler is attached once per type, because this runs only from the static field
            // initialiser; it keeps the static logger in step with later logger factory changes.
            FusionLogManager.Changed += fusionLogFactory => _logger = fusionLogFactory.GetLogger();
            return _logger;
        }

        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        /// <value>
        /// The event.
        /// </value>
        private ManualResetEventSlim Event { get; set; }

        /// <summary>
        /// Gets the result message.
        /// </summary>
        /// <value>
        /// The result message.
        /// </value>
        public IUmsMessage ResultMessage { get; private set; }

        /// <summary>
        /// Gets or sets the retry timer.
        /// </summary>
        /// <value>
        /// The retry timer.
        /// </value>
        private Timer TimeoutTimer { get; set; }

        /// <summary>
        /// Gets or sets the send timer.
        /// </summary>
        /// <value>
        /// The send timer.
        /// </value>
        private Timer SendTimer { get; set; }

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public IUmsMessage Command { get; private set; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public UmsWaiterState State { get; private set; }

        /// <summary>
        /// Gets the retry count.
        /// </summary>
        /// <value>
        /// The retry count.
        /// </value>
        public int RetryCount { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [message sent].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [message sent]; otherwise, <c>false</c>.
        /// </value>
        private bool MessageSent { get; set; }

        /// <summary>
        /// Gets the ums instance.
        /// </summary>
        /// <value>
        /// The ums instance.
        /// </value>
        public IUms UmsInstance { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsWaiter"/> class.
        /// </summary>
        /// <param name="umsInstance">The ums instance.</param>
        /// <param name="command">The command.</param>
        public UmsWaiter(IUms umsInstance, IUmsMessage command) : this(umsInstance, command, DefaultTimeout, DefaultTimeout)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsWaiter"/> class.
        /// </summary>
        /// <param name="umsInstance">The ums instance.</param>
        /// <param name="command">The command.</param>
        public UmsWaiter(IUms umsInstance, IUmsMessage command, TimeSpan timeout) : this(umsInstance, command, timeout, DefaultTimeout)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsWaiter"/> class.
        /// </summary>
        /// <param name="umsInstance">The ums instance.</param>
        /// <param name="command">The command.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public UmsWaiter(IUms umsInstance, IUmsMessage command, TimeSpan totalTimeout, TimeSpan sendTimeout)
        {
            UmsInstance = umsInstance;
            State = UmsWaiterState.Waiting;
            Command = command;
            MessageSent = false;
            Event = new ManualResetEventSlim(false);

            // Two one-shot timers guard each send: this one bounds the whole call, and SendTimer
            // bounds the wait for an acknowledgement. AutoReset is false, so each fires at most
            // once per Start.
            TimeoutTimer = new Timer
            {
                AutoReset = false,
                Interval = totalTimeout.TotalMilliseconds
            };

            TimeoutTimer.Elapsed += TimeoutTimer_Elapsed;

            SendTimer = new Timer
            {
               AutoReset = false,
               Interval = sendTimeout.TotalMilliseconds
            };

            // The send timer shares the timeout handler, so a missing acknowledgement ends the
            // wait as TimedOut just as an overall timeout does.
            SendTimer.Elapsed += TimeoutTimer_Elapsed;
        }

        /// <summary>
        /// Updates the timeout.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public void UpdateTimeout(TimeSpan timeout)
        {
            _logger.Trace("Updating timeout {0}", timeout);

            // The interval is changed with the timer stopped and then started again, so the new
            // timeout counts from this call rather than from the original start. This also starts
            // the timer if it was not running.
            TimeoutTimer.Stop();
            TimeoutTimer.Interval = timeout.TotalMilliseconds;
            TimeoutTimer.Start();
        }

        /// <summary>
        /// Handles the Elapsed event of the TimeoutTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private void TimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _logger.Warn("Timeout occurred");
            // The state is set before the event is signalled so that a thread released from Wait
            // reads TimedOut rather than the earlier state.
            State = UmsWaiterState.TimedOut;

            TimeoutTimer.Stop();
            SendTimer.Stop();

            // Setting the event releases Wait; the latency stopwatch then measures how long the
            // waiting thread takes to wake.
            Event.Set();
            _latency.Restart();
        }

        /// <summary>
        /// Messages the received.
        /// </summary>
        /// <param name="result">The result.</param>
        public void MessageReceived(IUmsMessage result)
        {
            _logger.Trace("Message received");
            TimeoutTimer.Stop();
            SendTimer.Stop();

            // ResultMessage and State are assigned before Event.Set so the woken caller sees the
            // reply and the final state together.
            ResultMessage = result;
            State = UmsWaiterState.MessageReceived;

            Event.Set();
            _latency.Restart();
        }

        /// <summary>
        /// Busy response.
        /// </summary>
        /// <param name="result">The result.</param>
        public void BusyResponse(IUmsMessage result)
        {
            _logger.Warn("Busy Response");
            TimeoutTimer.Stop();
            SendTimer.Stop();

            ResultMessage = result;
            // A busy reply also ends the wait, but with the Busy state, so the caller can tell it
            // apart from a real result and decide whether to resend.
            State = UmsWaiterState.Busy;

            Event.Set();
            _latency.Restart();
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        public void SendMessage()
        {
            _messageLatency.Restart();

            _logger.Trace("Sending message '{0}'", Command.MessageId);
            // The event is reset before sending so that a signal left from an earlier attempt,
            // such as a busy reply, does not release the next Wait at once.
            Event.Reset();
            UmsInstance.SendMessage(Command);
            // Both timers start only after the send returns, so the time the send itself takes is
            // not counted against either timeout.
            SendTimer.Start();
            TimeoutTimer.Start();

            // The first send sets MessageSent; each later send adds one to RetryCount. For
            // example, three calls to SendMessage leave RetryCount at 2.
            if (!MessageSent)
            {
                MessageSent = true;
            }
            else
            {
                _logger.Trace("Increasing retry count");
                RetryCount += 1;
            }
        }

        /// <summary>
        /// Received ACK from target.
        /// </summary>
        public void AckReceived()
        {
            _logger.Trace("ACK received");
            // An acknowledgement stops only the send timer; the overall timer keeps running until
            // a reply, a busy response, cancellation or its own expiry.
            SendTimer.Stop();
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        public void Cancel()
        {
            _logger.Trace("Cancelling");
            TimeoutTimer.Stop();
            SendTimer.Stop();

            State = UmsWaiterState.Canceled;

            Event.Set();
            _latency.Restart();
        }

        /// <summary>
        /// Stops the timers.
        /// </summary>
        public void StopTimers()
        {
            _logger.Trace("Paused");
            // This stops both timers without signalling the event, so a thread in Wait stays
            // blocked until SendMessage, a reply or Cancel follows.
            State = UmsWaiterState.Waiting;

            TimeoutTimer.Stop();
            SendTimer.Stop();
        }

        /// <summary>
        /// Waits this instance.
        /// </summary>
        public void Wait()
        {
            // This blocks with no timeout of its own; it returns only when a reply, a busy
            // response, cancellation or one of the timers sets the event.
            Event.Wait();

            _logger.Debug("Latency waiting for event set: {0}", _latency.Elapsed.ToString("G"));
            // This is the time since the latest SendMessage, so after a resend it covers only the
            // last attempt.
            _logger.Debug("Total elapsed message time: {0}", _messageLatency.Elapsed.ToString("G"));
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~UmsWaiter()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Possible states for the UmsWaiter class to be in
    /// </summary>
    internal enum UmsWaiterState
    {
        Waiting,
        MessageReceived,
        TimedOut,
        Canceled,
        Busy
    }
}
