/*
 * Registers the document check for EGRUL, also answering for the EGRIP alias, and accepts every
 * document: both check overloads return true without reading the document or its content.
 */
using System.Collections.Generic;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.egrul
{
    [CourierDocPlugin]
    public class CheckEGRULDocPlugin : DefaultCheckDocPlugin
    {
        protected override void init()
        {
            docType = "EGRUL";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>() {"EGRIP"};
        }

        public override bool check()
        {
            //не делаем автоматическую проверку
            return true;
        }

        public override bool check(byte[] content)
        {
            //не делаем автоматическую проверку
            return true;
        }

    }
}
