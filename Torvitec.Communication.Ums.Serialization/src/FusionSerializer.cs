/*
 * Converts messages to and from a framed byte format, in which each message is XML text preceded
 * by a four-byte marker and a four-byte big-endian payload length and followed by a four-byte end
 * marker. Serialize builds the XML, saves it to bytes and wraps it. Incoming bytes arrive as
 * chunks through AddChunk and go onto a blocking queue. A background task, started with the first
 * chunk, drains that queue into a MessageComposer, and each composed message is decoded as ASCII
 * and raised through UmsMessageCompleted. Dispose closes the queue, waits for that task unless it
 * is the caller, and releases the queue and cancellation source.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Net;
using System.Reflection;
using Torvitec.Logging;
using Torvitec.Communication.Serialization;

namespace Torvitec.Communication.Ums.Serialization
{

    /// <summary>
    /// Implements an <see cref="IUmsSerializer"/> that serializes/deserializes messages using the Fusion format.
    /// </summary>
    [ExportSerializer(HasHeader = true,
                                    HasFooter = true,
                                    SerializerType = "Fusion",
                                    SupportsChunking = true,
                                    Header = "0xA110CA7E + {MSGSIZE}",
                                    Footer = "0xF007BA11")]
    public class FusionSerializer : IUmsSerializer, IDisposable
    {

        #region Private Members

        /// <summary>
        /// WrapMessage writes these bytes first in every frame; together with the length field and
        /// Footer they make up the 12 bytes that RemoveWrapper strips.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
        public static readonly byte[] Header = new byte[] { 0xA1, 0x10, 0xCA, 0x7E };

        [SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
        public static readonly byte[] Footer = new byte[] { 0xF0, 0x07, 0xBA, 0x11 };

        /// <summary>
        /// AddChunk is the only producer and ParseChunks the only consumer; Dispose completes,
        /// disposes and nulls it.
        /// </summary>
        private BlockingCollection<ICollection<byte>> _bufferQueue = new BlockingCollection<ICollection<byte>>();

        /// <summary>
        /// Its token goes to the task start and to every MessageComposer.ParseChunk call.
        /// </summary>
        private CancellationTokenSource _cancelSource = new CancellationTokenSource();

        private bool _disposed;

        /// <summary>
        /// GetLogger subscribes to FusionLogManager.Changed, and the lambda writes this static
        /// field, so every instance switches to the new logger when the log manager changes.
        /// </summary>
        private static ILogger _logger = GetLogger();
        /// <summary>
        /// Measures the delay between a chunk being queued and the parser picking one up; the
        /// parser stops it, so the next AddChunk restarts it.
        /// </summary>
        private Stopwatch _latency = new Stopwatch();
        /// <summary>
        /// Stays null until the first chunk arrives, so a serializer used only for Serialize never
        /// starts a background task.
        /// </summary>
        private Task _messageParser;
        #endregion

        private static ILogger GetLogger()
        {
            FusionLogManager.Changed += (l => _logger = l.GetLogger());

            return _logger;
        }

        #region Implementation of IUmsSerializer

        /// <summary>
        /// Occurs when [ums message completed].
        /// </summary>
        public event EventHandler<UmsMessageCompletedEventArgs> UmsMessageCompleted;

        /// <summary>
        /// Gets a value indicating whether this serializer supports chunking.
        /// </summary>
        /// <value><see langword="true"/> if this instance [supports chunking]; otherwise, <see langword="false"/>.</value>
        public bool SupportsChunking
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the serializer's type.
        /// </summary>
        /// <value>The type of the serializer.</value>
        public string SerializerType
        {
            get { return "Fusion"; }
        }

        /// <summary>
        /// Queues a chunk of bytes to be parsed into messages.
        /// </summary>
        /// <param name="chunk">The collection of bytes that that make up the chunk containing the message.</param>
        public void AddChunk(ICollection<byte> chunk)
        {
            // After Dispose has called CompleteAdding, late chunks are dropped here instead of
            // letting Add throw InvalidOperationException.
            if (_bufferQueue.IsAddingCompleted)
            {
                return;
            }

            if (_messageParser == null)
            {
                // The task runs on the default thread-pool scheduler and blocks in
                // GetConsumingEnumerable for the lifetime of the queue.
                _messageParser = Task.Factory.StartNew(ParseChunks, _cancelSource.Token, TaskCreationOptions.None, TaskScheduler.Default);
            }

            // Restarting only when stopped makes the measured delay start at the earliest chunk
            // queued since the parser last took one.
            if (!_latency.IsRunning)
            {
                _latency.Restart();
            }

            _bufferQueue.Add(chunk);
        }

        /// <summary>
        /// Converts the collection of bytes into an <see cref="IUmsMessage"/>
        /// </summary>
        /// <param name="source">Source collection of bytes to deserialize</param>
        /// <returns>An <see cref="IUmsMessage"/> derived from the source.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Interface implementation cannot make static")]
        public IUmsMessage Deserialize(ICollection<byte> source)
        {
            // Expects exactly one complete frame; the wrapper is stripped by position, not by
            // reading the length field.
            byte[] messageBytes = RemoveWrapper(source);

            // Encoding.ASCII turns any byte above 0x7F into '?'.
            string messageString = Encoding.ASCII.GetString(messageBytes);
            
            return new FusionMessage(messageString, UmsMessageDirection.Incoming , string.Empty);
        }

        /// <summary>
        /// Unlike Deserialize, decodes the bytes exactly as the composer supplies them, without
        /// removing any wrapper.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Interface implementation cannot make static")]
        private IUmsMessage DeserializeMessage(ICollection<byte> source)
        {

            string messageString = Encoding.ASCII.GetString(source.ToArray());

            return new FusionMessage(messageString, UmsMessageDirection.Incoming, string.Empty);
        }

        /// <summary>
        /// Converts the specified message into the serialized format.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>An array of bytes containing the serialized parameter.</returns>
        public byte[] Serialize(IUmsMessage message)
        {
            // The order matters: XML first, then its bytes, then the frame, because the length
            // field needs the finished payload size.
            XDocument xmlMessage = CreateXml(message);
            byte[] messageBytes = ConvertXmlToBytes(xmlMessage);
            byte[] result = WrapMessage(messageBytes);
            messageBytes = null;
            return result;
        }

        /// <summary>
        /// Any failure, including input shorter than 12 bytes, gives false and a null message
        /// instead of an exception.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool TryDeserialize(ICollection<byte> source, out IUmsMessage message)
        {
            bool result = false;
            try
            {
                message = Deserialize(source);
                result = true;
            }
            catch(Exception)
            {
                message = null;
            }

            return result;
        }

        /// <summary>
        /// On success the byte array is returned as the ICollection; on any exception the result is
        /// false and target is null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool TrySerialize(IUmsMessage message, out ICollection<byte> target)
        {
            bool result = false;
            try
            {
                target = Serialize(message);
                result = true;
            }
            catch(Exception)
            {
                target = null;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Wraps the message.
        /// </summary>
        /// <param name="messageBytes">The message bytes.</param>
        /// <returns></returns>
        private static byte[] WrapMessage(byte[] messageBytes)
        {
            // The length field counts only the XML payload, not the markers or itself.
            int size = messageBytes.Length;
            // On a little-endian host NetworkToHostOrder reverses the bytes, so GetBytes yields
            // big-endian order: a 300-byte payload (0x12C) becomes 00 00 01 2C, and the whole
            // frame is 4 + 4 + 300 + 4 = 312 bytes.
            byte[] sizeBytes = BitConverter.GetBytes(IPAddress.NetworkToHostOrder(size));

            int mainOffset = 0;

            byte[] result = new byte[Header.Length + sizeBytes.Length + messageBytes.Length + Footer.Length];
            Buffer.BlockCopy(Header, 0, result, mainOffset, Header.Length);
            mainOffset += Header.Length;

            Buffer.BlockCopy(sizeBytes, 0, result, mainOffset, sizeBytes.Length);
            mainOffset += sizeBytes.Length;

            Buffer.BlockCopy(messageBytes, 0, result, mainOffset, messageBytes.Length);
            mainOffset += messageBytes.Length;

            Buffer.BlockCopy(Footer, 0, result, mainOffset, Footer.Length);
            return result;
        }

        private static byte[] RemoveWrapper(ICollection<byte> source)
        {
            int elementSize = 4;
            // Removes three 4-byte fields: a 312-byte frame gives a 300-byte payload copied from
            // offset 8. Fewer than 12 bytes makes the size negative and array creation throws
            // OverflowException.
            var m = new byte[source.Count - (elementSize*3)];
            Buffer.BlockCopy(source.ToArray(), (elementSize*2), m, 0, m.Length);
            return m;
        }

        /// <summary>
        /// Creates XML.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private static XDocument CreateXml(IUmsMessage message)
        {
            // A FusionMessage supplies its own Xml; any other IUmsMessage makes the cast throw,
            // and the message is rebuilt field by field instead.
            FusionMessage fusionMessage;
            try
            {
                fusionMessage = (FusionMessage)message;
                return fusionMessage.Xml;
            }
            catch (InvalidCastException)
            {
                return ForceXmlCreation(message);
            }
        }

        private static XDocument ForceXmlCreation(IUmsMessage message)
        {
            // The declaration names us-ascii, matching the ASCII decoding used on the receiving
            // side.
            XDocument msgXml = new XDocument(new XDeclaration("1.0", "us-ascii", "yes"));
            XElement xRoot = new XElement("Message");
            // These are properties that might be set
            // from reading the xml message for a property
            // EventArgs class
            xRoot.Add(new XElement("SenderID", message.SenderId));
            xRoot.Add(new XElement("SenderName", message.SenderName));
            xRoot.Add(new XElement("MessageID", message.MessageId));
            xRoot.Add(new XElement("Timestamp", message.Timestamp));
            xRoot.Add(new XElement("MessageType", message.MessageType.ToString()));
            xRoot.Add(new XElement("ETOC", message.ETOC));


            xRoot.Add(new XElement("MessageName", message.Name));

            // The typed foreach casts each parameter, so a parameter that is not a
            // FusionMessageParameter throws InvalidCastException, which TrySerialize turns into
            // false.
            foreach (FusionMessageParameter param in message.Parameters)
            {
                xRoot.Add(param.Xml);
            }

            msgXml.Add(xRoot);
            return msgXml;
        }

        /// <summary>
        /// Converts the XML message to a byte array
        /// </summary>
        /// <param name="xmlMessage"></param>
        /// <returns></returns>
        private static byte[] ConvertXmlToBytes(XDocument xmlMessage)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // ToArray copies only the bytes written, not the stream's spare buffer capacity.
                xmlMessage.Save(ms);
                return ms.ToArray();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnUmsMessageCompleted(UmsMessageCompletedEventArgs e)
        {
            // Copying to a local keeps an unsubscribe between the null check and the call from
            // producing a null invocation.
            EventHandler<UmsMessageCompletedEventArgs> handler = UmsMessageCompleted;

            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    // GetCurrentMethod here yields "OnUmsMessageCompleted". Subscriber exceptions
                    // are logged and not passed on, so one failing handler does not stop the
                    // parser loop.
                    var message = String.Format("Error calling : {0}", MethodInfo.GetCurrentMethod().Name);
                    _logger.ErrorException(ex, message);
                }
            }
        }

        /// <summary>
        /// Parameterless overload so the method can be passed to Task.Factory.StartNew as an
        /// Action.
        /// </summary>
        private void ParseChunks()
        {
            ParseChunks(_bufferQueue);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ParseChunks(BlockingCollection<ICollection<byte>> queue)
        {
            // One composer serves the whole life of the task, so bytes of a message split across
            // chunks can be joined; it is disposed in the finally block when the loop ends.
            var messageComposer = new MessageComposer();
            try
            {
                messageComposer.FusionMessageComplete += messageComposer_FusionMessageComplete;

                var ct = _cancelSource.Token;
                // Blocks until a chunk arrives; the loop ends only after CompleteAdding has been
                // called and the queue is empty, so chunks queued before Dispose are still parsed.
                foreach (var chunk in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        // Stopping here lets the next AddChunk restart the watch for the following
                        // delay.
                        _latency.Stop();
                        _logger.Debug("Getting to new chunk: {0}", _latency.Elapsed.ToString("G"));
                        
                        messageComposer.ParseChunk(chunk, ct);
                    }
                    catch (Exception ex)
                    {
                        // The catch sits inside the loop, so a bad chunk is logged and the next
                        // one is still processed.
                        _logger.ErrorException(ex, "Error parsing chunk");
                    }
                }
            }
            finally
            {
                messageComposer.Dispose();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void messageComposer_FusionMessageComplete(object sender, FusionMessageCompleteEventArgs e)
        {
            try
            {
                // Runs on the parser task for each composed message; failures are logged so the
                // loop keeps going.
                IUmsMessage message = DeserializeMessage(e.MessageBytes);
                OnUmsMessageCompleted(new UmsMessageCompletedEventArgs(message));
            }
            catch (Exception ex)
            {
                _logger.ErrorException(ex, "Error deserializing message bytes.");
            }
        }

        public IUmsMessage CreateMessage(string name, UmsMessageType messageType, string senderId)
        {
            return new FusionMessage(UmsMessageDirection.Outgoing, name, senderId, messageType);
        }

        /// <summary>
        /// Builds an outgoing message of type Response that carries the request's MessageId.
        /// </summary>
        public IUmsMessage CreateResponse(string name, IUmsMessage message, string senderId)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message", "Cannot create a response with a null message");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name", "Cannot create a response with a null or empty name");
            }

            if (string.IsNullOrWhiteSpace(senderId))
            {
                throw new ArgumentNullException("name", "Cannot create a response with a null or empty senderId");
            }

            return new FusionMessage(UmsMessageDirection.Outgoing, name, senderId, UmsMessageType.Response)
                                        {
                                            MessageId = message.MessageId
                                        };
        }

        public IUmsMessageParameter CreateParameter(string name, string type, string units, object value)
        {
            return new FusionMessageParameter(name, type, units, value);
        }
#region IDisposable memebers

        /// <summary>
        /// With disposing false, as from the finalizer, only the flag is set and no managed object
        /// is touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_bufferQueue != null)
                    {
                        // Completing first lets the parser finish the queued chunks and leave its
                        // loop, so the Wait below can return.
                        _bufferQueue.CompleteAdding();
                        // Skipping the wait when Dispose runs on the parser task itself, for
                        // example from a UmsMessageCompleted handler, avoids waiting for a task
                        // that cannot finish.
                        if (_messageParser != null && Task.CurrentId != _messageParser.Id)
                        {
                            // Wait rethrows task failures as AggregateException; they are ignored
                            // so disposal can continue.
                            try { _messageParser.Wait(); }
                            catch (AggregateException) { }
                        }
                        // The queue is disposed only after the consumer has stopped, or right away
                        // when Dispose runs on the parser task itself.
                        _bufferQueue.Dispose();
                        _bufferQueue = null;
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does no cleanup of the queue or task; only Dispose(true) releases them.
        /// </summary>
        ~FusionSerializer()
        {
            Dispose(false);
        }
#endregion
    }
}
