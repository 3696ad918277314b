/*
 * File-picker filter for statistics report files. parse fills five extra columns from the name of
 * an .XML file using RSReportFilenameParser; other files are accepted with no column values.
 * getItemFont strikes out files that appear to be imported already, by querying DOCS for matching
 * file names sent by the local organization.
 */
using MelveLin;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.GUI;
using System;
using System.Drawing;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    public class RSParsingFilterPlugin:DefaultFileParsingFilter {
        public override bool parse(String fullpath) {
            // Headers are cleared on each call so values from the previous file do not remain.
            // fullPath is set before the extension check, so the icon and font methods also work
            // for non-XML files.
            headers.Clear();
            fullPath = fullpath;
            String fileName = Path.GetFileName(fullPath).ToUpper();
            if (!fileName.EndsWith(".XML")) return true;
            RSReportFilenameParser parser = new RSReportFilenameParser(fullpath, true);
            // These keys must match the names returned by getExtraColumnNames.
            headers.Add("ОКПО", parser.OKPO);
            headers.Add("ОКУД", parser.OKUD);
            headers.Add("Тип", parser.perType);
            headers.Add("Код Пер.", parser.perCode);
            headers.Add("Год отч.", parser.perYear);
            return true;
        }
        public override string getItemIconName() {
            if (fullPath == null) return ""; else return "nalog.png";
        }
        public override string getOnlineHelpPage() {
            return "import_stat.htm";
        }
        public override string[] getExtraColumnNames() {
            return new string[] { "ОКПО", "ОКУД", "Тип", "Код Пер.", "Год отч." };
        }
        public override Font getItemFont() {
            if (!strikeoutAlreadyImported) return null;
            if (fullPath == null) return null;
            // The LIKE pattern puts "%" before the extension. For example, "report.xml" becomes
            // "report%.xml", which also matches stored names with a suffix.
            String fileName = Path.GetFileNameWithoutExtension(fullPath) + "%".ToLower() + Path.GetExtension(fullPath);
            try {
                // Counts non-purged documents whose sender is the local organization.
                bool imported = DBHelper.executeScalar<int>("select count(*) from DOCS where DOC_FILENAME LIKE @param1 and DOC_PURGED=CAST(0 as bit) AND DOC_SENDER_ABN_ID=@param2"
                    , fileName, CourierEngine.Instance.LocalOrganization.Id) != 0;
                if (imported) return DefaultFileParsingFilter.strikeoutFont; else return null;
            } catch (Exception) {
                // A database error gives an italic strikeout font instead of an exception.
                return new Font(strikeoutFont, FontStyle.Italic);
            }
        }
        public override string getFileDialogTitle() {
            return "Выберите файл статистики:";
        }
    }
}
