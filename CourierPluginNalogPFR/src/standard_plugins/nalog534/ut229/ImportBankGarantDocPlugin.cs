/*
 * Imports bank guarantee XML files. init sets the document code and the file-name mask. parseFile
 * runs the base parse, then parses the same bytes into a bank guarantee document and takes the
 * sender's INN and KPP from it. addExtraHeaders later writes the guarantee's number, sum, issue
 * date and currency as document headers from the bankGar field, so parseFile must run first on the
 * same instance.
 */
using System;
using System.Xml;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{


    public class ImportBankGarantDocPlugin: ImportUT229Plugin534
    {
        private Documents.FZ229.BankGarantDocument bankGar;

        protected override void init()
        {
            base.init();
            // The mask below accepts ON_SVBANKGAR_, two four-digit groups, then either 12 digits
            // or 14 digits plus two uppercase letters or digits plus three digits, then eight
            // digits, then 1 to 36 letters, digits, underscores or hyphens, then .xml.
            code = "1114319"; 
            // Маска файла для определения: ON_SVBANKGAR_0000_0000_0000000000_20120612_0001.xml
            filemask = @"^ON_SVBANKGAR_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";
        } // init

        #region метаинфо о плагине

        public override string getFileDialogFilter()
        {
            return "XML-файлы банковских гарантий|ON_SVBANKGAR_*_" + engine.LocalOrganization.code + "*.xml";
        } // getFileDialogFilter

        // Возвращает тип плагина обработки файла
        public override Type getFileParsingFilterType()
        {
            // An instance is built only so that its runtime type can be returned.
            var fpf = new standard_plugins.nalog534.ut229.BankGarantParsingFilterPlugin();
            return fpf.GetType();
        } // getFileParsingFilterType

        #endregion


        protected override bool parseFile(string filename, byte[] content)
        {
            // The base result is kept and returned unchanged, but the guarantee is parsed whatever
            // that result is.
            bool result = base.parseFile(filename, content);

            // парсим xml содержимое файла банковской гарантии
            bankGar = new Documents.FZ229.BankGarantDocument();
            bankGar.parse(content);

            // These values replace whatever INN and KPP the base parse set.
            innNP = bankGar.senderInfo.inn;
            kppNP = bankGar.senderInfo.kpp;

            return result;
        } // parseFile

        #region Extra headers

        protected override XmlDocument addExtraHeaders(XmlDocument xml) {
            base.addExtraHeaders(xml);
            XmlNode n = document.getDocumentXmlNode(xml);

            document.addXmlDocHeader(n, "НомГар", bankGar.BankGarantNum, true);
            document.addXmlDocHeader(n, "СумГар", bankGar.BankGarantSum.ToString(), true);
            // The date is written day first with dots, so 12 June 2012 becomes "12.06.2012".
            document.addXmlDocHeader(n, "ДатаВыдГар", bankGar.BankGarantIssueDate.ToString("dd.MM.yyyy"), true);
            document.addXmlDocHeader(n, "ВалГар", bankGar.BankGarantCurrency, true);

            return xml;
        }

        #endregion

    } // ImportBankGarantDocPlugin
}
