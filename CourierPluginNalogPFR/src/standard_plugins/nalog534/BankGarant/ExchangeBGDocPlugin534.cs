/*
 * Sets up the exchange of a notice about issuing a bank guarantee (document flow 11) by overriding
 * init only. It assigns the document type, the exchange and transaction codes, the main document,
 * the description file name and the table of document-type codes used by the incoming-exchange
 * base class.
 */
using System.Collections.Generic;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    /// <summary>
    /// Обмен уведомлением о выдаче банковской гарантии (FVBG534, документооборот 11 "Уведомление");
    /// наследники - входящие ответы НО по тому же документообороту.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeBGDocPlugin534 : ExchangeIncomingDocPlugin534
    {
        protected override void init()
        {
            // The base defaults are set first so that every assignment below overrides them.
            base.init();
            docType = "FVBG534";
            code = "";

            exchangeType = "Уведомление";
            exchangeTypeCode = "11";
            transactionType = "УведомлениеНП";
            transactionTypeCode = "01";
            mainDocType = "уведомление";
            mainDocTypeCode = "01";
            mainDocContentType = "xml";
            descriptionFileName = "TR_UVBG.xml";
            descriptionDocType = "описание";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";

            // A new dictionary replaces any table set by the base class. mainDocTypeCode and
            // confirmationDocTypeCode repeat the entries for уведомление (01) and
            // извещениеОПолучении (06), so a change to one must be made in both places.
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["уведомление"] = "01";
            docTypeCodes["описание"] = "02";
            docTypeCodes["доверенность"] = "03";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["квитанцияОПриеме"] = "05";
            docTypeCodes["извещениеОПолучении"] = "06";
            docTypeCodes["уведомлениеОбОтказе"] = "07";
        }
    }
}
