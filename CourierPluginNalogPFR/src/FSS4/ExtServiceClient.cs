namespace CourierPluginNalogPFR.FSS4
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IExtServiceChannel : CourierPluginNalogPFR.FSS4.IExtService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ExtServiceClient : System.ServiceModel.ClientBase<CourierPluginNalogPFR.FSS4.IExtService>, CourierPluginNalogPFR.FSS4.IExtService {
        
        // Без app.config: привязка "CustomBinding_IExtService" строится в коде
        public ExtServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(CreateBinding(endpointConfigurationName, remoteAddress), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public ExtServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Привязка конечной точки "CustomBinding_IGatewayService" или "CustomBinding_IExtService" (SOAP 1.2 + WS-Addressing поверх HTTP/HTTPS)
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
        
        public CourierPluginNalogPFR.FSS4.UploadResult SendFile(byte[] data, string fileName) {
            return base.Channel.SendFile(data, fileName);
        }
        
        public CourierPluginNalogPFR.FSS4.UploadResult SendFilePa(byte[] data, string fileName, string paUuid) {
            return base.Channel.SendFilePa(data, fileName, paUuid);
        }
        
        public CourierPluginNalogPFR.FSS4.UPLOADS UploadGetByExtID(string id) {
            return base.Channel.UploadGetByExtID(id);
        }
        
        public CourierPluginNalogPFR.FSS4.UPLOADS[] UploadsGet(string regNum, CourierPluginNalogPFR.FSS4.DateFilter filter) {
            return base.Channel.UploadsGet(regNum, filter);
        }
    }
}
