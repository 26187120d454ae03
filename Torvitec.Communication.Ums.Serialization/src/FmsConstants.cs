/*
 * Frames messages for a byte stream and reads them back. ComposeOutgoingData wraps a payload as
 * Header, a four-byte length, the payload and then Footer. On the receiving side, ReceiveMessage
 * calls GetHeader, GetMessageLength and GetMessage in that order on the same stream, so each step
 * starts exactly where the previous one stopped reading. ReceiveMessageAsync only moves that work
 * onto a started task. The Footer is never read back here, so it stays in the stream ahead of the
 * next frame, where GetHeader's scan skips it.
 */
using Torvitec.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.Communication.Ums.Serialization
{
	/// <summary>
	/// Constants needed by FMS.
	/// </summary>
	internal class FmsConstants
	{
		#region Private variables
		private const string ClassName = "Torvitec.Fusion.Messaging.FmsConstants";

		/// <summary>
		/// Designated logger object used by this class.
		/// </summary>
		static private ILogger _logger = GetLogger();

		/// <summary>
		/// Subscribes to FusionLogManager.Changed so that _logger follows every logger swap. The
		/// value returned is the field's own value at that moment, so the logger in use is
		/// whichever one Changed last supplied.
		/// </summary>
		private static ILogger GetLogger()
		{
			FusionLogManager.Changed += l =>
			{
				_logger = l.GetLogger();
			};

			return _logger;
		}

		/// <summary>
		/// GetHeader matches incoming bytes against this exact sequence, so both ends of a
		/// connection must use the same bytes.
		/// </summary>
		public static readonly byte[] Header = { 0xA1, 0x10, 0xCA, 0x7E };
		public static readonly byte[] Footer = { 0xF0, 0x07, 0xBA, 0x11 };
		#endregion

		public static byte[] ComposeOutgoingData(byte[] message)
		{
			// On a little-endian host NetworkToHostOrder reverses the bytes, so BitConverter then
			// emits the length most significant byte first. GetMessageLength undoes this with
			// HostToNetworkOrder.
			var length = IPAddress.NetworkToHostOrder(message.Length);
			var lengthBytes = BitConverter.GetBytes(length);
			// Example: a 300-byte payload gives a frame of 4 + 4 + 300 + 4 = 312 bytes, with
			// length bytes 00 00 01 2C.
			var data = new byte[Header.Length + lengthBytes.Length + message.Length + Footer.Length];
			var loc = 0;
			Buffer.BlockCopy(Header, 0, data, loc, Header.Length);
			loc += Header.Length;
			Buffer.BlockCopy(lengthBytes, 0, data, loc, lengthBytes.Length);
			loc += lengthBytes.Length;
			Buffer.BlockCopy(message, 0, data, loc, message.Length);
			loc += message.Length;
			Buffer.BlockCopy(Footer, 0, data, loc, Footer.Length);
			return data;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public static Task<byte[]> ReceiveMessageAsync(Stream stream, CancellationToken token)
		{
			// Checked before the task is created, so an unreadable stream throws to the caller
			// directly instead of faulting the task.
			if (!stream.CanRead)
				throw new EndOfStreamException("Cannot read from stream.");

			// Once started, the task runs ReceiveMessage synchronously on the thread pool. Any
			// exception, including the EndOfStreamException that GetHeader raises on disconnect,
			// faults the returned task.
			var readTask = new Task<byte[]>(() =>
			{
				try
				{
					return ReceiveMessage(stream, token);
				}
				catch (Exception)
				{
					throw;
				}
			});

			readTask.Start();
			return readTask;
		}

		[SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "FmsConstants")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "token")]
		public static byte[] ReceiveMessage(Stream stream, CancellationToken token)
		{
			byte[] message = null;
			long messageLength = 0;

			// GetHeader returns false only after a SocketException; a closed stream throws
			// instead.
			if (GetHeader(stream))
			{
				messageLength = GetMessageLength(stream);
				// -1 means the stream ended, or a read failed, while the length was being read.
				if (messageLength < 0)
					return null;
				// A length above 1,000,000,000 is logged and null is returned without reading the
				// payload, so those bytes are left in the stream.
				if (messageLength > 1000000000)
				{
					_logger.Error("Torvitec.Fusion.Messaging.FmsConstants - Received message length is greater than 1GB");
				}
				else
				{
					message = GetMessage(stream, messageLength);
				}
			}

			return message;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static byte[] GetMessage(Stream stream, long messageLength)
		{
			using (var ms = new MemoryStream())
			{
				var chunk = messageLength;
				var tempBuffer = new byte[65535];
				var read = 0;
				var success = true;
				while (ms.Length < messageLength)
				{
					try
					{
						// Asks for at most 65535 bytes per call. Example: for a 100000-byte
						// message, the first pass asks for 65535 bytes and the second for 34465.
						chunk = (messageLength - ms.Length > 65535) ? 65535 : (messageLength - ms.Length) % 65535;
						try
						{
							// Read may return fewer bytes than asked, so the loop continues until
							// ms holds messageLength bytes.
							read = stream.Read(tempBuffer, 0, (int)chunk);
						}
						catch (Exception)
						{
							success = false;
							break;
						}

						// Zero means the stream ended before the whole payload arrived; the
						// partial data is dropped.
						if (read == 0)
						{
							success = false;
							break;
						}

						ms.Write(tempBuffer, 0, read);
					}
					catch (Exception ex)
					{
						_logger.Error("Torvitec.Fusion.Messaging.FmsConstants - Error reading message: {0}", ex.ToString());
						success = false;
						break;
					}
				}
				// Either the complete payload or null, never a partial payload.
				return (success) ? ms.ToArray() : null;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static long GetMessageLength(Stream stream)
		{
			var read = 0;
			var lengthBytes = new byte[4];
			long messageLength = 0;
			try
			{
				var total = 0;
				do
				{
					// Loops because Read may deliver fewer than four bytes. It stops once four
					// bytes are in or when Read returns 0.
					read = stream.Read(lengthBytes, total, 4 - total);
					total += read;
				} while (read > 0 && total < 4);
				// Reverses the swap made in ComposeOutgoingData; on a little-endian host, bytes 00
				// 00 01 2C give 300.
				messageLength = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(lengthBytes, 0));
			}
			catch (SocketException se)
			{
				if (se.SocketErrorCode != SocketError.Interrupted)
					_logger.Error("Torvitec.Fusion.Messaging.FmsConstants - SocketException in server acceptor worker: {0}", se.ToString());
				messageLength = -1;
			}
			catch (Exception)
			{
				messageLength = -1;
			}
			// read is 0 here when the stream ended before four bytes arrived, so a truncated
			// length also yields -1.
			if (read == 0)
				messageLength = -1;
			return messageLength;
		}

		private static bool GetHeader(Stream stream)
		{
			var headerFound = false;
			var headerPointer = 0;

			var header = new byte[Header.Length];

			// Reads one byte at a time so that no byte after the header is consumed;
			// GetMessageLength then starts exactly at the length field.
			while (!headerFound)
			{
				try
				{
					var b = stream.ReadByte();

					// ReadByte returns -1 at end of stream. The exception is rethrown below, so a
					// disconnect propagates to the caller rather than returning false.
					if (b < 0)
						throw new EndOfStreamException("Client Disconnected");

					// A byte that breaks the match resets the pointer to zero and is not itself
					// compared with the first header byte.
					if ((byte)b == Header[headerPointer])
					{
						header[headerPointer] = (byte)b;
						headerPointer++;
					}
					else
					{
						headerPointer = 0;
					}

					headerFound = (headerPointer >= Header.Length);
				}
				catch (SocketException se)
				{
					// Interrupted errors are not logged, but every SocketException ends the search
					// and returns false.
					if (se.SocketErrorCode != SocketError.Interrupted)
						_logger.Error("Torvitec.Fusion.Messaging.FmsConstants - SocketException in receive method: {0}", se.ToString());
					break;
				}
				catch (Exception)
				{
					throw;
				}
			}

			return headerFound;
		}
	}
}
