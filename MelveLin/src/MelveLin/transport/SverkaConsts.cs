namespace MelveLin.transport
{
    /// <summary>
    /// константы для документов по протоколу "Сверка по контрагенту"
    /// </summary>
    public class SverkaConsts
    {
        /// <summary>
        /// префикс для имен файлов
        /// </summary>
        public const string ATT_NAME_PREFIX = "SVERKA";

        /// <summary>
        /// имя обмена "Приглашение на сверку"
        /// </summary>
        public const string EXCH_SVERKA = "СверкаСКонтрагентом";
        /// <summary>
        /// код обмена "Приглашение на сверку" в имени вложения
        /// </summary>
        public const string EXCH_SVERKA_CODE = "51";
        /// <summary>
        /// виды документов, входящих в обмен "Приглашение на сверку"
        /// </summary>
        public const string DOCTYPE_SVERKA_INVITE = "приглашение";
        /// <summary>
        /// Each document code is a two-digit string, written as it stands into the attachment file
        /// name, so its leading zero has to stay.
        /// </summary>
        public const string DOCTYPE_SVERKA_INVITE_CODE = "01";
        public const string DOCTYPE_SVERKA_DESCRIPTION = "описание";
        public const string DOCTYPE_SVERKA_DESCRIPTION_CODE = "02";
        public const string DOCTYPE_SVERKA_ATTACHEMENT = "приложение";
        public const string DOCTYPE_SVERKA_ATTACHEMENT_CODE = "03";
        /// <summary>
        /// The long names are kept in camel case because they are compared and looked up as whole
        /// strings. They are not display text.
        /// </summary>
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
        public const string DOCTYPE_SVERKA_VYPISKA = "выписка";
        public const string DOCTYPE_SVERKA_VYPISKA_CODE = "09";
        //виды транзакций, входящих в обмен "Приглашение на сверку"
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
        /// имя обмена "Ошибка обработки пакета"
        /// </summary>
        public const string EXCH_ERROR = "ОшибкаОбработкиПакета";
        /// <summary>
        /// The error exchange uses its own code "07". The reference file keys on exchange,
        /// transaction and document codes together, so this cannot clash with document or
        /// transaction code "07" of the reconciliation exchange.
        /// </summary>
        public const string EXCH_ERROR_CODE = "07";
        /// <summary>
        /// виды документов, входящих в транзакцию "Сообщение об ошибке" (типа Сообщение )
        /// </summary>
        public const string TRANS_ERROR_SOOBSHENIE_OB_OSHIBKE = "СообщениеОбОшибке";
        /// <summary>
        /// Both the error transaction and its first document use "01". The two values sit in
        /// different positions of the file name and the reference key, so they are told apart by
        /// position.
        /// </summary>
        public const string TRANS_ERROR_SOOBSHENIE_OB_OSHIBKE_CODE = "01";
        /// <summary>
        /// This differs from the transaction name only by its lowercase first letter, so any
        /// comparison against it must stay case-sensitive.
        /// </summary>
        public const string DOCTYPE_ERROR_OPISANIE_OSHIBKI = "сообщениеОбОшибке";
        public const string DOCTYPE_ERROR_OPISANIE_OSHIBKI_CODE = "01";
        public const string DOCTYPE_ERROR_OPISANIE_OSHIB_PAKETA = "описаниеОшибочногоПакета";
        public const string DOCTYPE_ERROR_OPISANIE_OSHIB_PAKETA_CODE = "02";

        // Типы отправителей 

        /// <summary>
        /// Участник сверки
        /// </summary>
        public const string ABN_TYPE_US = "УчастникСверки";
        /// <summary>
        /// спецоператор
        /// </summary>
        public const string ABN_TYPE_SOS = "Спецоператор";



    }
}
