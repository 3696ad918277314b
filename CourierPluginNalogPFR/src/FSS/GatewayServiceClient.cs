namespace CourierPluginNalogPFR.FSS
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GatewayServiceClient : System.ServiceModel.ClientBase<CourierPluginNalogPFR.FSS.IGatewayService>, CourierPluginNalogPFR.FSS.IGatewayService {
        
        // Без app.config: адрес - из настройки [FSS] FSSGateway
        public GatewayServiceClient() : 
                this("CustomBinding_IGatewayService", CourierPluginNalogPFR.Utils.FSSClientUtil.getServiceUrl()) {
        }
        
        public GatewayServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(CourierPluginNalogPFR.FSS4.ExtServiceClient.CreateBinding(endpointConfigurationName, remoteAddress), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public GatewayServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public CourierPluginNalogPFR.FSS.UploadResult SendFile(byte[] data, string fileName) {
            return base.Channel.SendFile(data, fileName);
        }
        
        public CourierPluginNalogPFR.FSS.UploadResult SendFilePa(byte[] data, string fileName, string paUuid) {
            return base.Channel.SendFilePa(data, fileName, paUuid);
        }
        
        public CourierPluginNalogPFR.FSS.UPLOADS UploadGetByExtID(string id) {
            return base.Channel.UploadGetByExtID(id);
        }
    }
}
