/*
 * Holds string codes for SEDO exchange: interaction types, message types, document type names and
 * state names. Every value is a string, so constants from different groups, such as
 * INTERACTION_TYPE_1 and MSG_TYPE_SUBSCRIBE, are equal strings the compiler cannot tell apart.
 */
namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
    /// <summary>
    /// Members are const, so their values are copied into calling code at compile time; changing
    /// one requires rebuilding every assembly that uses it.
    /// </summary>
    public static class FSSEDOConsts
    {
        public const string INTERACTION_TYPE_1 = "1";
        public const string INTERACTION_TYPE_2 = "2";
        public const string INTERACTION_TYPE_3 = "3";

        /// <summary>
        /// Message codes are decimal text. Each value is unique, but the ranges have gaps (1-16,
        /// 86-88, 100-122, 200-208, 303-321, 1000-1002), and string order is not numeric: "1000"
        /// sorts before "110".
        /// </summary>
        public const string MSG_TYPE_SUBSCRIBE = "1";
        public const string MSG_TYPE_UNSUBSCRIBE = "2";
        public const string MSG_TYPE_SUBSCRIBE_WORKER_ELN_MO = "3";
        public const string MSG_TYPE_UNSUBSCRIBE_WORKER_ELN_MO = "4";
        public const string MSG_TYPE_ELN_STATE_CHANGE_MO = "5";
        public const string MSG_TYPE_READ_CONFIRMATION = "6";
        public const string MSG_TYPE_SUBSCRIBE_EMPLOYER_ELN_MO = "7";
        public const string MSG_TYPE_UNSUBSCRIBE_EMPLOYER_ELN_MO = "8";
        public const string MSG_TYPE_SUBSCRIBE_RESULT_ABONENT = "9";
        public const string MSG_TYPE_IZV_PVSO = "10";
        public const string MSG_TYPE_CONFIRMATION_RESULT = "11";
        public const string MSG_TYPE_SUBSCRIBE_RESULT_INSURER = "12";
        public const string MSG_TYPE_SUBSCRIBE_RESULT_INSURANT = "13";
        public const string MSG_TYPE_ERROR = "14";
        public const string MSG_TYPE_OKVED_REQUEST = "15";
        public const string MSG_TYPE_OKVED_REQUEST_RESULT = "16";
        public const string MSG_TYPE_BENEFITS_INSURED_PERSON_INFO = "86";
        public const string MSG_TYPE_BENEFITS_INSURED_PERSON_INFO_RESULT = "87";
        public const string MSG_TYPE_BENEFITS_INCONSISTENCY_INSURED_PERSON_INFO = "88";
        public const string MSG_TYPE_BENEFITS_CHECK_REQUEST = "100";
        public const string MSG_TYPE_BENEFITS_CHECK_ANSWER = "101";
        public const string MSG_TYPE_BENEFITS_CHECK_ANSWER_RESULT = "105";
        public const string MSG_TYPE_BENEFITS_PAYMENT_STATUS_NOTICE = "110";
        /// <summary>
        /// The 10x-11x benefit codes are not in numeric order here; 104 and 106 follow 110.
        /// </summary>
        public const string MSG_TYPE_BENEFITS_NOTICE_TERMINATION_REQUEST = "104";
        public const string MSG_TYPE_BENEFITS_NOTICE_TERMINATION_RESULT = "106";
        public const string MSG_TYPE_BENEFITS_EVENT_LIFE_REQUEST = "109";
        public const string MSG_TYPE_BENEFITS_ELN_CHANGE_NOTICE = "111";
        public const string MSG_TYPE_BENEFITS_EVENT_LIFE_RESULT = "112";
        public const string MSG_TYPE_BENEFITS_DISABILITY_CHILDREN_REQUEST = "120";
        public const string MSG_TYPE_BENEFITS_DISABILITY_CHILDREN_RESULT = "121";
        public const string MSG_TYPE_BENEFITS_DISABILITY_CHILDREN_REJECT = "122";
        /// <summary>
        /// 320 and 321 sit with the benefit codes, although numerically they fall above the 303-319
        /// group below.
        /// </summary>
        public const string MSG_TYPE_BENEFITS_INSURED_PERSON_SALARY_REQUEST = "320";
        public const string MSG_TYPE_BENEFITS_INSURED_PERSON_SALARY_RESULT = "321";
        /// <summary>
        /// The claim, response and notification codes within each group are spread out: 303, 313,
        /// 315 for KP and 308, 314, 316 for VP.
        /// </summary>
        public const string MSG_TYPE_DOHOD_KP_CLAIM = "303";
        public const string MSG_TYPE_DOHOD_KP_RESPONSE = "313";
        public const string MSG_TYPE_DOHOD_KP_NOTIFICATION = "315";
        public const string MSG_TYPE_DOHOD_VP_CLAIM = "308";
        public const string MSG_TYPE_DOHOD_VP_RESPONSE = "314";
        public const string MSG_TYPE_DOHOD_VP_NOTIFICATION = "316";
        public const string MSG_TYPE_DOHOD_INQUERY_REQUEST = "317";
        public const string MSG_TYPE_DOHOD_INQUERY_RESULT = "318";
        public const string MSG_TYPE_DOHOD_INQUERY_INFO = "319";
        /// <summary>
        /// Each result code is its request code plus 6: 200 gives 206, 201 gives 207, 202 gives
        /// 208.
        /// </summary>
        public const string MSG_TYPE_DOVER = "200";
        public const string MSG_TYPE_DOVER_REVOKE = "201";
        public const string MSG_TYPE_DOVERLIST_REQUEST = "202";
        public const string MSG_TYPE_DOVER_RESULT = "206";
        public const string MSG_TYPE_DOVER_REVOKE_RESULT = "207";
        public const string MSG_TYPE_DOVERLIST_RESULT = "208";
        public const string MSG_TYPE_LETTER_CLIENT_TO_FSS = "1000";
        public const string MSG_TYPE_LETTER_FSS_TO_CLIENT = "1001";
        public const string MSG_TYPE_LETTER_CLIENT_TO_FSS_IZV = "1002";

        /// <summary>
        /// When compared with == or string.Equals, these names match only identical text, including
        /// case.
        /// </summary>
        public const string DOC_TYPE_DOVER = "МЧД";
        public const string DOC_TYPE_DOVERLIST_REQUEST = "ЗапросМЧД";
        public const string DOC_TYPE_DOVER_REVOKE = "МЧДОтзыв";
        public const string DOC_TYPE_CLIENT_LETTER = "Обращение";

        /// <summary>
        /// REGISTERED, REJECTED, CANCELED and CONFIRMED equal member names of enumOKVEDStatus;
        /// REVOKED and ERROR have no member there, and that enum's SEND has no constant here.
        /// </summary>
        public const string STATE_REGISTERED = "REGISTERED";
        public const string STATE_REJECTED = "REJECTED";
        public const string STATE_CANCELED = "CANCELED";
        public const string STATE_CONFIRMED = "CONFIRMED";
        public const string STATE_REVOKED = "REVOKED";
        public const string STATE_ERROR = "ERROR";

    }
}
