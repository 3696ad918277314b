/*
 * Configures the notice of receipt for the document exchange: exchange type 10 with transaction
 * 04, so code becomes "10_04", and main document type извещениеОПолучении with code 07.
 */
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;
using MelveLin.mns.Format534;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.engine;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
	/// <summary>
	/// Извещение о приеме квитанции/уведомления об отказе
	/// </summary>
	[Courier.NET.engine.CourierDocPluginAttribute()]
	public class ExchangeFZ229DocNOCnfrm534 : ExchangeFZ229DocPlugin534
	{
		protected override void init()
		{
			base.init();
			docType = DOCTYPE534_IN_OUT;
			exchangeTypeCode = "10";
			transactionType = "ИзвещениеДокументНП";
			transactionTypeCode = "04";
			code = exchangeTypeCode + "_" + transactionTypeCode;
			mainDocType = "извещениеОПолучении";
			mainDocTypeCode = "07";
		}
	}
}
