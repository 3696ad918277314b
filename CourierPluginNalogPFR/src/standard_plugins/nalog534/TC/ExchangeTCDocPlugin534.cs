/*
 * Sets up the customs-union application exchange. init fills the exchange, transaction and
 * document-role names with codes, plus the role-to-code table. isNewTCFormat tells callers whether
 * the TC/NewFormatDate switch has passed.
 */
using System;
using System.Collections.Generic;
using Courier.NET.engine;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    /// <summary>
    /// Обмен заявлением о ввозе товаров и уплате косвенных налогов (Таможенный союз, TCZAYAV534,
    /// документооборот 09); наследники - входящие ответы НО по тому же документообороту.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeTCDocPlugin534 : ExchangeIncomingDocPlugin534
    {
        public const string TC_DOCTYPE = "TCZAYAV534";

        protected override void init()
        {
            // Base settings come first so that the assignments below override them.
            base.init();
            docType = TC_DOCTYPE;
            code = "";

            exchangeType = "ЗаявлениеТС";
            exchangeTypeCode = "09";
            transactionType = "ЗаявлениеНП";
            transactionTypeCode = "01";
            mainDocType = "заявление";
            mainDocTypeCode = "01";
            mainDocContentType = "xml";
            descriptionFileName = "TR_ZAYAVTS.xml";
            descriptionDocType = "описание";
            confirmationDocType = "извещениеОПолучении";
            // Here the receipt notice is coded 08, not 07 as in the 2-НДФЛ flow, matching its
            // entry in the table below.
            confirmationDocTypeCode = "08";

            // A new dictionary, so only these eleven roles are known; the codes run from 01 to 11
            // without gaps.
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["заявление"] = "01";
            docTypeCodes["описание"] = "02";
            docTypeCodes["доверенность"] = "03";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["квитанцияОПриеме"] = "05";
            docTypeCodes["уведомлениеОбОтказе"] = "06";
            docTypeCodes["сообщениеОПроверке"] = "07";
            docTypeCodes["извещениеОПолучении"] = "08";
            docTypeCodes["сообщениеОНесоответствиях"] = "09";
            docTypeCodes["сообщениеОбОтзывеЗаявления"] = "10";
            docTypeCodes["приложение"] = "11";
        }

        /// <summary>
        /// Новый формат обмена по ТС действует с даты настройки TC/NewFormatDate
        /// </summary>
        public static bool isNewTCFormat()
        {
            DateTime d = CourierEngine.Instance.getDateSetting("TC", "NewFormatDate", new DateTime(2014, 11, 6));
            // The comparison uses the current moment, time included, so the new format applies
            // only strictly after the stored value. This differs from getDate503, which compares
            // today's date with <=.
            return d.CompareTo(DateTime.Now) < 0;
        }
    }
}
