/*
 * Holds two incoming exchange plugins for proactive messages. The expire-notice plugin (code
 * "12410") takes the request UUID from the message and looks up the original through the chain
 * lookup. It then writes its headers and adds a WARN entry to that original when one exists. The
 * notification plugin (code "10710") writes its headers and links itself to the newest other
 * document of the same abonent that has the same НомерПроц header.
 */
using System.Xml;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.ProactiveECP.ProactiveNotice
{
    [CourierDocPlugin]
    public class ECPSEDOProactiveExpireNoticeExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "12410";
            originalDocNeeded = true;
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            // The original is keyed by the proactiveExpireNotice UUID instead of a root attribute.
            return ECPSEDOVnimParser.GetExpireRequestUuid(xmlBody);
        }

        protected override CourierDocument findOrigDocByUUID(string uuid)
        {
            // The lookup goes through findOrigDocInChain instead of the inherited lookup.
            return findOrigDocInChain(uuid);
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docNode = document.getDocumentXmlNode();
            ECPSEDOVnimParser.AddExpireNoticeHeaders(document, xmlBody, docNode);
            document.updateDocContentXML(docNode.OwnerDocument);
            // The null-conditional skips the history entry when no original was found.
            originalDocument?.addDocHistoryItem("WARN", "MAIL", "СФР сообщил о непоступлении ответа на запрос недостающих сведений в установленный срок", document.Id);
        }
    }

    [CourierDocPlugin]
    public class ECPSEDOProactiveNotificationExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "10710";
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docNode = document.getDocumentXmlNode();
            ECPSEDOVnimParser.AddProcessNotificationHeaders(document, xmlBody, docNode);
            document.updateDocContentXML(docNode.OwnerDocument);
            // Linking runs after the headers are saved, using the same process-number lookup that
            // filled НомерПроц.
            LinkByProcessNumber(ECPSEDOVnimParser.GetProcessNumber(xmlBody));
        }

        void LinkByProcessNumber(string processNumber)
        {
            // A blank process number skips linking.
            if (string.IsNullOrWhiteSpace(processNumber))
                return;
            // Matches documents where this document's receiver is sender or recipient, excluding
            // itself, with an equal НомерПроц header, ordered highest DOC_ID first.
            CourierDocument related = CourierDocument.get<CourierDocument>(
                "(DOC_SENDER_ABN_ID=@param1 OR DOC_RECIPIENT_ABN_ID=@param1) AND DOC_ID<>@param2 " +
                "AND EXISTS(SELECT * FROM DOC_HEADERS WHERE HEADER_DOC_ID=DOC_ID AND HEADER_NAME='НомерПроц' AND HEADER_VALUE=@param3) order by DOC_ID desc",
                document.receiverAbnId, document.Id, processNumber);
            if (related == null)
                return;
            document.relatedDocId = related.Id;
            // Keeps the chain root: related 7 whose original is 3 gives 3, and related 7 with none
            // gives 7.
            document.relatedOriginalDocId = related.relatedOriginalDocId ?? related.Id;
            document.setDocGroup(related.groupId);
            document.update();
            related.addDocHistoryItem("WARN", "MAIL", "Получено уведомление по проактивному процессу", document.Id);
        }
    }
}
