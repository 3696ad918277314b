/*
 * Signs FVBG534 documents with permitted signature flags 0x5 and registers no alias types; the
 * signature set counts as complete when bit 0 or bit 2 is set.
 */
using MelveLin.mns;
using System.Collections.Generic;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    [Courier.NET.engine.CourierDocPlugin]
    public class SignBGDocPlugin534 : SignNalogPlugin534
    {
        override protected void init()
        {
            docType = "FVBG534";
            permittedSignFlags = 0x5; //0101
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>() { };
        }

        public override bool checkSignaturesSet()
        {
            return ((getSignatureFlags() & 0x5) > 0);
        }
    }
}
