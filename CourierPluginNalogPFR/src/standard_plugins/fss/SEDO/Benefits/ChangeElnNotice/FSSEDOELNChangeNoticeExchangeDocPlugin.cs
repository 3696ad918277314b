/*
 * Copies fields of an incoming changeElnNotice message into headers of the current document:
 * SNILS, ELN number, a state text looked up from the lnState code, and a full name joined from
 * surname, name and patronymic. The headers are added to the document's XML node, and the owning
 * XmlDocument is then stored back.
 */
using System;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.ChangeElnNotice
{
    [CourierDocPlugin]
    public class FSSEDOELNChangeNoticeExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
    {

        protected override void init()
        {
            base.init();
            // Set after base.init so this message code replaces any value the base assigned.
            this.code = "111";
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {

            XmlNode documentXmlNode = document.getDocumentXmlNode();

            String lnStateCode = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='changeElnNotice']/*[local-name()='lnState']");

            document.addXmlDocHeader(documentXmlNode, "СНИЛС", XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='changeElnNotice']/*[local-name()='snils']"));

            document.addXmlDocHeader(documentXmlNode, "НомерЭЛН", XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='changeElnNotice']/*[local-name()='lnCode']"));

            document.addXmlDocHeader(documentXmlNode, "СтатусЭЛН", util.FSSEDOReference.getElnState(lnStateCode));

            String personNodeXpath = "//*[local-name()='changeElnNotice']/";
            // Parts are joined with single spaces and only the outer ends are trimmed, so an empty
            // patronymic gives "Surname Name", while an empty middle part leaves a double space.
            document.addXmlDocHeader(documentXmlNode, "ФИО",
                (XmlUtil.getXpathNodeTextValue(xmlBody, personNodeXpath + "*[local-name()='surname']") + " " +
                 XmlUtil.getXpathNodeTextValue(xmlBody, personNodeXpath + "*[local-name()='name']") + " " +
                 XmlUtil.getXpathNodeTextValue(xmlBody, personNodeXpath + "*[local-name()='patronymic']")
                ).Trim());

            document.updateDocContentXML(documentXmlNode.OwnerDocument);
        }

    }
}
