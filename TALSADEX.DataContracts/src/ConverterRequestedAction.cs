/*
 * Request to convert a file, given by path and optionally by content, into a file at the converted
 * path, with an optional style file supplied the same two ways.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class ConverterRequestedAction : RequestedAction
    {
        [DataMember, Required(ErrorMessage = "Original File Path is required")]
        public string OriginalFilePath { get; set; }

        [DataMember]
        public byte[] OriginalFileContent { get; set; }

        [DataMember, Required(ErrorMessage = "Converted File Path is required")]
        public string ConvertedFilePath { get; set; }
        [DataMember]
        public string StyleFilePath { get; set; }
        [DataMember]
        public byte[] StyleFileContent { get; set; }
        /// <summary>
        /// Range check: values 1 to 3 pass, while the default 0 or any larger value fails with this
        /// message.
        /// </summary>
        [DataMember, Range(1, 3, ErrorMessage = "Please Provide Valid File Type")]
        public FileType FileType { get; set; }
    }
}
