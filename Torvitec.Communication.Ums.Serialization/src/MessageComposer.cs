/*
 * Reassembles framed messages from bytes that arrive in chunks of any size. Each frame is a fixed
 * header, a four-byte length, the payload and a fixed footer. ParseChunk feeds every byte through
 * a small state machine. A byte that continues the header or footer pattern is held in a side
 * buffer; any other byte first flushes those partial matches into the message stream and is then
 * appended. A complete header starts a fresh stream. A complete footer checks the stamped length
 * against what arrived, raises FusionMessageComplete with the payload, and starts a fresh stream.
 * Indices and buffers persist between calls, so a frame split across chunks is still assembled,
 * provided chunks arrive in stream order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

using Torvitec.Logging;

namespace Torvitec.Communication.Ums.Serialization
{
    // This class takes the raw data coming off the network and parses it
    // out into complete messages.
    internal class MessageComposer : IDisposable
    {
        /// <summary>
        /// Raised synchronously inside ParseChunk, so handlers finish before the next byte is
        /// processed.
        /// </summary>
        public event EventHandler<FusionMessageCompleteEventArgs> FusionMessageComplete;

        private static ILogger _logger = GetLogger();
        private static ILogger GetLogger()
        {
            FusionLogManager.Changed += (l) => _logger = l.GetLogger();
            return _logger;
        }

        /// <summary>
        /// Both patterns are compared byte by byte. HeaderIndex and FooterIndex count how many
        /// leading bytes of each pattern have matched so far.
        /// </summary>
        public static readonly byte[] Header = { 0xA1, 0x10, 0xCA, 0x7E };
        public static readonly byte[] Footer = { 0xF0, 0x07, 0xBA, 0x11 };

        /// <summary>
        /// HeaderIndex and FooterIndex stay between 0 and the pattern length. They reach the length
        /// only briefly, because a completed pattern resets them to 0 before the next byte.
        /// </summary>
        public int HeaderIndex { get; private set; }
        public int MessageLengthIndex { get; private set; }
        public long MessageLength { get; private set; }
        public int MessageIndex { get; private set; }
        public int FooterIndex { get; private set; }

        private byte[] _headerBuffer = new byte[Header.Length];
        private MemoryStream _messageStream = new MemoryStream();
        private byte[] _footerBuffer = new byte[Footer.Length];

        /// <summary>
        /// Restarted on each complete header, so the logged time covers one frame from header to
        /// footer.
        /// </summary>
        private Stopwatch _perfTimer = new Stopwatch();

        public MessageComposer()
        {
            HeaderIndex = 0;
            MessageLengthIndex = 0;
            MessageLength = 0;
            MessageIndex = 0;
            FooterIndex = 0;
        }

        // The message starts with the header, followed by the message length (4 bytes),
        // followed by the message itself, and finally followed by the footer.  Note that
        // we do not know a priori where the message begins, or how long the message is.
        // To make all this work, it is important to ensure that the footer cannot be confused
        // with the actual message - thus, if we find a footer in the middle of the message,
        // we take the contents of the message, reset the state of the parser, and process
        // the contents.  Since we know the length of the complete message (is it not stamped
        // on the front of the message?), we can compare the length of what we assemble with
        // our expectation and warn on a mismatch.
        public void ParseChunk(ICollection<byte> chunk, CancellationToken token)
        {
            // Each byte is tested against the header pattern first, then the footer, so a byte
            // matching both continues the header.
            foreach (byte b in chunk)
            {
                // Checked for every byte, so cancellation can stop mid-chunk. The partial state is
                // kept, and the next call resumes from it.
                token.ThrowIfCancellationRequested();

                if (IsNextHeaderByte(b))
                {
                    HandleHeaderByte(b);
                    continue;
                }
                if (IsNextFooterByte(b))
                {
                    HandleFooterByte(b);
                    continue;
                }
                HandleMessageByte(b);
            }
        }

        #region Header Processing
        // If true, the last byte MUST be a header byte
        private bool IsNextHeaderByte(byte b)
        {
            return (b == Header[HeaderIndex]);
        }

        // Every time we get a complete header, we start a new message.
        private void HandleHeaderByte(byte b)
        {
            StoreHeaderByte(b);
            if (IsHeaderComplete())
            {
                // A complete header anywhere discards whatever the stream held, including a partly
                // received frame. The header bytes themselves never enter the stream.
                ClearHeaderBuffer();
                PrepareNewMessageStream();
                _perfTimer.Restart();
            }
        }

        private void StoreHeaderByte(byte b)
        {
            _headerBuffer[HeaderIndex] = b;
            HeaderIndex++;
        }

        private bool IsHeaderComplete()
        {
            return (HeaderIndex >= Header.Length);
        }

        private void ClearHeaderBuffer()
        {
            HeaderIndex = 0;
            Array.Clear(_headerBuffer, 0, Header.Length);
        }

        private bool IsHeaderBufferEmpty()
        {
            return (HeaderIndex <= 0);
        }

        private void MovePartialHeaderToStream()
        {
            // Header bytes that turned out to be payload are written in order before the byte that
            // broke the match, so no data is lost.
            _messageStream.Write(_headerBuffer, 0, HeaderIndex);
            Array.Clear(_headerBuffer, 0, HeaderIndex);
            HeaderIndex = 0;
        }
        #endregion

        #region Footer Processing
        // Every time we get a complete footer, we hand the current message off for
        // processing, and reinitialize the parser.
        private void HandleFooterByte(byte b)
        {
            StoreFooterByte(b);
            if (IsFooterComplete())
            {
                // The footer bytes are dropped, so when CompleteMessage runs the stream holds
                // exactly the length prefix and the payload.
                ClearFooterBuffer();
                CompleteMessage();
                // Bytes that arrive after a footer and before the next header land in this new
                // stream. They are discarded when that header completes.
                PrepareNewMessageStream();
            }
        }

        private void MovePartialFooterToStream()
        {
            _messageStream.Write(_footerBuffer, 0, FooterIndex);
            Array.Clear(_footerBuffer, 0, FooterIndex);
            FooterIndex = 0;
        }

        private bool IsFooterBufferEmpty()
        {
            return (FooterIndex <= 0);
        }

        private void ClearFooterBuffer()
        {
            FooterIndex = 0;
            Array.Clear(_footerBuffer, 0, Footer.Length);
        }

        private bool IsFooterComplete()
        {
            return (FooterIndex >= Footer.Length);
        }

        private void StoreFooterByte(byte b)
        {
            _footerBuffer[FooterIndex] = b;
            FooterIndex++;
        }

        private bool IsNextFooterByte(byte b)
        {
            return (b == Footer[FooterIndex]);
        }
        #endregion

        #region Message Processing
        private void HandleMessageByte(byte b)
        {
            // Both partial buffers are flushed before the byte is written, so a header or footer
            // counts only when its bytes arrive consecutively.
            if (!IsHeaderBufferEmpty())
            {
                // Write the header that we have been collecting into the output stream
                MovePartialHeaderToStream();
            }
            if (!IsFooterBufferEmpty())
            {
                // Write the footer that we have been collecting into the output stream
                MovePartialFooterToStream();
            }

            // Write this byte to the output stream as well
            WriteToMessageStream(b);
        }

        private void WriteToMessageStream(byte b)
        {
            _messageStream.WriteByte(b);
        }

        private void PrepareNewMessageStream()
        {
            // Replaced rather than reset, so each frame starts with length 0 and position 0.
            _messageStream.Dispose();
            _messageStream = new MemoryStream();
        }

        // On receipt of a good footer, we "complete" the message assembly process.  This
        // has two major components:
        // 1.  We check that the length of the message, in bytes, matches what came in the header,
        //     and
        // 2.  We raise the message complete event.
        private void CompleteMessage()
        {
            // Reading the prefix leaves Position at 4, so bytesReceived counts only the payload.
            // For example, a 14-byte stream gives 10.
            int msgLen = this.ReadLengthFromMessage();
            long bytesReceived = _messageStream.Length - _messageStream.Position;

            // A mismatch is only logged. The message is still delivered with the bytes that
            // actually arrived.
            if (bytesReceived != msgLen)
            {
                _logger.Warn("Message length mismatch");
            }

            _logger.Debug("Completed message receive in {0}", _perfTimer.Elapsed.ToString("G"));
            // ToArray copies the whole stream regardless of Position. Offset 4 skips the length
            // prefix, and the received count is the payload length.
            OnFusionMessageComplete(new FusionMessageCompleteEventArgs(_messageStream.ToArray(), 4, (int)bytesReceived));
        }

        private int ReadLengthFromMessage()
        {
            var msgLenData = new byte[4];

            // Seeks to the start, because the writes left Position at the end of the stream.
            _messageStream.Seek(0, SeekOrigin.Begin);

            // If fewer than four bytes arrived, the unread slots of msgLenData stay zero.
            _messageStream.Read(msgLenData, 0, msgLenData.Length);
            // Converts the big-endian prefix to host order. For example, the bytes 00 00 01 00
            // give 256 on a little-endian machine.
            return IPAddress.HostToNetworkOrder(BitConverter.ToInt32(msgLenData, 0));
        }

        public void OnFusionMessageComplete(FusionMessageCompleteEventArgs e)
        {
            // Copies the delegate to a local, so an unsubscribe between the null check and the
            // call cannot leave a null handler.
            var handler = FusionMessageComplete;
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the MemoryStream is released. The finalizer passes false, so it releases nothing,
        /// and Dispose suppresses the finalizer.
        /// </summary>
        private void Dispose(bool freeManagedObjects)
        {
            if (freeManagedObjects)
            {
                _messageStream.Dispose();
            }
        }

        ~MessageComposer()
        {
            Dispose(false);
        }
        #endregion
    }
}
