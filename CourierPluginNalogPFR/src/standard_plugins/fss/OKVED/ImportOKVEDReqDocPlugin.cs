/*
 * Imports a statement on confirming the main type of economic activity (ОВЭД) that was prepared in
 * another program. customCheck parses the chosen file with FSSOKVEDRequestParser and keeps the
 * result in fp. If the file has a registration number and it differs from the local organization's
 * code, an error is shown and the import stops. No FLK plugin is returned, so the base
 * parseAndCheck leaves the document marked as checked. addExtraHeaders marks the document as
 * imported and copies the year and the ОКВЭД code from fp into its headers.
 */
using System;
using System.IO;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    /// <summary>
    /// Импорт заявления о подтверждении ОВЭД, подготовленного во внешней программе: рег. номер в файле
    /// должен совпадать с рег. номером организации.
    /// </summary>
    [CourierDocPlugin]
    public class ImportOKVEDReqDocPlugin : ImportFssDocPlugin
    {
        /// <summary>
        /// Result of the last customCheck; generateDescription and addExtraHeaders read it, and it
        /// is null until customCheck has run.
        /// </summary>
        protected FSSOKVEDRequestParser fp;

        protected override void init()
        {
            base.init();
            docType = "ФСС";
            code = "ОКВЭД_Заяв";
        }

        public override Type getFileParsingFilterType()
        {
            return typeof(FSSOKVEDParsingPlugin);
        }

        public override string getFileDialogFilter()
        {
            return "Заявление о подтверждении ОВЭД|*.xml";
        }

        protected override bool customCheck(string filename)
        {
            fp = new FSSOKVEDRequestParser();
            fp.parse(filename);
            // An empty RegNum in the file passes; only a non-empty number that differs from the
            // account's code blocks the import.
            if (!string.IsNullOrEmpty(fp.RegNum) && fp.RegNum != engine.LocalOrganization.code)
            {
                engine.getGUI().showErrorMessage("Рег. номер " + fp.RegNum + " в заявлении не совпадает с рег. номером в настройках учетной записи!");
                return false;
            }
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            // With no check plugin, parseAndCheck skips FLK, so docChecked stays true once
            // customCheck has passed.
            return null;
        }

        protected override string generateDescription()
        {
            // If fp is still null, the year part of the description is empty.
            return "Запрос на подтверждение ОВЭД за " + fp?.Year + "г.";
        }

        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            XmlNode node = document.getDocumentXmlNode(xml);
            XmlUtil.setAttrValue(node, "Источник", "IMPORTED");
            // Year and ОКВЭД headers are only added when the file was parsed.
            if (fp != null)
            {
                document.addXmlDocHeader(node, "Год", fp.Year, true);
                document.addXmlDocHeader(node, "ОКВЭД", fp.OKVED, true);
            }
        }
    }
}
