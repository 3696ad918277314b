/*
 * Imports DP_INFSOOB participant-information XML files as UCHASTNIK documents.
 * UchParsingFilterPlugin fills the file dialog's extra columns from each XML file's header.
 * ImportUchDocPlugin matches file names against its mask and parses the header with
 * UchEDOFileParser. It rejects files whose version attribute differs from the expected version. It
 * then copies the participant id, operator id and operator ОГРН into the document node.
 */
using System;

using System.IO;
using System.Xml;
using System.Windows.Forms;

using MelveLin.util;
using MelveLin.mns;

using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.GUI;

using CourierPluginNalogPFR.standard_plugins.nalog534.access;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.uchastnik
{
    public class UchParsingFilterPlugin : DefaultFileParsingFilter
    {
        protected UchEDOFileParser header = null;

        public string docTypeFilter { get; set; }


        public override bool parse(string fullpath)
        {
            // Headers are cleared on every call so that values from a previously parsed file do
            // not remain. A non-XML file is accepted with no column values.
            headers.Clear();

            fullPath = fullpath;

            string fileName = Path.GetFileName(fullPath).ToUpper();

            if (!fileName.EndsWith(".XML"))
                return true;

            header = new UchEDOFileParser("XDesc");
            header.parse(fullpath);

            headers.Add("Ид Участника", header.KPP);
            headers.Add("Ид СОС", header.OperatorEDO);
            headers.Add("ОГРН СОС", header.OperatorOGRN);
            return true;
        }
        public override string getFileDialogTitle()
        {
            return "Выберите файл Информации об Участнике ЭДО:";
        }

        public override string[] getExtraColumnNames()
        {
            // These names must match the keys added in parse, and they give the column order shown
            // in the dialog.
            return new string[] { "Ид Участника", "Ид СОС", "ОГРН СОС" };
        }
    }


    // Читалка для "Информации об участнике..." без нажатия кнопок в диалоге плагинов
    public class ImportUchDocPlugin : ImportNalogXmlPlugin534
    {
        protected override void init()
        {
            base.init();
            docType = "UCHASTNIK";
            mode141 = false;
            // The mask requires DP_INFSOOB_ followed by two four-digit groups. Next comes either
            // 12 digits, or 14 digits plus two uppercase letters or digits plus 3 digits. After
            // that come an 8-digit group and an id of 1 to 36 letters, digits, underscores or
            // hyphens, ending in .xml.
            filemask = "^DP_INFSOOB_\\d{4}_\\d{4}_(\\d{12}|\\d{14}[0-9A-Z]{2}\\d{3})_\\d{8}_[0-9_\\-A-Za-z]{1,36}\\.xml$";
            isPeriodEndCheckNeeded = false;
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            if (!base.parseFile(filename, content))
                return false;
            // The header is parsed only after the base accepts the file. A version mismatch throws
            // rather than returning false, and the message names both versions.
            hr.parse(filename, content);
            if(hr.Version != hr.VersionAttr)
                throw new Exception("Версия формата " + hr.VersionAttr + " неверна, на данный момент должна использоваться версия " + hr.Version);
            return true;
        }

        protected override void createXMLHeaderReader(string filename)
        {
            hr = new UchEDOFileParser("XDesc");
        }


        protected override void initDocument(string fname, bool docChecked)
        {
            // The document is created with title Участник ЭДО and state CHECKED or DRAFT according
            // to docChecked. Its description is the trimmed subject text from the form.
            document.init(docType, hr.KND, hr.Version, fname, "Участник ЭДО", engine.LocalOrganization.Id, recipient.Id, docChecked ? "CHECKED" : "DRAFT");
            document.description = cdf.SubjectBox.Text.Trim();
        }

        protected override XmlDocument addExtraHeaders(XmlDocument xml)
        {
            XmlNode n = document.getDocumentXmlNode(xml);
            UchEDOFileParser uchParser = hr as UchEDOFileParser;
            XmlUtil.setAttrValue(n, "ИдУчастЭДО", uchParser.AbonentEDO);
            XmlUtil.setAttrValue(n, "ИдОперЭДО", uchParser.OperatorEDO); // ИД ОЭДО
            XmlUtil.setAttrValue(n, "ОГРНОперЭДО", uchParser.OperatorOGRN);
            return xml;
        }



        public override string getFileDialogFilter()
        {
            // Only names containing the local organisation's code after an underscore are offered.
            return "XML-файлы информации об Участнике ЭДО|DP_INFSOOB_*_" + engine.LocalOrganization.code + "*.xml";
        }


        public override Type getFileParsingFilterType()
        {
            // An instance is created only to return its runtime type, UchParsingFilterPlugin.
            DefaultFileParsingFilter parsingFilter = new UchParsingFilterPlugin();
            return parsingFilter.GetType();
        }

        protected override void checkIfAccountWarrantNeeded()
        {
            // Only the sender INN is recorded as innNP; no warrant is looked up or added here.
            innNP = hr.SenderINN;
        }
    }
}
