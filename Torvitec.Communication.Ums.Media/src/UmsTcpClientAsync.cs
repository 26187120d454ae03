/*
 * Wraps one TcpClient as a UMS media. The socket is either opened to a remote address by Connect
 * or handed over already accepted by the server. Connect takes the network stream and starts a
 * background reader, which copies each chunk from a shared 65000-byte buffer into its own array
 * and raises BytesReceived until a read returns nothing or fails; it then raises Closed and drops
 * the client. Sends go into a BlockingCollection that a writer task, started on the first send,
 * drains onto the same stream, raising MessageSent for each message. Close closes the socket, ends
 * the queue and waits up to five seconds for each task, and Dispose runs Close before releasing
 * the client, the queue and the token sources.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Torvitec.Communication.Media;
using Torvitec.Communication.Ums.Media.Tcp;

namespace Torvitec.Communication.Ums.Media
{
    internal sealed class UmsTcpClientAsync : AbstractUmsTcpMedia
    {
        /// <summary>
        /// Remote port parsed in the constructor; -1 marks it as unset.
        /// </summary>
        private int _serverPort = -1;
        /// <summary>
        /// Cancels the reader loop. The token is checked only between reads, so a reader blocked in
        /// Read is ended by closing the socket instead.
        /// </summary>
        private CancellationTokenSource _cancelSource = new CancellationTokenSource();
        private Task _readTask;
        private NetworkStream _stream;
        private BlockingCollection<byte[]> _sendMessageQueue;
        /// <summary>
        /// Cancels the writer's consuming loop. Close cancels it, and the next first send after
        /// that replaces it.
        /// </summary>
        private CancellationTokenSource _sendQueueToken = new CancellationTokenSource();
        private Task _writeTask;

        private TcpClient _client = new TcpClient();
        /// <summary>
        /// Single receive buffer reused by every read, so each chunk must be copied out before the
        /// next Read. Its 65000 bytes cap how much one BytesReceived event can carry.
        /// </summary>
        private byte[] _data = new byte[65000];

        private bool _disposed;
        public override UmsGenderType Gender
        {
            get { return UmsGenderType.ActAsClient; }
        }

        public UmsTcpClientAsync(string hostIp, string hostPort)
        {
            // The handler holds a reference to this instance, so Dispose runs at process exit even
            // if the owner never calls it.
            AppDomain.CurrentDomain.ProcessExit += (o, e) => Dispose();

            IPAddress address = IPAddress.Loopback;
            // Only an IP literal passes; a name that would need DNS makes TryParse fail and the
            // constructor throw.
            if (!IPAddress.TryParse(hostIp, out address))
            {
                throw new ArgumentOutOfRangeException("hostIp", "Invalid ip address provided");
            }
            HostIdentifier = hostIp;

            _serverPort = -1;
            // Text that is not an integer is rejected, and so is the value -1. For example, "8005"
            // gives port 8005 and HostPort "8005".
            if (!int.TryParse(hostPort, out _serverPort) || _serverPort == -1)
            {
                throw new ArgumentOutOfRangeException("hostPort", "Invalid port descriptor");
            }
            HostPort = _serverPort.ToString();
        }

        /// <summary>
        /// Used by the server for an accepted socket. The socket is already connected, so no
        /// address or port is parsed, and Connect will only take the stream and start reading.
        /// </summary>
        internal UmsTcpClientAsync(TcpClient client)
        {
            _client = client;
            // NoDelay turns off Nagle batching so small messages go out at once; DontFragment sets
            // the IP don't-fragment flag on outgoing packets.
            _client.NoDelay = true;
            _client.Client.DontFragment = true;
            _logger.Debug("Client NoDelay: {0} | Socket NoDelay: {1}", _client.NoDelay, _client.Client.NoDelay);
        }

        public override void Connect()
        {
            try
            {
                // _client is null once the reader or writer task has ended, so a reconnect builds
                // a fresh socket with the same options.
                if (_client == null)
                {
                    _client = new TcpClient();
                    _client.NoDelay = true;
                    _client.Client.DontFragment = true;
                }
                if (!_client.Connected)
                {
                    _logger.Trace("Connecting tcp client {0}:{1}", HostIdentifier, HostPort);
                    _client.Connect(IPAddress.Parse(HostIdentifier), _serverPort);
                    // Connected is raised before the stream is taken and the reader started, so
                    // handlers run before any data is delivered.
                    OnConnected(new UmsMediaOpenedEventArgs());

                    // A stream left from an earlier connection belongs to a discarded socket, so
                    // it is disposed before the new one is taken.
                    if (_stream != null)
                    {
                        _stream.Dispose();
                    }
                    _stream = _client.GetStream();
                    ReadAsync();
                }
                else
                {
                    // The socket is already connected, as it is for an accepted socket. Any
                    // existing stream is reused and a reader is made sure to run; ReadAsync does
                    // nothing if one is still running.
                    if (_stream == null)
                    {
                        _stream = _client.GetStream();
                    }
                    ReadAsync();
                }
            }
            catch (Exception ex)
            {
                _logger.DebugException(ex, "Error connecting");
                // The failure is logged at debug level only and then rethrown, so the caller
                // decides how to treat a failed connect.
                throw;
            }
        }

        public override bool IsConnected()
        {
            if (_client == null)
                return false;

            // TcpClient.Connected reflects the last socket operation. It can stay true for a peer
            // that has gone until a read or write notices.
            return _client.Connected;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ReadAsync()
        {
            // A reader is started only when none exists or the previous one has finished, so
            // repeated Connect calls never run two readers on the shared buffer.
            if (_readTask == null || _readTask.IsCompleted)
            {
                if (_readTask != null)
                {
                    _readTask.Dispose();
                }
                // Close cancels the source; a new read task after it needs a fresh one.
                if (_cancelSource.IsCancellationRequested)
                {
                    _cancelSource = new CancellationTokenSource();
                }
                // The task is started without a token, so its body always runs and its finally
                // always raises Closed; cancellation is observed inside the loop instead.
                _readTask = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            int bytesRead = 0;
                            while (true)
                            {
                                // Cancellation surfaces as OperationCanceledException, which the
                                // catch below logs before finally runs.
                                _cancelSource.Token.ThrowIfCancellationRequested();
                                if (!ReadData(out bytesRead))
                                {
                                    break;
                                }

                                // Exactly the bytes read are copied. For example, a Read of 1200
                                // bytes yields a 1200-byte message from _data[0] to _data[1199],
                                // and those bytes are then zeroed before the next Read.
                                byte[] message = new byte[bytesRead];
                                Buffer.BlockCopy(_data, 0, message, 0, message.Length);
                                Array.Clear(_data, 0, bytesRead);

                                // Each Read result is raised as it arrived. TCP keeps no message
                                // boundaries, so one chunk may hold part of a message or several
                                // messages.
                                OnBytesReceived(new UmsMediaBytesReceivedEventArgs(message, LocalIdentifier));
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.FatalException(ex, "Error in receive thread.");
                        }
                        finally
                        {
                            _logger.Trace("Client closed, raising event.");
                            OnClosed(new UmsMediaClosedEventArgs());
                            // The writer task ends too once it has sent what is queued, also when
                            // the peer closed and Close is never called.
                            if (_sendMessageQueue != null)
                            {
                                _sendMessageQueue.CompleteAdding();
                            }
                            // Dropping the client makes IsConnected false, so a later Close does
                            // nothing and Connect builds a new socket.
                            _client = null;
                        }
                    }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool ReadData(out int bytesRead)
        {
            bytesRead = 0;
            try
            {
                // Read blocks until data arrives. A result of 0 means the peer closed the
                // connection, and it ends the loop just as any caught exception does.
                bytesRead = _stream.Read(_data, 0, _data.Length);
            }
            catch (System.IO.EndOfStreamException)
            {
                _logger.Debug("End of stream");
            }
            catch (SocketException sex)
            {
                if (sex.SocketErrorCode == SocketError.Disconnecting)
                {
                    _logger.Debug("Client disconnecting");
                }
                else
                {
                    _logger.WarnException(sex, "Exception reading data");
                }
            }
            catch (System.IO.IOException ioEx)
            {
                HandleIoException(ioEx);
            }
            catch (Exception ex)
            {
                _logger.ErrorException(ex, "Caught Exception in client thread");
            }

            // Every caught exception leaves bytesRead at 0, so any failure stops the reader
            // instead of propagating.
            return bytesRead > 0;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SendMessageAsync(byte[] message)
        {
            // Sends made after the reader or writer has dropped the client are discarded without
            // error.
            if (_client != null)
            {
                // Start an async write task the first time somebody tries to send a message
                if (this._writeTask == null)
                {
                    // The queue and the writer task are created lazily on the first send. The
                    // writer task resets _writeTask to null when it ends, so a later send creates
                    // a fresh queue, and a fresh token if Close cancelled the old one.
                    _sendMessageQueue = new BlockingCollection<byte[]>();
                    if (_sendQueueToken.IsCancellationRequested)
                    {
                        _sendQueueToken = new CancellationTokenSource();
                    }
                    this._writeTask = Task.Factory.StartNew(() => ProcessSendingData());
                }

                // Once the queue is completed, by Close or by the reader ending, further messages
                // are dropped silently. ToArray queues a copy, so the caller may reuse its buffer.
                if (!_sendMessageQueue.IsAddingCompleted)
                {
                    _sendMessageQueue.Add(message.ToArray());
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ProcessSendingData()
        {
            try
            {
                // The loop blocks until a message is queued. It ends normally when adding is
                // completed and the queue is empty, or with OperationCanceledException when the
                // token is cancelled.
                foreach (byte[] message in _sendMessageQueue.GetConsumingEnumerable(_sendQueueToken.Token))
                {
                    // When there is no writable stream, the message is skipped and no MessageSent
                    // event is raised for it.
                    if (_stream != null && _stream.CanWrite)
                    {
                        try
                        {
                            _stream.Write(message, 0, message.Length);
                            OnMessageSent(new UmsMediaMessageSentEventArgs(message));
                        }
                        catch (Exception e)
                        {
                            _logger.ErrorException(e, "Error sending message to client");
                            // A failed write is reported through MessageSent carrying the
                            // exception, and the loop moves on to the next message.
                            OnMessageSent(new UmsMediaMessageSentEventArgs(message, e));
                        }
                    }
                }
            }
            catch (OperationCanceledException oce)
            {
                _logger.TraceException(oce, oce.Message);
            }
            catch (Exception ex)
            {
                _logger.FatalException(ex, "Failed to send message");
            }
            finally
            {
                _logger.Trace("Client closed, raising event.");
                // Closed is raised here and again by the reader, so subscribers may see it twice
                // for one connection.
                OnClosed(new UmsMediaClosedEventArgs());
                _client = null;
                // Clearing the task lets the next send create a new queue and a new writer.
                _writeTask = null;
            }
        }

        public override void SendMessage(byte[] message)
        {
            SendMessageAsync(message);
        }

        public override void Close()
        {
            // Nothing is done unless the socket reports connected. Once the reader has ended,
            // _client is null and Close returns at once.
            if (IsConnected())
            {
                try
                {
                    _logger.Debug("Closing Client");
                    var client = _client;
                    if (client != null)
                    {
                        // Closing the socket first unblocks a Read the reader may be waiting on,
                        // so the reader's wait below can finish.
                        client.Close();
                    }
                    if (_sendMessageQueue != null)
                    {
                        _sendMessageQueue.CompleteAdding();
                        if (_sendQueueToken != null)
                        {
                            // Cancelling right after CompleteAdding makes the writer stop at once,
                            // so messages still in the queue may not be written.
                            _sendQueueToken.Cancel();
                        }
                        var wt = _writeTask;
                        // Each task gets up to five seconds. A timeout is thrown, logged and
                        // rethrown by the catch below, and the later steps are left undone.
                        if (wt != null && !wt.Wait(5000))
                        {
                            throw new TimeoutException("Waiting for write task timed out");
                        }

                        if (wt != null)
                        {
                            wt.Dispose();
                        }
                    }
                    if (_readTask != null)
                    {
                        _cancelSource.Cancel();
                        if (!_readTask.Wait(5000))
                        {
                            throw new TimeoutException("Waiting for read task timed out");
                        }

                        _readTask.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    _logger.DebugException(ex, "Error closing client");
                    throw;
                }
            }
        }

        /// <summary>
        /// Sorts IOExceptions from the read side: those wrapping another exception go to
        /// HandleInnerIoException, and the rest are logged as errors.
        /// </summary>
        private static void HandleIoException(System.IO.IOException ioEx)
        {
            if (ioEx.InnerException != null)
            {
                HandleInnerIoException(ioEx);
            }
            else
            {
                _logger.ErrorException(ioEx, "Caught Exception in client thread");
            }
        }

        private static void HandleInnerIoException(System.IO.IOException ioEx)
        {
            if (ioEx.InnerException is SocketException)
            {
                SocketException sex = ioEx.InnerException as SocketException;
                // Disconnecting or Interrupted means the socket was shut down, for example by
                // Close, and is logged as info; any other socket error is logged as an error.
                if (sex.SocketErrorCode != SocketError.Disconnecting && sex.SocketErrorCode != SocketError.Interrupted)
                {
                    _logger.Error("Socket ErrorCode = {0}: {1}", sex.SocketErrorCode.ToString(), sex.ToString());
                }
                else
                {
                    // Graceful shutdown, don't do anything.
                    _logger.Info("Graceful shutdown");
                }
            }
            else
            {
                string message = string.Format("Error calling : {0}", MethodBase.GetCurrentMethod().Name);
                _logger.ErrorException(ioEx, message);
            }
        }

        /// <summary>
        /// disposing is false only when called from the finalizer. In that case the managed objects
        /// are left alone and the instance is just marked disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _logger.Debug("Disposing client");
                    if (_cancelSource != null)
                    {
                        // Cancelling before Close makes the reader stop at its next check, even if
                        // Close finds the socket no longer connected and skips its own cancel.
                        _cancelSource.Cancel();
                    }
                    try
                    {
                        Close();
                    }
                    catch (Exception e)
                    {
                        // Errors from Close, including its timeouts, are logged so the remaining
                        // resources are still released.
                        _logger.Warn(string.Format("Error closing client. Dispose will continue. \n{0}", e));
                    }

                    if (_client != null)
                    {
                        // The socket is closed directly here in case Close skipped it because the
                        // socket no longer reported connected.
                        _client.Close();
                        _client = null;
                    }
                    if (_sendMessageQueue != null)
                    {
                        _sendMessageQueue.Dispose();
                        _sendMessageQueue = null;
                    }
                    if (_sendQueueToken != null)
                    {
                        _sendQueueToken.Dispose();
                        _sendQueueToken = null;
                    }
                    if (_cancelSource != null)
                    {
                        _cancelSource.Dispose();
                        _cancelSource = null;
                    }
                }
                _disposed = true;
            }
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~UmsTcpClientAsync()
        {
            Dispose(false);
        }
    }
}
