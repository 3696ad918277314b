/*
 * Handles incoming receipt notices of reconciliation exchanges. It treats the извещениеОПолучении
 * file as the main file, finds the earlier sent document named in the notice, marks it delivered
 * with the receipt date, and stores the notice fields as XML headers of the incoming document. As
 * a service message it never sends a confirmation and never answers with a critical-error reply.
 */
using Courier.NET.engine;
using MelveLin.transport;
using MelveLin.DBUtil;
using Courier.NET.DB;
using MelveLin.util;
using System.Xml;
using System;
using CourierPluginSverka.documents;
using Courier.NET.GUI;
using MelveLin.GUI;
using CourierPluginSverka.util;

namespace CourierPluginSverka.plugins.exchange
{
    /// <summary>
    /// Плагин обработки подтверждения о получении всех пакетов документооборота Сверка с Контрагентом
    /// </summary>
    [CourierDocPlugin]
    public class SverkaIzvExchangePlugin : SverkaExchangeIncomingDocPlugin
    {
        /// <summary>
        /// Its values are set after base.init(), which leaves isConfirmationNeeded false, so no
        /// receipt notice is sent in reply to a notice.
        /// </summary>
        protected override void init()
        {
            base.init();
            code = "Извещение";
            isServiceMsg = true;
            transactionType = "ИзвещениеПриглашениеУС";
            transactionTypeCode = "03";
            mainDocTypeCode="07";
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType == "извещениеОПолучении";
        }

        protected override string generateConfirmationDescription()
        {
            return SverkaReference.getDescription(SverkaConsts.EXCH_SVERKA_CODE, SverkaConsts.TRANS_SVERKA_IZV_INVITE_US_CODE, SverkaConsts.DOCTYPE_SVERKA_IZV_CODE);
        }

        protected override void createCriticalErrorAnswer(string errorMsg, string extraMsg, string ErrCode)
        {
            RennefenLogger.info("Для извещения сообщение о критической ошибке НЕ ГЕНЕРИРУЕМ!");
        }

        /// <summary>
        /// Takes the first received file name from the notice and looks it up by exact file name
        /// among documents of the same chain. With no match it only shows a warning; otherwise it
        /// adds history, raises the extended state to DELIVERED by priority and stores the receipt
        /// date. An empty file-name list throws here.
        /// </summary>
        protected override void processMainDoc(UniFormDocument uniDoc)
        {
            base.processMainDoc(uniDoc);
            RennefenLogger.info("Обрабатываем извещение о получении...");
            SverkaIzvXmlDocument izv = new SverkaIzvXmlDocument();
            izv.parse(uniDoc.DocContent);

            // Обновим этап
            String requestFileName = izv.ReceivedFileNames[0];

            CourierDocument requestDoc = AGenericDBRecord.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_FILENAME=@param2", document.relatedOriginalDocId, requestFileName);
            if (requestDoc == null)
            {
                engine.getGUI().showWarningMessage("Не удалось найти исходный файл с именем " + requestFileName + " для извещения по документообороту " + incomingContainer.ExchangeId);
            }
            else
            {
                requestDoc.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Получено извещение, дата " + izv.receiveDate.ToString("dd.MM.yyyy HH:mm:ss"));
                requestDoc.updateExtStateByPriority(DocExtStates.DELIVERED, SverkaDocPlugin.getStatePriority, true);
                requestDoc.updateColumnValue("DOC_CONFIRM_DATE", izv.receiveDate);
            }

            // сохраняем заголовки
            XmlNode xmlDocNode = document.getDocumentXmlNode();
            izv.addXmlHeaders(document, xmlDocNode);
            document.updateDocContentXML(xmlDocNode.OwnerDocument);
        }
    }
}
