/*
 * Signs PFR EDO documents as XML. Each of the three signFile overloads loads its input (bytes, a
 * file path or a stream) into an XmlDocument with whitespace not preserved, then passes it to
 * signXmlFile. signXmlFile gets the signed node from SignedXmlCryptUtil.signPFR and returns that
 * node's outer XML as UTF-8 bytes.
 */
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo
{
	/// <summary>
	/// PFR-specific signature functions for PFR documents
	/// </summary>
	[CourierDocPlugin]
	public class PfrEdoSignDocPlugin : DefaultSignDocPlugin
	{
        /// <summary>
        /// Инициализация: тип документа и допустимые флаги подписи
        /// </summary>
        protected override void init()
        {
            docType = "СведПФР_ЭДО";
			permittedSignFlags=1;
        }
		
		protected override byte[] signFile(byte[] docContent, X509Certificate2 cert)
		{
			XmlDocument xml = new XmlDocument();
			// Whitespace is dropped on load, so the signed output can differ in formatting from
			// the input bytes.
			xml.PreserveWhitespace=false;
			xml.Load(new MemoryStream(docContent));
			return signXmlFile(xml, cert);
		}
		
		protected override byte[] signFile(string filename, X509Certificate2 cert)
		{
			XmlDocument xml = new XmlDocument();
			xml.PreserveWhitespace=false;
			xml.Load(filename);
			return signXmlFile(xml, cert);
		}
		
		protected override byte[] signFile(Stream stream, X509Certificate2 cert)
		{
			XmlDocument xml = new XmlDocument();
			xml.PreserveWhitespace=false;
			xml.Load(stream);
			return signXmlFile(xml, cert);
		}
		
		private byte[] signXmlFile(XmlDocument xml, X509Certificate2 cert)
		{
			XmlNode newNode = SignedXmlCryptUtil.signPFR(xml, cert);
			// Only the node returned by signPFR is serialized, and it is always encoded as UTF-8.
			return System.Text.Encoding.UTF8.GetBytes(newNode.OuterXml);
		}
	}
}
