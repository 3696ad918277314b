using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System;

/// <remarks/>
[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[SerializableAttribute()]
[XmlTypeAttribute(AnonymousType=true)]
public enum ФайлВерсФорм {

    /// <remarks/>
    [XmlEnumAttribute("5.03")]
    Item501,
}

/// <remarks/>
[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[SerializableAttribute()]
[XmlTypeAttribute(AnonymousType=true)]
public enum ФайлДокументКНД {
    
    /// <remarks/>
    [XmlEnumAttribute("1166005")]
    Item1166005,
}

/// <remarks/>
[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[SerializableAttribute()]
[XmlTypeAttribute(AnonymousType=true)]
public enum ФайлДокументСвДоверПрДов {
    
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
