/*
 * Imports a TC application XML file as a TCZAYAV534 document. createXMLHeaderReader installs an
 * MNSTCFileParser, and parseFile reads the header and rejects a version mismatch. The check
 * methods compare sender, signer and warrant data against the local organization, and
 * generateXmlContent copies the header values into the document's XML attributes. The warrant
 * schema and generator depend on IsNewDover. Several methods cast hr to MNSTCFileParser, so they
 * rely on createXMLHeaderReader having run first.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.engine;
    using MelveLin.GUI;
    using MelveLin.mns;
    using MelveLin.transport;
    using MelveLin.util;
    using Courier.NET.DB;
    using Courier.NET.engine;
    using Courier.NET.GUI;
    using System;
    using System.Xml;

    public class ImportTCZayavPlugin534 : ImportNalogXmlPlugin534
    {
        /// <summary>
        /// True once the configured NewDoverDate lies in the past. It is computed once in init and
        /// read by getWarrantXsdName and generateWarrantInternal.
        /// </summary>
        protected bool IsNewDover = false;

        protected override string generateDescription()
        {
            return (MNSSimpleDocumentOld.getReadableNameForKND(this.hr.KND) + " [КНД:" + this.hr.KND + " Версия:" + this.hr.Version + "]");
        }

        protected override XmlDocument generateXmlContent()
        {
            XmlDocument currentXmlDoc = this.document.generateXmlHeaders();
            XmlNode docNode = this.document.getDocumentXmlNode(currentXmlDoc);
            XmlUtil.setAttrValue(docNode, "Источник", "IMPORTED");
            XmlUtil.setAttrValue(docNode, "ИНННП", this.hr.INN);
            XmlUtil.setAttrValue(docNode, "НаимНП", this.hr.PayerName);
            XmlUtil.setAttrValue(docNode, "КПП", this.hr.KPP);
            XmlUtil.setAttrValue(docNode, "КНД", this.hr.KND);
            XmlUtil.setAttrValue(docNode, "Версия", this.hr.Version);
            // ИдПол takes the file's tax code, falling back to IdPol when the header's value is
            // null or empty.
            XmlUtil.setAttrValue(docNode, "ИдПол", string.IsNullOrEmpty(this.hr.TaxCode) ? this.IdPol : this.hr.TaxCode);
            XmlUtil.setAttrValue(docNode, "ИдФайл", this.hr.IdFile);
            XmlUtil.setAttrValue(docNode, "Подписант", this.hr.SignerFIO);
            XmlUtil.setAttrValue(docNode, "УПФИО", this.warrantAccountantFIO);
            XmlUtil.setAttrValue(docNode, "ДатаДок", this.hr.DocDate.ToShortDateString());
            XmlUtil.setAttrValue(docNode, "НомерНП", ((MNSTCFileParser) this.hr).NumDocNP);
            return this.addExtraHeaders(currentXmlDoc);
        }

        protected override void checkIfAccountWarrantNeeded()
        {
            // A sender type other than "2" is questioned only when the INN differs from the local
            // organization code and the version sorts below "5.07". For example, "5.06" prompts
            // and "5.07" does not. Declining the dialog aborts the import with an exception.
            if (((this.hr.SenderType != "2") && (this.innNP != base.engine.LocalOrganization.code)) && (this.hr.Version.CompareTo("5.07") < 0))
            {
                if (!base.engine.getGUI().showWarningDlg("В выбранном заявлении атрибут ПрОтпр (признак отправителя) в тэге СвОтпр не равен 2, что допустимо только для отправки от своего имени.\r\nВсе равно импортировать (документ может быть отвергнут в ЭОД)?", null))
                {
                    throw new Exception("Ошибка в атрибуте ПрПодп!");
                }
            }
            string signerFIO = this.hr.SignerFIO;
            this.isWarrantNeeded = base.checkForWarrantNeeded(this.innNP, this.kppNP, signerFIO, out this.doveritel, true);
            if (this.isWarrantNeeded)
            {
                CourierAbonent localOrganization = CourierEngine.Instance.LocalOrganization;
                if ((this.warrantDoc == null) || (this.warrantDoc.accRepSigner == null))
                {
                    // Without a warrant accountant signer, the name is built from the local
                    // organization's extended properties. Trim drops the outer spaces left by
                    // empty parts, so "A", "B" and "" give "A B".
                    this.warrantAccountantFIO = ((localOrganization.getExtProperty("ExtInfo/LastName1") + " " + localOrganization.getExtProperty("ExtInfo/FirstName1")) + " " + localOrganization.getExtProperty("ExtInfo/MiddleName1")).Trim();
                }
                else
                {
                    Documents.AbonentInfo.FIO fio = this.warrantDoc.accRepSigner.fio;
                    this.warrantAccountantFIO = ((fio.lastName + " " + fio.firstName) + " " + fio.middleName).Trim();
                }
            }
        }

        protected override void checkSignerType()
        {
            if (!string.IsNullOrEmpty(this.hr.SignerType))
            {
                // The expected signer type is "3" when either warrant is needed. Otherwise it is
                // "1" for a 12-character INN and "2" for any other length. Example: a 10-digit INN
                // with no warrant expects "2", so SignerType "1" triggers the warning. A mismatch
                // only warns, and the import goes on.
                string str = (!base.isWarrantNeeded && !this.isWarrantToMyOwnDocsNeeded(base.engine, this.hr.SignerFIO, this.hr.SignerType)) ? ((this.hr.INN.Length == 12) ? "1" : "2") : "3";
                if (!str.Contains(this.hr.SignerType))
                {
                    CourierGUI.Instance.showWarningMessage("Значение ПрПодп (признак подписанта) " + this.hr.SignerType + " в теге Подписант не соответствует форматным требованиям, это может привести к отказу в приеме файла!", null);
                }
            }
        }

        protected override bool isWarrantToMyOwnDocsNeeded(CourierEngine engine, string signerFIO, string signerType)
        {
            // Type "2" is checked as "1" when asking whether an own-documents warrant must be
            // added.
            if (signerType == "2")
            {
                signerType = "1";
            }
            return CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, signerFIO, signerType);
        }

        protected override void createXMLHeaderReader(string filename)
        {
            this.hr = new MNSTCFileParser("XDesc");
        }

        public override string getFileDialogFilter()
        {
            // The dialog offers only files named ON_ZVLRPOK_, then any text, then the local
            // organization code, with an .xml extension.
            return ("XML-файлы заявлений в ТС|ON_ZVLRPOK_*_" + base.engine.LocalOrganization.code + "*.xml");
        }

        public override Type getFileParsingFilterType()
        {
            return new TCParsingFilterPlugin().GetType();
        }

        protected override void initDocument(string fname, bool docChecked)
        {
            // A checked file starts as CHECKED, otherwise as DRAFT. The title joins the subject
            // box text with the application number from the header.
            this.document.init(this.docType, this.hr.KND, this.hr.Version, fname, "Заявление в ТС " + base.cdf.SubjectBox.Text + " №" + ((MNSTCFileParser) this.hr).NumDocNP, base.engine.LocalOrganization.Id, base.recipient.Id, docChecked ? "CHECKED" : "DRAFT");
            this.document.description = base.cdf.SubjectBox.Text.Trim();
        }

        protected override void init()
        {
            base.init();
            base.docType = "TCZAYAV534";
            this.mode141 = false;
            // Example match: ON_ZVLRPOK_1234_5678_123456789012_12345678_abc.xml. The third segment
            // is either 12 digits, or 14 digits followed by two characters from 0-9A-Z and then 3
            // digits. The last segment holds 1 to 36 letters, digits, underscores or hyphens.
            this.filemask = @"^ON_ZVLRPOK_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";
            this.isPeriodEndCheckNeeded = false;
            // Decided once here. A changed setting, or the date passing, takes effect only at the
            // next init.
            this.IsNewDover = getNewDoverFormatDate().CompareTo(DateTime.Now) < 0;
        }

        public static DateTime getNewDoverFormatDate()
        {
            return CourierEngine.Instance.getDateSetting("TC", "NewDoverDate", new DateTime(0x7de, 11, 6));
        }

        protected override string getWarrantXsdName()
        {
            return (this.IsNewDover ? WarrantUtils.ON_DOV_SCHEMA_NAME : WarrantUtils.DOVER_SCHEMA_NAME);
        }

        protected override MemoryFile generateWarrantInternal(CourierAbonent predstLico, string taxcode1, string taxcode2)
        {
            // Before the switch, the warrant comes from WarrantUtils with doverFilenamePrefix;
            // after it, the base implementation builds the warrant.
            return (!this.IsNewDover ? WarrantUtils.generateWarranInternal(this.document, predstLico, taxcode1, taxcode2, base.doverFilenamePrefix) : base.generateWarrantInternal(predstLico, taxcode1, taxcode2));
        }

        protected override void runChecker(string filename, byte[] content)
        {
            base.runChecker(filename, content);
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            // A base failure returns false before the TC header is parsed.
            if (!base.parseFile(filename, content))
            {
                return false;
            }
            this.hr.parse(filename, content);
            // Any difference between the file's VersionAttr and the expected Version stops the
            // import with a WARN-level RegularExceptionWithMessage that names both values.
            if (this.hr.Version != this.hr.VersionAttr)
            {
                throw new RegularExceptionWithMessage("Версия формата " + this.hr.VersionAttr + " неверна, на данный момент должна использоваться версия " + this.hr.Version, "WARN");
            }
            return true;
        }
    }
}
