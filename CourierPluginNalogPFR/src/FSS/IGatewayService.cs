namespace CourierPluginNalogPFR.FSS
{
    using System;
    using System.ServiceModel;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FSS.IGatewayService")]
    public interface IGatewayService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGatewayService/SendFile", ReplyAction="http://tempuri.org/IGatewayService/SendFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSS.GeneralFault), Action="http://tempuri.org/IGatewayService/SendFileGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/AS.FSS.Gateway.ExtService.Model")]
        CourierPluginNalogPFR.FSS.UploadResult SendFile(byte[] data, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGatewayService/SendFilePa", ReplyAction="http://tempuri.org/IGatewayService/SendFilePaResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSS.GeneralFault), Action="http://tempuri.org/IGatewayService/SendFilePaGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/AS.FSS.Gateway.ExtService.Model")]
        CourierPluginNalogPFR.FSS.UploadResult SendFilePa(byte[] data, string fileName, string paUuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGatewayService/UploadGetByExtID", ReplyAction="http://tempuri.org/IGatewayService/UploadGetByExtIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSS.GeneralFault), Action="http://tempuri.org/IGatewayService/UploadGetByExtIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/AS.FSS.Gateway.ExtService.Model")]
        CourierPluginNalogPFR.FSS.UPLOADS UploadGetByExtID(string id);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IGatewayServiceChannel : CourierPluginNalogPFR.FSS.IGatewayService, System.ServiceModel.IClientChannel {
    }
}
