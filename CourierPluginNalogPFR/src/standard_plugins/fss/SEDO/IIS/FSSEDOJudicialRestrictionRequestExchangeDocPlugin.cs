/*
 * Handles incoming FSS message code 700, a judicial restriction request. When the base processing
 * succeeds, the document's extended state becomes UNREAD and PENDING together. addExtraHeaders
 * copies dates, identifiers and the full name from the message body into headers, adds a deadline
 * and saves the header XML.
 */
using MelveLin.util;
using System;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.IIS
{
    public class FSSEDOJudicialRestrictionRequestExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "700";
        }

        public override bool processIncoming(byte[] content)
        {
            var res = base.processIncoming(content);
            if (res)
            {
                // The two enum names are joined with a space into one state string, giving "UNREAD
                // PENDING".
                document.updateDocExtState(Courier.NET.DB.CourierDocument.DocumentExtendedState.UNREAD.ToString() + " " +
                                           Courier.NET.DB.CourierDocument.DocumentExtendedState.PENDING.ToString());
            }

            return res;
        }

        protected override void addExtraHeaders(XmlDocument xmlBody)
        {
            base.addExtraHeaders(xmlBody);

            XmlNode docNode = document.getDocumentXmlNode();

            addXmlDocHeaderFromIncomingTag(xmlBody, docNode, "date", "*", "", "ДатаДок",
                (s) => { return convertDateFromYMDtoDMY(s); });
            addXmlDocHeaderFromIncomingTag(xmlBody, docNode, "applicationDate", "*", "", "ДатаБанкр",
                (s) => convertDateFromYMDtoDMY(s));

            // The deadline counts three working days from today using HolidaysReference, not from
            // the request date.
            var deadlineDate = HolidaysReference.addWorkingDays(DateTime.Today, 3);
            document.addXmlDocHeader(docNode, "СрокИсп", deadlineDate.ToString("dd.MM.yyyy"));

            addXmlDocHeaderFromIncomingTag(xmlBody, docNode, "snils", "*", "", "СНИЛС");
            addXmlDocHeaderFromIncomingTag(xmlBody, docNode, "inn", "*", "", "ИНН");
            addXmlDocHeaderFromIncomingTag(xmlBody, docNode, "bankAccount", "*", "", "НомСчёт");

            // The parts are joined with spaces and trimmed, so an empty middle name leaves no
            // trailing space. For example, lastName Smith, firstName John and an empty middleName
            // give "Smith John".
            document.addXmlDocHeader(docNode, "ФИО",
                (XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='lastName']") + " " +
                 XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='firstName']") + " " +
                 XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='middleName']")).Trim());

            document.updateDocContentXML(docNode.OwnerDocument);
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            return getValue(xmlBody, "uuid", "");
        }
    }
}
