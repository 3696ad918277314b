/*
 * Imports a register file whose first Документ element names its attached files in attributes
 * starting with НаимРеестр. importExtraFiles takes those names from getInnerAttachments and
 * requires each to resolve inside the register's folder and to exist. It attaches the non-empty
 * ones and records them in importedAttachments. Preview is disabled for this type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.Utils;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534;
namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    public class ImportUT229ReestrDocPlugin : ImportUT229Plugin534
    {

        protected override void init()
        {
            base.init();
            docType = "UT229";
            code = "REESTR";
            // Names start with KO_RR or KO_RO, followed by 2–10 letters, digits, dots or hyphens,
            // and then the same numeric groups as the other UT229 masks.
            filemask = @"^KO_(RR|RO)[0-9A-Z\.\-]{2,10}_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";
            isPreviewDocEnabled = false;
        }

        public override String getFileDialogFilter()
        {
            // Two patterns are joined by ";" so the dialog shows both register kinds for the local
            // organization.
            return "XML-файлы реестров|KO_RR*_*_" + engine.LocalOrganization.code + "*.xml;KO_RO*_*_" + engine.LocalOrganization.code + "*.xml";
        }

        public override Type getFileParsingFilterType()
        {
            DefaultFileParsingFilter dpfp = new UT229ReestrParsingFilterPlugin();
            return dpfp.GetType();
        }

        protected override void extraCheckAttachment(string attName)
        {
            extraCheckAttachmentInner(attName, true, false);
        }

        protected override void importExtraFiles()
        {
            string path = Path.GetDirectoryName(originalFileName);
            List<string> attFiles = getInnerAttachments();
            IDocumentPlugin ddp = document.getDocPlugin();
            if (attFiles.Count > 0)
            {
                foreach (string fn in attFiles)
                {
                    string dStr = path + "/" + fn;
                    // This is checked before existence, so a name like "../x.xml" is rejected even
                    // if that file exists.
                    if (!isInsideFolder(path, dStr))
                    {
                        throw new RegularExceptionWithMessage("Файл вложения, описанный в головном файле, должен находиться в той же папке, что и основной:\r\n" + fn, "ERROR");
                    }
                    if (!File.Exists(dStr))
                    {
                        string extraMsg = "";
                        // Names are used exactly as written, with no extension added, so the hint
                        // is shown for names that do not end in .xml.
                        if (!fn.ToLower().EndsWith(".xml"))
                        {
                            extraMsg = "\r\nИмя файла должно указываться с расширением - возможно, проблема в этом.";
                        }
                        throw new RegularExceptionWithMessage("Не обнаружили файл вложения, описанный в головном файле:\r\n" + fn + "\r\nЭтот документ обязан находиться в той же папке, что и основной!" + extraMsg, "ERROR");
                    }
                    FileInfo fi = new FileInfo(dStr);
                    if (fi.Length == 0)
                    {
                        GenericArmGUI.getInstance().showWarningDlg("Файл " + fi.Name + " имеет нулевую длину и не будет добавлен как вложение!");
                        continue;
                    }
                    (ddp as DefaultDocumentPlugin).attachFile(path + "/" + fn);
                    importedAttachments.Add(fn);
                }
            }
        }

        /// <summary>
        /// The base gets a trailing separator before normalizing, so a sibling folder sharing a
        /// prefix, such as "C:\in2" against "C:\in", does not pass. The length check rejects the
        /// folder itself, and the comparison ignores case.
        /// </summary>
        private static bool isInsideFolder(string baseDir, string file)
        {
            string baseFull = Path.GetFullPath(baseDir + "/");
            string fileFull = Path.GetFullPath(file);
            return fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) && fileFull.Length > baseFull.Length;
        }

        protected override List<string> getInnerAttachments()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(originalFileName);
            // Only the first Документ element is read. Attribute values are returned in document
            // order, one file name per attribute.
            XmlNode reestrNode = doc.GetElementsByTagName("Документ")[0];
            List<string> attsNames = new List<string>();
            foreach (XmlAttribute attr in reestrNode.Attributes)
            {
                if (attr.Name.StartsWith("НаимРеестр"))
                {
                    attsNames.Add(attr.Value);
                }
            }
            return attsNames;
        }
    }
}
