using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.standard_plugins.nalog534.NoLetter;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.MulticastLetter
{
	/// <summary>
	/// Плагин для обмена с единицей рассылки "письмо".
	/// </summary>
	/// <remarks>2008.08.08</remarks>	
	[CourierDocPlugin]
	public class ExchangeMulticastLetterPlugin : ExchangeNoLetterDocPlugin
	{
		/// <summary>
		/// Инициализация плагина
		/// </summary>
		/// <remarks>2008.08.08</remarks>
		protected override void init()
		{
			base.init();
			// The document type is set after base.init so it replaces whatever the parent plugin
			// assigned.
			docType = DOCTYPE534_IN_OUT;

			code = "05_01";
			exchangeType = "РассылкаГрупповая";
			exchangeTypeCode = "05";
		}

		/// <summary>
		/// Устанавливаем тип и код документа-извещения.
		/// </summary>
		/// <param name="confirmationDoc"></param>
		/// <remarks>2008.08.25</remarks>
		protected override void initConfirmationDoc(CourierDocument confirmationDoc)
		{
			// A receipt notice for a group letter takes code 05_03, the same code the
			// ExchangeNoConfirmation plugin registers with.
			confirmationDoc.setDocType( DOCTYPE534_IN_OUT, "05_03");
		}

		/// <summary>
		/// Проинициализировать контейнер с данными прикладного документа-извещения
		/// </summary>
		/// <param name="container">ссылка на контейнер, информация с котором передается
		/// в прикладное ПО</param>
		/// <remarks>2008.08.05</remarks>
		protected override void initConfirmationContainer(UniFormatContainer container)
		{	
			// These values must match the exchange and transaction codes that
			// ExchangeNoConfirmation sets, so the notice is sent to the application with the same
			// type.
			container.ExchangeType = "РассылкаГрупповая";
			container.ExchangeTypeCode = "05";
			container.TransactionType = "ИзвещениеПисьмоНП";
			container.TransactionTypeCode = "03";
		}
	}
}
