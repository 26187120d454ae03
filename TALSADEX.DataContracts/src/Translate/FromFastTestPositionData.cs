/*
 * Converts station position data between the contract type and the Core model, one static method
 * per direction. Each method returns null for a null argument and otherwise builds a new object
 * with the listed members copied by name.
 */
namespace TALSADEX.DataContracts.Translate
{
    public static class FromFastTestPositionData
    {
        /// <summary>
        /// Values come straight from the Core model with no checks, so null strings stay null.
        /// </summary>
        public static FastTestPositionData ToFastTestPositionData(TALSADEX.Core.Models.FastTestPositionData from)
        {
            if (from == null) return null;
            return new FastTestPositionData
            {
                Comment = from.Comment,
                CommonName = from.CommonName,
                Factory = from.Factory,
                HostName = from.HostName,
                IpAddress = from.IpAddress,
                ProblemType = from.ProblemType,
                Program = from.Program,
                StationId = from.StationId,
                StationType = from.StationType,
                UnitsPerTest = from.UnitsPerTest,
                UserId = from.UserId
            };
        }

        /// <summary>
        /// Reverse of ToFastTestPositionData, from contract to Core; a UnitsPerTest left out on the
        /// wire arrives here as 0 and is copied as 0.
        /// </summary>
        public static TALSADEX.Core.Models.FastTestPositionData ToFastRetestPolicy(FastTestPositionData from)
        {
            if (from == null) return null;

            return new TALSADEX.Core.Models.FastTestPositionData()
            {
                Comment = from.Comment,
                CommonName = from.CommonName,
                Factory = from.Factory,
                HostName = from.HostName,
                IpAddress = from.IpAddress,
                ProblemType = from.ProblemType,
                Program = from.Program,
                StationId = from.StationId,
                StationType = from.StationType,
                UnitsPerTest = from.UnitsPerTest,
                UserId = from.UserId
            };
        }
    }
}
