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
                base(CreateBinding(endpointConfigurationName, remoteAddress), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public GatewayServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Привязка конечной точки "CustomBinding_IGatewayService" (SOAP 1.2 + WS-Addressing поверх HTTP/HTTPS)
        /// </summary>
        public static System.ServiceModel.Channels.Binding CreateBinding(string endpointConfigurationName, string remoteAddress) {
            TextMessageEncodingBindingElement encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, System.Text.Encoding.UTF8);
            encoding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            encoding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            HttpTransportBindingElement transport = remoteAddress != null && remoteAddress.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
            transport.MaxReceivedMessageSize = 100000000;
            transport.MaxBufferSize = 100000000;
            CustomBinding binding = new CustomBinding(encoding, transport);
            binding.Name = endpointConfigurationName;
            binding.SendTimeout = TimeSpan.FromMinutes(5);
            return binding;
        }
        
        public CourierPluginNalogPFR.FSS.UploadResult SendFile(byte[] data, string fileName) {
            return base.Channel.SendFile(data, fileName);
        }
        
        public CourierPluginNalogPFR.FSS.UPLOADS UploadGetByExtID(string id) {
            return base.Channel.UploadGetByExtID(id);
        }
    }
}
