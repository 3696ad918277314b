/*
 * Handles the Rosstat protocol that answers a submitted statistical report. isMainIncomingDocument
 * recognises six notice types and, as a side effect, records the matched one in mainDocType.
 * updateOriginalDocState then marks the sent report ACCEPTED for the two acceptance notices, or
 * REJECTED for the refusal, clarification, format-mismatch and rejection notices, and adds a
 * history entry that carries the incoming document's Id. generateDescriptionForIncoming builds the
 * incoming description from the same main notice.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;

using com.rennefen.mns.formatchecker.intf;


using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.transport;
using MelveLin.GUI;
using MelveLin.mns;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.statreport
{
	[CourierDocPluginAttribute] 
	public class ExchangeRSReportResultPlugin : ExchangeRSDocPlugin
	{
		#region Инициализация и прием

		/// <summary>
		/// Code "4_3" joins exchange code "4" and transaction code "3". isConfirmationNeeded is
		/// set, with "протоколИзвещение" and code "4" as the confirmation transaction.
		/// </summary>
		protected override void init()
		{
			docType = RSDocPlugin.RS_TYPE_PREFIX;
			code = "4_3";
			mainDocType = "уведомлениеОПриеме";
			mainDocContentType = "xml";
            exchangeType = "отчетСтат";
            exchangeTypeCode = "4";
            transactionType = "протокол";
            transactionTypeCode = "3";
            confTransType = "протоколИзвещение";
            confTransTypeCode = "4";
            isServiceMsg = false;
            isConfirmationNeeded = true;
		}

        /// <summary>
        /// Matching ignores case, and the chain stores the canonical spelling, so
        /// "УВЕДОМЛЕНИЕОБОТКАЗЕ" sets mainDocType to "уведомлениеОбОтказе". For any other type
        /// mainDocType keeps its previous value and false is returned.
        /// </summary>
        protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
        {
            if (uniDoc.DocType.Equals("уведомлениеОбОтказе", StringComparison.OrdinalIgnoreCase))
                mainDocType = "уведомлениеОбОтказе";
            else if (uniDoc.DocType.Equals("уведомлениеОбУточнении", StringComparison.OrdinalIgnoreCase))
                mainDocType = "уведомлениеОбУточнении";
            else if (uniDoc.DocType.Equals("уведомлениеОНесоответствииФормату", StringComparison.OrdinalIgnoreCase))
                mainDocType = "уведомлениеОНесоответствииФормату";
            else if (uniDoc.DocType.Equals("уведомлениеОбОтклонении", StringComparison.OrdinalIgnoreCase))
                mainDocType = "уведомлениеОбОтклонении";
            else if (uniDoc.DocType.Equals("уведомлениеОПриеме", StringComparison.OrdinalIgnoreCase))
                mainDocType = "уведомлениеОПриеме";
            else if (uniDoc.DocType.Equals("уведомлениеОПриемеВОбработку", StringComparison.OrdinalIgnoreCase))
                mainDocType = "уведомлениеОПриемеВОбработку";

            return uniDoc.DocType.Equals("уведомлениеОПриеме", StringComparison.OrdinalIgnoreCase)
                || uniDoc.DocType.Equals("уведомлениеОПриемеВОбработку", StringComparison.OrdinalIgnoreCase)
                || uniDoc.DocType.Equals("уведомлениеОбОтказе", StringComparison.OrdinalIgnoreCase)
                || uniDoc.DocType.Equals("уведомлениеОбУточнении", StringComparison.OrdinalIgnoreCase)
                || uniDoc.DocType.Equals("уведомлениеОНесоответствииФормату", StringComparison.OrdinalIgnoreCase)
                || uniDoc.DocType.Equals("уведомлениеОбОтклонении", StringComparison.OrdinalIgnoreCase);
        }

        protected override void processMainDoc(UniFormDocument uniDoc)
        {
            base.processMainDoc(uniDoc);
        }

        /// <summary>
        /// mainDocType is only logged here; the decision uses mainUniDocument.DocType. Without an
        /// original document or a main notice nothing changes. In each branch the history entry
        /// carries the incoming document's Id, and updateDocExtState persists the extState assigned
        /// just before it.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            RennefenLogger.info("Тип пришедшего ответа определен как: "+mainDocType);

            if (originalDocument == null || mainUniDocument==null)
                return;

            // update original doc state
            if (mainUniDocument.DocType.Equals("уведомлениеОПриеме", StringComparison.OrdinalIgnoreCase) ||
                 mainUniDocument.DocType.Equals("уведомлениеОПриемеВОбработку", StringComparison.OrdinalIgnoreCase))
            {
                originalDocument.extState = "ACCEPTED";
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Получена квитанция ОГС (принят в обработку)", document.Id);
                originalDocument.updateDocExtState(originalDocument.extState);
            }
            else 
            if (mainUniDocument.DocType.Equals("уведомлениеОбОтказе", StringComparison.OrdinalIgnoreCase)
                || mainUniDocument.DocType.Equals("уведомлениеОбУточнении", StringComparison.OrdinalIgnoreCase)
                || mainUniDocument.DocType.Equals("уведомлениеОНесоответствииФормату", StringComparison.OrdinalIgnoreCase)
                || mainUniDocument.DocType.Equals("уведомлениеОбОтклонении", StringComparison.OrdinalIgnoreCase)
                )
            {
                originalDocument.extState = "REJECTED";
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Получено уведомление об ошибке/уточнении от ОГС", document.Id);
                originalDocument.updateDocExtState(originalDocument.extState);
            }
            else
            {
                // An unrecognised notice leaves the report's extended state as it was and only
                // adds a warning to its history.
                RennefenLogger.warn("Неизвестный тип ответа: " + mainUniDocument.DocType);
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Получен ответ ОГС - "+mainUniDocument.DocType, document.Id);
            }
        }

        /// <summary>
        /// The test for "Прием" is case-sensitive. "уведомлениеОПриеме" and
        /// "уведомлениеОПриемеВОбработку" give "о приеме", and the four other notice types give the
        /// refusal text. If mainUniDocument is null, the resulting exception yields the fallback
        /// description.
        /// </summary>
        protected override string generateDescriptionForIncoming(UniFormatContainer container)
        {
            try
            {
                return "Протокол ОГС - Уведомление " + (mainUniDocument.DocType.Contains("Прием") ? "о приеме" : "ОБ ОТКАЗЕ/УТОЧНЕНИИ");
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не смогли сгенерировать корректное описание (видимо, не нашли основной ожидаемый документ): " + ex.Message);
                return "Протокол ОГС - Уведомление (конкретный вид уведомления определить НЕ УДАЛОСЬ!)";
            }
        }

        #endregion
		
    }
}
