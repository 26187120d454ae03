/*
 * One characteristic result carried in PrismRequestedAction's list: result, defect code and
 * description, short and long text, additional information, and the test position, station and
 * equipment ids.
 */
namespace TALSADEX.Core.Models.Prism
{
    public class Characteristic
    {
        public string Result { get; set; }
        public string DefectCode { get; set; }
        public string DefectDescription { get; set; }
        public string ShortText { get; set; }
        public string LongText { get; set; }
        public string AdditionalInformation { get; set; }
        public string TestPosition { get; set; }
        public string TestStationId { get; set; }
        public string EquipmentId { get; set; }
    }
}
