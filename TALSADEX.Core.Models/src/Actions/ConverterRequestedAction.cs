/*
 * Carries a file conversion request: the source file as both a path and a stream, the converted
 * file path, a FileType, and a style file as both a path and a stream.
 */
using System.IO;

namespace TALSADEX.Core.Models.Actions
{
    public class ConverterRequestedAction : RequestedAction
    {
        public ConverterRequestedAction(TestSession testSession) : base(testSession)
        {
        }

        public ConverterRequestedAction()
        {
        }

        public string OriginalFilePath { get; set; }

        public Stream OriginalFileContent { get; set; }

        public string ConvertedFilePath { get; set; }

        /// <summary>
        /// Reads as Undefined when never assigned, since that is the enum's first member.
        /// </summary>
        public FileType FileType { get; set; }

        public string StyleFilePath { get; set; }
        public Stream StyleFileContent { get; set; }
    }
}
