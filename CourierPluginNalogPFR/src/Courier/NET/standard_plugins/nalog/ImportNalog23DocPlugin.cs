/*
 * Imports legacy text tax report files in code page 866 as courier documents. parseFile must run
 * first. Unless noFLKMode is set, it runs the format checker and lets the user accept or reject
 * the errors found. It then parses the content into header, which generateXmlContent,
 * initDocument, generateDescription and showPrintForm all read. parseFileName takes the sender
 * INN/KPP and two tax codes from the file name. The warrant built by the base class is converted
 * to the current warrant version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using System.Windows.Forms;
using Courier.NET.engine;
using System.Threading;
using MelveLin.mns;

namespace Courier.NET.standard_plugins.nalog
{
	[CourierDocPlugin]
    public class ImportNalog23DocPlugin : ImportNalogDocPlugin
    {
        /// <summary>
        /// header stays null until parseFile assigns it. Any member that reads it before then would
        /// throw NullReferenceException.
        /// </summary>
        protected MNSSimpleDocumentOld header=null;

        protected override XmlDocument generateXmlContent()
        {
            XmlDocument doc = document.generateXmlHeaders();
            XmlNode docnode = document.getDocumentXmlNode(doc);

            // Marks the document node as imported. The other attributes are copied from the parsed
            // header.
            XmlUtil.setAttrValue(docnode, "Источник", "IMPORTED");
            XmlUtil.setAttrValue(docnode, "ИНННП", header.INN);
            XmlUtil.setAttrValue(docnode, "НаимНП", header.PayerName);
            XmlUtil.setAttrValue(docnode, "КПП", header.KPP);
            XmlUtil.setAttrValue(docnode, "КНД", header.KND);
            XmlUtil.setAttrValue(docnode, "Версия", header.FormatVersion);
            XmlUtil.setAttrValue(docnode, "КоррНом", header.CorrNum);
            XmlUtil.setAttrValue(docnode, "ГодОтч", header.getPeriodYear());
            XmlUtil.setAttrValue(docnode, "ПериодОтч", header.getPeriodCode());
            XmlUtil.setAttrValue(docnode, "ИдПол", header.TargetAgencyTaxcode);
            // Unlike the other attributes, КодНОРег comes from TaxCode1, which parseFileName fills
            // from the file name.
            XmlUtil.setAttrValue(docnode, "КодНОРег", TaxCode1);
            XmlUtil.setAttrValue(docnode, "ИдФайл", header.IdFile);
            XmlUtil.setAttrValue(docnode, "ДатаДок", header.getHeaderValue("ДатаДок"));
            XmlUtil.setAttrValue(docnode, "ИдДок", header.IdDoc);
            XmlUtil.setAttrValue(docnode, "НаимФОтч", header.getHeaderValue("НаимФОтч"));
            XmlUtil.setAttrValue(docnode, "УПФИО", warrantAccountantFIO);

            return doc;
        }

        protected override void initDocument(string fname, bool docChecked) {
			// The document status becomes CHECKED or DRAFT depending on docChecked.
			document.init(docType, header.KND, header.FormatVersion, fname,
                "Файл НО "+cdf.SubjectBox.Text,
                engine.LocalOrganization.Id, recipient.Id, docChecked?"CHECKED":"DRAFT");
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            if (!noFLKMode) {
                GenericArmGUI.showProgressForm("Чтение и проверка файла", -1);
				MNSFileParser parser=engine.getMNSFileParser();

				parser.checkMNSFile(content);
                // The check runs asynchronously. The loop polls CheckCompleted every 50 ms and
                // pumps UI events so the progress form stays responsive.
                while (!parser.CheckCompleted) {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }

                errors=parser.Errors;
                GenericArmGUI.hideProgressForm();
                // If the user declines to ignore the reported errors, returning false stops the
                // import.
                if (errors!=null && errors.Count>0) if (!askToIgnoreErrors(errors, content, "")) return false;
            } else {
                // In noFLK mode the format check is skipped and errors becomes an empty list.
                errors = new List<IMNSFormatError>();
            }

            //old format
            header = new MNSSimpleDocumentOld(content);
            IdFile = header.IdFile;
            IdDoc = header.IdDoc;
            IdPol = header.TargetAgencyTaxcode;
            innNP=header.INN;
            kppNP=header.KPP;

            return true;
        }

        public override string getFileDialogFilter() {
            // For example, organization code 123 gives the pattern O123_*_*_????????.txt.
            return "Файлы налоговой отчетности (старые)|O"+engine.LocalOrganization.code+"_*_*_????????.txt";
        }

        protected override string generateDescription() {
			return "КНД:"+header.KND+" Версия:"+header.FormatVersion+" за "+MelveLin.mns.MNSSimpleDocumentOld.getReadablePeriodForCode(header.getPeriodCode(), "", "")+" "+header.getPeriodYear()+" [" +
				MelveLin.mns.MNSSimpleDocumentOld.getReadableNameForKND(header.KND)+"]";
        }

        protected override void init()
        {
            docType = "NALOG";
            encoding = Encoding.GetEncoding(866);
            isEditingGeneratedFileNameAllowed = true;
            // The name is O, then either 12 digits or 10 digits, an underscore and 9 digits, then
            // underscore-separated groups of 8, 2 and 8 digits, then .txt. For example,
            // O123456789012_11112222_01_12345678.txt matches.
            filemask = "^O(\\d{12}|\\d{10}_\\d{9})_\\d{8}_\\d{2}_\\d{8}\\.txt$";
            isPreviewDocEnabled = true;
        }

        protected override void parseFileName()
        {
            base.parseFileName();

            string[] parts = internalName.Split('_');

            // Drops the leading O. A 10-digit value has its 9-digit KPP appended from the next
            // part, and the tax codes are then read from the part after it. For example,
            // O1234567890_123456789_77017702_... gives TaxCode1 7701 and TaxCode2 7702.
            senderINNKPP = parts[0].Substring(1);
            if (senderINNKPP.Length == 10) {
                senderINNKPP += parts[1];
                TaxCode1 = parts[2].Substring(0, 4);
                TaxCode2 = parts[2].Substring(4);
            } else {
                // A 12-digit INN has no KPP part, so the tax codes come from the second part.
                TaxCode1 = parts[1].Substring(0, 4);
                TaxCode2 = parts[1].Substring(4);
            }

        }

        public override void showPrintForm(string filename, byte[] content) {
            string knd = this.header.KND;
            string formatVersion = this.header.FormatVersion;
            // For example, KND 1234567 and version 5.01 give templates/1234567.5.01.mnx under the
            // startup folder.
            string templateName = Application.StartupPath + "/templates/" + knd + "." + formatVersion + ".mnx";
            if (!File.Exists(templateName)) {
                GenericArmGUI gui = engine.getGUI();
                gui.showErrorMessage("Не обнаружен шаблон просмотра файла " + filename + " КНД "+ knd+" версия "+ formatVersion);
                return;
            }
            // Any old temp copy is removed, then the content is written under the same file name
            // for the viewer to open.
            File.Delete(GenericArmEngine.TempPath + "/" + filename);
            File.WriteAllBytes(GenericArmEngine.TempPath + "/" + filename, content);

            System.Diagnostics.Process procView = new System.Diagnostics.Process();

            procView.StartInfo.FileName = "MNSFormView.exe";
            procView.StartInfo.WorkingDirectory = ".";
            procView.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

            // The viewer gets the quoted temp file path, the quoted template path and two fixed
            // arguments 1 1.
            procView.StartInfo.Arguments = "\"" + GenericArmEngine.TempPath + "/" + filename + "\" \"" + templateName + "\" 1 1";

            if (!procView.Start()) {
                GenericArmGUI gui = engine.getGUI();
                gui.showErrorMessage("Не удалось запустить утилиту просмотра!");
            }
        }


        // переопределенный отдельный метод генерации МЧД в случае с отчетностью
        protected override MemoryFile generateWarrantInternal(CourierAbonent doveritel, string taxcode1, string taxcode2) {
            // The base warrant XML is loaded, converted to the current warrant version, and saved
            // in 1251 under its ИдФайл value plus .xml.
            MemoryFile mfileold = base.generateWarrantInternal(doveritel, taxcode1, taxcode2);
            XmlDocument xdocold=new XmlDocument();
            xdocold.XmlResolver=null;
            xdocold.Load(new MemoryStream(mfileold.Content));
            XmlDocument xdocnew = DoverConverter.ConvertToNewDover(xdocold, CourierPluginNalogPFR.standard_plugins.nalog534.ImportNalogXmlPlugin534.getCurrentDoverVersion());

            return new MemoryFile(XmlUtil.getAttrValue(xdocnew.DocumentElement, "ИдФайл")+".xml", XmlUtil.saveIn1251(xdocnew));
        }

        protected override string getWarrantXsdName() {
            // Returns the warrant schema name from WarrantUtils instead of the base class value.
            return CourierPluginNalogPFR.standard_plugins.nalog534.WarrantUtils.ON_DOV_SCHEMA_NAME;
        }

    }
}
