/*
 * Registers the inherited outgoing exchange plugin for the NALOGALCO document type. init does not
 * call base.init, so setting docType is all it does.
 */
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog_old;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogAlcoExchangePlugin : OldNalogExchangePlugin
    {
        protected override void init()
        {
            docType = "NALOGALCO";
        }
    }
}
