/*
 * Reply to starting an operation: an error message, primary and secondary start flags, the primary
 * username and a warning code and message, all strings.
 */
namespace TALSADEX.Core.Models.Prism
{
    public class StartOperationResponse
    {
        public string ErrorMessage { get; set; }
        public string PrimaryStartFlag { get; set; }
        public string PrimaryUsername { get; set; }
        public string SecondaryStartFlag { get; set; }
        public string WarningCode { get; set; }
        public string WarningMessage { get; set; }
    }
}
