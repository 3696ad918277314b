/*
 * One certificate list of a subject: repeated сертификат elements, with the signer type read from
 * the типПодписанта attribute.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType(AnonymousType = true)]
public class регистрационнаяИнформацияСубъектСписокСертификатов
{
	[XmlElement("сертификат")]
	public регистрационнаяИнформацияСубъектСписокСертификатовСертификат[] сертификат;

	[XmlAttribute("типПодписанта")]
	public ТипПодписанта типПодписанта;
}
