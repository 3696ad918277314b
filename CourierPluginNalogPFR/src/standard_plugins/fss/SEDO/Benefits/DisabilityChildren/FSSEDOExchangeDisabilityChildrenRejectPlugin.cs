using System;
using System.Xml;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.DisabilityChildren
{
    /////<summary>
	/// Плагин, обрабатывающий Запрос о представлении заявления о продлении выплаты пособия.
	///
	/// Примечание: под входящими документами подразумеваются ответы-отчеты, получаемые по ТКС из ФССЭДО
	///</summary>
	[CourierDocPlugin]
    public class FSSEDOExchangeDisabilityChildrenRejectPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
	    {
			base.init();
			code = "122"; // код входящего документа - Результат регистрации заявления ...
            originalDocNeeded = true;
		}
	
		//получить XML с данными из контейнера, расшифровав его
		protected override void processMessageXml(XmlDocument xmlBody)
        {
            // The base handling runs first; this method adds the rejection on top of it and does
            // not call update itself.
            base.processMessageXml(xmlBody);
	        originalDocument.addDocHistoryItem("WARN", "MAIL", "Получен ОТКАЗ", document.Id);
		
            // The state priority keeps a rejection from overwriting a state that ranks higher.
            originalDocument.updateExtStateByPriority("REJECTED", getStatePriority, true);
	        originalDocument.confirmDate = System.DateTime.Now;
		}
	}

}
