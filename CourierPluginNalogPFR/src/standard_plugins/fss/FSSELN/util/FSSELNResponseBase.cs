/*
 * Common base for ELN service responses. It supplies the ELN namespace to the envelope template
 * and to the XPath namespace manager. parseData finds the content node, raises an exception on a
 * SOAP Fault, and reads the request ID, status, message and ELN number. When throwErrorIfStatusBad
 * is set, it also raises one for any status other than "1". The static getValue performs loose tag
 * lookup, and the form and the response classes rely on it as well.
 */
using System;
using System.Xml;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util
{
    /// <summary>
    /// Ответ сервиса ЭЛН (FileOperationsLn): идентификатор запроса, статус (1 - успешно) и сообщение
    /// </summary>
    public class FSSELNResponseBase : FSSSOAPBase
    {
        /// <summary>
        /// The same URI is reused as FSSELNUtil.XMLNS_ELN and as FSSELNEditForm.NS.
        /// </summary>
        public const string XMLNS_ELN = "http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl";

        /// <summary>
        /// Статус, отличный от "1", - исключение с сообщением сервиса
        /// </summary>
        protected bool throwErrorIfStatusBad = true;

        /// <summary>
        /// SOAP-ответ целиком
        /// </summary>
        public XmlDocument soapxml;

        public FSSELNUtil.ElnVersions ElnVersion { get; protected set; }

        public string Request_ID { get; protected set; } = "";
        public string Status { get; protected set; } = "";
        public string Message { get; protected set; } = "";
        public string LNNumber { get; protected set; } = "";

        public FSSELNResponseBase()
        {
            // Without an explicit version, the version comes from the FSS ELNVersion setting.
            ElnVersion = FSSELNUtil.getDefaultELNVersion();
        }

        public FSSELNResponseBase(FSSELNUtil.ElnVersions elnVersion)
        {
            ElnVersion = elnVersion;
        }

        public FSSELNResponseBase(string soap, FSSELNUtil.ElnVersions elnVersion)
        {
            ElnVersion = elnVersion;
            // Parsing starts inside the constructor, so throwErrorIfStatusBad is still true here
            // and a bad status throws.
            parseSOAP(soap);
        }

        protected override void generateSOAPTemplateExtra(XmlNode body, string methodName)
        {
            // The method element is added to Body in the ELN namespace with no text. Request
            // parameters are later appended to it as children.
            XmlUtil.AppendNodeWithNamespace(body, methodName, XMLNS_ELN, null);
        }

        protected override void addExtraNamespaces(XmlNamespaceManager ns)
        {
            ns.AddNamespace("fil", XMLNS_ELN);
        }

        /// <summary>
        /// Текст первого вложенного тэга с одним из имен (без учета регистра и подчеркиваний: LN_CODE = lnCode)
        /// </summary>
        public static string getValue(XmlNode parent, params string[] names)
        {
            if (parent == null)
                return "";
            foreach (string name in names)
            {
                string n1 = name.Replace("_", "").ToLowerInvariant();
                foreach (XmlNode n in ((parent as XmlDocument)?.DocumentElement ?? parent).SelectNodes("descendant-or-self::*"))
                    if (n.LocalName.Replace("_", "").ToLowerInvariant() == n1)
                        return n.InnerText.Trim();
            }
            return "";
        }

        protected override void parseData()
        {
            // soapxml keeps the full response, because derived classes may later replace xmlDoc
            // with only part of it.
            soapxml = xmlDoc;
            XmlNode content = null;
            // The content node is the first element with the derived class's name in any
            // namespace. If the name is empty or not found, the SOAP Body is used.
            if (!string.IsNullOrEmpty(getContentNodeName()))
            {
                XmlNodeList nodes = xmlDoc.GetElementsByTagName(getContentNodeName(), "*");
                if (nodes.Count > 0)
                    content = nodes[0];
            }
            if (content == null)
                content = getBodyNode(xmlDoc);
            // A Fault is recognised only when it is the first child of the content node. Its
            // message is taken from faultstring, or from Text in the SOAP 1.2 form.
            if (content.FirstChild != null && content.FirstChild.LocalName == "Fault")
                throw new Exception("Сервис ЭЛН вернул ошибку: " + getValue(content, "faultstring", "Text"));
            Request_ID = getValue(content, "REQUEST_ID");
            Status = getValue(content, "STATUS");
            Message = getValue(content, "MESS");
            LNNumber = getValue(content, "LN_CODE");
            RennefenLogger.info("Ответ сервиса ЭЛН: ID=" + Request_ID + " статус " + Status + " " + Message);
            // Status is compared as a string, so an empty or missing status also counts as bad.
            if (throwErrorIfStatusBad && Status != "1")
                throw new Exception("Сервис ЭЛН вернул статус " + Status + ": " + Message);
        }
    }
}
