/*
 * Plugins for UT229 documents that decide from file-name prefixes which attachments may be added
 * or removed. The letter plugin builds a file-dialog filter from the local organization code and
 * attaches each chosen file, skipping two refused prefixes. The power-of-attorney plugin narrows
 * deletion further. A header parser adds the signer's name taken from the XML body. Two parsing
 * filters accept files by prefix. UT229OpisUtils finds the incoming request document whose
 * attachment matches a file name, and reads its entries to match file names to request data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Courier.NET.DB;
using MelveLin.mns;
using Courier.NET.VisualComponents;
using MelveLin.util;
using static CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229.FZ229InfSoobDoc;
using Courier.NET.GUI;
using System.IO;
using MelveLin.GUI;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229;
using System.Xml;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    /// <summary>
    /// подключаемый класс для обработки документов UT229
    /// </summary>
    [CourierDocPlugin]
    public class UT229LetterDocPlugin534 : standard_plugins.nalog.BasicFNSDocPlugin
    {

        protected override bool isAttachAvailable()
        {
            // The prefix checks are case-insensitive because the name is upper-cased first.
            string fname = document.filename.ToUpper();
            return fname.StartsWith("UT") || fname.StartsWith("SR") || fname.StartsWith("ON_UCHPOLNALMON_") || fname.StartsWith("ON_RIVNALMON_");
        }

        protected override void performDeleteAttachmentAction(int attId)
        {
            string fname = document.filename.ToUpper();
            // Only UT and SR documents pass deletion to the base class. For other documents
            // nothing is deleted, and the warning text depends on the attachment's type.
            if (fname.StartsWith("UT") || fname.StartsWith("SR")) base.performDeleteAttachmentAction(attId);
            else
            {
                CourierAttachment att = AGenericDBRecord.getById<CourierAttachment>(attId);
                if (att.attDocType == "доверенность") CourierGUI.Instance.showWarningMessage("Доверенности из списка вложений удалять нельзя!");
                else CourierGUI.Instance.showWarningMessage("Истребованные файлы, приложенные согласно сгенерированной описи, удалять нельзя!");
            }
        }

        protected override void init()
        {
            base.init();
            // Set after base.init so it replaces whatever the base class assigned.
            docType = "UT229";
        }

        // переопределяем, чтобы отсутствовала возможность подгрузить доверенность
        protected override string getAttacmentDocType(string file)
        {
            // The file argument is ignored. Every attachment added here is typed "приложение",
            // never "доверенность", the type that the delete handlers refuse to remove.
            return "приложение";
        }

        protected override void performAttachAction()
        {
            // Every pattern includes the local organization's code, so the dialog lists only files
            // named for that organization. The ON_OPDOCNO_ test comes before the general ON_ test,
            // because such names also start with ON_.
            string filter = "Файлы приложений к представлению НП|UT_*_*_" + engine.LocalOrganization.code + "*.xml;SR_*_*_" + engine.LocalOrganization.code + "*.xml";
            string fname = document.filename.ToUpper();
            if (fname.StartsWith("ON_OPDOCNO_"))
                filter = "Файлы истребованных СФ|DP_*_*_" + engine.LocalOrganization.code + "*.xml;ON_*_*_" + engine.LocalOrganization.code + "*.xml;???????_" + engine.LocalOrganization.code + "*.xml;KD_*_*_" + engine.LocalOrganization.code + ".jpg;KD_*_*_" + engine.LocalOrganization.code + ".tif";
            else if (fname.StartsWith("ON_"))
            {
				filter = "Файлы приложений к представлению НП|ON_*_*_" + engine.LocalOrganization.code + "*.xml;UT_*_*_" + engine.LocalOrganization.code + "*.xml;SR_*_*_" + engine.LocalOrganization.code + "*.xml";
            }

            string[] files = CourierGUI.showMultiselectOpenFileDlg("Выберите файл(ы) для вложения", filter);
            // A null result means the dialog was cancelled.
            if (files == null) return;

            foreach (string file in files)
            {
                fname = Path.GetFileName(file).ToUpper();
                if (fname.StartsWith("UT_SBSCH_") || fname.StartsWith("UT_SBROR_"))
                {
                    CourierGUI.Instance.showWarningMessage("Файл данного типа (" + fname + ") более не принимается налоговыми органами!");
                }
                else
                {
                    // Each file has its own try, so one failed attachment is reported and logged
                    // while the remaining files are still processed.
                    try
                    {
                        int attId = document.attachFile(file, getAttacmentDocType(file));
                        document.lastEditedDate = DateTime.Now;
                        document.update();

                        // Созданное вложение
                        CourierAttachment t = new CourierAttachment();
                        // The new attachment is reloaded by id and passed to afterAddAttachment
                        // before the GUI list is refreshed.
                        t.getById(attId);
                        afterAddAttachment(t);

                        // Обновить список вложений
                        engine.getGUI().fillAttachmentsList(document);
                    }
                    catch (Exception ex)
                    {
                        CourierGUI.Instance.showWarningMessage("Ошибка добавления вложения:\r\n" + ex.Message);
                        RennefenLogger.error("Ошибка добавления вложения", ex);
                    }
                }
            }
        }
    }

    public class UT229DovelParser : MNSXmlFileHeaderInfo
    {
        public UT229DovelParser(string xDescFolder)
            : base(xDescFolder)
        {
        }

        public override com.rennefen.mns.xmlchecker.MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            // The standard header parse runs first, and its result is returned unchanged. The full
            // body is then loaded from the same bytes to read the signer. External resources are
            // not resolved.
            com.rennefen.mns.xmlchecker.MNSXMLHeaderReader p1 = base.parse(filename, content);

            // надо Подписанта
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            Stream st = new System.IO.MemoryStream(content);
            xd.Load(st);
            XmlElement xRoot = xd.DocumentElement;
            try
            {
                // The path is relative to the root element. The three name parts are joined by
                // spaces and trimmed. Any error in this block is swallowed and SignerFIO keeps its
                // earlier value, but a load failure above still propagates.
                XmlNode xNodeAji = xRoot.SelectSingleNode("Документ/Подписант");
                if (xNodeAji != null)
                {
                    this.SignerFIO = (XmlUtil.getAttrValue(xNodeAji, "Фамилия") + " " + XmlUtil.getAttrValue(xNodeAji, "Имя") + " " + XmlUtil.getAttrValue(xNodeAji, "Отчество")).Trim();
                }
            }
            catch
            {
            }

            return p1;
        }

    }


    /// <summary>
    /// подключаемый класс для обработки документов UT229 - доверенность
    /// </summary>
    public class UT229DoverElDocPlugin : UT229LetterDocPlugin534
    {

        protected override void init()
        {
            base.init();
            docType = "UT229";
            // code is set after base.init, so it overrides any value the base class assigned.
            code = "1110310";
        }


        protected override void performDeleteAttachmentAction(int attId)
        {
            // The base class is never called, so this plugin deletes no attachment at all. It only
            // warns for power-of-attorney files and .sgn signature files, and does nothing for the
            // rest.
            CourierAttachment att = AGenericDBRecord.getById<CourierAttachment>(attId);
            if (att.attDocType == "доверенность") CourierGUI.Instance.showWarningMessage("Доверенности из списка вложений удалять нельзя!");
            else if (att.FileName.ToLower().EndsWith(".sgn")) CourierGUI.Instance.showWarningMessage("Приложенный файл ЭП доверителя удалять нельзя!");
        }

    }

    public class UT229DovElParsingFilterPlugin : UT229ParsingFilterPlugin
    {
        public override string getFileDialogTitle()
        {
            return "Выберите файл доверенности:";
        }

        public override bool isContentSuitable()
        {
            // Only the file name part of fullPath is tested, case-insensitively.
            string fname = Path.GetFileName(this.fullPath).ToUpper();
            return fname.StartsWith("ON_DOVEL_");
        }
    }

    public class UT229OpisParsingFilterPlugin : UT229ParsingFilterPlugin
    {
        public override string getFileDialogTitle()
        {
            return "Выберите файл описи:";
        }

        public override bool isContentSuitable()
        {
            // Only the file name part of fullPath is tested, case-insensitively.
            string fname = Path.GetFileName(this.fullPath).ToUpper();
            return fname.StartsWith("ON_OPDOCNO_");
        }
    }

    public class UT229OpisUtils
    {

        public static CourierDocument findOrigTrebDoc(string trebFileAttName)
        {
            string trebFileAttName2 = trebFileAttName;
            // A name without an extension gets ".%", so the LIKE test matches it with any
            // extension. For example, "ABC" becomes "ABC.%" and matches "ABC.xml".
            if (trebFileAttName2.IndexOf(".") < 0) trebFileAttName2 = trebFileAttName2 + ".%";
            // The search covers processed incoming documents addressed to the local organization
            // whose file name matches ON_DOCNPNO_% and which have a matching attachment. If none
            // is found, FirstOrDefault returns null.
            List<CourierDocument> docs = AGenericDBRecord.getAll<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=CAST(1 as bit) AND DOC_STATE='PROCESSED' \r\n" +
                                  "AND DOC_FILENAME LIKE 'ON_DOCNPNO_%' \r\n" +
                                  "AND EXISTS (SELECT * FROM DOC_ATTACHMENTS \r\n" +
                                  "WHERE ATT_FILENAME LIKE @param2 AND ATT_DOC_ID=DOC_ID)",
                                  "DOC_ID",
                Courier.NET.engine.CourierEngine.Instance.LocalOrganization.Id,
                trebFileAttName2);
            RennefenLogger.infoDevMode("Нашли исходных требований: " + docs.Count.ToString());
            return docs.FirstOrDefault();
        }

        public static InfSoobData getTrebNumberAndDate(CourierDocument trebDoc, string osnFileName)
        {
            // The request document's file is parsed, and the first entry listing osnFileName
            // (ignoring case) is returned. If no entry lists it, the result is null.
            FZ229DOCNPNO_501Document doc = new FZ229DOCNPNO_501Document();
            doc.parse(trebDoc.getFile());
            foreach (var v in doc.InfoSoobDataList)
            {
                if (v.Filenames.Any(p => p.Equals(osnFileName, StringComparison.OrdinalIgnoreCase))) return v;
            }

            return null;
        }

        public static Dictionary<string, InfSoobData> getTrebNumbersAndDates(CourierDocument trebDoc)
        {
            Dictionary<string, InfSoobData> d = new Dictionary<string, InfSoobData>();
            FZ229DOCNPNO_501Document doc = new FZ229DOCNPNO_501Document();
            doc.parse(trebDoc.getFile());
            foreach (var v in doc.InfoSoobDataList)
            {
                foreach (string k in v.Filenames)
                {
                    // Keys are upper-cased for case-insensitive lookup. If two entries list the
                    // same file name, the later entry overwrites the earlier one.
                    d[k.ToUpper()] = v;
                }
            }

            return d;
        }




    }
}
