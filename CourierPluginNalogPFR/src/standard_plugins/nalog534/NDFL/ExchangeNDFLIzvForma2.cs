/*
 * Handles the 2-НДФЛ notice of receipt. init sets it up as a service message of type
 * извещениеОПолучении that needs no confirmation and is validated against IZ_ON_XSD, and
 * updateOriginalDocState updates the document it answers.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;
using System.Xml.Serialization;
using MelveLin.transport;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.TC;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	/// <summary>
	/// Форма извещения о принятии 2-НДФЛ
	/// </summary>
	[CourierDocPlugin]
	public class ExchangeNDFLIzvForma2 : ExchangeNDFLDocPlugin
	{
		protected override void init() 
		{
			base.init();
			docType = ExchangeNDFLDocPlugin.DOCTYPE534_IN_OUT;
			code = "08_02";
			transactionType = "ИзвещениеФорма2НДФЛНО";
			transactionTypeCode = "02";
			mainDocType = "извещениеОПолучении";
			mainDocTypeCode = "07";
			isServiceMsg = true;
			isConfirmationNeeded = false;
			
			mainIncomingDocXsdFileName = IZ_ON_XSD;
		}
		
		protected override void updateOriginalDocState()
		{
			// Only an empty or CONFIRMED external state becomes DELIVERED, so a later state is not
			// overwritten; the history entry linking this document's Id is added in every case.
			if (string.IsNullOrEmpty(originalDocument.extState) || originalDocument.extState == "CONFIRMED")
			{
				originalDocument.updateDocExtState("DELIVERED");
			}
			originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ получен НО", document.Id);
		}
		
	}
}
