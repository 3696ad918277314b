/*
 * Declares the plugins for incoming purchase and sales books. Both share SverkaKnigaDocPlugin's
 * behaviour and differ in three things: the parser, the XML header names read for the
 * counterparty, and which side of the deal is the local participant. In the purchase book the
 * seller is the counterparty and the buyer is local; the sales book is the reverse. Both turn off
 * editing and format checking.
 */
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.standard_plugins;
using CourierPluginSverka.util;

namespace CourierPluginSverka.plugins
{
    //05.10.15 - делаем какой документ для книги покупок
    [CourierDocPlugin]  //приходящий книги покупок
    public class SverkaKnigaPokupokPlugin : SverkaKnigaDocPlugin
    {
        protected override void init()
        {
            docType = SVERKA_DOC_TYPE;
            code = SVERKA_KNIGA_POKUPOK_CODE;
            // The counterparty fields are the seller's, because the local participant is the buyer
            // here.
            innContragentHeader = "ИННПрод";
            kppContragentHeader = "КПППрод";
            nameContragentHeader = "НаимПрод";
            isEditApplicable = false;
            isFormatCheckApplicable = false;
        }

        protected override KnigaSaxParser getParser()
        {
            return new KnigaPokupokSaxParser();
        }

        /// <summary>
        /// The vendor is looked up among counterparties and the buyer among local participants,
        /// matching the buyer role returned below.
        /// </summary>
        protected override AbonentInfo findVendor(string inn, string kpp)
        {
            return findContragent(inn, kpp);
        }

        protected override AbonentInfo findBuyer(string inn, string kpp)
        {
            return findLocalParticipant(inn, kpp);
        }

        protected override string getLocalParticipantRole()
        {
            return "Покупатель";
        }
    }

    //05.10.15 - делаем какой документ для книги продаж
    [CourierDocPlugin]  //приходящий книги продаж
    public class SverkaKnigaProdazhPlugin : SverkaKnigaDocPlugin
    {
        protected override void init()
        {
            docType = SVERKA_DOC_TYPE;
            code = SVERKA_KNIGA_PRODAZH_CODE;
            // Mirror of the purchase book: the counterparty fields are the buyer's.
            innContragentHeader = "ИННПокуп";
            kppContragentHeader = "КПППокуп";
            nameContragentHeader = "НаимПокуп";
            isEditApplicable = false;
            isFormatCheckApplicable = false;
        }

        protected override KnigaSaxParser getParser()
        {
            return new KnigaProdazhSaxParser();
        }

        /// <summary>
        /// Here the local participant is the vendor and the counterparty is the buyer, matching the
        /// seller role returned below.
        /// </summary>
        protected override AbonentInfo findVendor(string inn, string kpp)
        {
            return findLocalParticipant(inn, kpp);
        }

        protected override AbonentInfo findBuyer(string inn, string kpp)
        {
            return findContragent(inn, kpp);
        }

        protected override string getLocalParticipantRole()
        {
            return "Продавец";
        }
    }
}
