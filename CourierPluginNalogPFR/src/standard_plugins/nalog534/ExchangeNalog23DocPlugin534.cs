/*
 * Outgoing declaration plugin. base.init runs first and the values assigned after it override the
 * base ones. These set the document type, the ДекларацияНП transaction, the декларация main
 * document and the plain866 content type.
 */
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;
using System.Windows.Forms;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.engine;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Плагин создания документов "Декларация/Записка".
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeNalog23DocPlugin534 : ExchangeDocPlugin534Base
    {
        protected override void init()
        {
            base.init();

            docType = "NALOG534"; // не Courier-тип, как напоминание
            transactionType = "ДекларацияНП";
            mainDocType = "декларация";
            mainDocContentType = "plain866";
        }
    }
}
