/*
 * Incoming broadcast-letter plugin with code 04_01, reusing the no-letter exchange plugin with its
 * own exchange type, main document type 01 and no confirmation.
 */
using System.Windows.Forms;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.transport;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BroadcastLetter
{
    [CourierDocPlugin]
    public class ExchangeBroadcastLetterPlugin : standard_plugins.nalog534.NoLetter.ExchangeNoLetterDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            // The code joins exchangeTypeCode 04 and mainDocTypeCode 01.
            code = "04_01";
            exchangeType = "Рассылка";
            exchangeTypeCode = "04";
            isConfirmationNeeded = false;
            mainDocType = "рассылка";
            mainDocTypeCode = "01";
        }
    }
}
