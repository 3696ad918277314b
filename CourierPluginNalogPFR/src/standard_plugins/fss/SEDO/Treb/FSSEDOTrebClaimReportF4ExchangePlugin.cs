/*
 * Handles incoming FSS message code 342 by copying fields of the message body into the document's
 * header XML and saving it. Dates are converted from year-month-day to day-month-year.
 */
using MelveLin.util;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Treb
{
    public class FSSEDOTrebClaimReportF4ExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "342";
        }
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode sedoDocHeaders = document.getDocumentXmlNode();

            addXmlDocHeaderFromIncomingTag(xmlBody, sedoDocHeaders, "idMessage", "*", "", "");
            addXmlDocHeaderFromIncomingTag(xmlBody, sedoDocHeaders, "code", "*", "", "tofCode");
            addXmlDocHeaderFromIncomingTag(xmlBody, sedoDocHeaders, "number", "*", "", "НомТреб");
            addXmlDocHeaderFromIncomingTag(xmlBody, sedoDocHeaders, "date", "*", "", "date", (s) => { return convertDateFromYMDtoDMY(s); });
            // The deadline, report id and protocol id pass the extra flags true and false to
            // addXmlDocHeaderFromIncomingTag, unlike the fields above.
            addXmlDocHeaderFromIncomingTag(xmlBody, sedoDocHeaders, "dateDeadline", "*", "", "ДатаВыгр", (s) => { return convertDateFromYMDtoDMY(s); }, true, false);

            addXmlDocHeaderFromIncomingTag(xmlBody, sedoDocHeaders, "idReport", "*", "", "", null, true, false);
            addXmlDocHeaderFromIncomingTag(xmlBody, sedoDocHeaders, "idProtocol", "*", "", "", null, true, false);

            document.updateDocContentXML(sedoDocHeaders.OwnerDocument);
        }
    }
}
