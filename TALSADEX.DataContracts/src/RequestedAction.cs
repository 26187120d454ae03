/*
 * Base of the action contracts, holding the id, owning profile id, an optional test session and
 * two flags. The KnownType list names the direct subclasses the serializer may meet where a
 * RequestedAction is declared; barcode subtypes are listed on BarcodeRequestedAction.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract, KnownType(typeof(TestSession)), KnownType(typeof(PrismRequestedAction)), KnownType(typeof(PrismVerifySNPNAction)),
     KnownType(typeof(DragonRequestedAction)), KnownType(typeof(ConverterRequestedAction)), KnownType(typeof(BarcodeRequestedAction)),
     KnownType(typeof(EmailRequestedAction)), KnownType(typeof(DigitalInstructionsAction)), KnownType(typeof(SaveTextReportAction))]
    public class RequestedAction
    {
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public int ProfileId { get; set; }
        [DataMember]
        public TestSession TestSession { get; set; }
        [DataMember]
        public bool IsRequired { get; set; }
        [DataMember]
        public bool IsUnrecordable { get; set; }
    }
}
