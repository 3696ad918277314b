using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo
{
	/// <summary>
	/// Базовый класс плагина ЗПЭД - общие для всех документов функции
	/// </summary>
	[CourierDocPlugin]
	public class PfrEDOZPEDDocPlugin : PfrEDODocPlugin
	{
		protected override void init()
		{
			base.init();
			code = DOCCODE_SVEDENIA;
			version = "ЗПЭД";
			// Editing, description editing and format checking are all turned off for ЗПЭД
			// documents.
			isEditApplicable = isEditDescApplicable = isFormatCheckApplicable = false;
		}
		
		protected override bool isAttachAvailable()
		{
			// ЗПЭД documents can never have attachments added.
			return false;
		}
    }	
}
