namespace CourierPluginNalogPFR.FSSELN
{
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl", ConfigurationName="FSSELN.FileOperationsLn")]
    public interface FileOperationsLn {
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl/getPrivateLNData", ReplyAction="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl/FileOperationsLn/getPrivateLNDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSSELN.SOAPException), Action="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl/FileOperationsLn/getPrivateLNData/Fault/SOAPException" +
            "", Name="SOAPException")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WSResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TREAT_FULL_PERIOD[]))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="FileOperationsLnUserGetPrivateLNDataOut")]
        CourierPluginNalogPFR.FSSELN.FileOperationsLnUser_getLNData_Out getPrivateLNData(
            string regNum, 
            string lnCode, 
            string snils);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl/prParseReestrFile", ReplyAction="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl/FileOperationsLn/prParseReestrFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CourierPluginNalogPFR.FSSELN.SOAPException), Action="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl/FileOperationsLn/prParseReestrFile/Fault/SOAPException" +
            "", Name="SOAPException")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WSResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TREAT_FULL_PERIOD[]))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="WSResult")]
        WSResult prParseReestrFile(prParseReestrFileType request);
    }
}
