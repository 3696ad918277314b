using System;
using System.Xml.Serialization;

namespace MelveLin.Reports
{
    /// <summary>
    /// The PFR certificate registration package (document type "регистрационнаяИнформация"):
    /// the subjects (PFR bodies, providers, EDO abonents) with their certificates by signer type.
    /// Built here beside the ТипСубъекта enum of the same schema, which this assembly declares.
    /// </summary>
    [Serializable]
    [XmlRoot("регистрационнаяИнформация", Namespace = "")]
    public class RegInfoDocument
    {
        [XmlElement("датаВремяФормирования")]
        public string датаВремяФормирования;

        [XmlArray("списокСубъектов")]
        [XmlArrayItem("субъект")]
        public регистрационнаяИнформацияСубъект[] списокСубъектов;
    }
}
