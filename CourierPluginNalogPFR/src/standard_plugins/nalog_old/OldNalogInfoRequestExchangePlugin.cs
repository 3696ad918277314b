/*
 * Outgoing exchange plugin for information requests (ION-REQUEST). It reuses the inherited
 * exchange flow and supplies only the ION tax type and a subject built from the ION prefix and the
 * document's file name.
 */
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog_old;
using System.Security.Cryptography.X509Certificates;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogInfoRequestExchangePlugin : OldNalogExchangePlugin
    {
        protected override void init()
        {
            docType = "ION-REQUEST";
        }

        protected override string getTaxType()
        {
            return ION_X_TAX_TYPE;
        }

        public override string generateMsgSubject()
        {
            return ION_SUBJECT_PREFIX + document.filename;
        }
    }
}
