/*
 * Validates a pension-fund document package in two stages: checkAttComplect checks that the
 * attachments of each type match the counts in an XML rules file, and checkXMLPFR then writes each
 * file to the temp folder and runs one or both external format-and-logic checker executables on
 * it. check drives this flow, and checkXMLPFR calls checkXML to launch each checker. Each checker
 * leaves a protocol file, which is read to decide pass, warning or error. Protocols with errors or
 * warnings are collected into an HTML summary built by HTMLErrorReport, shown in a modal dialog
 * and then deleted. The parsed rules document is cached in a static field shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using ICSharpCode.SharpZipLib.Zip;
using WindowsFormsAero.Dialog;


namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class PfrCheckPlugin : DefaultCheckDocPlugin
    {
        /// <summary>
        /// When true, check sends the main document's own file to the external checkers ahead of
        /// the attachments; otherwise only the attachments are checked.
        /// </summary>
        protected bool isMainDocumentCheckable = false;


        /// <summary>
        /// Parsed completeness rules, loaded by checkAttComplect the first time it finds this field
        /// null and then reused by every instance, so the rules file is not reread once loaded.
        /// </summary>
        public static XmlDocument PfrDocRules = null;


        protected override void init()
        {
            // Sets the document type key this plugin handles.
            docType = "СведенияПФР";
        }

        /// <summary>
        /// Emptied at the start of every check call.
        /// </summary>
        public List<String> reports = new List<string>();

        /// <summary>
        /// Runs the completeness check first and the external checkers second; the result is false
        /// if either stage fails.
        /// </summary>
        public override bool check()
        {
            reports.Clear();
            //КОМПЛЕКТНОСТЬ
            List<CourierAttachment> atts = CourierAttachment.getAll<CourierAttachment>("ATT_DOC_TYPE LIKE 'пачка%' and ATT_DOC_ID=@param1",
                "ATT_ID", document.Id);
            string reportError;
            // checkAttComplect reports its problem through reportError; on failure the user may
            // still choose to continue, and declining returns false before any external checker
            // runs.
            bool complOk = checkAttComplect(atts, out reportError);
            //дальше идти бессмысленно
            if (!complOk && !GenericArmGUI.getInstance().showWarningDlg("Обнаружены ошибки в комплектности:\r\n" + reportError + "\r\nПродолжить проверку самих документов, используя CheckXML?"))
                return false;


            // Если в настройке "CheckPFR" значение enabled установлено в false - пропускаем проверку через CheckPFR
            bool ВыполнятьПроверкуФЛКСФР = engine.getBoolSetting("CheckPFR", "enabled", true);

            // With external checks disabled in the settings, the result is just the completeness
            // result, which may already be false if the user continued past completeness errors.
            if (!ВыполнятьПроверкуФЛКСФР)
            {
                CourierGUI.Instance.showMessage(
                    "Проверки с помощью внешнего модуля ФЛК отключены в настройках и не проводились.");
                return complOk;
            }


            // filenames and contents are parallel lists: entry i of one belongs to entry i of the
            // other, and checkXMLPFR relies on this pairing.
            List<String> filenames = new List<string>();
            List<byte[]> contents = new List<byte[]>();
            if (isMainDocumentCheckable)
            {
                filenames.Add(document.filename);
                contents.Add(document.getFile());
            }


            // Attachments arrive in ATT_ID order from the query, so files are checked in that
            // order.
            foreach (CourierAttachment att in atts)
            {
                filenames.Add(att.FileName);
                contents.Add(att.getFile());
            }

            bool warningsShown = false;
            // The &= keeps a completeness failure the user continued past, so check still returns
            // false even when the external checkers pass.
            complOk &= checkXMLPFR(filenames.ToArray(), contents, out warningsShown);

            // Shown only when everything passed but a checker reported warnings; errors are
            // handled inside checkXMLPFR's summary dialog.
            if (warningsShown && complOk)
                CourierGUI.Instance.showWarningMessage(
                    "В ходе проверки ПО форматно-логического контроля выдало предупреждения, не являющиеся ошибками.\r\n" +
                    "Тем не менее, советуем обратить на них внимание.");

            return complOk;
        }

        /// <summary>
        /// Проверка xml файлов внешней проверочной программой (check_pfr.exe или ПОПД_СФР...exe)
        /// </summary>
        public static bool checkXMLPFR(String[] attnames, List<byte[]> contents, out bool warningsShown)
        {
            // Paths of protocol files with errors or warnings; they feed the HTML summary and are
            // deleted after it is shown.
            List<string> failedReports = new List<string>();
            // Used for the progress percentage: with 3 files, file index 1 shows 100*1/3 = 33.
            int l = attnames.Length;
            bool ok = true;
            warningsShown = false;

            //full path к файлу checkpfr.exe
            var exe = CourierEngine.Instance.CheckPFRExePath;
            // The path of the CheckPFRExePath checker comes from the engine; it counts as usable
            // only when the path is non-empty and the file exists.
            RennefenLogger.info("Ищем CheckPfr:" + exe);

            var useCheckPfr = !string.IsNullOrEmpty(exe) && File.Exists(exe);
            if (useCheckPfr)
            {
                RennefenLogger.infoDevMode("Нашли!");
                // Taken from settings section PFR, key POPDUrl, with a built-in default, and
                // embedded in the warning as a link marker the GUI can open.
                var popdSiteUrl = CourierEngine.Instance.getSetting("PFR", "POPDUrl",
                    "http://www.pfrf.ru/strahovatelyam/for_employers/software/");
                
                // Registers a persistent warning under the key CHECKPFR; the else branch clears
                // that key, so the warning goes away once this checker is no longer found.
                CourierGUI.Instance.addGenericWarning("CHECKPFR", string.Format(
                    "Программа CheckPFR устарела и заменена на официальную разработку ПОПД СФР. По возможности, установите {{ПОПД СФР|#cc_open_url_{0}}} и задайте путь к ней в настройках АРМ!"
                    , popdSiteUrl));
            }
            else
            {
                RennefenLogger.infoDevMode("Не нашли!");
                CourierGUI.Instance.clearGenericWarning("CHECKPFR");
            }

            // exe is reused for the second checker's path; the later calls read CheckPOPDPath and
            // CheckPFRExePath from the engine again instead of using this variable.
            exe = CourierEngine.Instance.CheckPOPDPath;
            RennefenLogger.info("Ищем ПОПД СФР:" + exe);
            var usePOPD = !string.IsNullOrEmpty(exe) && File.Exists(exe);

            if (usePOPD)
                RennefenLogger.infoDevMode("Нашли!");
            else
                RennefenLogger.infoDevMode("Не нашли!");

            // With neither checker available, nothing can be verified, so the method warns and
            // returns false.
            if (!useCheckPfr && !usePOPD)
            {
                CourierGUI.Instance.showWarningMessage(
                    "Не удалось обнаружить программу форматно-логического контроля (CheckPFR либо ПОПД СФР).\r\n" +
                    "Наиболее вероятная причина - программа не установлена либо удалена, или в настройках указан для нее неверный каталог.");

                return false;
            }

            // For each file, the CheckPOPDPath checker runs first, then the CheckPFRExePath
            // checker; when both are configured, the same file goes through both and both results
            // count.
            for (int i = 0; i < attnames.Length; i++)
            {
                var fName = attnames[i];
                var attname = Path.GetFileName(fName);

                // When contents are supplied, only the file-name part of each entry is used, and
                // the bytes are written into the temp folder, overwriting any file of the same
                // name; with null contents the entries are used as existing paths.
                if (contents != null)
                {
                    fName = Path.GetFullPath(Path.Combine(GenericArmEngine.TempPath, attname));
                    File.WriteAllBytes(fName, contents[i]);
                }

                // The counter starts at 0, so the first of 3 files shows "0 из 3" at 0%.
                GenericArmGUI.showProgressForm("Проверка документа (" + i + " из " + l + "): " + attname, 100*i/l);

                if (usePOPD)
                {
                    var rep_path = GenericArmEngine.TempPath;
                    // Protocols left over from an earlier run are deleted first, so the protocol
                    // found after the run belongs to this run.
                    cleanPOPDLogFiles(rep_path, fName);

                    // checkXML returns false when the executable is missing, which ends the whole
                    // check with false.
                    if (!checkXML(fName, CourierEngine.Instance.CheckPOPDPath, false, GenericArmEngine.TempPath))
                        return false;

                    // findPOPDCheckLog returns an empty string when nothing matches, and
                    // File.Exists of an empty path is false, so that case leads to the warning
                    // below.
                    rep_path = findPOPDCheckLog(rep_path, fName);

                    if (!File.Exists(rep_path))
                    {
                        CourierEngine.Instance.getGUI()
                            .showWarningMessage(
                                "Не обнаружен протокол проверки после отработки ПОПД СФР! Результаты проверки неизвестны.\r\n"
                                + "Попробуйте проверить эти же документы вручную через интерфейс ПОПД СФР. Если это не удастся, то"
                                + " проблема в некорректной установке программы - попробуйте переустановить ее с установкой ВСЕХ"
                                + " опциональных компонентов.");
                        return false;
                    }

                    string reportFileText = File.ReadAllText(rep_path, Encoding.GetEncoding(1251));
                    // The XML protocol is expected beside the HTML one with the same base name:
                    // for a_УППО_1.html this gives a_УППО_1.xml in the same folder.
                    string xmlRepName = Path.GetDirectoryName(rep_path) + "/" + Path.GetFileNameWithoutExtension(rep_path) + ".xml";
                    bool warning;
                    // The pass or fail verdict comes from result codes in the XML protocol, not
                    // from the HTML text.
                    var repOk = getPOPDCheckState(xmlRepName, out warning);
                    ok &= repOk;
                    warningsShown = warningsShown || warning;
                    // Protocols with errors or warnings are kept for the summary links; clean ones
                    // are removed immediately, and the XML protocol is removed in either case.
                    if (!repOk || warning)
                        failedReports.Add(rep_path);
                    else
                        File.Delete(rep_path);

                    File.Delete(xmlRepName);
                }

                if (useCheckPfr)
                {
                    // attname is rebuilt here into a wildcard mask for the log this checker
                    // writes, derived from the checked file's name.
                    attname = "";
                    String currFileName = fName.Split('\\').Last();
                    // For names starting with pfr in any case, the first eight dash-separated
                    // parts are kept, each followed by a dash: PFR-a-b-c-d-e-f-g-h.xml gives
                    // PFR-a-b-c-d-e-f-g-.
                    if (currFileName.StartsWith("pfr", StringComparison.CurrentCultureIgnoreCase))
                    {
                        //имя для репорта - обрезаем все с конца
                        String[] s = currFileName.Split('-');
                        for (int j = 0; j < 8; j++)
                        {
                            attname = attname + s[j] + "-";
                        }
                    }
                    else if (currFileName.StartsWith("пфр", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // For names starting with пфр, the first four underscore-separated parts
                        // are kept, each followed by an underscore, then the fifth part up to its
                        // first dash, capped at 33 characters, then a dash: ПФР_1_2_3_4-x.xml
                        // gives ПФР_1_2_3_4-.
                        try
                        {
                            String[] s = currFileName.Split('_');
                            for (int j = 0; j < 4; j++)
                            {
                                attname += s[j] + "_";
                            }

                            attname += s[4].Split('-').First();
                            if (attname.Length > 33)
                                attname = attname.Substring(0, 33);
                            attname += "-";
                        }
                        catch (Exception)
                        {
                            // If the name cannot be split that way, the mask becomes the first 15
                            // characters plus the first five characters of a new GUID, and the
                            // event is logged.
                            attname = currFileName.Substring(0, 15) + Guid.NewGuid().ToString().Substring(0, 5);
                            RennefenLogger.error("Ошибка при разборе имени файла: " + currFileName +
                                               "\r\n сгенерировали с гуидом: " + attname);
                        }
                    }
                    else
                    {
                        attname = currFileName.Substring(0, 15) + Guid.NewGuid().ToString().Substring(0, 5);
                        RennefenLogger.error("Неизвестный формат имени файла: " + currFileName + "\r\n сгенерировали с гуидом: " + attname);
                    }
                    // The final mask looks like PFR-a-b-c-d-e-f-g-*.log.html and is searched in
                    // the folder of the checked file.
                    attname = attname + "*.log.html";
                    var rep_path = Path.GetDirectoryName(fName);
                    RennefenLogger.info("Путь к логу: " + rep_path + "\\" + attname);
                    //если уже есть такой репорт - удалим, чтобы выявить момент, когда он сформируется
                    foreach (var oldLog in new DirectoryInfo(rep_path).GetFiles(attname))
                        oldLog.Delete();

                    // This checker gets only the quoted file path; the outDir argument is not
                    // passed to it.
                    if (!checkXML(fName, CourierEngine.Instance.CheckPFRExePath, true, rep_path))
                        return false;

                    var dir = new DirectoryInfo(rep_path);
                    // Matching logs are sorted newest first by last write time, and files[0] is
                    // taken as this run's protocol.
                    var files = dir.GetFiles(attname).OrderByDescending(f => f.LastWriteTime).ToArray();

                    if (files.Length == 0)
                    {
                        CourierEngine.Instance.getGUI()
                            .showWarningMessage(
                                "Не обнаружен протокол проверки после отработки CheckPFR! Результаты проверки неизвестны.\r\n"
                                + "Попробуйте проверить эти же документы вручную через интерфейс CheckPFR. Если это не удастся, то"
                                + " проблема в некорректной установке программы - попробуйте переустановить ее с установкой ВСЕХ"
                                + " опциональных компонентов.");
                        return false;
                    }

                    String filename = files[0].FullName;
                    String xmlRepName = "";
                    try
                    {
                        // The XML companion is found by turning the mask's .html into .xml; the
                        // empty catch leaves xmlRepName empty when no file matches.
                        xmlRepName = Directory.GetFiles(rep_path, attname.Replace(".html", ".xml"))[0];
                    }
                    catch
                    {
                    }
                    ;

                    string reportFileText = File.ReadAllText(filename, Encoding.GetEncoding(1251));

                    // The status is read from the log's name: the uppercased path is split on
                    // dashes, and the part after PROTOCOL is the type, as in
                    // ...-PROTOCOL-2-....log.html giving 2.
                    string[] parts = filename.ToUpper().Split('-');
                    string ProtocolType = "";
                    for (int j = 0; j < parts.Length - 1; j++)
                    {
                        if (parts[j] == "PROTOCOL")
                        {
                            ProtocolType = parts[j + 1];
                            break;
                        }
                    }
                    // Type 1 passes, type 2 passes with warnings, and any other value, including a
                    // missing PROTOCOL part, counts as a failure.
                    bool repOk = ProtocolType == "1" || ProtocolType == "2";
                    bool warning = ProtocolType == "2";
                    warningsShown = warningsShown || warning;
                    ok &= repOk;
                    if (!repOk || warning)
                    {
                        // The log is copied into the temp folder so that the summary links to the
                        // copy and the cleanup after the dialog deletes it.
                        failedReports.Add(GenericArmEngine.TempPath + "/" + Path.GetFileName(filename));
                        File.WriteAllText(GenericArmEngine.TempPath + "/" + Path.GetFileName(filename), reportFileText,
                            Encoding.GetEncoding(1251));
                    }
                    if (!String.IsNullOrEmpty(xmlRepName) && File.Exists(xmlRepName))
                        File.Delete(xmlRepName);
                }
                System.Threading.Thread.Sleep(1000);
            }

            GenericArmGUI.hideProgressForm();

            // The summary appears whenever any file failed or produced warnings.
            if (!ok || warningsShown)
            {
                // During an automated script run no dialog is shown; the method throws instead,
                // listing the protocol paths.
                if (AutoScripterSettings.IsAutoScriptRunning)
                {
                    throw new Exception("Обнаружены ошибки или предупреждения ФЛК при импорте файлов СФР: " + TextUtils.getCommaSeparatedList(failedReports, false, ","));
                }

                // The name is stamped down to the second to keep summaries from different runs
                // apart.
                var tmpReportName = GenericArmEngine.TempPath + "/importRes_" + DateTime.Now.ToString("yyyyMMddHHmmss") +
                                    ".html";
                // ok goes into HTMLErrorReport's warningsOnly parameter: true means no file
                // failed, so only warnings exist.
                File.WriteAllText(tmpReportName, HTMLErrorReport(failedReports, ok), Encoding.GetEncoding(1251));


                // The dialog is modal, so the temp summary and protocols are deleted only after
                // the user closes it.
                using (var pg = new ViewDocForm())
                {
                    pg.Text = "Результаты проверки";
                    pg.BrowserBtn.Visible = false;
                    pg.WebBrowser.Url = new Uri("file://" + tmpReportName);
                    pg.ShowDialog();
                }

                File.Delete(tmpReportName);


                foreach (var rep in failedReports)
                    File.Delete(rep);
            }

            return ok;
        }


        /// <summary>
        /// Loads a protocol from the CheckPOPDPath checker and takes the largest non-empty
        /// УПП:КодРезультата value by string comparison. The file passes when no code is found or
        /// the largest is at most "20". Warnings are flagged when the largest is above "0": codes
        /// "10" and "30" give "30", which fails with warnings; a single "10" passes with warnings;
        /// only "0" passes without any.
        /// </summary>
        private static bool getPOPDCheckState(string repXmlFileName, out bool warningsShown)
        {
            var doc = new XmlDocument();
            doc.Load(repXmlFileName);

            //находим результат проверки: если есть ошибки, то код ошибки > 20
            //все, что ниже 20 предупреждения
            var result = "";
            var errorList = doc.GetElementsByTagName("УПП:КодРезультата");
            RennefenLogger.infoDevMode("Нашли тэгов с кодом ошибки: " + errorList.Count);

            foreach (XmlNode el in errorList)
            {
                var val = el.InnerText;
                if (string.IsNullOrEmpty(val))
                    continue;

                RennefenLogger.infoDevMode("Найден код ошибки: " + val);
                // The comparison is between strings, not numbers, and result starts empty, so the
                // first non-empty code always replaces it.
                if (val.CompareTo(result) > 0)
                    result = val;
            }

            //если результат не определен, значит ошибки не найдены
            var ok = result == "" || result.CompareTo("20") <= 0;

            RennefenLogger.infoDevMode("Самый высокий код ошибки: " + result + "считаем файл " + (ok ? "КОРРЕКТНЫМ" : "НЕКОРРЕКТНЫМ"));
            //если больше нуля, то ошибки ниже 20, т.е. предупреждения
            warningsShown = result != "" && result.CompareTo("0") > 0;
            if (warningsShown)
                RennefenLogger.infoDevMode("Есть как минимум предупреждения");
            return ok;
        }


        /// <summary>
        /// Finds this run's HTML protocol by the mask &lt;import file base name&gt;_УППО_*.html in
        /// the report folder, so a.xml gives a_УППО_*.html. The first match in GetFiles order is
        /// returned, with a logged warning if there are several, and an empty string if there are
        /// none.
        /// </summary>
        private static String findPOPDCheckLog(string reportFilePath, string importFile)
        {
            var name = Path.GetFileNameWithoutExtension(importFile) + "_УППО_*.html";

            var dir = new DirectoryInfo(reportFilePath);
            var files = dir.GetFiles(name);

            if (files.Length != 0)
            {
                if (files.Length > 1)
                    RennefenLogger.warn("Нашли больше одного лога, подходящего по маске: " + files.Length);

                return files[0].FullName;
            }

            return "";
        }

        /// <summary>
        /// Removes both the HTML and the XML protocols that an earlier run left for this import
        /// file, using the same name mask that findPOPDCheckLog searches with.
        /// </summary>
        private static void cleanPOPDLogFiles(string reportFilePath, string importFile)
        {
            var name = Path.GetFileNameWithoutExtension(importFile) + "_УППО_*.html";
            cleanPOPDLogFiles1(reportFilePath, name);

            name = Path.GetFileNameWithoutExtension(importFile) + "_УППО_*.xml";
            cleanPOPDLogFiles1(reportFilePath, name);
        }
        /// <summary>
        /// Deletes every file in the folder that matches the mask, logging each one.
        /// </summary>
        private static void cleanPOPDLogFiles1(string reportFilePath, string mask)
        {
            var dir = new DirectoryInfo(reportFilePath);
            var files = dir.GetFiles(mask);
            foreach(var file in files)
            {
                RennefenLogger.infoDevMode("Удаляем старый лог " + file.FullName);
                file.Delete();
            }
        }

        //генерим отчет для результатов проверки
        public static string HTMLErrorReport(List<string> fList, bool warningsOnly)
        {
            //шапка
            var report = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">" +
                         "<html><head>" +
                         "<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; CHARSET=Windows-1251\">\r\n" +
                         "<title>Результат проверки импорта пакета</title>" +
                            "<link rel=\"Stylesheet\" type=\"text/css\" href=\"../html/style.css\"/>"
                        + "</head>\r\n" +
                         "<body bgcolor=\"#f0fff0\">\r\n";

            // The page is built by string concatenation; the stylesheet link is relative to the
            // folder the page is saved in.
            report += "<h4>В результате проверок внешним модулем ФЛК был выявлен ряд ошибок.</h4><br/>";

            report += "Список файлов с результатами проверок:<br/>";
            report += "<div>";
            RennefenLogger.infoDevMode(fList.Count + "\n" + string.Join("\n", fList));
            foreach (var f in fList)
            {
                // The link target is the path exactly as it was collected, and the link text is
                // the name rebuilt by GetInitFileName.
                report += "<a href=\"" + f + "\" target=_blank>" + GetInitFileName(f) + "</a><br/>\r\n";
            }

            report += "</div>";
            // warningsOnly chooses a blue advisory that leaves the decision to the user or a red
            // message that the package cannot be imported.
            if (warningsOnly)
                report +=
                    "<div style='color:blue'><b>ПО форматного контроля выдало ПРЕДУПРЕЖДЕНИЯ. Ознакомьтесь с ними и примите решение, импортировать документы в текущем виде или прервать импорт и внести правки.</b></div>";
            else
                report +=
                    "<div style='color:red'><b>Импорт пакета не может быть осуществлен (обнаружены критические ошибки). Исправьте ошибки и повторите процедуру импорта.</b></div>";
            report += "</body>";

            return report;
        }

        /// <summary>
        /// Cuts the last nine characters, the length of .log.html, and appends .xml, so
        /// abc.log.html becomes abc.xml.
        /// </summary>
        private static string GetInitFileName(string fName)
        {
            fName = Path.GetFileName(fName);
            return fName.Substring(0, fName.Length - 9) + ".xml";
        }

        /// <summary>
        /// Counts the attachments by type, finds the DocType rule whose name equals
        /// document.version, checks each AttType's MinCnt (default 0) and MaxCnt (default 1000000),
        /// then rejects any type the rule does not list. It stops at the first problem and puts its
        /// text in errMsg. A missing rules file gives a warning and a true result, and an exception
        /// while applying the rules is shown and logged before the final return.
        /// </summary>
        public virtual bool checkAttComplect(List<CourierAttachment> atts, out string errMsg)
        {
            errMsg = "";
            bool ok = true;

            //считаем количество вложений каждого типа
            Dictionary<string, int> existAtts = new Dictionary<string, int>();
            // Builds a type-to-count map: three attachments of one type and one of another give
            // two entries with counts 3 and 1.
            foreach (var att in atts)
            {
                var attDocType = att.attDocType;
                if (existAtts.ContainsKey(attDocType))
                {
                    existAtts[attDocType] = existAtts[attDocType] + 1;
                }
                else
                {
                    existAtts.Add(attDocType, 1);
                }
            }

            foreach (var key in existAtts.Keys)
                RennefenLogger.info(key + "=" + existAtts[key]);


            //берем типы вложений, которые должны быть прикреплены к пакету
            var xmlPath = Application.StartupPath + "/config/PfrDocComplectRules.xml";
            // Without the rules file, completeness is not checked and the package counts as
            // complete.
            if (!File.Exists(xmlPath))
            {
                GenericArmGUI.getInstance()
                    .showWarningMessage(
                        "Не удалось обнаружить файл правил комплектности документов СФР " + xmlPath);

                return true;
            }

            // Loaded once; later calls reuse the cached document.
            if (PfrDocRules == null)
            {
                PfrDocRules = new XmlDocument();
                PfrDocRules.Load(xmlPath);
            }

            try
            {
                var docs = PfrDocRules.GetElementsByTagName("DocType");
                XmlNode reqDocRule = null;
                foreach (XmlNode d in docs)
                {
                    // The rule is matched to the package by the document's version string, not by
                    // docType.
                    if (XmlUtil.getAttrValue(d, "name") == document.version)
                    {
                        reqDocRule = d;
                        break;
                    }
                }

                if (reqDocRule == null)
                {
                    errMsg =
                    "Пакет импортируемого типа (" + document.version +
                    ") не числится в файле правил комплектности документов СФР";
                    return false;
                }

                HashSet<string> exctedNames = new HashSet<string>();
                foreach (XmlNode cn in reqDocRule.ChildNodes)
                {
                    if (cn.Name != "AttType") continue;

                    var attType = XmlUtil.getAttrValue(cn, "name");
                    exctedNames.Add(attType);

                    // A non-numeric MinCnt or MaxCnt makes Convert.ToInt32 throw, which ends up in
                    // the catch below.
                    int minCnt = Convert.ToInt32(XmlUtil.getAttrValue(cn, "MinCnt", "0"));

                    // A type with MinCnt above zero must be present at all.
                    if (minCnt > 0 && !existAtts.ContainsKey(attType))
                    {
                        errMsg = "Не обнаружено обязательное вложение с типом " + attType + "!";
                        return false;
                    }

                    int maxCnt = Convert.ToInt32(XmlUtil.getAttrValue(cn, "MaxCnt", "1000000"));

                    int count;

                    // Counts are checked only for types that are present; an absent type with
                    // MinCnt 0 passes.
                    if (existAtts.TryGetValue(attType, out count))
                    {
                        // Builds the expected range for the message: Min 1 and Max 3 give "от 1 до
                        // 3", Min 2 and Max 2 give "2", Min 0 with the default Max gives "[любое
                        // количество]".
                        var range = "от " + minCnt;
                        if (minCnt == 0)
                            range = "";
                        range += maxCnt >= 1000000 ? "" : " до " + maxCnt;
                        if (minCnt == maxCnt)
                            range = minCnt + "";
                        if (range == "")
                            range = "[любое количество]";

                        if (count > maxCnt || count < minCnt)
                        {
                            errMsg = "Неверное количество вложений типа " + attType + ": обнаружено " + count +
                                     ", а ожидалось " + range;
                            return false;
                        }
                    }
                }

                // Any attachment type not named in the rule makes the package invalid.
                foreach (var attType in existAtts.Keys)
                {
                    if (!exctedNames.Contains(attType))
                    {
                        errMsg = "Вложение с типом " + attType + " недопустимо в этом наборе документов!";
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                GenericArmGUI.getInstance().showErrorMessage("Ошибка файла правил комплектности документов СФР: " + e.Message);
                RennefenLogger.error("Ошибка файла правил комплектности документов СФР", e);
            }

            return ok;
        }

        /// <summary>
        /// запускаем внешнюю проверочную программу
        /// </summary>
        public static bool checkXML(string checkingFilePath, string exe, bool isCheckPfr, string outDir)
        {
            // Launches the checker with its own folder as the working directory and both output
            // streams redirected, and waits for it to exit. It returns false only when the
            // executable is missing; otherwise it returns true whatever the exit code, and the
            // caller reads the verdict from the protocol files.
            if (!File.Exists(exe))
            {
                CourierEngine.Instance.getGUI().showWarningMessage(
                    "Не обнаружен внешний модуль форматно-логического контроля (ПОПД СФР)\r\n" +
                    "Убедитесь, что программа ФЛК установлена на Вашем компьютере и пропишите путь к ней согласно руководству пользователя.");
                return false;
            }

            String args = "";
            // The CheckPFRExePath checker takes the quoted file path alone; the other checker
            // takes -s with the source file and -o with the output folder.
            if (isCheckPfr)
            {
                args = "\"" + checkingFilePath + "\"";
            }
            else
            {
                args = "-s \"" + checkingFilePath + "\" -o \"" + outDir + "\"";
            }


            RennefenLogger.info("Каталог запуска: " + Path.GetDirectoryName(exe));
            RennefenLogger.info("Запускаемый файл: " + exe);
            RennefenLogger.info("Аргументы: " + args);

            var outBuilder = new StringBuilder();
            var errBuilder = new StringBuilder();
            var processInfo = new ProcessStartInfo()
            {
                FileName = exe,
                Arguments = args,
                WorkingDirectory = Path.GetDirectoryName(exe),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };


            //стартуем процесс
            var process = Process.Start(processInfo);
            // Standard error is collected asynchronously through this event, which can run on
            // another thread, hence the lock on the builder.
            process.ErrorDataReceived += (s, e) =>
            {
                if (e.Data != null)
                    lock (errBuilder) errBuilder.AppendLine(e.Data);
            };
            process.BeginErrorReadLine();

            // Polls every 100 ms, pumping the Windows message queue through Application.DoEvents,
            // and appends standard output; errors while reading it are swallowed.
            while (!process.HasExited)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);

                try
                {
                    outBuilder.Append(process.StandardOutput.ReadToEnd());
                }
                catch
                {
                }
            }

            // The parameterless WaitForExit also waits for the asynchronous error stream to
            // finish, so errBuilder is complete before it is read.
            process.WaitForExit();
            var std = outBuilder.ToString();

            if (!string.IsNullOrEmpty(std))
                RennefenLogger.info("Выдача чекера в консоль (STD): " + std);

            var err = errBuilder.ToString();
            if (!string.IsNullOrEmpty(err))
            {
                RennefenLogger.info("Выдача чекера в консоль (ERR): " + err);


                // Any text on standard error is shown as a warning but does not change the result.
                CourierGUI.Instance.showWarningMessage(
                    "ПО проверки выдало следующую информацию в консоль (возможно, критические ошибки):\r\n" + err);
            }

            return true;
        }

        public override bool check(byte[] content)
        {
            // Returns true without looking at the content; this plugin's checking is done in
            // check() and not through this overload.
            return true;
        }

        public override List<IMNSFormatError> getErrorList()
        {
            // Returns a new empty list; errors from this plugin reach the user through dialogs and
            // protocol files, not through this list.
            return new List<IMNSFormatError>();
        }

        public override bool checkRoute()
        {
            // Returns true without any route checks.
            return true;
        }
    }
}
