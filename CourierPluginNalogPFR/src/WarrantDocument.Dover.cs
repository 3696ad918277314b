using System.Xml.Serialization;

// Доверенность представителя налогоплательщика (КНД 1166005, формат 5.0x): версии и узел
// Документ корневого элемента Файл, которые заполняет WarrantUtils.generateWarrant.
public partial class WarrantDocument {

    /// <remarks/>
    [XmlElement("Документ")]
    public CourierPluginNalogPFR.standard_plugins.nalog534.ФайлДокумент Документ { get; set; }

    /// <remarks/>
    [XmlAttribute]
    public string ВерсПрог { get; set; }

    /// <remarks/>
    [XmlAttribute]
    public ФайлВерсФорм ВерсФорм { get; set; }
}
