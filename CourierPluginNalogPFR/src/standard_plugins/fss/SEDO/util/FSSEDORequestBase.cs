/*
 * Base for outgoing SEDO SOAP requests: it holds the sender account, builds the envelope, fills
 * request-specific data and signs the result. The constructor reads the registration number and
 * OGRN from the account. generateSOAPData calls generateSOAPTemplate, which builds Envelope,
 * Header and Body with a request element named by SoapMethodName, adds systemInfo and then runs
 * virtual hooks so subclasses can append headers and body parts. generateSignedXml is the final
 * step: it gives Body an Id, strips whitespace, signs with the client certificate and keeps only
 * signatures that pass self-verification.
 */
using System.Collections.Generic;
using System.Linq;
using Courier.NET.DB;
using System.Xml;
using System.Data;
using FUNC = System.Collections.Hashtable;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using System.Security.Cryptography.X509Certificates;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System.Security.Cryptography.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
    public abstract class FSSEDORequestBase : FSSEDOSOAPBase
    {
        /// <summary>
        /// Extra XML nodes passed to the signer along with the document; null unless a caller sets
        /// them.
        /// </summary>
        public List<XmlNode> Objects { get; set; } = null;

        #region Params

        /// <summary>
        /// Submitting person data.
        /// </summary>
        public string RegNum { get; set; }
        public string Ogrn { get; set; }

        #endregion

        public CourierAbonent currentAccount;

        public FSSEDORequestBase(CourierAbonent currentAccount)
        {
            this.currentAccount = currentAccount;

            // This number is used as recipientId, in the Body Id and in the signing reference.
            this.RegNum = CourierAbonentFSSClient.getRegNumSFRorOldRegNumFSS(currentAccount);
            // Read once here, so later changes to the account's property are not seen by this
            // request.
            this.Ogrn = currentAccount.getExtProperty("ОГРН");
        }

        public override XmlDocument generateSOAPTemplate(string methodName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            addSOAPNamespaces(xmlDoc);

            // The Body built below is what getBodyNode finds later, both for filling data and for
            // signing.
            XmlElement rootElement = xmlDoc.CreateElement("soapenv", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlDoc.AppendChild(rootElement);

            // Prefixes for signature, security and SEDO elements are declared on the root so that
            // nodes added later can share them.
            rootElement.SetAttribute("xmlns:ds", "http://www.w3.org/2000/09/xmldsig#");
            rootElement.SetAttribute("xmlns:wsse", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            rootElement.SetAttribute("xmlns:wsu", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
            rootElement.SetAttribute("xmlns:arm", XML_NS_FSS_INTEGR_SEDO_ARM_V01_NS);
            rootElement.SetAttribute("xmlns:v01", XML_NS_FSS_INTEGR_SEDO_V01_NS);
            rootElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

            XmlElement header = xmlDoc.CreateElement("soapenv", "Header", "http://schemas.xmlsoap.org/soap/envelope/");
            rootElement.AppendChild(header);

            XmlElement body = xmlDoc.CreateElement("soapenv", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            rootElement.AppendChild(body);

            // The request element becomes the first child of Body, and generateSOAPData depends on
            // that position to find it.
            XmlElement requestNode = XmlUtil.AppendNodeWithNamespace(body, methodName, XML_NS_FSS_INTEGR_SEDO_V01_NS, null);

            XmlElement sysInfo = XmlUtil.AppendNodeWithNamespace(requestNode, "systemInfo", "", null);
            // Constant system info written into every request, whatever the subclass.
            XmlUtil.AppendNode(sysInfo, "specVersion", "1.2");
            XmlUtil.AppendNode(sysInfo, "software", "soap");
            XmlUtil.AppendNode(sysInfo, "softwareVersion", "1.0");

            // Headers go under the request element first, then the body hook runs, which keeps the
            // same order in every request.
            generateExtraHeaders(requestNode);
            generateSOAPTemplateExtra(body, methodName);

            return xmlDoc;
        }

        protected virtual void generateExtraHeaders(XmlElement requestNode)
        {
            XmlUtil.AppendNodeWithNamespace(requestNode, "interactionType", "", this.InteractionType);
            XmlUtil.AppendNodeWithNamespace(requestNode, "recipientId", "", this.RegNum);
            
            // interactionType and recipientId are always appended; messageType is appended only
            // when it is set.
            if (!string.IsNullOrEmpty(this.MessageType))
                XmlUtil.AppendNodeWithNamespace(requestNode, "messageType", "", this.MessageType);
        }

        public virtual XmlDocument generateSOAPData()
        {
            // SoapMethodName must be set by the subclass before this call, because it names the
            // request element.
            XmlDocument data = generateSOAPTemplate(this.SoapMethodName);
            RennefenLogger.infoDevMode("Болванка SOAP:\r\n" + data.OuterXml);

            XmlElement body = FSSSOAPBase.getBodyNode(data);

            // Takes the first child of Body, which is the request element created by the template.
            XmlNode reqNode = body.ChildNodes[0];

            generateSOAPDataExtra(reqNode);

            return data;

        }

        protected virtual void generateSOAPDataExtra(XmlNode reqNode)
        {
            // Type "3" identifies the sender through org details; any other type appends a
            // recipientId holding the registration number.
            if (this.InteractionType == "3")
                generateOrgNode(reqNode);
            else
            {
                XmlUtil.AppendNodeWithNamespace(reqNode, "recipientId", "", this.RegNum);
            }

        }


        public void generateOrgNode(XmlNode reqNode)
        {
            XmlElement orgNode = XmlUtil.AppendNodeWithNamespace(reqNode, "org", "", null);

            // A 12-character card id takes the individual branch with OGRNIP, INN and a
            // digits-only SNILS; a 10-digit INN takes the organisation branch with OGRN, INN and
            // KPP when present.
            if (currentAccount.CardId.Length == 12)
            {
                XmlUtil.AppendNodeWithNamespace(orgNode, "ogrnip", "", this.Ogrn);
                XmlUtil.AppendNodeWithNamespace(orgNode, "inn", "", currentAccount.CardId);
                XmlUtil.AppendNodeWithNamespace(orgNode, "snils", "", trimSnils(currentAccount.getExtProperty("СНИЛС")));
            }
            else
            {
                XmlUtil.AppendNodeWithNamespace(orgNode, "ogrn", "", this.Ogrn);
                XmlUtil.AppendNodeWithNamespace(orgNode, "inn", "", currentAccount.CardId);
                if (!string.IsNullOrEmpty(currentAccount.getExtProperty("КПП")))
                {
                    XmlUtil.AppendNodeWithNamespace(orgNode, "kpp", "", currentAccount.getExtProperty("КПП"));
                }
            }
        }
        private string trimSnils(string snilsString)
        {
            // Keeps digits only, e.g. "123-456-789 01" becomes "12345678901".
            return new string(snilsString.Where(char.IsDigit).ToArray());
        }

        protected override void generateSOAPTemplateExtra(XmlNode body, string methodName)
        {

        }

        /// <summary>
        /// Reads a template file into a new document and logs its full text before returning it.
        /// </summary>
        private XmlDocument loadSOAPTemplate(string templateName)
        {
            XmlDocument doc = new XmlDocument();
            addSOAPNamespaces(doc);
            doc.Load(templateName);
            RennefenLogger.info("==============ИСХОДНАЯ БОЛВАНКА==========");
            RennefenLogger.info(doc.OuterXml);
            return doc;
        }



        /// <summary>
        /// Подписать полученный документ и добавить в него wss-заголовки авторизации 
        /// </summary>
        /// <param name="xml">Документ с телом запроса, который необходимо подписать </param>
        /// <param name="clientCert">Сертификат для подписи документа </param>
        /// <returns>Подписанный документ с авторизацией</returns>
        public XmlDocument generateSignedXml(XmlDocument xml, X509Certificate2 clientCert)
        {
            // Selects the GOST provider from the certificate before any signing work starts.
            SignedXmlCryptUtil.setGostProviderType(clientCert);

            string subjCode = "OGRN";
            string subjName = this.RegNum; // регномер СФР или старый регномер ФСС

            
            XmlElement sigElem = FSSSOAPBase.getBodyNode(xml);
            // Body gets the wsu Id "OGRN_<regnum>", e.g. regnum 123 gives "OGRN_123", made from
            // the same code and number that are passed to the signer.
            sigElem.SetAttribute("Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", subjCode + "_" + subjName);

            // Удаляем переносы строки и лишние пробелы между тегами)
            xml = FSSGOSTUtil.removeWhitespaces(xml);

            SignedXmlCryptUtil.setGostProviderType(clientCert);

            // Signs the whitespace-stripped document with a reference to "recipient/" plus the
            // registration number and any extra Objects nodes.
            XmlElement addonResult = FSSCryptUtilGOST.GenerateSignedXml(xml, "recipient/" + this.RegNum, clientCert, subjCode, subjName, Objects);

            RennefenLogger.info("=================После подписи===========");
            RennefenLogger.info(xml.OuterXml);

            // signatures is rebuilt on every call and holds only signatures that verify; failed
            // ones are only logged with their error text.
            this.signatures = new List<SignedXmlCryptUtil.XmlSignatureData>();
            List<SignedXmlCryptUtil.XmlSignatureData> sigList;
            FSSCryptUtilGOST.checkSignature(xml.OuterXml, out sigList);
            foreach (var xmlSig in sigList)
            {
                if (xmlSig.IsCorrect)
                {
                    RennefenLogger.infoDevMode("Самопроверка XML-подписи " + xmlSig.cert.Thumbprint + ": КОРРЕКТНА");
                    this.signatures.Add(xmlSig);
                }
                else
                    RennefenLogger.warn("Самопроверка XML-подписи " + xmlSig.cert.Thumbprint + ":НЕКОРРЕКТНА, " + xmlSig.errMsg);
            }

            return xml;
        }

        /// <summary>
        /// An outgoing request has no response data to parse, so this hook has no body here.
        /// </summary>
        protected override void parseData()
        {
            
        }

        protected override void addExtraNamespaces(XmlNamespaceManager ns)
        {

        }
    }
}
