/*
 * Sets up the 2-НДФЛ exchange: init fills the exchange, transaction and document-role names with
 * their codes, and the table that maps each document role to a two-digit code.
 */
using System.Collections.Generic;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
    /// <summary>
    /// Обмен сведениями о доходах физических лиц (2-НДФЛ, NALOG534NDFL, документооборот 08);
    /// наследники - входящие извещения и протоколы по тому же документообороту.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeNDFLDocPlugin : ExchangeIncomingDocPlugin534
    {
        protected override void init()
        {
            // Base settings come first so that the assignments below override them.
            base.init();
            docType = "NALOG534NDFL";
            code = "";

            exchangeType = "СведенияНДФЛ";
            exchangeTypeCode = "08";
            transactionType = "СведенияНДФЛНП";
            transactionTypeCode = "01";
            mainDocType = "сведения";
            mainDocTypeCode = "01";
            mainDocContentType = "xml";
            descriptionFileName = "TR_NDFL.xml";
            descriptionDocType = "описание";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "07";

            // A new dictionary replaces whatever the base set up, so only these seven roles are
            // known. The main and confirmation codes above match their entries here (01 and 07).
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["сведения"] = "01";
            docTypeCodes["описание"] = "02";
            docTypeCodes["доверенность"] = "03";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["протоколПриема2НДФЛ"] = "05";
            docTypeCodes["уведомлениеОбОтказе"] = "06";
            docTypeCodes["извещениеОПолучении"] = "07";
        }
    }
}
