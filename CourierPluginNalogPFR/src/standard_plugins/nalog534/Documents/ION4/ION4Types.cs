/*
 * Declares the XmlSerializer object model for an information-service request. ФайлДокумент holds
 * the taxpayer, sender and request blocks. Where the XML allows one of several child elements, an
 * object Item property carries repeated XmlElement attributes. On reading, the element name picks
 * the runtime type; on writing, the runtime type picks the element name. Scalar values are XML
 * attributes on the properties, and child elements are written in property declaration order.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION4 {
    using System.Xml.Serialization;

    // Типы запроса на информационное обслуживание (ИОН) форматов 4.02/4.03 - части корневого
    // ION4Document (Файл), по образцу сгенерированных xsd классов рядом.

    /// <remarks/>
    public class ФИОТип {
        /// <summary>
        /// These are plain string attributes. XmlSerializer omits an attribute whose property is
        /// null.
        /// </summary>
        [XmlAttribute] public string Фамилия { get; set; }
        [XmlAttribute] public string Имя { get; set; }
        [XmlAttribute] public string Отчество { get; set; }
    }

    /// <remarks/>
    public class АдрРФТип {
        /// <summary>
        /// Every address part is a string, so codes such as Индекс keep their leading zeros and are
        /// not checked as numbers.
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
    [XmlType(AnonymousType=true)]
    public class ФайлДокумент {
        public СвНал СвНал { get; set; }
        public ФайлДокументСвОтпр СвОтпр { get; set; }
        public ФайлДокументСвЗапр СвЗапр { get; set; }
        [XmlAttribute] public string ИдДок { get; set; }
        [XmlAttribute] public string ИФНС { get; set; }
    }

    /// <remarks/>
    public class СвНал {
        /// <summary>
        /// An НПЮЛ child deserializes to СвНалНПЮЛ and an НПИП child to СвНалНПИП. Because Item
        /// holds a single object, a document carries exactly one of them. Serializing an Item of
        /// any other type throws.
        /// </summary>
        [XmlElement("НПЮЛ", typeof(СвНалНПЮЛ))]
        [XmlElement("НПИП", typeof(СвНалНПИП))]
        public object Item { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class СвНалНПЮЛ {
        public АдрРФТип АдрНП { get; set; }
        [XmlAttribute] public string НаимОрг { get; set; }
        [XmlAttribute] public string ИННЮЛ { get; set; }
        [XmlAttribute] public string КПП { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class СвНалНПИП {
        public ФИОТип ФИОФЛ { get; set; }
        public АдрРФТип АдрНП { get; set; }
        /// <summary>
        /// An individual entrepreneur is identified only by ИННФЛ and has no КПП.
        /// </summary>
        [XmlAttribute] public string ИННФЛ { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвОтпр {
        /// <summary>
        /// The sender works the same way: ОтпрЮЛ maps to the organization class and ОтпрФЛ to the
        /// individual class.
        /// </summary>
        [XmlElement("ОтпрЮЛ", typeof(ФайлДокументСвОтпрОтпрЮЛ))]
        [XmlElement("ОтпрФЛ", typeof(ФайлДокументСвОтпрОтпрФЛ))]
        public object Item { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвОтпрОтпрЮЛ {
        [XmlAttribute] public string НаимОрг { get; set; }
        [XmlAttribute] public string ИННЮЛ { get; set; }
        [XmlAttribute] public string КПП { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвОтпрОтпрФЛ {
        public ФИОТип ФИОФЛ { get; set; }
        [XmlAttribute] public string ИННФЛ { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвЗапр {
        /// <summary>
        /// The four request kinds exclude one another. The element name decides which class is
        /// filled, and the other kinds stay absent.
        /// </summary>
        [XmlElement("ПеречНалДекл", typeof(ФайлДокументСвЗапрПеречНалДекл))]
        [XmlElement("ВыпОперРас", typeof(ФайлДокументСвЗапрВыпОперРас))]
        [XmlElement("СпрРасБюд", typeof(ФайлДокументСвЗапрСпрРасБюд))]
        [XmlElement("АктСвер", typeof(ФайлДокументСвЗапрАктСвер))]
        public object Item { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвЗапрПеречНалДекл {
        /// <summary>
        /// Period bounds are kept as strings, so their date format is not checked on
        /// deserialization.
        /// </summary>
        [XmlAttribute] public string ДатаНач { get; set; }
        [XmlAttribute] public string ДатаКон { get; set; }
        /// <summary>
        /// Enum-typed attributes must match a value of that enum type, or deserialization fails.
        /// </summary>
        [XmlAttribute] public ФайлДокументСвЗапрПеречНалДеклУслВыбОтч УслВыбОтч { get; set; }
        [XmlAttribute] public ФайлДокументСвЗапрПеречНалДеклФормОтв ФормОтв { get; set; }
    }

    /// <remarks/>
    public class СвНалог {
        [XmlAttribute] public string КБК { get; set; }
        [XmlAttribute] public string ОКАТО { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвЗапрВыпОперРас {
        /// <summary>
        /// XmlElement on an array writes repeated СвНалог elements directly under the parent, with
        /// no wrapper element. A null array writes none.
        /// </summary>
        [XmlElement("СвНалог")] public СвНалог[] СвНалог { get; set; }
        [XmlAttribute] public string Год { get; set; }
        [XmlAttribute] public ФайлДокументСвЗапрВыпОперРасУслФорВып УслФорВып { get; set; }
        [XmlAttribute] public ФайлДокументСвЗапрВыпОперРасФормОтв ФормОтв { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвЗапрСпрРасБюд {
        [XmlAttribute] public string НаДату { get; set; }
        [XmlAttribute] public ФайлДокументСвЗапрСпрРасБюдФормОтв ФормОтв { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвЗапрАктСвер {
        /// <summary>
        /// This is the same flattened СвНалог list as above, but with its own item class that has
        /// the same КБК and ОКАТО attributes.
        /// </summary>
        [XmlElement("СвНалог")] public ФайлДокументСвЗапрАктСверСвНалог[] СвНалог { get; set; }
        [XmlAttribute] public string Год { get; set; }
        [XmlAttribute] public string НаДату { get; set; }
        [XmlAttribute] public ФайлДокументСвЗапрАктСверФормОтв ФормОтв { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true)]
    public class ФайлДокументСвЗапрАктСверСвНалог {
        [XmlAttribute] public string КБК { get; set; }
        [XmlAttribute] public string ОКАТО { get; set; }
    }
}
