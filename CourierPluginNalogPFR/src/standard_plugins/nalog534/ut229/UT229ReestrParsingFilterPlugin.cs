/*
 * Narrows the UT229 filter to registry files. A name without its extension is suitable only when
 * it starts with an entry of the NORRPrefixes setting followed by an underscore. The default list
 * holds KO_RR registry prefixes; it is loaded once and shared.
 */
using MelveLin.engine;
using Courier.NET.engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    public class UT229ReestrParsingFilterPlugin : UT229ParsingFilterPlugin
    {
        private static List<string> ReestrPrefixes;

        public override string getFileDialogTitle()
        {
            return "Выберите файл Реестров:";
        }

        public override bool isContentSuitable()
        {
            // Unlike the base filter, this name is not upper-cased before it is matched against
            // the upper-cased list.
            string filename = System.IO.Path.GetFileNameWithoutExtension(fullPath);

            return isInReestrPrefixes(filename);
        }


        public static bool isInReestrPrefixes(string upfile)
        {
            if (ReestrPrefixes == null)
            {
                ReestrPrefixes = CourierEngine.Instance.getSetting("NOFormat", "NORRPrefixes", "KO_RRTDNDS,KO_RRTRDNDS,KO_RRZDNNDS,KO_RRTRINNDS,KO_RRAVNNDS,KO_RRMORNDS,KO_RRGDTRNDS,KO_RRDPRNDS,KO_RRPRVZNDS,KO_RRNFTSNDS,KO_RRNEFTNDS,KO_RRGAZNDS,KO_RRGDPRVZNDS,KO_RRAVPRVZNDS").ToUpper().Split(",; ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            foreach (string s in ReestrPrefixes)
            {
                // Example: KO_RRTDNDS_... matches the default entry KO_RRTDNDS, while
                // KO_RRTDNDSX_... does not.
                if (upfile.StartsWith(s+"_")) return true;
            }
            return false;
        }
    }
}
