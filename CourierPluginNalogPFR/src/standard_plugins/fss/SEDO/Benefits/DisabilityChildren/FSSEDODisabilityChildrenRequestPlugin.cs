using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.util;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.DisabilityChildren
{
    /////<summary>
	/// Плагин, формирующий Запрос о возмещении произведенных расходов по обеспечению детей-инвалидов техническими средствами реабилитации ....
	///
	/// В системе дополнительные файлы для этого плагина не формируются.
	///</summary>
	[CourierDocPlugin]
	 public class FSSEDODisabilityChildrenRequestPlugin : FSSEDODocPlugin
	{
		protected override void init()
		{
			base.init();
			// The code must be the same as the one used by the check and import plugins, or
			// documents will not be matched to them.
			code = "ЗаявВозмРасхДетИнв";
		}
	
    }
}
