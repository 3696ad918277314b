namespace CourierPluginNalogPFR.FSSOkved
{
    using System;
    using System.ServiceModel;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class okvedConfirmRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm", Order=0)]
        public CourierPluginNalogPFR.FSSOkved.OKVEDConfirmationRequestType okvedConfirmRequest1;
        
        public okvedConfirmRequest() {
        }
        
        public okvedConfirmRequest(CourierPluginNalogPFR.FSSOkved.OKVEDConfirmationRequestType okvedConfirmRequest1) {
            this.okvedConfirmRequest1 = okvedConfirmRequest1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class okvedConfirmResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm", Order=0)]
        public CourierPluginNalogPFR.FSSOkved.baseResponse okvedConfirmResponse1;
        
        public okvedConfirmResponse() {
        }
        
        public okvedConfirmResponse(CourierPluginNalogPFR.FSSOkved.baseResponse okvedConfirmResponse1) {
            this.okvedConfirmResponse1 = okvedConfirmResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getResultByIdRequest1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm", Order=0)]
        public CourierPluginNalogPFR.FSSOkved.getResultByIdRequest getResultByIdRequest;
        
        public getResultByIdRequest1() {
        }
        
        public getResultByIdRequest1(CourierPluginNalogPFR.FSSOkved.getResultByIdRequest getResultByIdRequest) {
            this.getResultByIdRequest = getResultByIdRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getResultByIdResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm", Order=0)]
        public CourierPluginNalogPFR.FSSOkved.requestHistoryResponse getResultByIdResponse1;
        
        public getResultByIdResponse() {
        }
        
        public getResultByIdResponse(CourierPluginNalogPFR.FSSOkved.requestHistoryResponse getResultByIdResponse1) {
            this.getResultByIdResponse1 = getResultByIdResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getStateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm", Order=0)]
        public CourierPluginNalogPFR.FSSOkved.getResultByIdRequest getStateRequest1;
        
        public getStateRequest() {
        }
        
        public getStateRequest(CourierPluginNalogPFR.FSSOkved.getResultByIdRequest getStateRequest1) {
            this.getStateRequest1 = getStateRequest1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getStateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm", Order=0)]
        public CourierPluginNalogPFR.FSSOkved.baseResponse getStateResponse1;
        
        public getStateResponse() {
        }
        
        public getStateResponse(CourierPluginNalogPFR.FSSOkved.baseResponse getStateResponse1) {
            this.getStateResponse1 = getStateResponse1;
        }
    }
}
