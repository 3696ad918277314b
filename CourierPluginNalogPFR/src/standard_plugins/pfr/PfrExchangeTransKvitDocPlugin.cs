/*
 * Handles transport receipts coming back from the transport server. Every container is treated as
 * a service message, the main document is recognised by two spellings of its type, and the
 * sign-flag check is skipped. updateDocumentXMLContent rebuilds the receipt document's XML from
 * fresh headers around the receipt body. updateOriginalDocState then records delivery on the
 * document the receipt answers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.standard_plugins;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class PfrExchangeTransKvitDocPlugin : PfrExchangeDocPlugin
    {
        protected override void init()
        {
            docType = "СведенияПФР";
            code = "транспортнаяКвитанция";
        }

        public override List<string> getPluginAliasTypes()
        {
            // Lets receipts also be handled for letters and payment-clarification requests.
            return new List<string>() {"Письмо", "УточнениеПлатежей"};
        }

        protected override bool isMainIncomingDocument(MelveLin.transport.UniFormDocument uniDoc)
		{
            // Both spellings of the type, with and without the space, count as the main document.
            return uniDoc.DocType == "транспортнаяКвитанция" || uniDoc.DocType == "транспортная квитанция";
		}

        /// <summary>
        /// Overridden with an empty body, so receipts are not checked for sign flags.
        /// </summary>
        protected override void checkSignFlags(MelveLin.transport.UniFormDocument uniDoc, bool isMainDoc)
		{
		}


        protected override bool isServiceMessage(MelveLin.transport.UniFormatContainer container)
        {
            return true;
        }

        protected override void  updateDocumentXMLContent(byte[] mainDocContent, Action<XmlNode> extraFunc)
        {

            // Builds fresh headers instead of editing stored content, so earlier XML is replaced
            // as a whole.
            XmlDocument newdocContent = document.generateXmlHeaders();
            XmlNode mainDocGroup = document.getDocumentXmlNode(newdocContent);
            XmlDocument mainQuittDoc = new XmlDocument();
            // The receipt bytes must hold well-formed XML, or Load throws before anything is
            // saved.
            mainQuittDoc.Load(new System.IO.MemoryStream(mainDocContent));

            try
            {
                // The date is written as day.month.year and 24-hour time; any error while adding
                // it is swallowed so the receipt is still stored.
                if (receiptDate.HasValue)
                    document.addXmlDocHeader(mainDocGroup, "датаВремяПоступления", receiptDate.Value.ToString("dd.MM.yyyy HH:mm:ss"), true);
            }
            catch { }

            //новый документ нам приходится полностью переписать 
            mainDocGroup.AppendChild(newdocContent.ImportNode(mainQuittDoc.DocumentElement, true));
            // extraFunc receives the main group node after the receipt body is appended, so it can
            // add to the finished structure.
            extraFunc(mainDocGroup);
            document.updateDocContentXML(newdocContent);
        }

        protected override void updateOriginalDocState()
        {
            // Without an original document nothing is updated.
            if (originalDocument != null)
            {
                // CONFIRMED is set only when there is no extended state yet; an existing one is
                // kept and a history note explains why.
                if (string.IsNullOrEmpty(originalDocument.extState))
                    originalDocument.updateDocExtState("CONFIRMED");
                else
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Статус не будет изменен, т.к. имеющийся статус имеет более высокий приоритет");

                // The confirm date, the update and the delivery history entry happen in both
                // branches.
                originalDocument.confirmDate = DateTime.Now;
                originalDocument.update();
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Получена квитанция от Транспортного Сервера (доставлено до ТС)");
            }
        }
    }
}
