using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Xml.Schema;
using System;

namespace CourierPluginNalogPFR.FSSOkved
{
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public partial class requestHistoryResponse : baseResponse {
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string requestId { get; set; }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public processingResultType processingResult { get; set; }
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public partial class processingResultType {
        
        /// <remarks/>
        [XmlElementAttribute("claimStatusInfo", Form=XmlSchemaForm.Unqualified, Order=0)]
        public requestState[] claimStatusInfo { get; set; }
        
        /// <remarks/>
        [XmlElementAttribute("results", Form=XmlSchemaForm.Unqualified, Order=1)]
        public resultType[] results { get; set; }
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public partial class requestState {
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public enumOKVEDStatus status { get; set; }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public string reason { get; set; }
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public partial class resultType {
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string message { get; set; }
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public partial class getResultByIdRequest {
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public systemInfo systemInfo { get; set; }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public string transportId { get; set; }
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.fss.ru/integration/types/fault/v01")]
    public partial class FaultType {
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string code { get; set; }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public string message { get; set; }
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.fss.ru/integration/types/fault/v01")]
    public partial class DigitalSignFaultType : FaultType { }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.fss.ru/integration/types/fault/v01")]
    public partial class InternalFaultType : FaultType { }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.fss.ru/integration/types/fault/v01")]
    public partial class EncryptionFaultType : FaultType { }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.fss.ru/integration/types/oved/fault/v01")]
    public partial class OvedBusinessFaultType : FaultType { }
}
