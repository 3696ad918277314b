/*
 * Document plugin for УточнениеПлатежей requests. init sets the type, allows editing the document
 * but not its description, and turns format checking off, without calling base.init.
 */
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.utochplat
{
	/// <summary>
	/// Summary description for PfrZaprosDocPlugin.
	/// </summary>	
	[CourierDocPlugin]
	public class PfrZaprosDocPlugin : DefaultDocumentPlugin
	{
        protected override void init()
        {
            docType = "УточнениеПлатежей";
            isEditApplicable = true;
            isEditDescApplicable = false;
            isFormatCheckApplicable = false;
        }
	}
}
