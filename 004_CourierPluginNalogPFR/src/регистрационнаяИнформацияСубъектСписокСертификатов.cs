using System;
using System.Xml.Serialization;

/// <summary>
/// The certificates of one signer type of a subject.
/// </summary>
[Serializable]
public class регистрационнаяИнформацияСубъектСписокСертификатов
{
	[XmlAttribute("типПодписанта")]
	public string типПодписанта;

	[XmlElement("сертификат")]
	public регистрационнаяИнформацияСубъектСписокСертификатовСертификат[] сертификат;
}
