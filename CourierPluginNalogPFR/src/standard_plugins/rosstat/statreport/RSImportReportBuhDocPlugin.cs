/*
 * Imports a single accounting report XML file as a Rosstat statistical report. init restricts file
 * names with a regular expression. initDocument resolves the recipient TOGS and creates the
 * document as отчетСтат/БухСтатОтч, and generateXmlContent fills its header attributes from the
 * parsed file header. Internal file names get the organisation's OGS code, and the recipient list
 * shows only non-CEMP contragents with the OGS code preselected. Warrants, signer type, extra
 * files and the availability check are switched off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using MelveLin.transport;
using MelveLin.mns;
using CourierPluginNalogPFR.Utils;
using System.Security.Cryptography.X509Certificates;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.GUI;
namespace CourierPluginNalogPFR.standard_plugins.rosstat.statreport
{
    public class RSImportReportBuhDocPlugin : ImportNalogXmlPlugin534
    {
        protected override void init()
        {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "БухСтатОтч";

            // The mask requires NO_, then a form code of 1 to 10 capitals or digits, then two
            // dd-dd groups. Next comes either 12 digits, or 14 digits plus 2 characters plus 3
            // digits, then 8 digits. The name ends with 1 to 36 hex digits, underscores or dashes
            // before .xml.
            filemask = @"^NO_[A-Z0-9]{1,10}_\d{2}-\d{2}_\d{2}-\d{2}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-F]{1,36}\.xml$";
            isPreviewDocEnabled = true;
        }
        #region Переопределение методов GenericImportDocPlugin

        protected override XmlDocument generateXmlContent()
        {
            XmlDocument doc = document.generateXmlHeaders();

            XmlNode econtNode = document.getDocumentXmlNode(doc);

            // источник - созданный документ или загруженный
            XmlUtil.setAttrValue(econtNode, "Источник", "IMPORTED");

            XmlUtil.setAttrValue(econtNode, "КНД", hr.KND);
            XmlUtil.setAttrValue(econtNode, "ГодОтч", hr.PeriodYear);
            // ПериодОтч keeps the raw period code, and ТипПериода holds its readable form.
            XmlUtil.setAttrValue(econtNode, "ПериодОтч", hr.PeriodCode);
            XmlUtil.setAttrValue(econtNode, "ТипПериода", MNSSimpleDocumentOld.getReadablePeriodForCode(hr.PeriodCode, "", ""));
            XmlUtil.setAttrValue(econtNode, "ИдФайл", hr.IdFile);
            XmlUtil.setAttrValue(econtNode, "НомерПериода", "1");
            XmlUtil.setAttrValue(econtNode, "НомерОтч", "1");
            XmlUtil.setAttrValue(econtNode, "ВидОтч", "бухгалтерский");
            // ИдПол takes TaxCode2 when it is set and IdPol otherwise.
            XmlUtil.setAttrValue(econtNode, "ИдПол", string.IsNullOrEmpty(TaxCode2) ? IdPol : TaxCode2);
            XmlUtil.setAttrValue(econtNode, "ИНННП", hr.INN);
            XmlUtil.setAttrValue(econtNode, "КПП", hr.KPP);
            XmlUtil.setAttrValue(econtNode, "Версия", hr.Version);
            XmlUtil.setAttrValue(econtNode, "КоррНом", hr.CorrNum);
            XmlUtil.setAttrValue(econtNode, "ТОГС", recipient.code);

            return addExtraHeaders(doc);
        }

        // указание из той же статьи, что все файлы статотчетности (кроме бухгалтерской ф.1 и ф.2) являются дополнительными
        public override bool isExcludedFromAutoImportAsMainDocument(string filename)
        {
            // The header is parsed from the file itself. A file is excluded only when its KND
            // starts with neither 071 nor 171 and its name passes the NBO test, so KNDs with those
            // two prefixes are never excluded.
            createXMLHeaderReader(filename);
            hr.parse(filename);

            String knd = hr.KND;
            return !knd.StartsWith("071") && // общий баланс
                   !knd.StartsWith("171") && // общий ПФД
                   RosstatHelper.isRosstatNBOFilename(Path.GetFileName(filename)); // не БО
        }

        protected override void checkIfAccountWarrantNeeded()
        {
            // в этом типе Росстат не имет доверенностей
            isWarrantNeeded = false;
        }

        protected override void checkImportAvailability()
        {
            // это делается в файловом фильтре
        }

        public override Type getFileParsingFilterType()
        {
            // An instance is created only to return its type.
            RSBOParsingFilterPlugin f = new RSBOParsingFilterPlugin();
            return f.GetType();
        }
        
        public override string getFileDialogFilter()
        {
            return "XML-файлы налоговой отчетности|NO_*_*_*.xml";
        }

        protected override void initDocument(string fname, bool docChecked)
        {
            // теги ТОГС у раличных юр.лиц-респондентов могут совпадать
            CourierAbonentRespondent myCompany = engine.LocalOrganization as CourierAbonentRespondent;

            bool isCEMP;
            // The chosen recipient is passed through fixCEMPContragent, and the result becomes the
            // document's recipient. A null result aborts the import with a WARN-level exception.
            CourierAbonent rcpt = CourierAbonentRespondent.fixCEMPContragent(recipient, out isCEMP);
            if (rcpt == null)
                throw new RegularExceptionWithMessage("Не удалось обнаружить ТОГС-получатель в БД!", "WARN");

			document.init(RSDocPlugin.RS_TYPE_PREFIX + "отчетСтат", "БухСтатОтч", version, fname,
													cdf.SubjectBox.Text.Trim(),
													engine.LocalOrganization.Id, rcpt.Id,
													docChecked ? "CHECKED" : "DRAFT");
        }


        /// <summary>
        /// Parts 2 and 3 of the name, split on "_", are replaced by the OGS code and the parts are
        /// joined again. With code "123", NO_X_a_b_c_d_e.xml becomes NO_X_123_123_c_d_e.xml. A name
        /// with fewer than four parts throws.
        /// </summary>
        protected override String generateInternalFileName(String filename)
        {
            String ogsKnd = engine.LocalOrganization.getExtProperty("РосстатКодОГС");

            String[] fnameParts = filename.Split("_".ToCharArray());
            fnameParts[2] = ogsKnd;
            fnameParts[3] = ogsKnd;
            String newFilename = "";
            foreach (string s in fnameParts)
            {
                newFilename += s + "_";
            }
            // The loop leaves a trailing underscore, which Substring removes.
            return newFilename.Substring(0,newFilename.Length-1);
        }

        public override bool isAvailableForAbonent(CourierAbonent abn, out String errorMessage)
        {
            errorMessage = "";
            return abn.type.Equals("Респондент");
        }

        protected override void importExtraFiles()
        {
            // последующие файлы книжки балансов не реальзуем
            return;
        }

        protected override void checkSignerType()
        {
            // в этой процедуре не нужно
        }


        #endregion

        #region Режим ИП - только для Ростстата - в списке Контрагентов выводим только ТОГС-и

        /// <summary>
        /// The cast treats the local organisation as a respondent, and CEMP contragents are left
        /// out of the list.
        /// </summary>
        public override List<CourierAbonent> getAvailableRecipients()
        {
            CourierAbonentRespondent lo = engine.LocalOrganization as CourierAbonentRespondent;
            return lo.getAvailableContragentsNoCEMP();
        }

        /// <summary>
        /// Selects the first recipient whose code equals РосстатКодОГС. If none matches, the combo
        /// keeps its current selection.
        /// </summary>
        protected override void chooseDefaultRecipient(ComboBox combo)
        {
            // выберем ОГС по умолчанию
            string ogsCode = engine.LocalOrganization.getExtProperty("РосстатКодОГС");

            // найдем первый ТОГС
            for (int i = 0; i < rcpts.Count; i++)
            {
                CourierAbonent abn = rcpts[i];
                if (abn.code == ogsCode)
                {
                    combo.SelectedIndex = i;
                    break;
                }
            }
        }
        #endregion
    }
}
