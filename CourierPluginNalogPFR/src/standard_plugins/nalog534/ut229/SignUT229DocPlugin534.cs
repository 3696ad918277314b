/*
 * Signs UT229 documents through the NP letter signing plugin, with no alias types and a required
 * sign rights value of 3.
 */
using System.Collections.Generic;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    [CourierDocPlugin]
    public class SignUT229DocPlugin534 : SignNpLetterPlugin
    {

        override protected void init()
        {
            docType = "UT229";
        }


        public override List<string> getPluginAliasTypes()
        {
            //нет алиасов
            return new List<string>();
        }

        override protected int getRequiredSignRights()
        {
            return 3;
        }



    }
}
