using System;
using System.Xml.Serialization;

/// <summary>
/// A certificate (base64 DER) and whether it is the one to encrypt for.
/// </summary>
[Serializable]
public class регистрационнаяИнформацияСубъектСписокСертификатовСертификат
{
	[XmlAttribute("активный")]
	public bool активный;

	[XmlText]
	public string Value;
}
