/*
 * Listens on a local address and port and keeps one UmsTcpClientAsync for each accepted
 * connection, in a set guarded by a lock. Connect starts the listener and a chain of asynchronous
 * accepts: each accepted socket is wrapped, its events are forwarded to this server's own events,
 * its reader is started, and another accept is queued. SendMessage broadcasts to a snapshot of the
 * set and drops clients whose send throws a disposal or socket error, while a client's Closed
 * event removes it from the set. Close stops the listener, which ends the accept chain, then
 * closes every client and raises Closed; Dispose does the same once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

using Torvitec.Communication.Media;
using Torvitec.Communication.Ums.Media.Tcp;

namespace Torvitec.Communication.Ums.Media
{
    internal sealed class UmsTcpServerAsync : AbstractUmsTcpMedia
    {
        private TcpListener _listener;
        /// <summary>
        /// Static, so one lock guards the client sets of all server instances.
        /// </summary>
        private static volatile object _clientLock = new object();

        private bool _disposed;
        private int _iServerPort = -1;
        /// <summary>
        /// Connections currently served. Sends and closes work on copies taken under _clientLock,
        /// so they never iterate the set while it changes.
        /// </summary>
        private HashSet<UmsTcpClientAsync> _clients = new HashSet<UmsTcpClientAsync>();
        public UmsTcpServerAsync(string hostIp, string hostPort)
        {
            AppDomain.CurrentDomain.ProcessExit += (o, e) => Dispose();

            // Only an address of this machine, IPAddress.Any or a loopback address, is accepted,
            // because the listener must bind to it.
            if (!IsLocalIpAddress(hostIp))
            {
                throw new ArgumentOutOfRangeException("hostIp", "Server address is not a local address.");
            }
            HostIdentifier = hostIp;

            _iServerPort = -1;
            // Text that is not an integer is rejected, and so is the value -1.
            if (!int.TryParse(hostPort, out _iServerPort) || _iServerPort == -1)
            {
                throw new ArgumentOutOfRangeException("hostPort", "Invalid port descriptor");
            }
            HostPort = _iServerPort.ToString();
        }

        public override UmsGenderType Gender
        {
            get { return UmsGenderType.ActAsServer; }
        }

        public override void Connect()
        {
            // Start and the accept loop run once per opening; a repeat call only raises
            // Connected again, while a call after Close (which unbinds the listener) starts anew.
            if (_listener == null || !_listener.Server.IsBound)
            {
                _listener = new TcpListener(IPAddress.Parse(HostIdentifier), _iServerPort);
                try
                {
                    _listener.Start();
                    _logger.Info("Server opened");
                }
                catch (Exception ex)
                {
                    _logger.ErrorException(ex, "Exception trying to start the listener");
                    throw;
                }
                // Only the first accept is queued here; each successful accept queues the next
                // one.
                AcceptClient(_listener);
            }
            OnConnected(new UmsMediaOpenedEventArgs());
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void AcceptClient(TcpListener tcpListener)
        {
            // Wraps the Begin/End accept pair in a task that completes with the next incoming
            // connection.
            Task<TcpClient> acceptTask = Task.Factory.FromAsync(
                tcpListener.BeginAcceptTcpClient,
                tcpListener.EndAcceptTcpClient,
                tcpListener);

            // Resubmit call to accept new clients
            acceptTask.ContinueWith((task) =>
            {
                // A connection that cannot be set up is logged and dropped, and accepting goes on.
                try
                {
                    this.OnAcceptConnection(task.Result);
                }
                catch (Exception e)
                {
                    _logger.ErrorException(e, "Error accepting client.");
                }
                // The next accept is queued even when setting up this connection failed, so one
                // bad connection does not stop accepting.
                this.AcceptClient(tcpListener);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);

            // Handle error conditions.
            acceptTask.ContinueWith(this.AcceptFailed, TaskContinuationOptions.NotOnRanToCompletion
                                                 | TaskContinuationOptions.NotOnCanceled
                                                 | TaskContinuationOptions.ExecuteSynchronously);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void AcceptFailed(Task<TcpClient> task)
        {
            // No new accept is started on this path, so the chain ends after a failed accept;
            // stopping the listener ends it this way.
            if (task.IsFaulted)
            {
                try
                {
                    // Rethrows the underlying exception so the catch clauses can sort it by type.
                    throw task.Exception.GetBaseException();
                }
                catch (ObjectDisposedException)
                {
                    // Ignore ObjectDisposedExceptions.  These occur when the socket is closed while awaiting 
                    // async accept.  This is expected.
                }
                catch (Exception e)
                {
                    _logger.ErrorException(e, "Error accepting client.");
                }
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void OnAcceptConnection(TcpClient client)
        {
            if (client == null)
            {
                return;
            }
            UmsTcpClientAsync asyncClient = null;

            // The wrapper takes over the accepted socket. Its events are wired before Connect so
            // nothing the reader raises is missed.
            asyncClient = new UmsTcpClientAsync(client);
            asyncClient.BytesReceived += asyncClient_BytesReceived;
            asyncClient.Closed += asyncClient_Closed;
            asyncClient.MessageSent += asyncClient_MessageSent;
            // On an accepted socket, Connect only takes the stream and starts the reader.
            asyncClient.Connect();

            lock (_clientLock)
            {
                _clients.Add(asyncClient);
            }

            _logger.Trace("Client accepted");
        }

        public override bool IsConnected()
        {
            // True while the listener is bound, that is, between a successful Connect and Close;
            // connected clients are not taken into account.
            return _listener != null && _listener.Server.IsBound;
        }

        private void asyncClient_MessageSent(object sender, UmsMediaMessageSentEventArgs e)
        {
            OnMessageSent(e);
        }

        private void asyncClient_Closed(object sender, UmsMediaClosedEventArgs e)
        {
            try
            {
                // A sender of another type gives null, and removing null from the set changes
                // nothing.
                UmsTcpClientAsync client = sender as UmsTcpClientAsync;
                lock (_clientLock)
                {
                    _clients.Remove(client);
                }
            }
            catch (InvalidCastException)
            {
            }
        }

        private void asyncClient_BytesReceived(object sender, UmsMediaBytesReceivedEventArgs e)
        {
            OnBytesReceived(e);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void Close()
        {
            _logger.Info("Closing server");
            if (_listener != null)
            {
                // Stopping unbinds the listener, so a pending accept faults and the chain ends in
                // AcceptFailed, and IsConnected turns false.
                _listener.Stop();
            }

            UmsTcpClientAsync[] tempClients = null;
            // Clients are closed from a copy because each one's Closed event removes it from the
            // set under the same lock.
            lock (_clientLock)
            {
                if (_clients.Count > 0)
                {
                    tempClients = new UmsTcpClientAsync[_clients.Count];
                    _clients.CopyTo(tempClients);
                }
                else
                {
                    tempClients = new UmsTcpClientAsync[0];
                }
            }

            foreach (var c in tempClients)
            {
                try
                {
                    // A failing client close, such as a timeout, is ignored so the remaining
                    // clients still get closed.
                    c.Close();
                }
                catch (Exception)
                {
                }
            }


            _logger.Info("Waiting for server to close");
            OnClosed(new UmsMediaClosedEventArgs());
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void SendMessage(byte[] message)
        {
            // Collects clients whose send throws a disposal or socket error; they are removed and
            // disposed after the loop, not while iterating.
            var badClients = new List<UmsTcpClientAsync>();
            List<UmsTcpClientAsync> currentClients;
            lock (_clientLock)
            {
                currentClients = new List<UmsTcpClientAsync>(this._clients);
            }
            foreach (var c in currentClients)
            {
                try
                {
                    // The client only queues the message, so a failed network write shows up later
                    // through MessageSent rather than as an exception here.
                    c.SendMessage(message);
                }
                catch (ObjectDisposedException)
                {
                    badClients.Add(c);
                }
                catch (SocketException)
                {
                    badClients.Add(c);
                }
                catch (Exception e)
                {
                    // Other errors are logged, and the client stays in the set.
                    _logger.ErrorException(e, "Error sending message to client.");
                }
            }
            RemoveBadClients(badClients);
        }

        private void RemoveBadClients(ICollection<UmsTcpClientAsync> badClients)
        {
            foreach (var c in badClients)
            {
                // The lock is taken for each removal, and Dispose runs outside it because it
                // closes the client and may wait on the client's tasks.
                lock (_clientLock)
                {
                    this._clients.Remove(c);
                }
                c.Dispose();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool IsLocalIpAddress(string host)
        {
            try
            {
                // Check for any IP.
                if (IPAddress.Parse(host).Equals(IPAddress.Any) || IPAddress.IsLoopback(IPAddress.Parse(host)))
                {
                    return true;
                }

                // get host IP addresses
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);
                // get local IP addresses
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // check if any host IP addresses are located in 
                // the local IP address list
                foreach (IPAddress hostIP in hostIPs)
                {
                    // is localhost
                    if (IPAddress.IsLoopback(hostIP))
                    {
                        return true;
                    }
                    // is local address
                    foreach (IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Only an explicit Dispose closes the server; the finalizer just marks it disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Close();
                }
                _disposed = true;
            }
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~UmsTcpServerAsync()
        {
            Dispose(false);
        }
    }
}
