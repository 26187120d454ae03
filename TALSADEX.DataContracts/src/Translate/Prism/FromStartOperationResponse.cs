/*
 * Converts start-operation replies between the core StartOperationResponse and the contract of the
 * same name by copying all six string fields. Null input returns null in either direction.
 */
using System.Linq;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromStartOperationResponse
    {
        /// <summary>
        /// Builds a new contract object; the string values are assigned as they are, not
        /// reformatted.
        /// </summary>
        public static DataContracts.Prism.StartOperationResponse ToStartOperationResponse(Core.Models.Prism.StartOperationResponse from)
        {
            if(from == null)
                return null;

            return new DataContracts.Prism.StartOperationResponse
            {
                ErrorMessage = from.ErrorMessage,
                PrimaryStartFlag = from.PrimaryStartFlag,
                PrimaryUsername = from.PrimaryUsername,
                SecondaryStartFlag = from.SecondaryStartFlag,
                WarningCode = from.WarningCode,
                WarningMessage = from.WarningMessage
            };
        }

        /// <summary>
        /// Extension method for the contract type that builds the core model field by field, the
        /// reverse of the method above.
        /// </summary>
        public static Core.Models.Prism.StartOperationResponse ToStartOperationResponse(this DataContracts.Prism.StartOperationResponse from)
        {
            if(from == null)
                return null;

            return new Core.Models.Prism.StartOperationResponse
            {
                ErrorMessage = from.ErrorMessage,
                PrimaryStartFlag = from.PrimaryStartFlag,
                PrimaryUsername = from.PrimaryUsername,
                SecondaryStartFlag = from.SecondaryStartFlag,
                WarningCode = from.WarningCode,
                WarningMessage = from.WarningMessage
            };
        }
    }
}
