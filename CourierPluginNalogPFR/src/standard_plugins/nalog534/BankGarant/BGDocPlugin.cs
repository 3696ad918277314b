/*
 * Registers a document plugin for the FVBG534 type that keeps all behaviour of the basic FNS
 * document plugin and changes only the type it answers for.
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
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    [CourierDocPlugin]
    public class BGDocPlugin : standard_plugins.nalog.BasicFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            // Set after base.init() so this value replaces the one the base sets.
            this.docType = "FVBG534";
        }
    }
}
