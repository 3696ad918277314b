using System;
using System.Xml.Serialization;

/// <summary>
/// A subject of the PFR registration package: its type, identifier, name and certificate lists.
/// </summary>
[Serializable]
public class регистрационнаяИнформацияСубъект
{
	[XmlElement("типСубъекта")]
	public ТипСубъекта типСубъекта;

	[XmlElement("идентификаторСубъекта")]
	public string идентификаторСубъекта;

	[XmlElement("имя")]
	public string имя;

	[XmlElement("списокСертификатов")]
	public регистрационнаяИнформацияСубъектСписокСертификатов[] списокСертификатов;
}
