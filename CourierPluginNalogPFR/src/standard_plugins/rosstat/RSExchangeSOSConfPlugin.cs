/*
 * Handles operator confirmations (code 10_1, a service message) for packages already sent.
 * processMainDoc stores the main document, then, when the original package is known, copies the
 * first датаВремяОтправки value into its confirmDate. If that value is missing or fails to parse,
 * the current time is used and the failure is recorded in history and the log.
 * updateOriginalDocState marks the original CONFIRMED only when its extended state is empty or
 * ERROR, so later states are not overwritten.
 */
using System;
using System.Xml;
using MelveLin.engine;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class RSExchangeSOSConfPlugin: ExchangeRSDocPlugin {
        protected override void processMainDoc(UniFormDocument uniDoc) {
            deployMainDocument(uniDoc);
			// The current time is set first so it serves as the fallback when parsing fails.
			DateTime confDate = DateTime.Now;
			// Without an original document, only the confirmation itself is stored.
			if (originalDocument == null) return;
			try {
				XmlDocument firstDoc = XmlUtil.loadFromBytes(uniDoc.DocContent);
				XmlNodeList confDateNodes = firstDoc.GetElementsByTagName("датаВремяОтправки");
				if (confDateNodes.Count == 0) throw new Exception("Не найдено ни одного тэга датаВремяПолучения!");
				string receiveDateAsStr = confDateNodes[0].InnerText;
				// The "s" format expects the sortable form yyyy-MM-ddTHH:mm:ss.
				confDate = DateTime.ParseExact(receiveDateAsStr, "s", GenericArmEngine.providerDMY);
			} catch (Exception ex) {
				originalDocument.addDocHistoryItem("ERROR", "MAIL", "Не удалось произвести парсинг даты из подтверждения Оператора, будет проставлено по текущей: " + ex.Message, document.Id);
				RennefenLogger.warn("Не удалось произвести парсинг даты из подтверждения Оператора, будет проставлено по текущей: " + ex.Message);
			}
			originalDocument.confirmDate = confDate;
			originalDocument.update();
			originalDocument.addDocHistoryItem("INFO", "MAIL", "Получено подтверждение даты отправки от Оператора: " + confDate.ToString("dd.MM.yyyy HH:mm:ss"), document.Id);
        }
        protected override void init() {
            // base.init runs first so the values set below override it.
            base.init();
            mainDocType = "подтверждениеОператора";
			code = "10_1";
			isServiceMsg = true;
        }
		protected override void updateOriginalDocState() {
            if (originalDocument == null) return;
            string currentDocState = originalDocument.extState;
            if (string.IsNullOrEmpty(currentDocState) || currentDocState == "ERROR") {
                originalDocument.updateDocExtState("CONFIRMED");
            }
        }
        protected override string generateDescriptionForIncoming(UniFormatContainer container) {
            return "Подтверждение оператора";
        }
    }
}
