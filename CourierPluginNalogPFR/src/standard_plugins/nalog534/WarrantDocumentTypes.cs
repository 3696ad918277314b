/*
 * Declares the XmlSerializer object tree for a representative's warrant. ФайлДокумент holds the
 * account data, the principal, the issuer, the representative and the certifier. Each of these is
 * built from shared name, address and identity-document types. Properties marked XmlAttribute
 * become attributes of their parent element; the others become child elements named after the
 * property. Reference members left null are left out of the output, which is how either-or
 * branches such as legal entity versus individual are expressed.
 */
using System.Xml.Serialization;

namespace CourierPluginNalogPFR.standard_plugins.nalog534 {

// Типы доверенности представителя налогоплательщика (КНД 1166005, формат 5.0x), которые заполняет
// WarrantUtils.generateWarrant, по образцу сгенерированных xsd классов src/nalog534.cs.

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокумент {
    public ФайлДокументУчСвДов УчСвДов { get; set; }
    public ФайлДокументСвПредст СвПредст { get; set; }
    public ФайлДокументСвДовер СвДовер { get; set; }
    public ФайлДокументСвУпПред СвУпПред { get; set; }
    public ФайлДокументУдостов Удостов { get; set; }
    /// <summary>
    /// КНД and КодНО are attributes of the ФайлДокумент element itself.
    /// </summary>
    [XmlAttribute] public ФайлДокументКНД КНД { get; set; }
    [XmlAttribute] public string КодНО { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументУчСвДов {
    [XmlAttribute] public string НомДовер { get; set; }
    /// <summary>
    /// Dates are plain strings, written exactly as the caller formats them.
    /// </summary>
    [XmlAttribute] public string ДатаНач { get; set; }
    [XmlAttribute] public string ДатаОкон { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументСвПредст {
    /// <summary>
    /// Fill only one: НПЮЛ for an organisation or НПФЛ for an individual; the null one is omitted.
    /// </summary>
    public СвЮрЛицо НПЮЛ { get; set; }
    public СвФизЛицо НПФЛ { get; set; }
}

/// <remarks/>
public partial class СвЮрЛицо {
    /// <summary>
    /// СвРукОрг holds the head of the organisation, with a name and a personal INN.
    /// </summary>
    public СвЮрЛицоСвРукОрг СвРукОрг { get; set; }
    public АдрРФТип АдрРФ { get; set; }
    [XmlAttribute] public string НаимОрг { get; set; }
    [XmlAttribute] public string ИННЮЛ { get; set; }
    [XmlAttribute] public string КПП { get; set; }
    [XmlAttribute] public string ОГРН { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class СвЮрЛицоСвРукОрг {
    public ФИОТип ФИО { get; set; }
    [XmlAttribute] public string ИННФЛ { get; set; }
}

/// <remarks/>
public partial class СвФизЛицо {
    public ФИОТип ФИО { get; set; }
    public УдЛичнФЛТип УдЛичн { get; set; }
    public АдрРФТип АдрРФ { get; set; }
    /// <summary>
    /// Attributes left null are omitted, so unused identifiers such as ОГРНИП need not be filled.
    /// </summary>
    [XmlAttribute] public string ИННФЛ { get; set; }
    [XmlAttribute] public string ОГРНИП { get; set; }
    [XmlAttribute] public string Гражданство { get; set; }
    [XmlAttribute] public string ДатаРожд { get; set; }
}

/// <remarks/>
public partial class ФИОТип {
    [XmlAttribute] public string Фамилия { get; set; }
    [XmlAttribute] public string Имя { get; set; }
    [XmlAttribute] public string Отчество { get; set; }
}

/// <remarks/>
public partial class АдрРФТип {
    /// <summary>
    /// Every address part is an optional string, and only the parts that are set appear.
    /// </summary>
    [XmlAttribute] public string Индекс { get; set; }
    [XmlAttribute] public string КодРегион { get; set; }
    [XmlAttribute] public string Район { get; set; }
    [XmlAttribute] public string Город { get; set; }
    [XmlAttribute] public string НаселПункт { get; set; }
    [XmlAttribute] public string Улица { get; set; }
    [XmlAttribute] public string Дом { get; set; }
    [XmlAttribute] public string Корпус { get; set; }
    [XmlAttribute] public string Кварт { get; set; }
}

/// <remarks/>
public partial class УдЛичнФЛТип {
    /// <summary>
    /// The series and number share one string.
    /// </summary>
    [XmlAttribute] public string КодВидДок { get; set; }
    [XmlAttribute] public string СерНомДок { get; set; }
    [XmlAttribute] public string ДатаДок { get; set; }
    [XmlAttribute] public string ВыдДок { get; set; }
    [XmlAttribute] public string КодВыдДок { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументСвДовер {
    /// <summary>
    /// The issuer is either a legal entity under ЮЛ or an individual under ФЛ; ПрДов is an
    /// attribute beside them.
    /// </summary>
    public ФайлДокументСвДоверСвЮЛФЛ СвЮЛФЛ { get; set; }
    [XmlAttribute] public ФайлДокументСвДоверПрДов ПрДов { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументСвДоверСвЮЛФЛ {
    public СвЮрЛицо ЮЛ { get; set; }
    public СвФизЛицо ФЛ { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументСвУпПред {
    /// <summary>
    /// XmlElement on an array writes one ПолнДов element per item, with no wrapping element; a null
    /// array writes none.
    /// </summary>
    [XmlElement("ПолнДов")] public СвПолн[] ПолнДов { get; set; }
    public ФайлДокументСвУпПредСвПред СвПред { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументСвУпПредСвПред {
    /// <summary>
    /// The representative is either an organisation (СвОрг) or an individual (СведФизЛ).
    /// </summary>
    public ФайлДокументСвУпПредСвПредСвОрг СвОрг { get; set; }
    public СвФизЛицо СведФизЛ { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументСвУпПредСвПредСвОрг {
    public АдрРФТип АдрРФ { get; set; }
    [XmlAttribute] public string НаимОрг { get; set; }
    [XmlAttribute] public string ИННЮЛ { get; set; }
    [XmlAttribute] public string КПП { get; set; }
    [XmlAttribute] public string ОГРН { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументУдостов {
    /// <summary>
    /// The certifier is either an organisation or an individual, each with its own identity fields.
    /// </summary>
    public ФайлДокументУдостовСвОрган СвОрган { get; set; }
    public ФайлДокументУдостовСвФизЛиц СвФизЛиц { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументУдостовСвОрган {
    [XmlAttribute] public string НаимОрг { get; set; }
    [XmlAttribute] public string ИННЮЛ { get; set; }
    [XmlAttribute] public string КПП { get; set; }
    [XmlAttribute] public string ОГРН { get; set; }
}

/// <remarks/>
[XmlType(AnonymousType=true)]
public partial class ФайлДокументУдостовСвФизЛиц {
    public ФИОТип ФИО { get; set; }
    public АдрРФТип АдрРФ { get; set; }
    [XmlAttribute] public string ИННФЛ { get; set; }
}

}
