namespace TALSADEX.TRS.Client.TrsDomainService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TrsServiceClient : System.ServiceModel.ClientBase<ITrsService>, ITrsService {
        
        public TrsServiceClient() {
        }
        
        public TrsServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TrsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TrsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TrsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public TALSADEX.DataContracts.ActionResult GenerateBarcode(TALSADEX.DataContracts.BarcodeRequestedAction barcodeRequestedAction) {
            return base.Channel.GenerateBarcode(barcodeRequestedAction);
        }
        
        public TALSADEX.DataContracts.ActionResult GenerateBarcodeToFile(TALSADEX.DataContracts.BarcodeToFileAction barcodeToFileAction) {
            return base.Channel.GenerateBarcodeToFile(barcodeToFileAction);
        }
        
        public TALSADEX.DataContracts.ActionResult GenerateRSSBarcode(TALSADEX.DataContracts.RssBarcode rssBarcode) {
            return base.Channel.GenerateRSSBarcode(rssBarcode);
        }
        
        public TALSADEX.DataContracts.ActionResult ConvertFile(TALSADEX.DataContracts.ConverterRequestedAction converterRequestedAction) {
            return base.Channel.ConvertFile(converterRequestedAction);
        }
        
        public TALSADEX.DataContracts.ActionResult PrismVerifySNPN(TALSADEX.DataContracts.PrismVerifySNPNAction prismVerifySNPNAction) {
            return base.Channel.PrismVerifySNPN(prismVerifySNPNAction);
        }
        
        public TALSADEX.DataContracts.ActionResult SendToPrism(TALSADEX.DataContracts.PrismRequestedAction prismRequestedAction) {
            return base.Channel.SendToPrism(prismRequestedAction);
        }
        
        public TALSADEX.DataContracts.ActionResult SendToDragon(TALSADEX.DataContracts.DragonRequestedAction dragonRequestedAction) {
            return base.Channel.SendToDragon(dragonRequestedAction);
        }
        
        public TALSADEX.DataContracts.ActionResult SendEmail(TALSADEX.DataContracts.EmailRequestedAction emailRequestedAction) {
            return base.Channel.SendEmail(emailRequestedAction);
        }
    }
}
