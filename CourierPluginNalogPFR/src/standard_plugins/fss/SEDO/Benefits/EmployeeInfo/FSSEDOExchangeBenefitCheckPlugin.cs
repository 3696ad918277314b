/*
 * Handles incoming message code "88" by copying the SNILS from mismatchInfo into a header of the
 * current document and storing the edited XML.
 */
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo
{
    [CourierDocPlugin]
    public class FSSEDOExchangeBenefitCheckPlugin : FSSEDOIncomingDocExchangePlugin
    {

        protected override void init()
        {
            base.init();
            this.code = "88";
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode documentXmlNode = document.getDocumentXmlNode();

            document.addXmlDocHeader(documentXmlNode, "СНИЛС", XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='mismatchInfo']/*[local-name()='snils']"));

            document.updateDocContentXML(documentXmlNode.OwnerDocument);
        }

        /// <summary>
        /// The original document's UUID comes from the "uuid" value, read through getValue with an
        /// empty string as the last argument.
        /// </summary>
        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            return getValue(xmlBody, "uuid", "");

        }

    }
}
