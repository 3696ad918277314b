using System;
using System.Xml.Serialization;

/// <summary>
/// Регистрационная информация УДЦ (документ "регистрационнаяИнформация"): субъекты обмена и их сертификаты.
/// </summary>
[Serializable]
[XmlRoot("регистрационнаяИнформация", Namespace = "")]
public class RegInfoDocument
{
	[XmlElement("датаВремяФормирования")]
	public DateTime датаВремяФормирования;

	[XmlArray("списокСубъектов")]
	[XmlArrayItem("субъект")]
	public регистрационнаяИнформацияСубъект[] списокСубъектов;
}
