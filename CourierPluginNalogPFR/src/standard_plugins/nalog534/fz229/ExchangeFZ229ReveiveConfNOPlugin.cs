/*
 * Receives the tax authority's notice that it got a receipt or rejection (code 10_06). It is a
 * service message that needs no confirmation and is checked against IZ_ON_XSD.
 */
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
	/// <summary>
	/// Прием извещения о получении НО результата приема требования (квитанции/отказа)
	/// </summary>
	[Courier.NET.engine.CourierDocPluginAttribute()]
	public class ExchangeFZ229ReveiveConfNOPlugin : ExchangeFZ229DocPlugin534
	{
		protected override void init()
		{
			base.init();
			docType = DOCTYPE534_IN_OUT;
			code = "10_06";
			mainDocType = "извещениеОПолучении";
			isServiceMsg = true;
			isConfirmationNeeded = false;
			mainIncomingDocXsdFileName = IZ_ON_XSD;
		}

		protected override void updateOriginalDocState()
		{
			// A history note is added only when an original document exists and the main
			// document's type code is 08; otherwise nothing changes.
			if (originalDocument == null) return;
			if (mainUniDocument.DocTypeCode == "08")
			{
				originalDocument.addDocHistoryItem("INFO", "MAIL", "Результат приема требования (квитанция/отказ) доставлены в НО (извещение о получении)", document.Id);
			}
		}
	}
}
