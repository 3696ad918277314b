/*
 * Signing for UCHASTNIK documents reuses the 534 signing plugin. It declares no alias types and
 * reports 3 as the required sign-rights value.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using MelveLin.util;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.transport;

using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.uchastnik
{
    public class SignUchDocPlugin : SignNalogPlugin534
    {
        protected override void init()
        {
            docType = "UCHASTNIK";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>();
        }

        protected override int getRequiredSignRights()
        {
            return 3;
        }
    }
}
