/*
 * Decides which XML files may be imported as UT229 documents. The constructor reads extra banned
 * prefixes from the NOFormat ExtraNBOPrefixes setting. parse reads a shallow header for .xml names
 * and fills the ИНН and КПП columns. isContentSuitable accepts or rejects each file by name
 * prefix, and the static isInNO229Prefixes, also used by the importer, tests names against the
 * configured NO229 list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveLin.util;
using MelveLin.mns;
using MelveLin.engine;
using Courier.NET.engine;
using System.IO;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    public class UT229ParsingFilterPlugin : DefaultFileParsingFilter
    {

        /// <summary>
        /// Set only when parse meets an .xml name; a non-XML name leaves it as it was.
        /// </summary>
        protected MNSXmlFileHeaderInfo header = null;
                        
        
        protected List<string> extraPrefixesAllowed = new List<string>();
        protected List<string> extraPrefixesBanned = new List<string>();

        /// <summary>
        /// Static, so the list is loaded on the first call and then shared by every instance.
        /// </summary>
        private static List<string> NO229Prefixes;

        
        public UT229ParsingFilterPlugin() {
            var prefixesBannedString = CourierEngine.Instance.getSetting("NOFormat", "ExtraNBOPrefixes").ToUpper();
            // The setting is upper-cased and split on commas and semicolons, with empty entries
            // dropped.
            extraPrefixesBanned = prefixesBannedString.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
        }


        public string docTypeFilter { get; set; }

        public override bool parse(string fullpath)
        {
            headers.Clear();
            fullPath = fullpath;
            string filename = Path.GetFileName(fullPath).ToUpper();
            // Non-XML files are accepted without reading a header, which leaves the ИНН and КПП
            // columns empty after the Clear.
            if (!filename.EndsWith(".XML")) { return true; }

            header = new MNSXmlFileHeaderInfo("XDesc");
            header.ForceShallowParsing = true;
            header.parse(fullpath);

            headers.Add("ИНН", header.INN);
            headers.Add("КПП", header.KPP);
       
            return true;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл Представления НП:";
        }


        public override bool isContentSuitable()
        {
            string filename = Path.GetFileName(fullPath).ToUpper();
            //обычное представление нельзя импортировать
            if (filename.StartsWith("ON_OPDOCNO_")) return false;

            //И нельзя уведомление об исключении НБОПЛ
            if (filename.StartsWith("ON_DOVEL_")) return false;

            //остальные можно
            if (filename.StartsWith("NO_") || filename.StartsWith("ON_") || filename.StartsWith("KO_") || filename.StartsWith("IU_") || filename.StartsWith("VO_") || filename.StartsWith("NP_"))
            {
                // NO_, ON_, KO_, IU_, VO_ and NP_ files pass only if their prefix is in the NO229
                // list. ON_OPDOCNO_ and ON_DOVEL_ are rejected before this check, even though
                // ON_OPDOCNO is in the default list.
                if (UT229ParsingFilterPlugin.isInNO229Prefixes(filename))
                {
                    return true;
                }
                else return false;
            }
            else
            {
                // Any other name fails if it starts with a banned extra prefix followed by an
                // underscore, or with UT_ZAPSVFU_, UT_SBSCH_ or UT_SBROR_; everything else passes.
                // Example: with ExtraNBOPrefixes set to UT_AB, UT_AB_... is rejected.
                foreach (string s in extraPrefixesBanned)
                {
                    if (filename.StartsWith(s + "_")) return false;
                }
                if (filename.StartsWith("UT_ZAPSVFU_")) return false;
                if (filename.StartsWith("UT_SBSCH_")) return false;
                if (filename.StartsWith("UT_SBROR_")) return false;             
                return true;
            }
        }


        /// <summary>
        /// Expects an upper-cased name. A prefix matches only when followed by an underscore, so
        /// ON_INSCHET_... matches ON_INSCHET but ON_INSCHETX_... does not. The setting, with the
        /// given default list, is split on commas, semicolons and spaces.
        /// </summary>
        public static bool isInNO229Prefixes(string upfile)
        {
            if (NO229Prefixes == null)
            {
                NO229Prefixes = CourierEngine.Instance.getSetting("NOFormat", "NO229Prefixes", "NO_ZVIZMIGB,NO_ZVREGIGB,ON_OPDOCNO,ON_UVCENTAB,ON_INSCHET").ToUpper().Split(",; ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            foreach (string s in NO229Prefixes)
            {
                if (upfile.StartsWith(s + "_")) return true;
            }
            return false;
        }

        public override string[] getExtraColumnNames()
        {
            return new string[]{"ИНН", "КПП"};
        }


    }
}
