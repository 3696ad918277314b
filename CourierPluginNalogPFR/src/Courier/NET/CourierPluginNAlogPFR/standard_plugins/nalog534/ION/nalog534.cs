namespace Courier.NET.CourierPluginNAlogPFR.standard_plugins.nalog534.ION
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System;

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public enum ФайлДокументЗапрИнфУслФормОтв {
        
        /// <remarks/>
        RTF,
        
        /// <remarks/>
        XML,
        
        /// <remarks/>
        XLS,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public enum ФайлДокументЗапрИнфУслПеречНалДеклУслВыбОтч {
        
        /// <remarks/>
        [XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [XmlEnumAttribute("2")]
        Item2,
        
        /// <remarks/>
        [XmlEnumAttribute("3")]
        Item3,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public enum ФайлДокументЗапрИнфУслКодЗапр {
        
        /// <remarks/>
        [XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [XmlEnumAttribute("2")]
        Item2,
        
        /// <remarks/>
        [XmlEnumAttribute("3")]
        Item3,
        
        /// <remarks/>
        [XmlEnumAttribute("4")]
        Item4,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public enum ФайлДокументЗапрИнфУслВыпОперРасУслФорВып {
        
        /// <remarks/>
        [XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [XmlEnumAttribute("2")]
        Item2,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public enum ФайлДокументПодписантПрПодп {
        
        /// <remarks/>
        [XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [XmlEnumAttribute("2")]
        Item2,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public enum ФайлДокументКНД {
        
        /// <remarks/>
        [XmlEnumAttribute("1166101")]
        Item1166101,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public enum ФайлВерсФорм {
        
        /// <remarks/>
        [XmlEnumAttribute("5.01")]
        Item501,
    }
}
