/*
 * Extends the 5.02 import to version 5.03 by collecting extra attachments named inside the
 * imported XML. Each ДокТабл under Документ/ДокПредстНО can list files in ИмяФайл elements. Each
 * name is looked up in the folder of the original file: found names join the import list, and
 * missing ones are recorded as missed. A non-blank ИдФайлЭП attribute on a table has its signature
 * files added and checked from the same folder.
 */
using System.Collections.Generic;
using System.IO;
using MelveLin.util;
using Courier.NET.standard_plugins.nalog;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229;

public class ImportONDOCNPNO503Plugin : ImportONDOCNPNO502Plugin {

    protected override void init() {
        base.init();
        version = "5.03";
    }

    protected override void addMoreAttachments() {
        base.addMoreAttachments();
        string nalogString = Path.GetDirectoryName(originalFileName);

        XmlDocument doc = new XmlDocument();
        // Parses the raw imported bytes held in content, not a file on disk.
        doc.Load(new MemoryStream(content));
        XmlNodeList docTabl = doc.DocumentElement.SelectNodes("Документ/ДокПредстНО/ДокТабл");

        foreach (XmlNode docTabl_ in docTabl) {

            XmlNodeList ImyaFayl = docTabl_.SelectNodes("ИмяФайл");
            foreach (XmlNode ImyaFayl_ in ImyaFayl) {
                string file = ImyaFayl_.InnerText;
                // Blank names are skipped, so they are never reported as missing.
                if (string.IsNullOrWhiteSpace(file))
                    continue;
                string foundfile = findFileByName(nalogString, file, new string[] { "ods" });
                if (foundfile == null)
                    missedFiles.Add(file);
                else {
                    FileInfo fi = new FileInfo(nalogString + "/" + foundfile);
                    attFilesToImport.Add(foundfile);
                }
            }

            XmlAttribute IdFaylETD = docTabl_.Attributes["ИдФайлЭП"];
            if (IdFaylETD != null && !string.IsNullOrWhiteSpace(IdFaylETD.Value)) {
                addAndCheckSignatures(nalogString, new List<string> { IdFaylETD.Value });
            }
        }
    }
}
