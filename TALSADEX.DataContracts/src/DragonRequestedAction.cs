/*
 * Request to process a PDEL file, given by a required path and optional content, with a share
 * path, login credentials and a flag for deleting the source on success.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class DragonRequestedAction : RequestedAction
    {
        [DataMember, Required(ErrorMessage = "File path to PDEL file is required")]
        public string PdelFilePath { get; set; }
        [DataMember]
        public byte[] PdelFileContent { get; set; }
        [DataMember]
        public string DragonFileSharePath { get; set; }
        [DataMember]
        public bool DeleteSourceOnSuccess { get; set; }
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
    }
}
