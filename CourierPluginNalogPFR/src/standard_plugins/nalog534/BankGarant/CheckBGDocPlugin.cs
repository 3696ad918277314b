/*
 * Registers a check plugin for FVBG534 documents that is never offered as a default, because it
 * returns no alias types.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;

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
    public class CheckBGDocPlugin : CheckNalogXmlDocPlugin
    {
        protected override void init()
        {
            // base.init() is not called here, so this override sets only docType.
            this.docType = "FVBG534";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>(); // не работаем как плагин по умолчанию
        }
    }
}
