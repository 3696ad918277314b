/*
 * XML serialization shape of a subject's registration record: subject type, identifier, name and
 * its repeated списокСертификатов elements.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType(AnonymousType = true)]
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
