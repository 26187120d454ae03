/*
 * One inspection characteristic entry in OperationDetailResponse and StartableOperationResponse;
 * all fields, including quantity and routing counter, are strings.
 */
namespace TALSADEX.Core.Models.Prism
{
    public class ICsItem
    {
        public string CodeGroup { get; set; }
        public string EquipmentId { get; set; }
        public string InspectionCharacteristicConfirmationNumber { get; set; }
        public string QuantityToBeInspected { get; set; }
        public string RoutingCounter { get; set; }
        public string ShortText { get; set; }
        public string TestStationId { get; set; }
    }
}
