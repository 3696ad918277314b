/*
 * Base for parsed SEDO responses: the constructor passes the raw SOAP text to parseSOAP, and
 * parseErrors turns any errorList elements into one message that starts with a fixed header line.
 */
using System.Text;
using System.Xml;
using FUNC = System.Collections.Hashtable;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
    public abstract class FSSEDOResponseBase : FSSEDOSOAPBase
    {
        public FSSEDOResponseBase(string soap)
        {
            parseSOAP(soap);
        }

        protected override void addExtraNamespaces(XmlNamespaceManager ns)
        {

        }

        protected override void generateSOAPTemplateExtra(XmlNode body, string methodName)
        {

        }

        protected virtual string parseErrors(string defaultErrorMsg)
        {
            // Matches errorList elements in any namespace anywhere in the parsed document.
            XmlNodeList errNodes = this.xmlDoc.GetElementsByTagName("errorList", "*");

            // With no errorList present, the caller's default text is returned unchanged.
            if (errNodes == null || errNodes.Count == 0)
                return defaultErrorMsg;
            else
            {
                StringBuilder sb = new StringBuilder("Сервер вернул следующие ошибки:\r\n");
                foreach (XmlNode errNode in errNodes)
                {
                    // A missing code or message becomes empty, e.g. code E1 with no message gives
                    // the line "[E1]".
                    string errCode = XmlUtil.getFirstSubnodeByTagLocalName(errNode, "code")?.InnerText ?? "";
                    string errMessage = XmlUtil.getFirstSubnodeByTagLocalName(errNode, "message")?.InnerText ?? "";
                    sb.AppendLine($"[{errCode}]{errMessage}");
                }
                return sb.ToString();
            }
        }

    }
}
