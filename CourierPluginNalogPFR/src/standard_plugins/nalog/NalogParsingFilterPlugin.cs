/*
 * Recognizes and describes tax reporting files for the file picker. parse accepts a path only when
 * isContentSuitableByName lets its name through, then fills headers from an XML header reader or,
 * for names starting with "O" or "A", from the first 64 KB read by MNSSimpleDocumentOld or
 * MNSAlcoSimpleDocumentOld. Two prefix lists are read from the NOFormat settings once, in the
 * constructor, and used by the name check. The preview, icon and font are chosen from the same
 * name rules. The font check also depends on headers filled by an earlier parse, and it queries
 * DOCS to mark files that were already imported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.mns;
using System.Drawing;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    public class NalogParsingFilterPlugin : DefaultFileParsingFilter
    {
        /// <summary>
        /// Filled from a comma- or semicolon-separated setting and compared in upper case, with "_"
        /// appended to each prefix.
        /// </summary>
        protected List<string> extraPrefixesAllowed = new List<string>();
        /// <summary>
        /// Only names starting with "NO_" are checked against this list; the default holds two
        /// prefixes, so "NO_ZVIZMIGB_..." is refused.
        /// </summary>
        protected List<string> extraPrefixesBanned = new List<string>();

        public NalogParsingFilterPlugin()
            : base()
        {
           
            string blobAllowed = CourierEngine.Instance.getSetting("NOFormat", "ExtraNBOPrefixes").ToUpper();
            extraPrefixesAllowed = blobAllowed.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList<string>();

            string blob = CourierEngine.Instance.getSetting("NOFormat", "NO229Prefixes", "NO_ZVIZMIGB,NO_ZVREGIGB").ToUpper();
            extraPrefixesBanned = blob.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList<string>();            
        }

        public override string getFilePreview()
        {
            // Returns an empty preview when no path has been set yet.
            if (fullPath == null) return "";
            //Кодировка НБО файлов Администратора - DOS
            //Кодировка XML и fNO файлов - Windows
            string upperName = System.IO.Path.GetFileName(fullPath).ToUpper();
            Encoding fileEncoding = null;
            if (upperName.StartsWith("O") || upperName.StartsWith("A"))
            {
                fileEncoding = Encoding.GetEncoding(866);
            }
            else
            {
                fileEncoding = Encoding.GetEncoding(1251);
            }
            // Only the first 32768 units are read, so large files do not load whole into the
            // preview.
            return readTextWithLimit(fullPath, fileEncoding,32768);
            
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл НБО:";
        }
        /// <summary>
        /// Посте выполнения parse, проверяет по имени, что проверяемый файл подходит для НБО-документа 
        /// </summary>
        /// <returns></returns>
        public bool isContentSuitableByName()
        {
            // Depends on fullPath set by parse; the first matching rule decides, and a name not
            // caught by any rule is accepted.
            string upperFileName = System.IO.Path.GetFileName(fullPath).ToUpper();
            if (upperFileName.StartsWith("NO_"))
            {
                // The dot in "NO_NDS." keeps longer names such as "NO_NDS_..." from being refused
                // by this rule.
                if (upperFileName.StartsWith("NO_NP") || upperFileName.StartsWith("NO_DOVER")
                    || upperFileName.StartsWith("NO_NDS."))
                    return false;
                foreach (string bannedPrefix in extraPrefixesBanned)
                    if (upperFileName.StartsWith(bannedPrefix + "_")) return false;
               // A name starting with "NO_" always splits into at least two parts, so index 1
               // exists; for "NO_ABC_..." the prefix checked is "NO_ABC".
               if (NBOAdditionsValidator.getAdditionsPrefixes().Contains(upperFileName.Split(new char[]{'_'})[0] + "_" + upperFileName.Split(new char[]{'_'})[1]))
                    return false;
            }
            // A match here returns true, the same result as the final return.
            foreach(string allowedPrefix in extraPrefixesAllowed)
                if (upperFileName.StartsWith(allowedPrefix + "_")) return true;
            return true;
        }

        /// <summary>
        /// Парсинг файла
        /// </summary>
        /// <returns>true - разбор файла успешен, false - файл не распознан</returns>
        public override bool parse(string fullpath)
        {
            // A null path is rejected before fullPath is touched, so the previous path stays in
            // place.
            if (fullpath == null) return false;

            fullPath = fullpath;

            if (!isContentSuitableByName())
                return false;

            // Headers from any previous file are cleared only after the name check passes, so a
            // rejected name keeps the old headers.
            headers.Clear();
            string upperFileName = System.IO.Path.GetFileName(fullPath).ToUpper();
            MNSSimpleDocumentOld doc = null;
            // The extension is tested before the first letter, so "O....XML" is read as XML.
            if (upperFileName.EndsWith(".XML"))
            {
                MNSXmlFileHeaderInfo xxinfo = new MNSXmlFileHeaderInfo("XDesc");
                xxinfo.parse(fullpath);
                headers.Add("КНД", xxinfo.KND);
                headers.Add("Версия", xxinfo.Version);
                headers.Add("Год", xxinfo.PeriodYear);
                headers.Add("ИНН", xxinfo.INN);
                headers.Add("КПП", xxinfo.KPP);
                headers.Add("Наим.НП", xxinfo.PayerName);
                headers.Add("Наименование", MNSSimpleDocumentOld.getReadableNameForKND(xxinfo.KND));
                headers.Add("Корректировка", xxinfo.CorrNum);
                // 2-NDFL income files carry no tax office code, so the fourth '_' part of the name
                // is used. A name with fewer than four parts leaves the code empty.
                if (xxinfo.TaxCode == "") //Доход 2-НДФЛ не заполняет код НО
                    xxinfo.TaxCode = upperFileName.Split("_".ToCharArray()).Length > 3 ? upperFileName.Split("_".ToCharArray())[3] : "";
                headers.Add("Код НО", xxinfo.TaxCode);
                headers.Add("ИдФайл", xxinfo.IdFile);
                headers.Add("Период", MNSSimpleDocumentOld.getReadablePeriodForCode(xxinfo.PeriodCode));
				// This period text also takes the KND and version attribute, unlike the "Период"
				// header above.
				headers.Add("Описание", "НБО КНД:" + xxinfo.KND + " за " + MNSSimpleDocumentOld.getReadablePeriodForCode(xxinfo.PeriodCode, xxinfo.KND, xxinfo.VersionAttr) + " "
                     + xxinfo.PeriodYear + " [" + MNSSimpleDocumentOld.getReadableNameForKND(xxinfo.KND) + "]");
            }

            else if (upperFileName.StartsWith("O"))
            {
                // Only the first 64 KB is handed to the parser, and the header fields come from
                // that part of the file.
                byte[] bytes = readFirst(fullPath, 64 * 1024);
                doc = new MNSSimpleDocumentOld(bytes);
                headers.Add("Описание", "НБО КНД:" + doc.KND + " за " + MNSSimpleDocumentOld.getReadablePeriodForCode(doc.getPeriodCode()) + " "
                      + doc.getPeriodYear() + " [" + MNSSimpleDocumentOld.getReadableNameForKND(doc.KND) + "]");
            }
            else if (upperFileName.StartsWith("A"))
            {
                byte[] bytes = readFirst(fullPath, 1024 * 64);
                // Names starting with "A" use the excise parser, but its result is stored in the
                // same variable so that the shared block below fills the common headers.
                doc = new MNSAlcoSimpleDocumentOld(bytes);
                headers.Add("Описание", "АКЦИЗ КНД:" + doc.KND + " за " + MNSSimpleDocumentOld.getReadablePeriodForCode(doc.getPeriodCode()) + " "
                      + doc.getPeriodYear() + " [" + MNSSimpleDocumentOld.getReadableNameForKND(doc.KND) + "]");
            }
            // doc stays null for XML files and for names matching no branch. Such files still
            // return true, with no headers or only the XML ones.
            if (doc != null)
            {
                headers.Add("ИНН", doc.INN);
                headers.Add("КПП", doc.KPP);
                headers.Add("Наим.НП",doc.PayerName);
                headers.Add("КНД", doc.KND);
                headers.Add("Версия", doc.FormatVersion);
                headers.Add("Год", doc.getPeriodYear());
                headers.Add("Наименование", MNSSimpleDocumentOld.getReadableNameForKND(doc.KND));
                headers.Add("Код НО", doc.TargetAgencyTaxcode);
                headers.Add("Период", MNSSimpleDocumentOld.getReadablePeriodForCode(doc.getPeriodCode()));
                headers.Add("ИдФайл", doc.IdFile);

            }
            return true;
        }

        public override string[] getExtraColumnNames()
        {            
            string nColumns = @"Код НО,ИНН,КНД,Период,Год,Наименование";
            // When the organization property "РежимУП" is "true" in any case, a payer-name column
            // is inserted, which gives 7 columns instead of 6.
            if (CourierEngine.Instance.LocalOrganization.getExtProperty("РежимУП").ToLower() == "true")
                nColumns = @"Код НО,ИНН,Наим.НП,КНД,Период,Год,Наименование";

            return nColumns.Split(',');

        }

        public override string getItemIconName()
        {
            // With no path the icon name is empty, while an unknown name gives null.
            if (fullPath == null) return "";
            string lowerName = System.IO.Path.GetFileName(fullPath).ToLower();
            if (lowerName.EndsWith(".xml"))
                return "nalogxml.png";
            else if (lowerName.StartsWith("o") && lowerName.EndsWith(".txt"))
                return "nalog.png";
            else if (lowerName.StartsWith("a"))
                return "nalogalco.png";
            else return null;
        }

        public override Font getItemFont()
        {
            // Files are only marked when the strikeout option is on; null means the default font.
            if (!strikeoutAlreadyImported) return null;
            if (fullPath == null) return null;
            string lowerName = System.IO.Path.GetFileName(fullPath).ToLower();
            try
            {
                if (lowerName.EndsWith(".xml"))
                {

                    // XML files are matched by their lower-cased file name among non-purged
                    // documents sent by the local organization.
                    return DBHelper.executeScalar<int>("select count(*) from DOCS where DOC_FILENAME=@param1 and DOC_PURGED=CAST(0 as bit) AND DOC_SENDER_ABN_ID=@param2",
                        new object[]{lowerName, CourierEngine.Instance.LocalOrganization.Id}) == 0 ? null : strikeoutFont;
                }
                else
                {
                    // Other files are matched by the ИдФайл header saved from parse, and rejected
                    // documents do not count as imported.
                    return DBHelper.executeScalar<int>(@"select count(*) from DOC_HEADERS
                join DOCS on DOC_ID=HEADER_DOC_ID
                where HEADER_NAME='ИдФайл'
                and HEADER_VALUE=@param1 and DOC_PURGED=0 AND DOC_SENDER_ABN_ID=@param2
                and DOC_EXT_STATE!='REJECTED'",
                        new object[]{headers["ИдФайл"], CourierEngine.Instance.LocalOrganization.Id }) == 0 ? null : strikeoutFont;
                }
            }
            catch (Exception)
            {
                // If the query or the header lookup throws, an italic form of the strikeout font
                // is returned in place of failing.
                return new Font(strikeoutFont,FontStyle.Italic);
            }
        }


    }
}
