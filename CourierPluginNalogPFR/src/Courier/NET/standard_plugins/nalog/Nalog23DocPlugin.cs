/*
 * Registers the NALOG document type, reads its documents in code page 866 (DOS Cyrillic), turns
 * description editing on and reports the older NALOG534 type name as an alias.
 */
#region

using System.Collections.Generic;
using System.Text;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog;

#endregion

namespace Courier.NET.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class Nalog23DocPlugin : NalogDocPlugin
    {
        public const string DOCTYPE_NALOG534_OLD = "NALOG534";

        public override Encoding getDocumentEncoding()
        {
            return Encoding.GetEncoding(866);
        }


        protected override void init()
        {
            docType = "NALOG";
            isEditDescApplicable = true;
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string> {DOCTYPE_NALOG534_OLD};
        }
    }
}
