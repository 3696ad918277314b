/*
 * Exchange, transaction and document type names, each paired with its two-digit code, plus the
 * attachment name prefix and the two participant type names.
 */
namespace CourierPluginSverka.util
{
	public class SverkaConsts
	{
        /// <summary>
        /// Returned by SverkaFilenameParser.getPrefix.
        /// </summary>
        public const string ATT_NAME_PREFIX = "SVERKA";

        public const string EXCH_SVERKA = "СверкаСКонтрагентом";
		/// <summary>
		/// Codes are unique only within their group: transaction and document codes restart at "01"
		/// under each exchange, including the error exchange.
		/// </summary>
		public const string EXCH_SVERKA_CODE = "51";
		public const string DOCTYPE_SVERKA_INVITE = "приглашение";
		public const string DOCTYPE_SVERKA_INVITE_CODE = "01";
		public const string DOCTYPE_SVERKA_DESCRIPTION = "описание";
		public const string DOCTYPE_SVERKA_DESCRIPTION_CODE = "02";
		public const string DOCTYPE_SVERKA_ATTACHEMENT = "приложение";
		public const string DOCTYPE_SVERKA_ATTACHEMENT_CODE = "03";
		public const string DOCTYPE_SVERKA_PDO = "подтверждениеДатыОтправки";
		public const string DOCTYPE_SVERKA_PDO_CODE = "04";
		public const string DOCTYPE_SVERKA_UVED_POSITIVE = "уведомлениеОСогласии";
		public const string DOCTYPE_SVERKA_UVED_POSITIVE_CODE = "05";
		public const string DOCTYPE_SVERKA_UVED_NEGATIVE = "уведомлениеОбОтказе";
		public const string DOCTYPE_SVERKA_UVED_NEGATIVE_CODE = "06";
		public const string DOCTYPE_SVERKA_IZV = "извещениеОПолучении";
		public const string DOCTYPE_SVERKA_IZV_CODE = "07";
		public const string DOCTYPE_SVERKA_RESULT = "результатСверки";
		public const string DOCTYPE_SVERKA_RESULT_CODE = "08";
        /// <summary>
        /// Document type codes run from "01" to "09" for the sverka exchange.
        /// </summary>
        public const string DOCTYPE_SVERKA_VYPISKA = "выписка";
        public const string DOCTYPE_SVERKA_VYPISKA_CODE = "09";
		public const string TRANS_SVERKA_INVITE = "ПриглашениеИС";
		public const string TRANS_SVERKA_INVITE_CODE = "01";
		public const string TRANS_SVERKA_INVITE_CONFIRM_SOS = "ПодтверждениеПриглашениеСОС";
		public const string TRANS_SVERKA_INVITE_CONFIRM_SOS_CODE = "02";
		public const string TRANS_SVERKA_IZV_INVITE_US = "ИзвещениеПриглашениеУС";
		public const string TRANS_SVERKA_IZV_INVITE_US_CODE = "03";
		public const string TRANS_SVERKA_INVITE_RESPONSE = "РезультатПриемаПриглашениеУС";
		public const string TRANS_SVERKA_INVITE_RESPONSE_CODE = "04";
		public const string TRANS_SVERKA_INVITE_PROCESS_RESULT = "РезультатОбработкиПриглашениеУС";
		public const string TRANS_SVERKA_INVITE_PROCESS_RESULT_CODE = "05";
		public const string TRANS_SVERKA_RESULT = "РезультатСверкиИС";
		public const string TRANS_SVERKA_RESULT_CODE = "06";
		/// <summary>
		/// The error exchange has its own code, "07", with its transaction and document codes
		/// restarting at "01".
		/// </summary>
		public const string EXCH_ERROR = "ОшибкаОбработкиПакета";
		public const string EXCH_ERROR_CODE = "07";
		public const string TRANS_ERROR_SOOBSHENIE_OB_OSHIBKE = "СообщениеОбОшибке";
		public const string TRANS_ERROR_SOOBSHENIE_OB_OSHIBKE_CODE = "01";
		public const string DOCTYPE_ERROR_OPISANIE_OSHIBKI = "сообщениеОбОшибке";
		public const string DOCTYPE_ERROR_OPISANIE_OSHIBKI_CODE = "01";
		public const string DOCTYPE_ERROR_OPISANIE_OSHIB_PAKETA = "описаниеОшибочногоПакета";
		public const string DOCTYPE_ERROR_OPISANIE_OSHIB_PAKETA_CODE = "02";

		/// <summary>
		/// Participant type names: one for a sverka participant and one for the special operator.
		/// </summary>
		public const string ABN_TYPE_US = "УчастникСверки";
		public const string ABN_TYPE_SOS = "Спецоператор";
	}
}
