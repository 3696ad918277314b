namespace CourierPluginNalogPFR.FSSOkved
{
    using System;



    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.fss.ru/integration/types/dic/fault/v01")]
    public enum FaultCodeType {
        
        /// <remarks/>
        E_0000,
        
        /// <remarks/>
        E_0100,
        
        /// <remarks/>
        E_0200,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("E_0200")]
        E_02001,
    }
}
