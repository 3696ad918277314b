/*
 * Registers the editing plugin for the NALOG534NDFL document type on top of the generic tax XML
 * editor. It contributes no signature data to the HTML view.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	[CourierDocPlugin]
	public class EditNDFL534DocPlugin : EditNalogXmlDocPlugin
	{
        protected override void init()
        {			
            base.init();
			
            docType = "NALOG534NDFL";
        }

		protected override string askAndAppendSignDataToHtml()
		{
			return "";
		}
    }
}
