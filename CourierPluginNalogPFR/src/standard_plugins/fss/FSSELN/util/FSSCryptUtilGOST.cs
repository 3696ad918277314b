/*
 * Signs, encrypts, decrypts and verifies SOAP XML for the FSS sick-leave exchange with the GOST
 * algorithms of GostCryptography. A certificate's public-key OID picks the GOST variant:
 * setGostProviderType stores it in the static gost field and in GostCryptoConfig.ProviderType, and
 * GenerateSignedXml, EncryptXmlDocument, DecryptXml and checkSignature each call it before doing
 * any crypto work. Because this state is static, the variant chosen by the latest certificate
 * stays in force for every later call until another certificate replaces it. For outgoing data,
 * createEnvelope nests the source envelope inside a fresh one. That inner envelope is encrypted
 * with a one-off GOST 28147-89 key, which is wrapped for the FSS certificate, and
 * fixEncodedDataTag then sets the prefixes. For incoming data, each EncryptedData is decrypted in
 * place with the client's private key, and checkSignature reports one XmlSignatureData per
 * Signature element.
 */
using System.Security.Cryptography;
using System.Xml;
using GostCryptography.Asn1.Common;
using System.Security.Cryptography.X509Certificates;
using GostCryptography.Cryptography;
using System;
using GostCryptography.Xml;
using System.Security.Cryptography.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using MelveLin.util;
using Courier.NET.GUI;
using MelveLin.GUI;
using GostCryptography.Native;
using GostCryptography.Cryptography.GOST2012;
using GostCryptography.Asn1;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util {

	//Класс, похожий на FSSCryptUtil.cs, работающий с шифрованием по алгоритму ГОСТ.
	public static class FSSCryptUtilGOST {

		/// <summary>
		/// Holds the result of checking one Signature element: the signer certificate, if one was
		/// found; whether verification passed; the outer XML of the signature's parent; the node
		/// the signature refers to; and an error text, which is empty when no problem was recorded.
		/// </summary>
		public class XmlSignatureData {
			public X509Certificate2 cert;
			public bool IsCorrect;
			public string XmlSignatureContent;
			public XmlNode XmlSignedNode;
			public string errMsg;

		}

		public const string XMLNS_SOAPENV = "http://schemas.xmlsoap.org/soap/envelope/";
		public const string XMLNS_XSD = "http://www.w3.org/2001/XMLSchema";
		public const string XMLNS_XSI = "http://www.w3.org/2001/XMLSchema-instance";
		public const string XMLNS_WSSE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		public const string XMLNS_WSU = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		public const string XMLNS_DS = "http://www.w3.org/2000/09/xmldsig#";
		public const string XMLNS_ELN = "http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl";
		public const string XMLNS_ELN_INTERNAL = "http://ru/ibs/fss/ln/ws/FileOperationsLnInternal.wsdl";
		public const string XMLNS_XENC = "http://www.w3.org/2001/04/xmlenc#";
		public const string XMLNS_SCH = "http://gost34.ibs.ru/WrapperService/Schema";


		/// <summary>
		/// Алгоритм шифрования ГОСТ 28147-89.
		/// </summary>
		private const string XML_ENCRYPTION_GOST_ALGORITHM_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gost28147";
		/// <summary>
		/// Алгоритм цифровой подписи ГОСТ Р 34.10-2001.
		/// </summary>
		public const string XML_DSIG_GOST3410_URL_OBSOLETE = "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411";
		/// <summary>
		/// Алгоритм хэширования для формирования значения хэш-функции сообщения ГОСТ Р 34.11-94.
		/// </summary>
		public const string XML_DSIG_GOST3411_URL_OBSOLETE = "http://www.w3.org/2001/04/xmldsig-more#gostr3411";
		/// <summary>
		/// Алгоритм цифровой подписи ГОСТ Р 34.10-2012/ГОСТ Р 34.11-2012 c длиной ключа 256 бит.
		/// </summary>
		public const string XML_DSIG_GOST3410_2012_256_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256";
		/// <summary>
		/// Алгоритм хэширования для формирования значения хэш-функции сообщения ГОСТ Р 34.11-2012 c размерностью 256 бит.
		/// </summary>
		public const string XML_HASH_GOST3411_2012_256_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-256";
		/// <summary>
		/// Алгоритм цифровой подписи ГОСТ Р 34.10-2012/ГОСТ Р 34.11-2012 c длиной ключа 512 бит.
		/// </summary>
		public const string XML_DSIG_GOST3410_2012_512_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512";
		/// <summary>
		/// Алгоритм хэширования для формирования значения хэш-функции сообщения ГОСТ Р 34.11-2012 c размерностью 512 бит.
		/// </summary>
		public const string XML_HASH_GOST3411_2012_512_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-512";
		/// <summary>
		/// Тип транспортного алгоритма согласования ключей, где в качестве производного ключа используется 
		/// ключ шифрования ключей алгоритма ГОСТ 28147-89 или VKO GOST_R 34.10 2012(256/512)
		/// транспортный ключ ГОСТ 28147-89 или VKO GOST_R 34.10 2012(256/512).
		/// </summary>
		private const string XML_ENCRYPTION_GOSTKEYTRANSPORT_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:transport-gost2001";


		#region ПОДПИСЬ ВХОДЯЩЕГО СПИСКА ЗАПРОСОВ ОТ ФСС

		/// <summary>
		/// Starts as GOST2012_256 and changes only through setGostProviderType. It drives the
		/// signature and digest URIs in GenerateSignedXml and the key class returned by
		/// GetPrivateKeyAlgorithm.
		/// </summary>
		public static GostCryptoConfig.GostType gost = GostCryptoConfig.GostType.GOST2012_256;

		/// <summary>
		/// Генерирует подпись для XML
		/// </summary>
		public static XmlElement GenerateSignedXml(XmlDocument document, string actorId, X509Certificate2 Certificate, string Prefix, string Id) {
			// Must run before the signing key and the method URIs are chosen, because both depend
			// on the gost field that this call sets.
			setGostProviderType(Certificate);

			XmlNodeList headerNodes = null;
			XmlElement xmlSecurity = null;

			GostSignedXml signedXml = new GostSignedXml(document);
			// References in this format name elements by their wsu:Id attribute, so lookups go
			// through GetIdElementStatic.
			signedXml.GetIdElementHandler = GetIdElementStatic;
			signedXml.SigningKey = GetPrivateKeyAlgorithm(Certificate);

			KeyInfo keyInfo = new KeyInfo();
			XmlElement securityTokenReference = document.CreateElement("wsse", "SecurityTokenReference", XMLNS_WSSE);
			XmlElement reference = document.CreateElement("wsse", "Reference", XMLNS_WSSE);

			// This URI, without its "#", must equal the wsu:Id given to the BinarySecurityToken
			// further down; otherwise the key reference does not resolve to the certificate.
			reference.SetAttribute("URI", "#http://eln.fss.ru/actor/" + actorId);
			reference.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
			securityTokenReference.AppendChild(reference);

			KeyInfoNode keyInfoNode = new KeyInfoNode(securityTokenReference);

			keyInfo.AddClause(keyInfoNode);
			signedXml.KeyInfo = keyInfo;
			// GOST selects the 2001 URI, GOST2012_512 selects the 512-bit URI, and any other value
			// falls back to the 256-bit URI; the digest choice below follows the same mapping so
			// that the two stay paired.
			signedXml.SignedInfo.SignatureMethod = gost == GostCryptoConfig.GostType.GOST ? XML_DSIG_GOST3410_URL_OBSOLETE : gost == GostCryptoConfig.GostType.GOST2012_512 ? XML_DSIG_GOST3410_2012_512_URL : XML_DSIG_GOST3410_2012_256_URL;


			// The signed element is found by its wsu:Id; for example, Prefix "A" and Id "1"
			// produce the reference "#A_1", which needs an element carrying wsu:Id="A_1".
			Reference myReference = new Reference("#" + Prefix + "_" + Id);
			myReference.DigestMethod = gost == GostCryptoConfig.GostType.GOST ? XML_DSIG_GOST3411_URL_OBSOLETE : gost == GostCryptoConfig.GostType.GOST2012_512 ? XML_HASH_GOST3411_2012_512_URL : XML_HASH_GOST3411_2012_256_URL;
			myReference.AddTransform(new XmlDsigExcC14NWithCommentsTransform());


			signedXml.AddReference(myReference);

			RennefenLogger.info("=================После добавления референсов===========");
			RennefenLogger.info(document.OuterXml);
			// The digest is computed here, before the Security header exists, so the header and
			// token added afterwards are not part of the signed content.
			signedXml.ComputeSignature();

			XmlElement signature = signedXml.GetXml();

			// The document needs exactly one SOAP Header; with none or with several, xmlSecurity
			// stays null and appending the token below throws.
			headerNodes = document.GetElementsByTagName("Header", XMLNS_SOAPENV);

			if (headerNodes != null && headerNodes.Count == 1) {
				xmlSecurity = document.CreateElement("wsse", "Security", XMLNS_WSSE);
				xmlSecurity.SetAttribute("actor", XMLNS_SOAPENV, "http://eln.fss.ru/actor/" + actorId);
				headerNodes[0].AppendChild(xmlSecurity);
			}

			XmlNode messageHeader = xmlSecurity;
			XmlElement binarySecurityToken = document.CreateElement("wsse", "BinarySecurityToken", XMLNS_WSSE);
			binarySecurityToken.SetAttribute("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
			binarySecurityToken.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
			binarySecurityToken.SetAttribute("Id", XMLNS_WSU, "http://eln.fss.ru/actor/" + actorId);
			// The token carries the certificate's DER bytes as Base64, broken into lines.
			binarySecurityToken.InnerText = Convert.ToBase64String(Certificate.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks);

			messageHeader.AppendChild(binarySecurityToken);
			messageHeader.AppendChild(signature);
			// The returned Security element is already attached to the document's Header, so the
			// caller does not need to insert it.
			return xmlSecurity;
		}

		/// <summary>
		/// Picks the key class from the gost field, so setGostProviderType must already have run
		/// for this certificate; the GOST value and any unlisted value both get the 2001 class.
		/// </summary>
		public static AsymmetricAlgorithm GetPrivateKeyAlgorithm(X509Certificate2 certificate) {
			CspParameters parameters = X509CertificateHelper.GetPrivateKeyInfo(certificate);

			switch (gost) {
				case GostCryptoConfig.GostType.GOST2012_256:
					return new Gost3410_2012_256_AsymmetricAlgorithm(parameters);
				case GostCryptoConfig.GostType.GOST2012_512:
					return new Gost3410_2012_512_AsymmetricAlgorithm(parameters);
				default:
					return new Gost3410AsymmetricAlgorithm(parameters);
			}
		}

		/// <summary>
		/// Decodes the key parameters and the key value from the certificate, packs them into a CSP
		/// public-key blob, and imports that blob into the class selected by the current
		/// ProviderType. The values 80 and 81 set by setGostProviderType land in the 256-bit and
		/// 512-bit branches, and 75 lands in the default branch.
		/// </summary>
		public static AsymmetricAlgorithm GetPublicKeyAlgorithm(X509Certificate2 certificate) {
			GostKeyExchangeParameters info = new GostKeyExchangeParameters();
			info.DecodeParameters(certificate.PublicKey.EncodedParameters.RawData);
			info.DecodePublicKey(certificate.PublicKey.EncodedKeyValue.RawData);
			byte[] blob = CryptoApiHelper_KeyImport.EncodePublicBlob(info);
			AsymmetricAlgorithm algorithm = null;

			switch (GostCryptoConfig.ProviderType) {
				case 77:
				case 80:
					algorithm = new Gost3410_2012_256_AsymmetricAlgorithm();
					(algorithm as Gost3410_2012_256_AsymmetricAlgorithm).ImportCspBlob(blob);
					break;
				case 78:
				case 81:
					algorithm = new Gost3410_2012_512_AsymmetricAlgorithm();
					(algorithm as Gost3410_2012_512_AsymmetricAlgorithm).ImportCspBlob(blob);
					break;
				default:
					algorithm = new Gost3410AsymmetricAlgorithm();
					(algorithm as Gost3410AsymmetricAlgorithm).ImportCspBlob(blob);
					break;
			}

			return algorithm;
		}

		#endregion

		#region КОДИРОВАНИЕ ОТВЕТОВ НА СЛАТЫЕ ОТ ФСС ЗАПРОСЫ

		/// <summary>
		/// Walks depth-first and gives every descendant of parent the same prefix, while the parent
		/// keeps its own.
		/// </summary>
		private static void addPrefixToAllChildren(XmlNode parent, string prefix) {
			foreach (XmlNode n in parent.ChildNodes) {
				n.Prefix = prefix;
				addPrefixToAllChildren(n, prefix);
			}
		}

		/// <summary>
		/// Returns the first element in document order whose wsu:Id equals idValue exactly, or null
		/// when there is none. An Id attribute without the wsu namespace does not match.
		/// </summary>
		public static XmlElement GetIdElementStatic(XmlDocument document, string idValue) {
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
			nsmgr.AddNamespace("wsu", XMLNS_WSU);

			XmlNodeList nodes = document.SelectNodes("//*[@wsu:Id]", nsmgr);
			if (nodes != null) {
				foreach (XmlNode node in nodes) {
					XmlElement element = node as XmlElement;
					if (element != null && element.GetAttribute("Id", XMLNS_WSU) == idValue) {
						return element;
					}
				}
			}

			return null;
		}


		public static XmlDocument EncryptXML(XmlDocument document, X509Certificate2 clientCert, X509Certificate2 fssCert) {
			XmlDocument newDocument = createEnvelope(document); //Это вообще зачем (без этого выкидывает ошибку)?
			// Index 1 is the original envelope, which createEnvelope has nested inside the new
			// Body; index 0 is the new outer envelope.
			XmlElement xmlDataToEncrypt = newDocument.GetElementsByTagName("Envelope", XMLNS_SOAPENV)[1] as XmlElement;

			EncryptedData edElement = new EncryptedData();
			edElement.Type = EncryptedXml.XmlEncElementContentUrl;
			edElement.EncryptionMethod = new EncryptionMethod(XML_ENCRYPTION_GOST_ALGORITHM_URL); //Создаем встроенный путь <EncryptionMethod Algorithm="urn:ietf:params:xml:ns:cpxmlsec:algorithms:gost28147" />
			edElement.KeyInfo = new KeyInfo();
			using (Gost28147SymmetricAlgorithm alg = new Gost28147SymmetricAlgorithm()) { //Симметричное шифрование общим ключом
				EncryptedXml exml = new EncryptedXml();

				//Зашифровываем данные из элемента xmlDataToEncrypt с помощью ключа alg. 
				//Получаем массив encryptedData с элементом CipherValue.
				byte[] encryptedData = exml.EncryptData(xmlDataToEncrypt, alg, false);

				EncryptedKey certificateEncryptedKey = new EncryptedKey();
				// The one-off symmetric key is wrapped with the FSS certificate's public key, and
				// the transport algorithm URI below labels it that way.
				byte[] encryptedKey = GostEncryptedXml.EncryptKey(alg, (Gost3410AsymmetricAlgorithmBase)X509CertificateHelper.GetPublicKeyAlgorithm(fssCert));
				certificateEncryptedKey.CipherData = new CipherData(encryptedKey);
				certificateEncryptedKey.EncryptionMethod = new EncryptionMethod(XML_ENCRYPTION_GOSTKEYTRANSPORT_URL);

				KeyInfoX509Data keyInfo = new KeyInfoX509Data(fssCert);
				certificateEncryptedKey.KeyInfo.AddClause(keyInfo);

				edElement.KeyInfo.AddClause(new KeyInfoEncryptedKey(certificateEncryptedKey));
				edElement.CipherData.CipherValue = encryptedData;
			}
			// Only newDocument is changed, because createEnvelope built it from a serialized copy,
			// so the caller's document stays as it was.
			EncryptedXml.ReplaceElement(xmlDataToEncrypt, edElement, false);
			fixEncodedDataTag(newDocument);
			return newDocument;
		}


		/// <summary>
		/// Produces Envelope, then an empty Header, then Body, then the first SOAP Envelope of the
		/// source, written as raw text. The source must contain an Envelope, because the lookup
		/// below returns null otherwise. WriteRaw does not escape anything, so the source XML is
		/// copied exactly as it stands.
		/// </summary>
		private static XmlDocument createEnvelope(XmlDocument document) {
			XmlNode body = document.GetElementsByTagName("Envelope", XMLNS_SOAPENV)[0];
			MemoryStream ms = new MemoryStream();
			XmlWriter xw = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = Encoding.UTF8 });
			xw.WriteStartDocument();
			xw.WriteStartElement("soapenv", "Envelope", XMLNS_SOAPENV);
			xw.WriteStartElement("soapenv", "Header", XMLNS_SOAPENV);
			xw.WriteEndElement();
			xw.WriteStartElement("soapenv", "Body", XMLNS_SOAPENV);
			xw.WriteRaw(body.OuterXml);
			xw.WriteEndElement();
			xw.WriteEndElement();
			xw.WriteEndDocument();
			// The writer buffers its output, so it has to be flushed before the stream contents
			// are read.
			xw.Flush();

			String exml = Encoding.GetEncoding("UTF-8").GetString(ms.ToArray());
			XmlDocument newXdoc = new XmlDocument();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(newXdoc.NameTable);
			nsmgr.AddNamespace("soapenv", XMLNS_SOAPENV);
			nsmgr.AddNamespace("xenc", XMLNS_XENC);
			nsmgr.AddNamespace("ds", XMLNS_DS);
			nsmgr.AddNamespace("sch", XMLNS_SCH);
			nsmgr.AddNamespace("wsse", XMLNS_WSSE);
			nsmgr.AddNamespace("wsu", XMLNS_WSU);

			// Writing left the stream at its end, so it is rewound before the reparse.
			ms.Position = 0;
			newXdoc.Load(ms);
			xw.Close();

			return newXdoc;
		}
		/// <summary>
		/// Wraps the document the same way EncryptXML does, but delegates to EncryptXmlDocument;
		/// the document it returns is the new wrapper that now holds the encrypted data.
		/// </summary>
		public static XmlDocument EncryptXMLGOST(XmlDocument document, X509Certificate2 clientCert, X509Certificate2 fssCert) {
			XmlDocument newDocument = createEnvelope(document);

			XmlElement xmlDataToEncrypt = newDocument.GetElementsByTagName("Envelope", XMLNS_SOAPENV)[1] as XmlElement;
			return EncryptXmlDocument(xmlDataToEncrypt, clientCert, fssCert);
		}
		/// <param name="elementToEncrypt"></param>
		/// <param name="clientCert">Сертификат клиента - организации</param>
		/// <param name="fssCert">Сертификат ТФСС</param>
		[System.Security.SecurityCritical]
		public static XmlDocument EncryptXmlDocument(XmlElement elementToEncrypt, X509Certificate2 clientCert, X509Certificate2 fssCert) {
			//Подключаем обработчик шифрования Xml ГОСТ
			GostEncryptedXml encryptedXml = new GostEncryptedXml();

			// The element's own document is changed in place and returned, so the caller receives
			// the document that contains the element.
			XmlDocument xdToEncrypt = elementToEncrypt.OwnerDocument;

			// Initialize an EncryptedData object.
			EncryptedData edElement = new EncryptedData();
			// The whole element is replaced, which agrees with the false content flags passed to
			// EncryptData and ReplaceElement below.
			edElement.Type = EncryptedXml.XmlEncElementUrl; //Задаем тип шифруемых данных

			edElement.EncryptionMethod = new EncryptionMethod(XML_ENCRYPTION_GOST_ALGORITHM_URL); //Метод шифрования будет берем ГОСТ
			edElement.KeyInfo = new KeyInfo(); //Создаем KeyInfo

			// Create a new Gost28147SymmetricAlgorithm object for encrypting the document data.
			setGostProviderType(fssCert);
			// The provider type comes from the FSS certificate just before the session key is
			// created, so the key and its wrapping use that certificate's GOST variant.
			using (Gost28147SymmetricAlgorithm sessionKey = new Gost28147SymmetricAlgorithm()) {
				byte[] encryptedData = encryptedXml.EncryptData(elementToEncrypt, sessionKey, false);

				byte[] keyEncapsulation = GostEncryptedXml.EncryptKey(sessionKey, (Gost3410AsymmetricAlgorithmBase)X509CertificateHelper.GetPublicKeyAlgorithm(fssCert));
				EncryptedKey ekForFSS = new EncryptedKey();
				ekForFSS.CipherData = new CipherData(keyEncapsulation);
				ekForFSS.EncryptionMethod = new EncryptionMethod(XML_ENCRYPTION_GOSTKEYTRANSPORT_URL);

				// The recipient key info names the client certificate. On the decrypting side,
				// GetDecryptionKey only checks that some X509Data clause is present.
				ekForFSS.KeyInfo.AddClause(new KeyInfoX509Data(clientCert));

				edElement.KeyInfo.AddClause(new KeyInfoEncryptedKey(ekForFSS));
				edElement.CipherData.CipherValue = encryptedData;

			}
			// Swaps the element for its EncryptedData in the same document; fixEncodedDataTag then
			// has to run on that document.
			GostEncryptedXml.ReplaceElement(elementToEncrypt, edElement, false);
			fixEncodedDataTag(xdToEncrypt);
			return xdToEncrypt;

		}

		/// <summary>
		/// The document must contain EncryptedData and EncryptedKey elements without prefixes. Both
		/// are looked up by name before they receive a prefix, because a prefixed element would no
		/// longer match its plain tag name. The prefix steps below act on every element with the
		/// given name anywhere in the document, not only on elements inside the encrypted part.
		/// </summary>
		public static void fixEncodedDataTag(XmlDocument xml) {
			XmlElement encElement = xml.GetElementsByTagName("EncryptedData")[0] as XmlElement;
			encElement.SetAttribute("xmlns:xenc", XMLNS_XENC);
			encElement.SetAttribute("xmlns:ds", XMLNS_DS);
			encElement.SetAttribute("xmlns:sch", XMLNS_SCH);
			encElement.SetAttribute("xmlns:wsse", XMLNS_WSSE);
			encElement.SetAttribute("xmlns:wsu", XMLNS_WSU);
			encElement.Prefix = "xenc";
			addPrefix(xml, "EncryptionMethod", "xenc");
			encElement = xml.GetElementsByTagName("EncryptedKey")[0] as XmlElement;
			encElement.SetAttribute("xmlns:xenc", XMLNS_XENC);
			addPrefix(xml, "EncryptedKey", "xenc");
			addPrefix(xml, "CipherData", "xenc");
			addPrefix(xml, "CipherValue", "xenc");
			addPrefix(xml, "X509Certificate", "ds");
			addPrefix(xml, "X509Data", "ds");
			addPrefix(xml, "KeyInfo", "ds");
		}

		/// <summary>
		/// Builds a single line from the thumbprint or a placeholder, then the error text, then the
		/// verdict; for example, a passed check with no error gives "Подпись &lt;thumbprint&gt;
		/// ОК".
		/// </summary>
		public static string verboseSignatureData(XmlSignatureData sign) {
			string certThumb = sign.cert == null ? "[Нет отпечатка]" : sign.cert.Thumbprint;
			return "Подпись " + certThumb + " " + sign.errMsg + " " + (sign.IsCorrect ? "ОК" : "Плохо");
		}

		/// <summary>
		/// Only the prefix changes; each element keeps its namespace URI.
		/// </summary>
		private static void addPrefix(XmlDocument xml, string tagName, string prefix) {
			XmlNodeList elements = xml.GetElementsByTagName(tagName);
			foreach (XmlNode element in elements) {
				element.Prefix = prefix;
			}
		}

		#endregion

		#region РАСПАКОВКА ХМЛ ФАЙЛОВ

		/// <summary>
		/// External resolution is turned off, and whitespace is kept so that the decrypted content
		/// and any signatures inside it stay byte-exact for checkSignature. Every EncryptedData
		/// element is decrypted and replaced in place. If there are none, the input comes back
		/// reserialized.
		/// </summary>
		public static string DecryptXml(string document, X509Certificate2 clientCert) {
			setGostProviderType(clientCert);
			XmlDocument xmlBin = new XmlDocument();
			xmlBin.XmlResolver = null;
			xmlBin.PreserveWhitespace = true;
			xmlBin.LoadXml(document); //загружаем xml с зашифрованным файлом
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlBin.NameTable);
			nsmgr.AddNamespace("enc", XMLNS_XENC);
			XmlNodeList encryptedDataList = xmlBin.SelectNodes("//enc:EncryptedData", nsmgr); //находим EncryptedData

			GostEncryptedXml exml = new GostEncryptedXml(xmlBin);

			if (encryptedDataList != null) { //расшифровываем
				foreach (XmlNode encryptedData in encryptedDataList) {
					XmlElement el = encryptedData as XmlElement;
					EncryptedData ed = new EncryptedData();
					ed.LoadXml(el);
					// Each EncryptedData gets its own key lookup, and the first one with no usable
					// key stops the whole decryption with an exception.
					SymmetricAlgorithm key = GetDecryptionKey(exml, ed, clientCert);

					if (key == null)
						throw new Exception("Ключ для расшифрования сообщения не найден.");

					byte[] decrypted = exml.DecryptData(ed, key);
					exml.ReplaceData(el, decrypted);
				}
			}

			return xmlBin.OuterXml;
		}

		/// <summary>
		/// Получаем ключ для расшифрования.
		/// </summary>
		/// <param name="exml">XML-объект.</param>
		/// <param name="encryptedData">Зашифрованные данные со списком ключей и их свойствами.</param>
		/// <param name="clientCert">Открытый ключ для обмена между нашей стороной и ФСС.</param>
		private static SymmetricAlgorithm GetDecryptionKey(GostEncryptedXml exml, EncryptedData encryptedData, X509Certificate2 clientCert) {
			//Секретный ключ - закрытый ключ к открытому ключу сертификата
			AsymmetricAlgorithm privateKey = X509CertificateHelper.GetPrivateKeyAlgorithm(clientCert);
			// Tries the 2001, 2012-256 and 2012-512 key classes in turn, and throws with the
			// certificate thumbprint when the private key fits none of them.
			Gost3410AsymmetricAlgorithmBase keyEx = privateKey as Gost3410AsymmetricAlgorithm;
			if (keyEx == null) {
				keyEx = privateKey as Gost3410_2012_256_AsymmetricAlgorithm;
			}
			if (keyEx == null) {
				keyEx = privateKey as Gost3410_2012_512_AsymmetricAlgorithm;
			}
			if (keyEx == null) {
				throw new Exception("Не смогли получить закрытый ключ сертификата " + clientCert.Thumbprint);
			}
			// Uses the first EncryptedKey that carries an X509Data clause. Its certificates are
			// only logged, not compared with clientCert. If no clause qualifies, the method
			// returns null, and DecryptXml turns that into an exception.
			foreach (object clause in encryptedData.KeyInfo) {
				KeyInfoEncryptedKey keyInfo = clause as KeyInfoEncryptedKey;
				if (keyInfo != null && keyInfo.EncryptedKey != null) {
					RennefenLogger.info("Реципиент: " + keyInfo.EncryptedKey.Recipient);
					KeyInfo ki = keyInfo.EncryptedKey.KeyInfo;
					foreach (KeyInfoClause keyInfoClause in ki) {
						KeyInfoX509Data certKeyInfo = keyInfoClause as KeyInfoX509Data;
						if (certKeyInfo != null) {
							foreach (object cert in certKeyInfo.Certificates) {
								RennefenLogger.info("Серт получателя: " + cert.ToString());
							}
							return GostEncryptedXml.DecryptKey(keyInfo.EncryptedKey.CipherData.CipherValue, keyEx);
						}
					}
				}
			}
			return null;
		}
		#endregion

		#region ПРОВЕРКА ЦЕЛОСТНОСТИ ПОДПИСИ XMLSignature

		/// <summary>
		/// The longer OID prefix has to be checked first, because every OID starting with
		/// 1.2.643.7.1.1.1.2 also starts with 1.2.643.7.1.1. For example, 1.2.643.7.1.1.1.1 gives
		/// GOST2012_256 with provider type 80, and an OID outside 1.2.643.7.1.1 gives GOST with 75.
		/// </summary>
		public static void setGostProviderType(X509Certificate2 cert) {
			RennefenLogger.infoDevMode("Oid открытого ключа: " + cert.PublicKey.Oid.Value);

			if (cert.PublicKey.Oid.Value.StartsWith("1.2.643.7.1.1.1.2")) {
				gost = GostCryptoConfig.GostType.GOST2012_512;
				GostCryptoConfig.ProviderType = 81;
			} else if (cert.PublicKey.Oid.Value.StartsWith("1.2.643.7.1.1")) {
				gost = GostCryptoConfig.GostType.GOST2012_256;
				GostCryptoConfig.ProviderType = 80;
			} else {
				gost = GostCryptoConfig.GostType.GOST;
				GostCryptoConfig.ProviderType = 75;
			}
		}

		/// <summary>
		/// Goes through every element named Signature in the decrypted XML. Each one becomes an
		/// XmlSignatureData entry, even when its certificate cannot be found. Problems are recorded
		/// in errMsg, except that a signature without a wsse Reference throws and stops the check.
		/// </summary>
		public static void checkSignature(string decrypted, out List<XmlSignatureData> signatures, out List<string> errors) {
			signatures = new List<XmlSignatureData>();
			errors = new List<string>();

			XmlDocument xd = new XmlDocument();
			xd.XmlResolver = null;
			xd.LoadXml(decrypted);
			XmlNodeList signatureElements = xd.GetElementsByTagName("Signature");

			foreach (XmlNode sigNode in signatureElements) {
				GostSignedXml signedXml = new GostSignedXml(xd);
				signedXml.LoadXml((XmlElement)sigNode);
				signedXml.GetIdElementHandler = GetIdElementStatic;

				// The wsse Reference inside the signature's KeyInfo is what points to the signer's
				// certificate token.
				XmlNodeList referenceElements = ((XmlElement)sigNode).GetElementsByTagName("Reference", XMLNS_WSSE);
				if (referenceElements.Count == 0) {
					throw new XmlException("Не удалось найти список тэгов Reference - скорее всего, файл XML не содержит подписей в ожидаемом формате.");
				}

				string cUri = ((XmlElement)referenceElements[0]).GetAttribute("URI");

				// The first element named Reference gives the ID of the signed element; its
				// leading "#" is removed because GetIdElement expects the bare wsu:Id value.
				string refUri = ((XmlElement)sigNode).GetElementsByTagName("Reference")[0].Attributes["URI"].Value;
				if (refUri.StartsWith("#")) {
					refUri = refUri.Substring(1);
				}

				// The saved content is the parent's XML, so for a signature inside a Security
				// header it includes the certificate token as well.
				XmlSignatureData sigValidation = new XmlSignatureData {
					XmlSignatureContent = sigNode.ParentNode.OuterXml,
					errMsg = "",
					XmlSignedNode = signedXml.GetIdElement(xd, refUri)
				};
				// The entry is added before any check runs, so signatures that fail later still
				// appear with their error text.
				signatures.Add(sigValidation);

				if (String.IsNullOrEmpty(cUri) || cUri[0] != '#') {
					sigValidation.errMsg = "Не удалось найти ссылку на сертификат";
					sigValidation.IsCorrect = false;
					continue;
				}

				// This matches the layout that GenerateSignedXml produces, where the token's
				// wsu:Id is the key reference URI without its "#".
				XmlElement xmlCertificate = (XmlElement)signedXml.GetIdElement(xd, cUri.Substring(1));

				if (xmlCertificate == null) {
					sigValidation.errMsg = "Не удалось найти сертификат";
					sigValidation.IsCorrect = false;
					continue;
				}

				X509Certificate2 certificate = new X509Certificate2(Convert.FromBase64String(xmlCertificate.InnerText));
				sigValidation.cert = certificate;
				// The signer's certificate decides the GOST variant used for verification, and it
				// also becomes the shared variant for any later call.
				setGostProviderType(certificate);

				AsymmetricAlgorithm publicKey = X509CertificateHelper.GetPublicKeyAlgorithm(certificate);
				// Any false result from the check gets the changed-hash message, whatever the
				// actual cause of the failure.
				sigValidation.IsCorrect = signedXml.CheckSignature(publicKey);
				if (!sigValidation.IsCorrect) {
					sigValidation.errMsg = "Не сошелся хэш (подписанный документ изменен после подписи)";
				}

				// This only shows a warning and does not change IsCorrect; the local name is
				// compared without regard to case.
				if (!sigValidation.XmlSignedNode.LocalName.Equals("Body", StringComparison.OrdinalIgnoreCase)) {
					((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Подписанный тэг не является тэгом Body. Возможно, подпись сформирована не под значимыми данными либо под частью их!");
				}
			}
		}
		#endregion
	}
}
