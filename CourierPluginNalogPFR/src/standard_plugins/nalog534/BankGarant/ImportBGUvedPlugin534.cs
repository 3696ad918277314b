/*
 * Imports bank-guarantee issue notices from VO_FVBG XML files. parseFile runs the base import
 * parse and then MNSBankGarantParser on the same content. The bank parser replaces hr, so
 * generateXmlContent and initDocument, which run after parsing, read the header and notice fields
 * from it. The signer-type and warrant checks are disabled by empty overrides.
 */
using MelveLin.engine;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System;
using System.Windows.Forms;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    public class ImportBGUvedPlugin534 : ImportNalogXmlPlugin534
    {
        MelveLin.mns.MNSBankGarantParser bgParser = null;

        protected override void init()
        {
            base.init();
            docType = "FVBG534";
            mode141 = false;
            // The name contains two 4-digit groups, then either 12 digits or 14 digits, 2 letters
            // or digits and 3 digits, then 8 digits and a 1–36 character identifier; for example,
            // VO_FVBG_1234_5678_123456789012_12345678_a1.xml.
            filemask = @"^VO_FVBG_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";

            isPeriodEndCheckNeeded = false;
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            // A new parser is created for each file so values from a previous file do not carry
            // over; if the base parse fails, the bank parse is skipped.
            bgParser = new MelveLin.mns.MNSBankGarantParser("xdesc");
            if (!base.parseFile(filename, content)) return false;
            bgParser.parse(filename, content);
            RennefenLogger.info("ИННБанк: " + bgParser.SenderINN);
            // From here on, hr refers to the bank parser, so KND, Version, TaxCode, IdFile and
            // SignerFIO are taken from it.
            hr = bgParser;
            return true;
        }

        protected override void checkIfAccountWarrantNeeded()
        {
            //В уведомлении банк нам ничего не выдает :-)
        }

        protected override XmlDocument generateXmlContent()
        {
            XmlDocument doc = document.generateXmlHeaders();
            XmlNode root = document.getDocumentXmlNode(doc);
            XmlUtil.setAttrValue(root, "Источник", "IMPORTED");
            XmlUtil.setAttrValue(root, "ИНННП", bgParser.INN);
            XmlUtil.setAttrValue(root, "НаимНП", bgParser.PayerName);
            XmlUtil.setAttrValue(root, "КПП", bgParser.KPP);
            XmlUtil.setAttrValue(root, "КНД", hr.KND);
            XmlUtil.setAttrValue(root, "Версия", hr.Version);
            // Falls back to IdPol when the parsed TaxCode is empty.
            XmlUtil.setAttrValue(root, "ИдПол", String.IsNullOrEmpty(hr.TaxCode) ? IdPol : hr.TaxCode);
            XmlUtil.setAttrValue(root, "ИдФайл", hr.IdFile);
            XmlUtil.setAttrValue(root, "Подписант", hr.SignerFIO);
            XmlUtil.setAttrValue(root, "УПФИО", warrantAccountantFIO);
            XmlUtil.setAttrValue(root, "НомУвед", bgParser.UvedNumber);
            XmlUtil.setAttrValue(root, "НомГар", bgParser.GarantNumber);
            XmlUtil.setAttrValue(root, "НомДогГар", bgParser.GarantDogNumber);

            return addExtraHeaders(doc);
        }

        protected override void initDocument(string fname, bool docChecked)
        {
            document.init(docType, hr.KND, hr.Version, fname, "Уведомление о выдаче б/г " + cdf.SubjectBox.Text,
                        engine.LocalOrganization.Id,
                        recipient.Id,
                        docChecked ? "CHECKED" : "DRAFT");
            document.description = cdf.SubjectBox.Text.Trim();
        }

        public override string getFileDialogFilter()
        {
            // Limits the dialog to files that contain this organization's code after a VO_FVBG_*_
            // prefix.
            return "XML-файлы уведомлений о выдаче банковских гарантий|VO_FVBG_*_" + engine.LocalOrganization.code + "*.xml";
        }

        public override Type getFileParsingFilterType()
        {
            return new BGParsingFilterPlugin().GetType();
        }

        protected override void checkSignerType()
        {
            //Оставляем пустой - чтобы не проверялось что подписант арбитражный управляющий (так как здесь подписант банк) 
            //т.е. проверку на типы подписантов при импорте снимаем, т.к. импорт внешний (и не согласуется с контролями ФНС)
        }
    }
}
