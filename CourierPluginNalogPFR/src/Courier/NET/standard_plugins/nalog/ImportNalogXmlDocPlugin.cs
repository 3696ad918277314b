/*
 * Imports a tax-reporting XML file. init builds a file-name mask that also admits extra prefixes
 * from settings. parseFile optionally runs the format-logical check, then creates the header
 * reader hr and parses the file's headers. checkImportAvailability rejects the file, or asks the
 * user, when its name, sender INN, correction number or period end are unacceptable, and
 * generateXmlContent later copies the parsed headers into attributes of the document node. The hr
 * field is shared state: parseFile or getParser creates it, and initDocument, generateDescription,
 * the checks and the header writers all read it, so parseFile must run before any of them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.mns;
using MelveLin.engine;
using Courier.NET;
using System.ServiceModel;
using System.Threading;
using MelveLin;
using System.Text.RegularExpressions;

namespace Courier.NET.standard_plugins.nalog
{
    /// <summary>
    /// импорт в формате налоговой отчетности (XML)
    /// </summary>
    [CourierDocPlugin]
    public class ImportNalogXmlDocPlugin : ImportNalogDocPlugin
    {
        /// <summary>
        /// Header reader; stays null until createXMLHeaderReader runs.
        /// </summary>
        protected MNSXmlFileHeaderInfo hr = null;

        /// <summary>
        /// Subclasses can set this to false to skip the dialog about a reporting period that has
        /// not ended yet.
        /// </summary>
        protected bool isPeriodEndCheckNeeded = true;

        /// <summary>
        /// Matches a GUID written as 8-4-4-4-12 hex digits, e.g.
        /// 01234567-89ab-cdef-0123-456789abcdef.
        /// </summary>
        public static readonly Regex MCHDRegex = new Regex(@"^[\da-fA-F]{8}-[\da-fA-F]{4}-[\da-fA-F]{4}-[\da-fA-F]{4}-[\da-fA-F]{12}$", RegexOptions.IgnoreCase | RegexOptions.Compiled);


        protected override XmlDocument generateXmlContent()
        {
            XmlDocument xmlAddInfo = document.generateXmlHeaders();

            XmlNode xmlDoc = document.getDocumentXmlNode(xmlAddInfo);
            XmlUtil.setAttrValue(xmlDoc, "Источник", "IMPORTED");

            addHeaders(xmlAddInfo);

            return xmlAddInfo;
        }

        public void addHeaders(XmlDocument xml)
        {
            // The order matters: addExtraHeaders runs second so that it can overwrite the НаимНП
            // value written by addHeaders1.
            addHeaders1(xml);
            addExtraHeaders(xml);
        }

        private void addHeaders1(XmlDocument xml)
        {
            var docNode = document.getDocumentXmlNode(xml);
		    XmlUtil.setAttrValue(docNode, "ИНННП", hr.INN);
		    XmlUtil.setAttrValue(docNode, "НаимНП", hr.PayerName);
		    XmlUtil.setAttrValue(docNode, "КПП", hr.KPP);
		    XmlUtil.setAttrValue(docNode, "КНД", hr.KND);
		    XmlUtil.setAttrValue(docNode, "Версия", hr.Version);
		    XmlUtil.setAttrValue(docNode, "КоррНом", hr.CorrNum);
		    XmlUtil.setAttrValue(docNode, "ГодОтч", hr.PeriodYear);
		    XmlUtil.setAttrValue(docNode, "ТипИнфо", hr.TypeInfo);
            RennefenLogger.info("ТипИнфо:" + hr.TypeInfo);
		    XmlUtil.setAttrValue(docNode, "ДатаДок", hr.DocDate.ToString("dd.MM.yyyy"));
		    // An empty period code is written as "34". An empty tax code falls back to IdPol,
		    // which parseFile may have taken from the file name.
		    XmlUtil.setAttrValue(docNode, "ПериодОтч", String.IsNullOrEmpty(hr.PeriodCode) ? "34" : hr.PeriodCode);
		    XmlUtil.setAttrValue(docNode, "ИдПол", String.IsNullOrEmpty(hr.TaxCode) ? IdPol : hr.TaxCode);
		    // TaxCode1 is set by parseFileName from segment 2 of the internal name.
		    XmlUtil.setAttrValue(docNode, "КодНОРег", TaxCode1);
		    XmlUtil.setAttrValue(docNode, "ИдФайл", hr.IdFile);
		    XmlUtil.setAttrValue(docNode, "Подписант", hr.SignerFIO);
		    XmlUtil.setAttrValue(docNode, "УПФИО", warrantAccountantFIO);
		    XmlUtil.setAttrValue(docNode, "НаимФОтч", MNSSimpleDocumentOld.getReadableNameForKND(hr.KND));
			
			if (!String.IsNullOrEmpty(hr.MCHDGuid) && MCHDRegex.IsMatch(hr.MCHDGuid)) //проверка на соотвествие по regex стандартной руководящей документации для  GUID
				XmlUtil.setAttrValue(docNode, "МЧД", hr.MCHDGuid);	
        }			

        protected virtual XmlDocument addExtraHeaders(XmlDocument xml)
        {
            // Any exception here is logged as a warning and swallowed, so header generation still
            // completes.
            try
            {
                // When hr.NDFLIsWarrantForUl is set and the warrant names a represented payer,
                // НаимНП is replaced by that payer's last, first and middle names joined by
                // spaces.
                if (hr.NDFLIsWarrantForUl && warrantDoc != null && warrantDoc.representedPayer != null)
                {
                    XmlUtil.setAttrValue(document.getDocumentXmlNode(xml), "НаимНП",
                                         warrantDoc.representedPayer.fio.lastName + " " +
                                         warrantDoc.representedPayer.fio.firstName + " " +
                                         warrantDoc.representedPayer.fio.middleName);
                }
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка добавления НаимНП: " + ex.Message);
            }
            return xml;
        }

        protected override void initDocument(string fname, bool docChecked)
        {
            // The KND code and version come from the parsed headers, and the state follows
            // docChecked: CHECKED or DRAFT.
            document.init(docType, hr.KND, hr.Version, fname, "Файл НО " + cdf.SubjectBox.Text,
                          engine.LocalOrganization.Id, recipient.Id, docChecked ? "CHECKED" : "DRAFT");
            document.description = cdf.SubjectBox.Text.Trim();
        }

        protected override string generateInternalFileName(string filename)
        {
            // XML files keep the name they arrived with.
            return filename;
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            if (!noFLKMode)
            {
                // With in-memory content only the bare file name is passed; when content is null,
                // the full local path is passed so runChecker can read the file size.
                runChecker(content == null ? filename : Path.GetFileName(filename), content);
                // If the check found errors and the user declines to ignore them, import stops by
                // returning false.
                if (errors != null && errors.Count > 0)
                    if (!askToIgnoreErrors(errors, content, "")) return false;
            }

            createXMLHeaderReader(filename); //для каждого плагина свой механизм парсинга
            
            // The prefix test is case-insensitive, and the mode is set before hr.parse runs.
            if (Path.GetFileName(filename).ToUpper().StartsWith("NO_NDFL2_"))
            {
                hr.NDFL2011Mode = true;
            }

            hr.parse(filename, content);

            //для 2-НДФЛ ищем название организации
            if (hr.NDFL2011Mode && hr.INN.Length == 12)
            {
                // For such files with a 12-digit INN, the payer name becomes the name of an
                // abonent of type НП registered under that INN, if one exists.
                CourierAbonent rcpt = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE = @param1 AND ABN_CODE = @param2",
                                                         new object[] {"НП", hr.INN});
                if (rcpt != null) hr.PayerName = rcpt.Name;
            }

            IdFile = hr.IdFile;
            IdDoc = "";
            IdPol = hr.TaxCode;
            innNP = hr.INN;
            kppNP = hr.KPP;

            String[] splittname = filename.Split('_');

            // The whole filename argument is split, so segment 3 is the fourth '_' part: in
            // NO_AAA_1111_2222_... it is 2222.
            if (IdPol.Length == 0)
            {
                if (splittname.Length>3)  //NO_NNNN_NNNN_NNNYYYYMM_YYYYMMDD_ИДФАЙЛ --   ИД получателя(ФНС)
                    IdPol = splittname[3];
            }


            if (String.IsNullOrEmpty(hr.PeriodYear))
            {
                //заполним период для ответа на ФСС (иначе сломается сравнение периодов НО и ФСС)
                if (Path.GetFileName(filename).StartsWith("NO_SRCHIS"))
                {
                    //NO_SRCHIS_33_7700_000233_20200521_00001
                    DateTime dt =
                          DateTime.ParseExact(Path.GetFileName(filename).Split('_')[5], "yyyyMMdd",
                        System.Globalization.CultureInfo.InvariantCulture);
                    // The sixth '_' segment is read as yyyyMMdd and its year minus one becomes
                    // PeriodYear, so a segment in 2021 gives 2020. A segment that is not such a
                    // date makes ParseExact throw FormatException.
                    hr.PeriodYear = (dt.Year - 1).ToString();
                    
                }
            }
            
            
            return true;
        }

        /// <summary>
        /// Replaces the shared hr with a new reader for the document's file name but does not call
        /// parse on it.
        /// </summary>
        public MNSXmlFileHeaderInfo getParser(CourierDocument doc)
        {
            createXMLHeaderReader(doc.filename);
            return hr;
        }


        /// <summary>
        /// Subclasses override this to supply their own header reader; this one passes "XDesc".
        /// </summary>
        protected virtual void createXMLHeaderReader(string filename)
        {
            hr = new MNSXmlFileHeaderInfo("XDesc");
        }


        protected virtual void runChecker(string filename, byte[] content)
        {
            MNSFileParser mnsParser = engine.getMNSFileParser();
            long size = 0;

            // The size comes from the disk file when content is null, otherwise from the byte
            // array.
            if (content == null)
            {
                //контролируем размер только по файлам локальной ФС
                FileInfo fi = new FileInfo(filename);
                size = fi.Length;
            }
            else
                size = content.Length;

            // 104857600 bytes is 100 MiB. Above that the user may skip the check; doing so adds a
            // note to FLKWarnings and returns without assigning errors.
            if (size > 104857600L)
            {
                if (!CourierGUI.Instance.showWarningDlg("Размер вложения " + TextUtils.truncateFileName(Path.GetFileName(filename), 32) +
                    " составляет " + TextUtils.verboseFileSize(size) + 
                    ".\r\nЕго форматно-логический контроль может занять много времени. "+
                    "Если Вы уверены в том, что файл корректен, Вы можете пропустить ФЛК." +
                    "\r\nПроизвести проверку, несмотря на размер?",null))
                {
                    FLKWarnings += "Пропуск ФЛК для большого файла " + TextUtils.truncateFileName(Path.GetFileName(filename), 32) +"\r\n";
                    return;
                }
            }

            GenericArmGUI.showProgressForm("Чтение и проверка файла", -1);

            //запускаем проверку - она автоматом запустится в отдельном потоке
            mnsParser.checkXMLFile(filename, content, "", null);

            //ждем, пока проверка не закончится
            int i = 0;
            // Each pass sleeps 50 ms and calls DoEvents, so the window keeps repainting while the
            // checker runs.
            while (!mnsParser.CheckCompleted)
            {
                //удовлетворяем каждые 500 мс оконные сообщения главного потока
                if (i % 10 == 0) //обновляем в окне проверки прогресс по чтению файла раз в несколько циклов
                {
                    // The percentage is computed in long, so 50 MiB read of 100 MiB gives 50
                    // without overflowing int on large positions.
                    int cp = (int) mnsParser.getCurrentPosition();
                    GenericArmGUI.showProgressForm("Чтение и проверка файла: " +
                        TextUtils.verboseFileSize(cp) + " из " + TextUtils.verboseFileSize(size),
                        (int)(100L * cp / size));
                }
                Application.DoEvents();
                Thread.Sleep(50);
                i++;
            }

            // Errors are read only once CheckCompleted is true.
            errors = mnsParser.Errors;

            GenericArmGUI.hideProgressForm();
        }

        public override string getXmlContent()
        {
            return "";
        }

        public override string getFileDialogFilter()
        {
            string extraNBO = 
                engine.getSetting("NOFormat", "ExtraNBOPrefixes"); //PIMNS,VPMNS

            List<string> extraNBOs =
                new List<string>(extraNBO.Split(",;".ToCharArray(), 
                    StringSplitOptions.RemoveEmptyEntries));

            // Example: setting "P1,P2" and organization code 7701 give
            // NO_*_7701*.xml;P1_*_7701*.xml;P2_*_7701*.xml. Empty entries between separators are
            // dropped.
            string filt = "NO_*_"+engine.LocalOrganization.code+"*.xml";
            foreach (string prefix in extraNBOs)
            {
                filt += ";" + prefix+"_*_" + engine.LocalOrganization.code + "*.xml";
            }
            return "XML-файлы налоговой отчетности|" + filt;
        }

        protected override String generateDescription()
        {
            // Produces text such as "КНД:<code> Версия:<version> за <period> <year> [<form name>]"
            // from the parsed headers.
            return "КНД:" + hr.KND + " Версия:" + hr.Version +
                   " за " + MNSSimpleDocumentOld.getReadablePeriodForCode(hr.PeriodCode, hr.KND, hr.VersionAttr) + 
                   " " + hr.PeriodYear + " [" +
                   MNSSimpleDocumentOld.getReadableNameForKND(hr.KND) + "]";
        }

        protected override void parseFileName()
        {
            base.parseFileName();
            // Segments 2, 3 and 4 of the '_'-split internal name become TaxCode1, TaxCode2 and
            // senderINNKPP.
            String[] splittname = internalName.Split('_');

            TaxCode1 = splittname[2];
            TaxCode2 = splittname[3];
            senderINNKPP = splittname[4];
            // ДОХОД_2НДФЛ_ names have one code segment fewer, so the sender shifts to segment 3.
            // In ДОХОД_2НДФЛ_7700_<sender>_... both tax codes become 7700.
            if (internalName.StartsWith("ДОХОД_"))
            {
                TaxCode2 = splittname[2];
                senderINNKPP = splittname[3];
            }
        }

        public override void showPrintForm(string filename, byte[] content)
        {
            // Viewer failures are shown in an error dialog instead of being thrown to the caller.
            try
            {
                MNSFileViewerUtil.viewXMLMNSFile(filename, content, true, "");
            }
            catch (Exception ex)
            {
                GenericArmGUI.getInstance().showErrorMessage(
                    "Ошибка просмотра печатной формы", ex);
            }
        }

        protected override void init()
        {
            docType = "NALOGXML";

            // The NO_ part allows 1 to 12 capitals, digits or dots after the prefix, e.g.
            // NO_NDFL6.
            string nboPart = "NO_[A-Z0-9\\.]{1,12}";
            string extraNBO =
                engine.getSetting("NOFormat", "ExtraNBOPrefixes"); //PIMNS,VPMNS

            List<string> extraNBOs =
                new List<string>(extraNBO.Split(",;".ToCharArray(),
                    StringSplitOptions.RemoveEmptyEntries));

            extraNBO = TextUtils.getCommaSeparatedList(extraNBOs, false, "|");
            // When the configured prefixes yield a non-empty list, they become further
            // alternatives beside the NO_ pattern inside one group.
            if (!String.IsNullOrEmpty(extraNBO))
            {
                nboPart = "(" + nboPart + "|" + extraNBO + ")";
            }

            // A name is a prefix, two 4-digit codes, a sender of 12 digits or 19 characters (14
            // digits, 2 capitals or digits, 3 digits), an 8-digit segment and a 1–36 character id.
            // The ДОХОД_2НДФЛ_ branch has a single 4-digit code and allows no lowercase letters in
            // the id.
            filemask = @"^(" + nboPart + 
                @"_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml" + 
                @"|ДОХОД_2НДФЛ_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Z]{1,36}\.xml)$";
            isPreviewDocEnabled = true;
        }

        /// <summary>
        /// Lets subclasses run only the base checks, skipping the extra checks below.
        /// </summary>
        protected void checkImportAvailabilityBase()
        {
            base.checkImportAvailability();
        }

        protected override void checkImportAvailability()
        {
            base.checkImportAvailability();

            // The comparison is exact and case-sensitive: X.xml passes only when IdFile is exactly
            // X.
            if (!Path.GetFileNameWithoutExtension(originalFileName).Equals(IdFile))
            {
                throw new RegularExceptionWithMessage("Имя файла [" + originalFileName +
                                                      "] без расширения должно совпадать с ИдФайл [" +
                                                      IdFile + "]", "WARN");

            }

            // Checked only when the headers carry a sender INN, which must then equal the
            // organization code.
            if (!String.IsNullOrEmpty(hr.SenderINN) && hr.SenderINN != engine.LocalOrganization.code)
            {
                throw new RegularExceptionWithMessage("Несовпадение ИНН Отправителя " + 
                    hr.SenderINN + " внутри файла с данными текущей организации!", "WARN");
            }

            int periodYear = DateTime.Now.Year;

            try
            {
                // An unparsable year is only logged, and periodYear keeps the current year.
                periodYear = int.Parse(hr.PeriodYear);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка парсинга строки года [" + hr.PeriodYear + "]: " + ex.Message);
            }

            // A correction number, when present, must be an integer; otherwise the import stops
            // with an exception wrapping the parse error.
            if (!String.IsNullOrEmpty(hr.CorrNum))
            {
                try
                {
                    int corrNum = int.Parse(hr.CorrNum);
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка парсинга строки номера корректировки [" + hr.CorrNum + "]",ex);
                }
            }

            if (isPeriodEndCheckNeeded)
            {
                DateTime periodEnd = hr.PeriodEnd;

                RennefenLogger.info("Период по заголовкам: " + hr.PeriodCode + " " +
                           hr.PeriodYear + ", Конец отчетного периода: " + periodEnd.ToString("dd.MM.yyyy"));

                // A period ending after now triggers a confirmation. Declining throws, and
                // accepting lets the import continue.
                if (periodEnd.CompareTo(DateTime.Now) > 0)
                {
                    if
                        (!GenericArmGUI.getInstance().showWarningDlg("Дата окончания периода отчетности \"" +
                         MNSSimpleDocumentOld.getReadablePeriodForCode(hr.PeriodCode, "", "") + " "
                         + hr.PeriodYear + "г\", определенного на основании заголовка файла, равна " +
                         periodEnd.ToString("dd.MM.yyyy") +
                         "\r\nВы действительно хотите сдать отчетность за еще не окончившийся период (может быть допустимо, например, для ликвидационных и прочих периодов)?",
                                          null))
                        throw new RegularExceptionWithMessage("Попытка сдачи отчетности за ненаступивший период", "WARN");
                }
            }
        }
    }
}
