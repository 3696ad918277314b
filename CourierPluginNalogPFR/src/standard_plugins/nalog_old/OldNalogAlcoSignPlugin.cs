/*
 * Registers the inherited signing plugin for the NALOGALCO document type. init does not call
 * base.init; it only sets docType.
 */
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog_old;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogAlcoSignPlugin : OldNalog23SignPlugin
    {
        protected override void init()
        {
            docType = "NALOGALCO";
        }
    }
}
