/*
 * Imports a tax-report XML document of type NALOGXML534 and adds handling for its attachments and
 * warrant. The availability check reads the attachment names listed inside the main file and stops
 * if any of them is missing from that file's folder. Unless checks are turned off, it also runs
 * the format checker on each XML attachment and, for one report code, compares header values.
 * importExtraFiles later reuses the same innerAttachments list to validate each name and attach
 * the file. After the base import succeeds, a warrant is added when checkIfAccountWarrantNeeded
 * set isWarrantNeeded. Generated warrants are converted to the format version taken from settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Courier.NET.standard_plugins.nalog;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.engine;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.mns;
using System.IO;
using MelveLin.util;
using System.Xml;
using MelveLin.GUI;
using Courier.NET.GUI;
using System.Text.RegularExpressions;
using CourierPluginNalogPFR.standard_plugins.nalog534.ut229;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class ImportNalogXmlPlugin534 : ImportNalogXmlDocPlugin
    {
        /// <summary>
        /// Attachment file names read from the main document. They are filled during
        /// checkImportAvailability and read by importExtraFiles. If the check has not run, the list
        /// stays empty and no files are attached.
        /// </summary>
        protected List<string> innerAttachments = new List<string>();

        /// <summary>
        /// Calls the base setup first and then overrides docType, which isOneWindowMode tests. It
        /// also clears mode141, so checkIfAccountWarrantNeeded uses the MCHD and signer logic below
        /// instead of the base version.
        /// </summary>
        protected override void init()
        {
            base.init();
            docType = "NALOGXML534";
            mode141 = false;
        }

        /// <summary>
        /// Runs the whole base import first, and only a successful result goes on to the warrant
        /// step. isWarrantNeeded and doveritel are the values set in checkIfAccountWarrantNeeded
        /// below.
        /// </summary>
        public override bool import(string filename)
        {
            bool res = base.import(filename);
            
            if(!res) return res;
            
            if(isWarrantNeeded)
            {
                try
                {
                    addWarrantDocument(doveritel, TaxCode1, TaxCode2);
                }
                catch (Exception ex)
                {
                    // Any failure while adding the warrant rolls the import back. The document
                    // just created is deleted and purged through its plugin actions, and the draft
                    // folder counter is refreshed. False is then returned, so the caller treats
                    // the import as failed.
                    RennefenLogger.error("Ошибка добавления доверенности", ex);
                    CourierGUI.Instance.showWarningMessage("Импорт прерван пользователем по причине найденных неточностей в сведениях о доверенности:\r\n" + ex.Message + "\r\nВнесите необходимые исправления и повторите операцию!");
                    ((DefaultDocumentPlugin)document.getDocPlugin()).performAction("DELETE", "");
                    ((DefaultDocumentPlugin)document.getDocPlugin()).performAction("PURGE", "");
                    engine.getGUI().MainFoldersTree.refreshHotCount("DRAFT", "DRAFT_ALL");
                    return false;
                }
            }
            
            return true;
        }

        protected override void checkImportAvailability()
        {
            string dirname = Path.GetDirectoryName(originalFileName);
            string filename = Path.GetFileNameWithoutExtension(originalFileName);
            GenericArmGUI formMain = GenericArmGUI.getInstance();

            base.checkImportAvailability();


            // Reading the list here also stores it in innerAttachments for importExtraFiles.
            innerAttachments = getInnerAttachments();

            // runChecker reuses the errors field for each attachment. The main file's own errors
            // are therefore kept here and put back at the end.
            List<IMNSFormatError> realErrors = errors;

            if (innerAttachments.Count > 0)
            {
                StringBuilder errorsMessage = new StringBuilder();
                // Every listed file is checked for existence in the main file's folder before any
                // checker runs. All missing names are reported together, so two missing
                // attachments give a two-line list in one warning.
                foreach (string attach in innerAttachments)
                {
                    if (!File.Exists(dirname + "\\" + attach))
                        errorsMessage.AppendLine(TextUtils.truncateFileName(attach, 32));
                }

                string s_error = errorsMessage.ToString();
                if (!String.IsNullOrEmpty(s_error))
                {
                    throw new RegularExceptionWithMessage("Не обнаружены следующие файлы-приложения, перечисленные в основном документе:\r\n" + s_error, "WARN");
                }

                // In no-FLK mode, attachments are only checked for existence. Otherwise each name
                // ending in .xml, compared in lower case, goes through the format checker, and
                // other extensions are skipped.
                if (!noFLKMode)
                {
                    foreach (string attach in innerAttachments)
                    {
                        if (!attach.ToLower().EndsWith(".xml"))
                        {
                        }
                        else
                        {
                            runChecker(dirname + "\\" + attach, null);
                            if (errors != null && errors.Count > 0)
                            {
                                byte[] file = FileUtils.ReadNoLessThan(dirname + "\\" + attach, 1024 * 1024);
                                // If the user declines to ignore the errors, the import stops. In
                                // both branches errors is cleared, so the next attachment starts
                                // with an empty result.
                                if (!askToIgnoreErrors(errors, file, Path.GetFileName(attach)))
                                {
                                    errors = null;
                                    throw new RegularExceptionWithMessage("Импорт прекращен из-за обнаруженной ошибки в приложенном файле " + TextUtils.truncateFileName(attach, 32) + "!", "WARN");
                                }
                                else
                                {
                                    errors = null;
                                }
                            }
                            // Runs for every XML attachment, including those whose checker errors
                            // the user chose to ignore.
                            extraCheckAttachment(dirname + "\\" + attach);
                        }
                    }
                }

            }

            errors = realErrors;
        }
        public override bool isOneWindowMode()
        {
            // The settings-based mode is used only while docType is still NALOGXML534. A subclass
            // that changes docType in init gets the engine's general mode instead.
            return docType == "NALOGXML534" ? CourierEngine.isOneWindowModeBySettings() : CourierEngine.isOneWindowMode();
        }

        public override bool isExcludedFromAutoImportAsMainDocument(string filename)
        {
            // The NO_NDS prefix is compared in upper case, so no_nds.xml is excluded too. The
            // NO229 prefix check receives the file name in its original case.
            string fileName = System.IO.Path.GetFileName(filename).ToUpper();
            return fileName.StartsWith("NO_NDS.") || UT229ParsingFilterPlugin.isInNO229Prefixes(System.IO.Path.GetFileName(filename));
        }

        /// <summary>
        /// Virtual so a subclass can read the list differently. The result is also stored in
        /// innerAttachments.
        /// </summary>
        protected virtual List<string> getInnerAttachments()
        {
            List<string> atts = NBOAdditionsValidator.getInnerAttachements(originalFileName);
            innerAttachments = atts;
            return atts;
        }

        protected override void checkSignerType()
        {
            if (String.IsNullOrEmpty(hr.SignerType)) return;
            // With a warrant, either for another principal or for the user's own documents, the
            // allowed signer codes are 2, 4 and 6; otherwise they are 1, 3 and 5. The test is a
            // substring check on that text, so SignerType 4 passes when a warrant is needed and
            // only triggers a warning otherwise.
            string neededTypes = isWarrantNeeded || isWarrantToMyOwnDocsNeeded(engine, hr.SignerFIO, hr?.SignerType ?? "1") ? "2,4,6" : "1,3,5";
            if (!neededTypes.Contains(hr.SignerType))
                CourierGUI.Instance.showWarningMessage("Значение ПрПодп (признак подписанта) " + hr.SignerType +
                    " в тэге Подписант не соответствует форматным требованиям, это может привести к отказу в приеме файла!");
        }

        protected virtual void extraCheckAttachment(string attName)
        {
            // The extra header comparison runs only for this one report code, and subclasses can
            // override the method.
            if (hr.KND == "1151001")
            {
                extraCheckAttachmentInner(attName);
            }
        }

        /// <summary>
        /// Parses the attachment's header and compares it with the main header hr. A
        /// correction-number mismatch asks the user and, if they accept, is recorded in
        /// FLKWarnings. A format-version mismatch always stops the import. Both comparisons are
        /// exact string equality, so "0" and "00" count as different.
        /// </summary>
        protected virtual void extraCheckAttachmentInner(string attName, bool compareCorrNum = true, bool compareFormatVersion = true)
        {
            string corrnum = hr.CorrNum;
            MNSXmlFileHeaderInfo hnbo = new MNSXmlFileHeaderInfo("XDesc");
            hnbo.parse(attName);
            // From here on, messages use only the bare file name.
            attName = Path.GetFileName(attName);
            if (compareCorrNum)
            {
                string corrnum1 = hnbo.CorrNum;
                RennefenLogger.info("Сверяем номер корректировки основного документа " + corrnum + " и вложения " + hnbo.CorrNum);
                if (corrnum != corrnum1)
                {
                    if (!CourierGUI.Instance.showWarningDlg("Номер корректировки в исходном документе \"" + corrnum + "\" не совпадает с номером корректировки " + corrnum1 + " во вложении \"" + attName + "\"\n Продолжить импорт?"))
                    {
                        throw new RegularExceptionWithMessage("Импорт прекращен из-за обнаруженной ошибки в приложенном файле " + TextUtils.truncateFileName(attName, 32) + " (расхождение НомКорр)!", "WARN");
                    }
                    FLKWarnings += "Расхождение НомКорр в " + TextUtils.truncateFileName(attName, 32) + "\r\n";
                }
            }

            if (compareFormatVersion && hr.VersionAttr != hnbo.VersionAttr)
            {
                throw new RegularExceptionWithMessage(String.Format("Расхождение версии формата главного файла {0} и вложения {1} ({2})", hr.VersionAttr, TextUtils.truncateFileName(attName, 32), hnbo.VersionAttr), "WARN");
            }
        }

        protected override void importExtraFiles()
        {
            string dirname = Path.GetDirectoryName(originalFileName);
            string filename = Path.GetFileNameWithoutExtension(originalFileName);

            // filename already has its extension removed. It is split on underscores, and fewer
            // than seven parts means no attachments are imported at all. For example,
            // NO_BUH_A_B_C_D_E yields the mask NO_*_A_B_C_E_*_*.* from parts 2, 3, 4 and 6.
            string[] fparts = Path.GetFileNameWithoutExtension(filename).Split("_".ToCharArray());
            if (fparts.Length < 7)
                return;

            IDocumentPlugin plugain = document.getDocPlugin();
            GenericArmGUI formMain = GenericArmGUI.getInstance();

            List<string> attachments = innerAttachments;

            string atachedList = "";
            bool atachedSkipped = false;

            // The first pass validates every attachment and throws on the first bad one, so
            // nothing is attached unless all of them pass.
            for (int i = 0; i < attachments.Count; i++)
            {
                string attName = attachments[i];
                string attPath = dirname + "\\" + attName;

                if (NBOAdditionsValidator.canAttach(filename, attName))
                {
                    FileInfo fi = new FileInfo(attPath);
                    if (fi.Length == 0)
                    {
                        throw new RegularExceptionWithMessage("Файл " + TextUtils.truncateFileName(attName, 32) + " имеет нулевую длину и не будет добавлен как вложение!", "WARN");
                    }

                    if (filename.ToUpper().StartsWith("NO_BUH") || filename.ToUpper().StartsWith("NO_BOUPR"))
                    {
                        string mask = RegExHelper.WildcardToRegex("NO_*_" + fparts[2] + "_" + fparts[3] + "_" + fparts[4] + "_" + fparts[6] + "_*_*.*");
                        Regex r = new Regex(mask, RegexOptions.IgnoreCase);

                        if (!r.IsMatch(attName))
                            throw new RegularExceptionWithMessage("Файл " + TextUtils.truncateFileName(attName, 32) + " не может быть приложен, так как его имя не подчиняется форматным требованиям!", "WARN");
                    }
                    
                }
                else
                {
                    throw new RegularExceptionWithMessage("Файл " + TextUtils.truncateFileName(attName, 32) + " не может быть приложен, т.к. его префикс или расширение не соответствуют допустимым согласно справочнику.\r\nВ случае, если Вы считаете это неправильным, обратитесь в Центр поддержки клиентов.", "WARN");
                }

            }

            // The second pass attaches each file in list order and records it in
            // importedAttachments.
            for (int i = 0; i < attachments.Count; i++)
            {

                string attName = attachments[i];
                string attPath = dirname + "\\" + attName;

                if (GenericArmEngine.devMode)
                    RennefenLogger.info("Начало внесения вложения " + attName + " в БД");
                ((DefaultDocumentPlugin)plugain).attachFile(attPath);
                if (GenericArmEngine.devMode)
                    RennefenLogger.info("Конец внесения вложения в БД");

                importedAttachments.Add(attName);

                // иначе сообщение занимает весь экран
                if (i > 3 && i != attachments.Count - 1)
                {
                    if (!atachedSkipped)
                    {
                        atachedList += "...\r\n";
                        atachedSkipped = true;
                    }
                }
                else
                    atachedList += TextUtils.truncateFileName(attachments[i], 32) + "\r\n";

            }

            // The count comes from the document's own attachment list rather than from this loop.
            atachedList =  "К файлу " + TextUtils.truncateFileName(filename + ".xml", 32) + " приложено " + document.getAttachments().Count.ToString() + " дополнительных файлов: \r\n" + atachedList;

            // No message is shown when there are no attachments.
            if (attachments.Count > 0)
                formMain.showMessage(atachedList);
        }

        protected override void checkIfAccountWarrantNeeded()
        {
            // In mode141 the base logic is used unchanged.
            if(mode141)
            {
                base.checkIfAccountWarrantNeeded();
                return;
            }

            //определяем, не указана ли в основном документе МЧД
            if (!String.IsNullOrEmpty(hr.MCHDGuid) && MCHDRegex.IsMatch(hr.MCHDGuid))
            {
                RennefenLogger.info("Обнаружена МЧД " + hr.MCHDGuid + ", ИСоП не прикладываем");
                return;
            }

            // For two specific report codes with an empty INN, the local organization's code is
            // filled in and the warrant check is skipped. The first code applies when PayerType is
            // 1, the second when the extra value is 1.
            if (string.IsNullOrWhiteSpace(hr.INN) && 
                                          (hr.KND.Equals("1150001") && hr.PayerType.Equals("1") || 
                                           (hr.KND.Equals("1150007") && hr.getExtraValue("УВПСХ@ПрЗаяв").Equals("1"))))
            {
                hr.INN = CourierEngine.Instance.LocalOrganization.code;
                return;
            }



            // Signer type 1 with a taxpayer INN different from the local organization's makes the
            // code ask the user. Continuing adds an FLK warning, and declining stops the import.
            if (hr.SignerType == "1" && innNP != ((GenericArmEngine)engine).LocalOrganization.code)
            {
                if (!engine.getGUI().showWarningDlg("В выбранном файле отчетности атрибут ПрПодп (признак подписанта) в тэге Подписант равен 1, что допустимо только для отправки своей отчетности.\r\nВсе равно импортировать (документ может быть отвергнут в ЭОД)?"))
                {
                    throw new RegularExceptionWithMessage("Ошибка в атрибуте ПрПодп!", "WARN");
                }
                FLKWarnings += "ПрПодп=1, что допустимо только для отправки своей отчетности\r\n";
            }
            string realSigner = hr.SignerFIO;

            // Определяет нужно ли отправлять доверенность, если да, то создает запись в БД и связывает исходный документ с ней.
            isWarrantNeeded = checkForWarrantNeeded(innNP, kppNP, realSigner, hr.SignerType, out doveritel, true);
        }

        protected override bool isWarrantToMyOwnDocsNeeded(CourierEngine engine, string signerFIO, string signerType)
        {
            // Checks the local organization; the engine argument is not used.
            return CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, signerFIO, signerType);
        }

        protected override MemoryFile generateWarrantInternal(CourierAbonent doveritel, string taxcode1, string taxcode2)
        {
            // The base warrant XML is parsed again and converted to the version from
            // getCurrentDoverVersion. It is then saved through saveIn1251 under its ИдФайл
            // attribute plus .xml.
            var file = base.generateWarrantInternal(doveritel, taxcode1, taxcode2);

            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(new MemoryStream(file.Content));
            xdoc = DoverConverter.ConvertToNewDover(xdoc, getCurrentDoverVersion());

            return new MemoryFile(XmlUtil.getAttrValue(xdoc.DocumentElement, "ИдФайл") + ".xml", XmlUtil.saveIn1251(xdoc));
        }

        protected override string getWarrantXsdName()
        {
            return WarrantUtils.ON_DOV_SCHEMA_NAME;
        }


        public static string getCurrentDoverVersion()
        {
            // Reads the Dover/FormatVersion setting and falls back to 5.02 when it is not set.
            return CourierEngine.Instance.getSetting("Dover", "FormatVersion", "5.02");
        }
    }
}
