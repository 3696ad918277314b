/*
 * Creates UT229 documents on top of the FNS creation plugin, and adds a warrant document through
 * an import plugin bound to the current document and its multi-document context.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using MelveLin.GUI;
using MelveLin.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
	[CourierDocPlugin]
	public class CreateUT229DocPlugin : CreateFNSDocPlugin {
		
		protected override void init() {
			base.init();
			this.docType = "UT229";
		}
		
		public override void addWarrantIfNeed(string TaxCode1, string TaxCode2) {
			ImportUT229Plugin534 importReceiptPlugin = new ImportUT229Plugin534();
			importReceiptPlugin.setDocument(document);
			importReceiptPlugin.multiDocContext = this.multiDocContext;	
			
			// An already chosen SelectedDoveritel is reused directly. Otherwise the shared static
			// helper may pick one, and it is stored so later calls skip the selection.
			if(SelectedDoveritel != null) {
				importReceiptPlugin.addWarrantDocument(SelectedDoveritel, TaxCode1, TaxCode2);
			} else {
				CourierAbonent doverit = CreateFNSDocPlugin.addWarrantIfNeed(document, true, TaxCode1, TaxCode2, importReceiptPlugin);
				if(doverit != null) SelectedDoveritel = doverit;
			}
		}
		
		public CreateUT229DocPlugin()
		{
		}
	}
}
