namespace CourierPluginNalogPFR.FSSELN
{
    using System;
    using System.Xml.Serialization;


    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FileOperationsLnUser_getLNData_Out))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl")]
    public partial class WSResult {
        
        /// <remarks/>
        public string REQUEST_ID { get; set; }
        
        /// <remarks/>
        public int STATUS { get; set; }
        
        /// <remarks/>
        public string MESS { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl")]
    public partial class FileOperationsLnUser_getLNData_Out : WSResult {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement DATA { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl")]
    public partial class TREAT_FULL_PERIOD {
        
        /// <remarks/>
        public string TREAT_CHAIRMAN_ROLE { get; set; }
        
        /// <remarks/>
        public string TREAT_CHAIRMAN { get; set; }
        
        /// <remarks/>
        public string TREAT_PERIOD { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl")]
    public partial class prParseReestrFileType {
        
        /// <remarks/>
        public string regNum { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] ROWSET { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl")]
    public partial class SOAPException {
        
        /// <remarks/>
        public string message { get; set; }
    }
}
