using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.GUI;
using GostCryptography.Cryptography;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.GOST
{
    public static class FSSCryptUtilGOST
    {
        /// <summary>
        /// Формирует узел с подписью и вставляет её в документ
        /// </summary>        
        public static XmlElement GenerateSignedXml(XmlDocument document, String actorId, X509Certificate2 Certificate, String Prefix, String Id, List<XmlNode> Objects = null)
        {            
            // The same actor string is used in three places: the signature, the Security actor
            // attribute and the token Id. The verifying side matches them by this string.
            String actor = "http://eln.fss.ru/actor/" + actorId;

            //Генерируем подпись 
            XmlElement signedXml = SignedXmlCryptUtil.generateXmlSignature(document, Certificate, actor, Prefix, Id, null, "http://www.w3.org/2001/10/xml-exc-c14n#", Objects);
            // Exactly one SOAP Header must exist, because the Security block is attached to it.
            // Zero or several headers throw an exception.
            XmlNodeList headers = document.GetElementsByTagName("Header", XmlSignedDocsUtils.SOAP_NAMESPACE);
            if (headers.Count != 1)
                throw new Exception(string.Format("Количество тэгов Header равно {0}, ожидался ровно один.", headers.Count));

            XmlElement header = headers[0] as XmlElement;

            XmlElement security = null;
            //Создаём тэг Security
            security = document.CreateElement("wsse", "Security", RegisterSignedXml.WSSE_URI);
            security.SetAttribute("actor", XmlSignedDocsUtils.SOAP_NAMESPACE, actor);
            header.AppendChild(security);            
            XmlNode signedNode = security;

            XmlElement securityToken = document.CreateElement("wsse", "BinarySecurityToken", RegisterSignedXml.WSSE_URI);
            securityToken.SetAttribute("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
            securityToken.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
            securityToken.SetAttribute("Id", RegisterSignedXml.WSU_URI, actor);
            // The token carries the DER certificate, base64-encoded with line breaks, so the
            // receiver can check the signature without a separate lookup.
            securityToken.InnerText = System.Convert.ToBase64String(Certificate.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks);
            signedNode.AppendChild(securityToken);

            //Вставляем подпись в соответствутий тэг Security
            signedNode.AppendChild(signedXml);
            return security;
        }
      
        public static XmlDocument EncryptXML(XmlDocument document, X509Certificate2 clientCert, X509Certificate2 fssCert)
        {                       
            var outerDoc = createEnvelope(document);
            // createEnvelope wraps the document in a new Envelope, so index 0 is the new outer
            // Envelope and index 1 is the original one inside Body. Only the inner one is
            // encrypted.
            XmlElement rootElement = outerDoc.GetElementsByTagName("Envelope", XmlSignedDocsUtils.SOAP_NAMESPACE)[1] as XmlElement;

            // Создаем объект класса EncryptedData - он сообщит принимающей стороне, что данные зашифрованы
            EncryptedData data = new EncryptedData();

            // Тип шифрования
            data.Type = "http://www.w3.org/2001/04/xmlenc#Content";

            // Алгоритм симметричного шифрования данных
            data.EncryptionMethod = new EncryptionMethod("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gost28147");

            // Сообщаем, какой сертификат (для расшифровывания ключей)
            data.KeyInfo = new KeyInfo();

            using (Gost28147SymmetricAlgorithm cryptoAlgorithm = new Gost28147SymmetricAlgorithm())
            {
                // Шифруем данные
                EncryptedXml xmlEncryptor = new EncryptedXml();
                // false means the whole element is encrypted, not just its content. This matches
                // ReplaceElement below, which also uses false.
                byte[] e = xmlEncryptor.EncryptData(rootElement, cryptoAlgorithm, false);

                // Создаем объект класса EncryptedKey - он передаст принимающей стороне ключи симметричного
                // шифрования, которыми зашифрованы данные. Также этот объект указывает, какой сертификат
                // использован для расшифровывания ключей      
                EncryptedKey ek = new EncryptedKey();

                /* Шифруем ключ алгоритмом ГОСТ 28147-89 */

                byte[] encryptedKey = GostCryptography.Xml.GostEncryptedXml.EncryptKey(cryptoAlgorithm,
                    (Gost3410AsymmetricAlgorithmBase)fssCert.GetPublicKeyAlgorithm());
                ek.CipherData = new CipherData(encryptedKey);

                // Указываем алгоритм шифрования ключей ГОСТ Р 34.10/11-2001
                ek.EncryptionMethod = new EncryptionMethod("urn:ietf:params:xml:ns:cpxmlsec:algorithms:transport-gost2001");

                // Указываем информацию о сертификате - в данном случае это КС1 шлюза ФСС
                KeyInfoX509Data x = new KeyInfoX509Data(fssCert);
                // The key-info clause names the fund certificate, and the session key above is
                // wrapped with its public key. A change to either side must keep the
                // receiver able to decrypt.
                ek.KeyInfo.AddClause(x);

                // Зашифрованные ранее данные со всеми параметрами (метод шифрования, ключ шифрования данных)
                // Мы делаем для того, чтобы использовать несколько способов шифрования, если
                // данные зашифрованы на одном сертификате, а ключи - на другом.
                // Добавляем информацию о ключах
                data.KeyInfo.AddClause(new KeyInfoEncryptedKey(ek));

                // И подставляем зашифрованные данные
                data.CipherData.CipherValue = e;
            }

            // Заменяем незашифрованные данные узлом EncryptedData, содержающим шифртекст
            EncryptedXml.ReplaceElement(rootElement, data, false);

            // Runs after ReplaceElement, so it works on the final EncryptedData markup.
            SignedXmlCryptUtil.fixEncodedDataTag(outerDoc);
            return outerDoc;
        }
        

        #region SOAP

        //Метод завёрнут в тэги Envelope+Body
        private static XmlDocument createEnvelope(XmlDocument document)
        {
            // Index 0 expects the input to already be a SOAP Envelope; without one, node is null
            // and OuterXml throws.
            XmlNode node = document.GetElementsByTagName("Envelope", XmlSignedDocsUtils.SOAP_NAMESPACE)[0];
            MemoryStream stream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings() { Encoding = Encoding.UTF8 });
            writer.WriteStartDocument();

            writer.WriteStartElement("soapenv", "Envelope", XmlSignedDocsUtils.SOAP_NAMESPACE);
            writer.WriteStartElement("soapenv", "Header", XmlSignedDocsUtils.SOAP_NAMESPACE);
            writer.WriteEndElement();

            writer.WriteStartElement("soapenv", "Body", XmlSignedDocsUtils.SOAP_NAMESPACE);
            // Copied raw, so the original envelope keeps its exact text and namespace
            // declarations.
            writer.WriteRaw(node.OuterXml);
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            String s = Encoding.GetEncoding("UTF-8").GetString(stream.ToArray());
            XmlDocument outerDoc = new XmlDocument();
            // This namespace manager is never attached to the loaded document, so it has no effect
            // on parsing.
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(outerDoc.NameTable);
            nsMgr.AddNamespace("soapenv", XmlSignedDocsUtils.SOAP_NAMESPACE);
            nsMgr.AddNamespace("xenc", XmlSignedDocsUtils.XENC_NAMESPACE);
            nsMgr.AddNamespace("ds", XmlDocumentSignature.XML_DSIG_NAMESPACE);
            nsMgr.AddNamespace("sch", "http://gost34.ibs.ru/WrapperService/Schema");
            nsMgr.AddNamespace("wsse", XmlSignedDocsUtils.WSSE_NS);
            nsMgr.AddNamespace("wsu", XmlSignedDocsUtils.WSU_NS);

            // The stream must be rewound after Flush, or Load would read nothing.
            stream.Position = 0;
            outerDoc.Load(stream);
            writer.Close();
            return outerDoc;
        }

        public static void addSOAPNamecpaces(XmlDocument xml)
        {            
            XmlElement root = xml.DocumentElement;
            XmlUtil.addNameSpace(root, "soapenv", XmlSignedDocsUtils.SOAP_NAMESPACE);
            XmlUtil.addNameSpace(root, "xenc", XmlSignedDocsUtils.XENC_NAMESPACE);
            XmlUtil.addNameSpace(root, "ds", XmlDocumentSignature.XML_DSIG_NAMESPACE);
            XmlUtil.addNameSpace(root, "sch", "http://gost34.ibs.ru/WrapperService/Schema");
            XmlUtil.addNameSpace(root, "wsse", XmlSignedDocsUtils.WSSE_NS);
            XmlUtil.addNameSpace(root, "wsu", XmlSignedDocsUtils.WSU_NS);
        }
        
        #endregion

        public static XmlDocument EncryptXMLGOST(XmlDocument document, X509Certificate2 clientCert, X509Certificate2 fssCert, SignedXmlCryptUtil.XmlEncryptionSettings settings)
        {
            // The single certificate is turned into a one-element list for the list overload.
            return EncryptXMLGOST(document, clientCert, new List<X509Certificate2>() { fssCert }, settings);
        }

        public static XmlDocument EncryptXMLGOST(XmlDocument document, X509Certificate2 clientCert, List<X509Certificate2> fssCerts,
            SignedXmlCryptUtil.XmlEncryptionSettings settings)
        {
            var outerDoc = createEnvelope(document);
            XmlElement rootNode = outerDoc.GetElementsByTagName("Envelope", XmlSignedDocsUtils.SOAP_NAMESPACE)[1] as XmlElement;
            return SignedXmlCryptUtil.EncryptXmlDocument(rootNode, clientCert, fssCerts, settings);
        }

        public static void checkSignature(String decrypted, out List<SignedXmlCryptUtil.XmlSignatureData> signatures)
        {
            signatures = new List<SignedXmlCryptUtil.XmlSignatureData>();
            // Whitespace is preserved because removing it would change the canonical form and
            // break digest checks.
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            doc.LoadXml(decrypted);
            // Matches the XML-DSig Signature elements, with a namespace prefix or without, and checks
            // every one of them.
            XmlNodeList nodeList = doc.GetElementsByTagName("Signature", XmlDocumentSignature.XML_DSIG_NAMESPACE);
            foreach (XmlNode node in nodeList)
            {
                SignedXmlCryptUtil.XmlSignatureData data = SignedXmlCryptUtil.checkSignatureWS(doc, node);
                signatures.Add(data);
                // A signature that does not cover Body only produces a warning; it is still added
                // to the result.
                if (!data.XmlSignedNode.LocalName.Equals("Body", System.StringComparison.OrdinalIgnoreCase))
                {
                    CourierGUI.Instance.showWarningMessage("Подписанный тэг не является тэгом Body. Возможно, подпись сформирована не под значимыми данными либо под частью их!");
                }
            }
        }
    }
}
