namespace TALSADEX.Core.Models.Prism
{
    /// <summary>
    /// Common status block embedded in ERP responses.
    /// </summary>
    public class GenericResponse
    {
        /// <summary>
        /// SAP Technical SM Generic Response Code
        /// </summary>
        public string Result  { get; set; }
        public bool ResultBoolean { get; set; }
        /// <summary>
        /// Null unless the call reports an error.
        /// </summary>
        public string ErrorMessage { get; set; } = null;
    }


}
