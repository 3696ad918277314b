/*
 * Parses container file names made of a prefix, sender, recipient, document type, exchange GUID
 * and file GUID joined by underscores, filling the fields inherited from Filename534Parser. parse
 * throws when the stem does not split into exactly six parts or when its first part is not EDPFR
 * in any case.
 */
using System;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using System.IO;

namespace MelveLin.transport.pfredo
{
    public class PFREDOFileNameParser: Filename534Parser
    {
        public const string PFREDO_PREFIX = "EDPFR";

        public PFREDOFileNameParser()
		{
		}
        
        public string DocExchangeGUID { get; set; }
        public PFREDOFileNameParser(string filename)
        {
            parse(filename);
        }
        
        public override void parse(string filename)
        {
            // The extension is dropped before splitting, so EDPFR_a_b_c_d_e.zip yields six parts.
            string[] elements = Path.GetFileNameWithoutExtension(filename).Split('_');
            if (elements.Length != 6) throw new Exception("Имя файла " + filename + " некорректно (по количеству частей)");
            if (!elements[0].ToUpper().Equals(PFREDO_PREFIX)) throw new Exception("Имя файла не начинается с префикса " + PFREDO_PREFIX);
            Filename = filename;
            SenderId = elements[1];
            RecipientId = elements[2];
            DocTypeCode = PFREDODocTypeReference.fixDashesToUnderscores(elements[3]);
            DocExchangeGUID = elements[4];
            Guid = elements[5];
        }
        
        /// <summary>
        /// Checks only the prefix, case-insensitively, and not the part count.
        /// </summary>
        public static bool isEDOPFRFileName(string filename) {
			return filename.ToUpper().StartsWith("EDPFR_");
		}
        
    }
}
