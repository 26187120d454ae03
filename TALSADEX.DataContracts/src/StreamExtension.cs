/*
 * Extension method that reads a stream into a byte array.
 */
using System.IO;

namespace TALSADEX.DataContracts
{
    public static class StreamExtension
    {
        public static byte[] ToByteArray(this Stream stream)
        {
            {
                // A MemoryStream yields all its bytes whatever its position; other streams are
                // copied from the current position, e.g. 90 of 100 bytes at position 10.
                var memoryStream = stream as MemoryStream;
                if (memoryStream != null)
                    return memoryStream.ToArray();
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }
    }
}
