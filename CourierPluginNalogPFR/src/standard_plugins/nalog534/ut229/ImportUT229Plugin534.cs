/*
 * Imports UT229 documents from XML files. The file mask and the dialog filter limit the candidate
 * names, and UT229ParsingFilterPlugin decides which parsed files fit. initDocument creates the
 * record from the parsed header hr and the subject box. generateXmlContent copies the header
 * values onto the document node, marked Источник=IMPORTED. Files with KND 1120411 get an extra
 * check before import.
 */
using System;
using System.IO;
using MelveLin.util;
using MelveLin.mns;
using Courier.NET.DB;
using System.Xml;
using Courier.NET.engine;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    public class ImportUT229Plugin534 : ImportNalogXmlPlugin534
    {

        override protected void init() {
            base.init();
            docType = "UT229";            
            mode141 = false;
                       
            // The mask needs one of the listed prefixes plus 2 to 15 letters or digits, not
            // starting with ZVLRPOK, or ON_INSCHET. These are followed by two 4-digit groups, 12
            // digits or 14 digits plus 2 characters plus 3 digits, an 8-digit group and a 1 to 36
            // character id ending in .xml. Example: UT_ABC_1234_5678_123456789012_12345678_x.xml
            // matches.
            filemask = @"^((UT|SR|NO|ON|IU|KO|NP)_(?!ZVLRPOK)[0-9A-Z]{2,15}|ON_INSCHET)_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";
            cachedDoverPrefix = "ut";
            doverFilenamePrefix = "ON_DOV_";
          
            isPeriodEndCheckNeeded = false;
            permittedSignFlags = 3;
        }


        override protected string generateDescription() {

            return MNSSimpleDocumentOld.getReadableNameForKND(hr.KND);
        }



        public override bool isExcludedFromAutoImportAsMainDocument(string filename)
        {
            // Only the file name part is tested. NO_ files are kept out of auto-import as main
            // documents unless their prefix is in the NO229 list; with the default list,
            // NO_ZVIZMIGB_... is kept.
            string upFn = Path.GetFileName(filename).ToUpper();
            return upFn.StartsWith("NO_") && !UT229ParsingFilterPlugin.isInNO229Prefixes(upFn);
        }


        public override string getFileDialogFilter()
        {
            // Each pattern includes the local organization code, so the dialog lists only files
            // carrying it.
            return "XML-файлы представлений НП|UT_*_*_"+engine.LocalOrganization.code+"*.xml;" +                        
                    "SR_*_*_" + engine.LocalOrganization.code + "*.xml;" +
                    "NO_*_*_" + engine.LocalOrganization.code + "*.xml;" +
                    "IU_*_*_" + engine.LocalOrganization.code + "*.xml;" +
                    "KO_*_*_" + engine.LocalOrganization.code + "*.xml;" +
                    "NP_*_*_" + engine.LocalOrganization.code + "*.xml;" +
                    "ON_*_" + engine.LocalOrganization.code + "*.xml";
        }

        public override Type getFileParsingFilterType()
        {
            DefaultFileParsingFilter filter = new UT229ParsingFilterPlugin();
            return filter.GetType();
        }


              


        override protected XmlDocument generateXmlContent() {
            XmlDocument doc = document.generateXmlHeaders();
            XmlNode node = document.getDocumentXmlNode(doc);


            //добавление атрибутов в текущий тег
            XmlUtil.setAttrValue(node, "Источник", "IMPORTED");
            XmlUtil.setAttrValue(node, "ИНННП", hr.INN);
            XmlUtil.setAttrValue(node, "НаимНП", hr.PayerName);
            
            XmlUtil.setAttrValue(node, "КПП", hr.KPP);
            XmlUtil.setAttrValue(node, "КНД", hr.KND);
            XmlUtil.setAttrValue(node, "Версия", hr.Version);
            XmlUtil.setAttrValue(node, "ДатаДок", hr.DocDate.ToString("dd.MM.yyyy"));
            // The header's tax code is used as ИдПол when present; otherwise this plugin's IdPol
            // is used.
            XmlUtil.setAttrValue(node, "ИдПол", string.IsNullOrEmpty(hr.TaxCode)? this.IdPol:hr.TaxCode);
            XmlUtil.setAttrValue(node, "ИдФайл", hr.IdFile);

            XmlUtil.setAttrValue(node, "Подписант", hr.SignerFIO);
            XmlUtil.setAttrValue(node, "УПФИО", this.warrantAccountantFIO);

            XmlUtil.setAttrValue(node, "МЧД", hr.MCHDGuid);

            // addExtraHeaders produces the document that is returned.
            return addExtraHeaders(doc);
        }



        override protected void initDocument(string fname, bool docChecked) {
            // The state is CHECKED or DRAFT according to docChecked, and the title puts
            // Представление НП before the subject.
            document.init(docType, hr.KND, hr.Version, fname, 
                "Представление НП "+cdf.SubjectBox.Text,
                this.engine.LocalOrganization.Id,
                this.recipient.Id,
                docChecked ? "CHECKED" : "DRAFT");
            // The description then keeps only the trimmed subject, without that prefix.
            document.description = cdf.SubjectBox.Text.Trim();
        }

        override protected void checkImportAvailability()
        {
            base.checkImportAvailability();
            if (hr.KND == "1120411") specialKND.ExtraChecker1120411.check(hr);
        }
    }
}
