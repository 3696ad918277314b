namespace CourierPluginNalogPFR.FSS4
{
    using System;
    using System.ServiceModel;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FSS4.IExtService")]
    public interface IExtService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExtService/SendFile", ReplyAction="http://tempuri.org/IExtService/SendFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSS4.ExtServiceException), Action="http://tempuri.org/IExtService/SendFileExtServiceExceptionFault", Name="ExtServiceException", Namespace="http://schemas.datacontract.org/2004/07/ExtServices.Model")]
        CourierPluginNalogPFR.FSS4.UploadResult SendFile(byte[] data, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExtService/SendFilePa", ReplyAction="http://tempuri.org/IExtService/SendFilePaResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSS4.ExtServiceException), Action="http://tempuri.org/IExtService/SendFilePaExtServiceExceptionFault", Name="ExtServiceException", Namespace="http://schemas.datacontract.org/2004/07/ExtServices.Model")]
        CourierPluginNalogPFR.FSS4.UploadResult SendFilePa(byte[] data, string fileName, string paUuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExtService/UploadGetByExtID", ReplyAction="http://tempuri.org/IExtService/UploadGetByExtIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSS4.ExtServiceException), Action="http://tempuri.org/IExtService/UploadGetByExtIDExtServiceExceptionFault", Name="ExtServiceException", Namespace="http://schemas.datacontract.org/2004/07/ExtServices.Model")]
        CourierPluginNalogPFR.FSS4.UPLOADS UploadGetByExtID(string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExtService/UploadsGet", ReplyAction="http://tempuri.org/IExtService/UploadsGetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSS4.ExtServiceException), Action="http://tempuri.org/IExtService/UploadsGetExtServiceExceptionFault", Name="ExtServiceException", Namespace="http://schemas.datacontract.org/2004/07/ExtServices.Model")]
        CourierPluginNalogPFR.FSS4.UPLOADS[] UploadsGet(string regNum, CourierPluginNalogPFR.FSS4.DateFilter filter);
    }
}
