/*
 * Signing plugin for TCZAYAV534 documents. It has no alias types, and the sign rights it requires
 * depend on the document version.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using Courier.NET.engine;
    using System;
    using System.Collections.Generic;

    [CourierDocPlugin]
    public class SignTCDocPlugin534 : SignNalogPlugin534
    {
        protected override void init()
        {
            base.docType = "TCZAYAV534";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>();
        }

        protected override int getRequiredSignRights()
        {
            // Versions that sort at or below "5.06" require 3, and later ones require 1. For
            // example, "5.05" gives 3 and "5.07" gives 1.
            return ((base.document.version.CompareTo("5.06") <= 0) ? 3 : 1);
        }
    }
}
