/*
 * Carries a private copy of received message bytes with an event, so later reuse of the source
 * buffer does not change them.
 */
using System;
using System.Collections.Generic;

namespace Torvitec.Communication.Ums.Serialization
{
	/// <summary>
	/// Message complete event arguments.
	/// </summary>
	public class FusionMessageCompleteEventArgs : EventArgs
	{
		/// <summary>
		/// Byte array.
		/// </summary>
		public ICollection<byte> MessageBytes { get; private set; }


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Complete message.</param>
		/// <param name="offset">Offset.</param>
		/// <param name="bytes">Length.</param>
		public FusionMessageCompleteEventArgs(byte[] message, int offset, int bytes)
		{
			// A null array, a zero length or a range past the end leaves MessageBytes null rather
			// than throwing. Example: a 10-byte array with offset 2 and bytes 5 copies indices 2
			// through 6.
			if (bytes > 0 && offset >= 0 && message != null && (bytes + offset) <= message.Length)
			{
				var arr = new byte[bytes];
				Buffer.BlockCopy(message, offset, arr, 0, bytes);
				MessageBytes = new List<byte>(arr);
			}
		}

		/// <summary>
		/// Fusion message complete event arguments
		/// </summary>
		/// <param name="message">Message byte array</param>
		public FusionMessageCompleteEventArgs(byte[] message)
		{
			// A null array leaves MessageBytes null; an empty array gives an empty list.
			if (message != null)
			{
				var arr = new byte[message.Length];
				Buffer.BlockCopy(message, 0, arr, 0, message.Length);
				MessageBytes = new List<byte>(arr);
			}
		}
	}
}
