/*
 * One certificate element: its text is the value, and the активный attribute marks it active.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType(AnonymousType = true)]
public class регистрационнаяИнформацияСубъектСписокСертификатовСертификат
{
	/// <summary>Сертификат в Base64</summary>
	[XmlText]
	public string Value;

	[XmlAttribute("активный")]
	public bool активный;
}
