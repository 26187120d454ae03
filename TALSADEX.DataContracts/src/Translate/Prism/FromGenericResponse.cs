/*
 * Converts GenericResponse between the core model and the data contract by copying Result,
 * ErrorMessage and ResultBoolean, and can also build a core GenericResponse straight from those
 * values.
 */
using System;
using System.Linq;
using TALSADEX.DataContracts.Prism;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromGenericResponse // convert back and forth
    {
        //Convert from core model to data contract
        public static TALSADEX.DataContracts.Prism.GenericResponse ToGenericResponse(TALSADEX.Core.Models.Prism.GenericResponse from)
        {
            // cannot translate a null object
            if (from == null)
            {
                // Null in gives null out, so callers must check for null.
                return null;
            }

            TALSADEX.DataContracts.Prism.GenericResponse toGenericResponse = new TALSADEX.DataContracts.Prism.GenericResponse()
            {
                Result = from.Result,
                ErrorMessage = from.ErrorMessage,
                ResultBoolean = from.ResultBoolean
            };

            return toGenericResponse;  
        }

        //Convert from data contract to core model
        public static TALSADEX.Core.Models.Prism.GenericResponse ToGenericResponse(this TALSADEX.DataContracts.Prism.GenericResponse from)
        {
            if (from == null)
            {
                return null;
            }

            TALSADEX.Core.Models.Prism.GenericResponse toGenericResponse = new TALSADEX.Core.Models.Prism.GenericResponse()
            {
                Result = from.Result,
                ErrorMessage = from.ErrorMessage,
                ResultBoolean = from.ResultBoolean
            };

            return toGenericResponse;
        }

        /// <summary>
        /// Builds the core response without a source object. ResultBoolean is false unless passed,
        /// so ToGenericResponse("x", "y") gives ResultBoolean false, and nothing checks it against
        /// result or errorMessage.
        /// </summary>
        public static TALSADEX.Core.Models.Prism.GenericResponse ToGenericResponse(string result, string errorMessage, bool resultBoolean = false)
        {
            return new TALSADEX.Core.Models.Prism.GenericResponse()
            {
                Result = result,
                ErrorMessage = errorMessage,
                ResultBoolean = resultBoolean
            };
        }
    }
}
