/*
 * Request to save a text report to a file path, which validation requires to be non-blank.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class SaveTextReportAction : RequestedAction
    {
        [DataMember, Required(ErrorMessage = "File path of Text Report is required")]
        public string TextReportFilePath { get; set; }
    }
}
