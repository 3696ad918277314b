using System.Xml.Serialization;

// Места осуществления полномочий представителя (СвПолн): хранятся в доп. сведениях абонента
// (extInfo/ArrayOfСвПолн) и переносятся в доверенность; по образцу сгенерированных xsd классов.

/// <remarks/>
public partial class СвПолн {
    public СвПолнОргФЛ ОргФЛ { get; set; }
    [XmlElement("ПрОблПолн")] public string[] ПрОблПолн { get; set; }
    [XmlAttribute] public string ОКАТО { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class СвПолнОргФЛ {
    [XmlElement("Орг", typeof(СвПолнОргФЛОрг))]
    [XmlElement("ИННФЛ", typeof(string))]
    public object Item { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class СвПолнОргФЛОрг {
    [XmlAttribute] public string ИННЮЛ { get; set; }
    [XmlAttribute] public string КПП { get; set; }
}
