using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.transport;
using MelveLin;
using System;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.statreport {
	[CourierDocPlugin]
	public class ExchangeReportIzvOGSPlugin : ExchangeRSDocPlugin {

		protected override void init() {
			docType = RSDocPlugin.RS_TYPE_PREFIX;
			code = "4_2";
			mainDocType = "извещениеОПолучении";
			addPackDescSignature = true;
			isServiceMsg = true;
			transactionType = "отчетИзвещение";
			transactionTypeCode = "2";
		}

		/// <summary>
		/// 1. Устанавливаем комментарий в истории документов импортированного по событию
		/// 2. Меняем статус импортированного по событию
		/// </summary>
		protected override void updateOriginalDocState() {
			// Without both the original and the parsed main document there is nothing to update.
			if (originalDocument == null || mainUniDocument == null) return;

			// 1. историю обновляем, в отдельном документе - но она здесь же, в БД - и в оригинальном отражается!!
			originalDocument.addDocHistoryItem("INFO", "MAIL", "Получено извещение ОГС",document.Id);

			// 2. меняем статус
			string st = originalDocument.extState;
			// Only a blank or CONFIRMED state moves to DELIVERED, so later states are never rolled
			// back by this notice.
			if (String.IsNullOrEmpty(st) || st == "CONFIRMED") {
				originalDocument.extState = "DELIVERED";
				originalDocument.updateDocExtState(originalDocument.extState);
			}
		}

		protected override string generateDescriptionForIncoming(UniFormatContainer container) {
			return "Извещение ОГС о получении отчета респондента";
		}

	}
}
