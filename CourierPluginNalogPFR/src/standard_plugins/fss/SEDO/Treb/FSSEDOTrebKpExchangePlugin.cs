/*
 * Reads an incoming demand message with code "303", copies its fields into the header of the
 * stored document content, and then saves that content.
 */
using System.Xml;
using Courier.NET.engine;
using Courier.NET.DB;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Treb
{
    public class FSSEDOTrebKpExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        #region Override methods

        protected override void init()
        {
            base.init();
            code = "303";
        }
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docRoot = document.getDocumentXmlNode();


            addXmlDocHeaderFromIncomingTag(xmlBody, docRoot, "idMessage", "*", "");

            // Incoming tag names can map to other header names: here code is stored as tofCode,
            // and below number is stored as НомТреб.
            addXmlDocHeaderFromIncomingTag(xmlBody, docRoot, "code", "*", "", "tofCode");

            

            addXmlDocHeaderFromIncomingTag(xmlBody, docRoot, "number", "*", "", "НомТреб");
            // Both dates pass through convertDateFromYMDtoDMY before storing, so the header holds
            // them in day-month-year order.
            addXmlDocHeaderFromIncomingTag(xmlBody, docRoot, "date", "*", "", "date", s=> convertDateFromYMDtoDMY(s));
            addXmlDocHeaderFromIncomingTag(xmlBody, docRoot, "dateDeadline", "*", "", "ДатаВыгр", s => convertDateFromYMDtoDMY(s));

            // Runs after every header call so that the saved content includes each copied field.
            document.updateDocContentXML(docRoot.OwnerDocument);
            
        }

        #endregion
    }
}
