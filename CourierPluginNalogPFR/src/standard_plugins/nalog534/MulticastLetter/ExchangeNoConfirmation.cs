using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.MulticastLetter {
	/// <summary>
	/// Плагин для извещения о получении группового письма, не требующего подтверждения.
	/// </summary>
	/// <remarks>2008.09.02</remarks>
	[CourierDocPlugin]
	public class ExchangeNoConfirmation : ExchangeMulticastLetterPlugin {
		/// <summary>
		/// Инициализация плагина
		/// </summary>
		/// <remarks>2008.09.02</remarks>
		protected override void init() {
			base.init();
			docType = DOCTYPE534_IN_OUT;

			code = "05_03";
			exchangeType = "РассылкаГрупповая";
			exchangeTypeCode = "05";
			transactionType = "ИзвещениеПисьмоНП";
			transactionTypeCode = "03";
			mainDocType = "извещениеОПолучении";
			mainDocTypeCode = "05";
			// The notice is processed without needing the letter it confirms.
			originalDocNeeded = false;
		}
	} // class
} // namespace
