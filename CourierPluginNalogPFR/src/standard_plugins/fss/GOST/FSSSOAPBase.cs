/*
 * Shared base for the SOAP messages of the SFR web services. On the request side,
 * generateSOAPTemplate builds an envelope with a Header, a Body and the standard security
 * prefixes, then lets the derived class add the method element. On the response side, parseSOAP
 * keeps the raw text, loads it, verifies the XML signatures and only then calls the derived
 * parseData, so parsing can use xmlDoc and signatures. The static post sends an envelope and
 * returns the reply text even for HTTP error statuses. insertSignatures saves the verified
 * signatures to a document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.GOST
{
    /// <summary>
    /// Основа SOAP-сообщений веб-сервисов СФР (ЭЛН, ОВЭД, СЭДО): болванка конверта для запроса, разбор
    /// ответа с проверкой XML-подписей в нем.
    /// </summary>
    public abstract class FSSSOAPBase
    {
        public const string SOAP_NAMESPACE = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string DS_NAMESPACE = "http://www.w3.org/2000/09/xmldsig#";
        public const string WSSE_NAMESPACE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        public const string WSU_NAMESPACE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        public const string XENC_NAMESPACE = "http://www.w3.org/2001/04/xmlenc#";

        /// <summary>
        /// Разобранный SOAP-документ (ответ сервиса)
        /// </summary>
        public XmlDocument xmlDoc;

        /// <summary>
        /// Текст SOAP-ответа в том виде, как он получен
        /// </summary>
        public string SoapXmlString;

        /// <summary>
        /// XML-подписи сообщения с результатами их проверки
        /// </summary>
        public List<SignedXmlCryptUtil.XmlSignatureData> signatures = new List<SignedXmlCryptUtil.XmlSignatureData>();

        /// <summary>
        /// Rebuilt by every addSOAPNamespaces call, so it is bound to the name table of the last
        /// document passed in.
        /// </summary>
        protected XmlNamespaceManager nsmgr;

        protected FSSSOAPBase()
        {
        }

        protected FSSSOAPBase(string soap)
        {
            // parseSOAP calls the abstract parseData, so the derived override runs before the
            // derived constructor body. It must not depend on anything that body sets.
            parseSOAP(soap);
        }

        /// <summary>
        /// Имя тэга с содержательной частью сообщения
        /// </summary>
        public virtual string getContentNodeName()
        {
            // An empty name makes response parsing fall back to the SOAP Body.
            return "";
        }

        protected abstract void generateSOAPTemplateExtra(XmlNode body, string methodName);

        protected abstract void addExtraNamespaces(XmlNamespaceManager ns);

        protected abstract void parseData();

        /// <summary>
        /// Пустой конверт (Header и Body) с тэгом метода в Body
        /// </summary>
        public virtual XmlDocument generateSOAPTemplate(string methodName)
        {
            XmlDocument doc = new XmlDocument();
            // These prefixes only serve XPath lookups. The xmlns attributes set on the root below
            // are what declare ds, wsse and wsu in the XML itself.
            addSOAPNamespaces(doc);
            XmlElement root = doc.CreateElement("soapenv", "Envelope", SOAP_NAMESPACE);
            doc.AppendChild(root);
            root.SetAttribute("xmlns:ds", DS_NAMESPACE);
            root.SetAttribute("xmlns:wsse", WSSE_NAMESPACE);
            root.SetAttribute("xmlns:wsu", WSU_NAMESPACE);
            root.AppendChild(doc.CreateElement("soapenv", "Header", SOAP_NAMESPACE));
            XmlElement body = doc.CreateElement("soapenv", "Body", SOAP_NAMESPACE);
            root.AppendChild(body);
            generateSOAPTemplateExtra(body, methodName);
            return doc;
        }

        /// <summary>
        /// Префиксы пространств имен SOAP для XPath-запросов к документу
        /// </summary>
        public void addSOAPNamespaces(XmlDocument doc)
        {
            nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("soapenv", SOAP_NAMESPACE);
            nsmgr.AddNamespace("ds", DS_NAMESPACE);
            nsmgr.AddNamespace("wsse", WSSE_NAMESPACE);
            nsmgr.AddNamespace("wsu", WSU_NAMESPACE);
            nsmgr.AddNamespace("xenc", XENC_NAMESPACE);
            addExtraNamespaces(nsmgr);
        }

        /// <summary>
        /// POST SOAP-сообщения на шлюз СФР (ЭЛН, ОВЭД, СЭДО); возвращает текст ответа (в т.ч. SOAP Fault с кодом 500)
        /// </summary>
        public static string post(string url, XmlDocument soap, string soapAction, string serviceName)
        {
            // The document is sent as UTF-8 without a byte order mark. ContentLength is taken from
            // the same byte array.
            byte[] data = new UTF8Encoding(false).GetBytes(soap.OuterXml);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            // The SOAP action value is sent in double quotes.
            req.Headers.Add("SOAPAction", "\"" + soapAction + "\"");
            req.ContentLength = data.Length;
            // Timeout is 300000 ms, which is five minutes.
            req.Timeout = 300000;
            using (Stream s = req.GetRequestStream())
                s.Write(data, 0, data.Length);
            HttpWebResponse resp;
            try
            {
                resp = (HttpWebResponse)req.GetResponse();
            }
            catch (WebException ex)
            {
                // An HTTP error that still carries a response, such as a 500 with a SOAP Fault, is
                // read and returned like a normal reply. A failure with no response, such as a
                // connection error or timeout, is rethrown.
                resp = ex.Response as HttpWebResponse;
                if (resp == null)
                    throw;
            }
            using (resp)
            using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                string res = r.ReadToEnd();
                RennefenLogger.infoDevMode("Ответ " + serviceName + ":\r\n" + res);
                return res;
            }
        }

        public static XmlElement getBodyNode(XmlDocument doc)
        {
            // The SOAP 1.1 namespace is tried first, then SOAP 1.2. If neither contains a Body, an
            // exception is thrown.
            XmlNodeList nodes = doc.GetElementsByTagName("Body", SOAP_NAMESPACE);
            if (nodes.Count == 0)
                nodes = doc.GetElementsByTagName("Body", "http://www.w3.org/2003/05/soap-envelope");
            if (nodes.Count == 0)
                throw new Exception("В SOAP-сообщении не обнаружен тэг Body");
            return (XmlElement)nodes[0];
        }

        /// <summary>
        /// Разбор ответа: загрузка, проверка подписей, разбор данных (parseData)
        /// </summary>
        protected virtual void parseSOAP(string soap)
        {
            SoapXmlString = soap;
            // Namespaces are registered on this document's name table before loading, and
            // whitespace is preserved in the loaded tree.
            xmlDoc = new XmlDocument() { PreserveWhitespace = true };
            addSOAPNamespaces(xmlDoc);
            xmlDoc.LoadXml(soap);
            List<SignedXmlCryptUtil.XmlSignatureData> sigList;
            // Verification works on the raw text rather than on xmlDoc, and its results replace
            // the previous signature list.
            FSSCryptUtilGOST.checkSignature(soap, out sigList);
            signatures = sigList;
            foreach (var sig in signatures)
                RennefenLogger.infoDevMode(SignedXmlCryptUtil.verboseSignatureData(sig));
            parseData();
        }

        /// <summary>
        /// Прикрепляет к документу подписи сообщения (корректные)
        /// </summary>
        public void insertSignatures(CourierDocument doc)
        {
            foreach (var sig in signatures)
            {
                // Signatures that failed verification or have no certificate are skipped. Each
                // saved one records the thumbprint, the signature XML as UTF-8 bytes, and the
                // subject's simple name as FIO.
                if (!sig.IsCorrect || sig.cert == null)
                    continue;
                new CourierSignature()
                {
                    CertThumbprint = sig.cert.Thumbprint,
                    File = Encoding.UTF8.GetBytes(sig.XmlSignatureContent),
                    DocId = doc.Id,
                    FIO = sig.cert.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false),
                    Flags = 0
                }.insertNoReturns();
            }
        }
    }
}
