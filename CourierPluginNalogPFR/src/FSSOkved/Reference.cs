namespace CourierPluginNalogPFR.FSSOkved {
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://gtw.ws.fss.ru/openservice/okvedconfirmgtw", ConfigurationName="FSSOkved.OkvedConfirmOpenService")]
    public interface OkvedConfirmOpenService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gtw.ws.fss.ru/openservice/okvedconfirmgtw/OkvedConfirmOpenService/okvedConfirmRequest", ReplyAction="http://gtw.ws.fss.ru/openservice/okvedconfirmgtw/OkvedConfirmOpenService/okvedConfirmResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DigitalSignFaultType), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="DigitalSignFault", Namespace="http://www.fss.ru/integration/types/fault/v01")]
        [System.ServiceModel.FaultContractAttribute(typeof(InternalFaultType), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="InternalFault", Namespace="http://www.fss.ru/integration/types/fault/v01")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        okvedConfirmResponse confirmOkved(okvedConfirmRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gtw.ws.fss.ru/openservice/okvedconfirmgtw/OkvedConfirmOpenService/getResultByIdRequest", ReplyAction="http://gtw.ws.fss.ru/openservice/okvedconfirmgtw/OkvedConfirmOpenService/getResultByIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(EncryptionFaultType), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="EncryptionFault", Namespace="http://www.fss.ru/integration/types/fault/v01")]
        [System.ServiceModel.FaultContractAttribute(typeof(OvedBusinessFaultType), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="OvedBusinessFault", Namespace="http://www.fss.ru/integration/types/fault/v01")]
        [System.ServiceModel.FaultContractAttribute(typeof(InternalFaultType), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="InternalFault", Namespace="http://www.fss.ru/integration/types/fault/v01")]
        [System.ServiceModel.FaultContractAttribute(typeof(DigitalSignFaultType), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="DigitalSignFault", Namespace="http://www.fss.ru/integration/types/fault/v01")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getResultByIdResponse getResultById(getResultByIdRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gtw.ws.fss.ru/openservice/okvedconfirmgtw/OkvedConfirmOpenService/getStateRequest", ReplyAction="http://gtw.ws.fss.ru/openservice/okvedconfirmgtw/OkvedConfirmOpenService/getStateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(InternalFaultType), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="InternalFault", Namespace="http://www.fss.ru/integration/types/fault/v01")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getStateResponse getState(getStateRequest request);
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public enum enumOKVEDStatus {
        
        /// <remarks/>
        REGISTERED,
        
        /// <remarks/>
        CONFIRMED,
        
        /// <remarks/>
        CANCELED,
        
        /// <remarks/>
        REJECTED,
        
        /// <remarks/>
        SEND,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public enum enumRequestStatus {
        
        /// <remarks/>
        REGISTERED,
        
        /// <remarks/>
        READY_TO_PROCESS,
        
        /// <remarks/>
        PROCESSING,
        
        /// <remarks/>
        PROCESSED,
        
        /// <remarks/>
        PROCESSING_ERROR,
        
        /// <remarks/>
        NOTFOUND,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.fss.ru/integration/types/oved/fault/v01")]
    public enum OvedFaultCodeType {
        
        /// <remarks/>
        E_OVED_0010,
    }
}
