/*
 * Collects shared pieces for proactive ECP messages. Two abstract plugin bases take their codes,
 * file pattern and check plugin from subclass overrides, and their init copies those values into
 * the inherited fields. ECPSEDOVnimParser reads message XML by local element names and adds
 * headers to a document node through FSSEDOVnimUtil.AddHeader. Each public Add*Headers method
 * starts with AddCommonHeaders and then adds its type-specific fields. None of the parser methods
 * save the document, so callers write the content XML afterwards. ECPSEDOResultProcessor turns a
 * status reply into a history entry and a state change on the original document, then saves it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.ProactiveECP
{
    /// <summary>
    /// A subclass supplies DocumentCode, MessageCode, FilePattern and CreateCheckPlugin; everything
    /// else here is fixed for all proactive imports.
    /// </summary>
    public abstract class ECPSEDOImportProactiveDocPlugin : ImportFSSEDODocPlugin
    {
        protected abstract string DocumentCode { get; }

        protected abstract string MessageCode { get; }

        protected abstract string FilePattern { get; }

        /// <summary>
        /// The abstract properties are read during init, after base.init, so subclass values
        /// replace the base ones and must be available when init runs.
        /// </summary>
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = DocumentCode;
            messageType = MessageCode;
        }

        protected override bool customCheck(string filename)
        {
            // Every file name is accepted here.
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            // The check plugin comes from the subclass factory, so each call returns whatever
            // CreateCheckPlugin builds.
            return CreateCheckPlugin();
        }

        protected abstract DefaultCheckDocPlugin CreateCheckPlugin();

        public override string getFileDialogFilter()
        {
            // Builds description|pattern pairs from messageType set in init. For subject S and
            // pattern "ABC*.xml" the filter is "S|ABC*.xml|Все XML-файлы|*.xml".
            return FSSEDOReference.getSubjectFSS(messageType) + "|" + FilePattern + "|Все XML-файлы|*.xml";
        }

        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            // Values are read from loadedXml, while the xml argument only locates the document
            // node. addResponseDeadline stays false, so no СрокОтвета header is added.
            ECPSEDOVnimParser.AddBenefitHeaders(document, loadedXml, document.getDocumentXmlNode(xml));
        }
    }

    public abstract class ECPSEDOCheckProactiveDocPlugin : CheckFSSDocPlugin
    {
        protected abstract string DocumentCode { get; }

        /// <summary>
        /// LifeSpanCode is set to the same value as code.
        /// </summary>
        protected override void init()
        {
            docType = "ФССЭДО";
            code = DocumentCode;
            LifeSpanCode = DocumentCode;
        }

        protected override string getFSSFormatVersion(System.Xml.XmlDocument xmlDoc)
        {
            // The format version is always "1.0", whatever the XML contains.
            return "1.0";
        }
    }

    static class ECPSEDOResultProcessor
    {
        /// <summary>
        /// Returns at once when the original is null. Errors are appended to the history text on a
        /// new line only when they are not blank.
        /// </summary>
        public static void Apply(CourierDocument result, CourierDocument original, XmlDocument xml, string processedMessage)
        {
            if (original == null)
                return;

            string status = ECPSEDOVnimParser.GetStatus(xml);
            string errors = ECPSEDOVnimParser.GetErrors(xml);
            string warnings = ECPSEDOVnimParser.GetWarnings(xml);
            string errorsText = string.IsNullOrWhiteSpace(errors) ? "" : "\r\n" + errors;

            // RECEIVED and PROCESSED raise the state through the priority check (CONFIRMED or
            // ACCEPTED) and set a confirm date. ERROR sets EOD_ERROR, and any other status sets
            // ERROR, both without a confirm date. The caller's processedMessage is used only for
            // PROCESSED.
            switch (status)
            {
                case "RECEIVED":
                    original.addDocHistoryItem("INFO", "MAIL", "Документ получен СФР и принят к обработке" + errorsText, result.Id);
                    original.updateExtStateByPriority("CONFIRMED", FSSEDOIncomingDocExchangePlugin.getStatePriority, true);
                    original.confirmDate = System.DateTime.Now;
                    break;
                case "PROCESSED":
                    original.addDocHistoryItem("INFO", "MAIL", processedMessage + errorsText, result.Id);
                    original.updateExtStateByPriority("ACCEPTED", FSSEDOIncomingDocExchangePlugin.getStatePriority, true);
                    original.confirmDate = System.DateTime.Now;
                    break;
                case "ERROR":
                    original.addDocHistoryItem("ERROR", "MAIL", "Документ не принят СФР" + errorsText, result.Id);
                    original.updateDocExtState("EOD_ERROR");
                    break;
                default:
                    original.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки ЕЦП: " + status + errorsText, result.Id);
                    original.updateDocExtState("ERROR");
                    break;
            }

            // Warnings get their own WARN entry after the status entry, whatever the status.
            if (!string.IsNullOrWhiteSpace(warnings))
                original.addDocHistoryItem("WARN", "MAIL", "Предупреждения ЕЦП:\r\n" + warnings, result.Id);
            // The original is saved once, after all history entries are added.
            original.update();
        }
    }

    static class ECPSEDOVnimParser
    {
        /// <summary>
        /// The order is common headers, then benefit code and name, process details, an optional
        /// deadline, the change reason, calculation fields and the decision.
        /// </summary>
        public static void AddBenefitHeaders(CourierDocument document, XmlDocument xml, XmlNode docNode, bool addResponseDeadline = false)
        {
            AddCommonHeaders(document, xml, docNode);
            string benefitCode = FSSEDOVnimUtil.GetBenefitCode(xml);
            FSSEDOVnimUtil.AddHeader(document, docNode, "КодПособия", benefitCode);
            FSSEDOVnimUtil.AddHeader(document, docNode, "ВидПособия", GetBenefitName(benefitCode));
            FSSEDOVnimUtil.AddHeader(document, docNode, "РодительскийПроц", FSSEDOVnimUtil.Value(xml, "//*[local-name()='processInfo']/*[local-name()='parentProcessNum']"));
            // Reason code and details are joined with ": ". Code "2" with details "text" gives "2:
            // text", and a code alone gives "2".
            FSSEDOVnimUtil.AddHeader(document, docNode, "ПричинаПодпроцесса", JoinNonEmpty(
                FSSEDOVnimUtil.Value(xml, "//*[local-name()='processInfo']/*[local-name()='subProcessReasonCode']"),
                FSSEDOVnimUtil.Value(xml, "//*[local-name()='processInfo']/*[local-name()='subProcessReasonDetails']")));
            if (addResponseDeadline)
                FSSEDOVnimUtil.AddHeader(document, docNode, "СрокОтвета", FSSEDOVnimUtil.GetBenefitResponseDeadline(document, xml));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ПричинаИзменения", FSSEDOVnimUtil.Value(xml, "//*[local-name()='changeReason']"));
            AddCalculationHeaders(document, xml, docNode);
            // A refusal element gives "Отказ" whatever the benefit code. Otherwise a decision
            // header is added only when a benefit code exists, and with neither no Решение header
            // appears.
            if (xml.SelectSingleNode("//*[local-name()='refusal']") != null)
                FSSEDOVnimUtil.AddHeader(document, docNode, "Решение", "Отказ");
            else if (!string.IsNullOrEmpty(benefitCode))
                FSSEDOVnimUtil.AddHeader(document, docNode, "Решение", "Сведения для назначения пособия");
        }

        public static void AddStatusHeaders(CourierDocument document, XmlDocument xml, XmlNode docNode)
        {
            AddCommonHeaders(document, xml, docNode);
            FSSEDOVnimUtil.AddHeader(document, docNode, "СтатусОтвета", GetStatus(xml));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Ошибки", FSSEDOVnimUtil.Truncate(GetErrors(xml), 1024));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Предупреждения", FSSEDOVnimUtil.Truncate(GetWarnings(xml), 1024));
            // СведенияОПриеме takes the value of the whole responseInfo element.
            FSSEDOVnimUtil.AddHeader(document, docNode, "СведенияОПриеме", FSSEDOVnimUtil.Value(xml, "//*[local-name()='responseInfo']"));
        }

        public static void AddSalaryHeaders(CourierDocument document, XmlDocument xml, XmlNode docNode)
        {
            AddCommonHeaders(document, xml, docNode);
            AddCalculationHeaders(document, xml, docNode);
            FSSEDOVnimUtil.AddHeader(document, docNode, "СведенияОЗаработке", FSSEDOVnimUtil.Truncate(CollectSalary(xml), 1024));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ДатаРождения", FSSEDOVnimUtil.ConvertDateFromYMD(FSSEDOVnimUtil.Value(xml, "//*[local-name()='insuredInfo']/*[local-name()='birthDate']")));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СогласиеЗЛ", FSSEDOVnimUtil.Value(xml, "//*[local-name()='agreementInsuredPerson']"));
            // Уволен and НачалоПервогоЭЛН appear only when a fired element exists, and the date is
            // read from that element's own child.
            XmlNode fired = xml.SelectSingleNode("//*[local-name()='fired']");
            if (fired != null)
            {
                FSSEDOVnimUtil.AddHeader(document, docNode, "Уволен", "Да");
                FSSEDOVnimUtil.AddHeader(document, docNode, "НачалоПервогоЭЛН", FSSEDOVnimUtil.ConvertDateFromYMD(FSSEDOVnimUtil.Value(fired, "*[local-name()='firstElnStartDate']")));
            }
        }

        public static void AddProcessNotificationHeaders(CourierDocument document, XmlDocument xml, XmlNode docNode)
        {
            AddCommonHeaders(document, xml, docNode);
            XmlNode procClosed = xml.SelectSingleNode("//*[local-name()='procClosedOpenNew']");
            XmlNode confirm = xml.SelectSingleNode("//*[local-name()='receivedConfirmationOtherInsurer']");
            // When both elements exist, procClosedOpenNew wins. With neither, only the common
            // headers are added.
            if (procClosed != null)
            {
                FSSEDOVnimUtil.AddHeader(document, docNode, "ТипСообщ", "Процесс закрыт, открыт новый");
                FSSEDOVnimUtil.AddHeader(document, docNode, "Причина", FSSEDOVnimUtil.Value(procClosed, "*[local-name()='reason']"));
                FSSEDOVnimUtil.AddHeader(document, docNode, "НовыйНомерПроц", FSSEDOVnimUtil.Value(procClosed, "*[local-name()='newSocialAssistNum']"));
            }
            else if (confirm != null)
            {
                FSSEDOVnimUtil.AddHeader(document, docNode, "ТипСообщ", "Ответ принят от другого страхователя");
                FSSEDOVnimUtil.AddHeader(document, docNode, "МетодНазначения", FSSEDOVnimUtil.Value(confirm, "*[local-name()='paymentMethod']"));
                // Years are gathered only inside the confirmation element, because CollectYears
                // searches relative to the node it is given.
                FSSEDOVnimUtil.AddHeader(document, docNode, "РасчетныеГоды", CollectYears(confirm));
            }
        }

        public static void AddExpireNoticeHeaders(CourierDocument document, XmlDocument xml, XmlNode docNode)
        {
            AddCommonHeaders(document, xml, docNode);
            FSSEDOVnimUtil.AddHeader(document, docNode, "ТипСообщ", "Пропущен срок ответа на запрос СФР");
            // Uses the same path as GetExpireRequestUuid, which the expire-notice exchange plugin
            // uses to find the original.
            FSSEDOVnimUtil.AddHeader(document, docNode, "responseOn", FSSEDOVnimUtil.Value(xml, "//*[local-name()='proactiveExpireNotice']/*[local-name()='UUID']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ДатаЗапроса", FSSEDOVnimUtil.Value(xml, "//*[local-name()='proactiveExpireNotice']/*[local-name()='date']"));
        }

        public static string GetStatus(XmlDocument xml)
        {
            return FSSEDOVnimUtil.Value(xml, "//*[local-name()='status']");
        }

        public static string GetErrors(XmlDocument xml)
        {
            // Texts of error elements are preferred, and the whole errorInfo value is used only
            // when they give nothing.
            return FSSEDOVnimUtil.FirstNonEmpty(FSSEDOVnimUtil.CollectTexts(xml, "error"), FSSEDOVnimUtil.Value(xml, "//*[local-name()='errorInfo']"));
        }

        public static string GetWarnings(XmlDocument xml)
        {
            return FSSEDOVnimUtil.CollectTexts(xml, "warn");
        }

        public static string GetProcessNumber(XmlDocument xml)
        {
            // Candidates in priority order are processNum under processInfo, any processNum,
            // proactiveProcessNum, then socialAssistNum.
            return FSSEDOVnimUtil.FirstNonEmpty(
                FSSEDOVnimUtil.Value(xml, "//*[local-name()='processInfo']/*[local-name()='processNum']"),
                FSSEDOVnimUtil.Value(xml, "//*[local-name()='processNum']"),
                FSSEDOVnimUtil.Value(xml, "//*[local-name()='proactiveProcessNum']"),
                FSSEDOVnimUtil.Value(xml, "//*[local-name()='socialAssistNum']"));
        }

        public static string GetResponseOn(XmlDocument xml)
        {
            return FSSEDOVnimUtil.Attr(xml.DocumentElement, "responseOn");
        }

        public static string GetMessageUuid10910(XmlDocument xml)
        {
            return FSSEDOVnimUtil.Attr(xml.DocumentElement, "messageUuid10910");
        }

        public static string GetExpireRequestUuid(XmlDocument xml)
        {
            return FSSEDOVnimUtil.Value(xml, "//*[local-name()='proactiveExpireNotice']/*[local-name()='UUID']");
        }

        static void AddCommonHeaders(CourierDocument document, XmlDocument xml, XmlNode docNode)
        {
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерПроц", GetProcessNumber(xml));
            // ЭЛН number and СНИЛС each prefer the specific parent section and fall back to the
            // first match anywhere in the message.
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерЭЛН", FSSEDOVnimUtil.FirstNonEmpty(FSSEDOVnimUtil.Value(xml, "//*[local-name()='elnInfo']/*[local-name()='lnNumber']"), FSSEDOVnimUtil.Value(xml, "//*[local-name()='lnNumber']")));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СНИЛС", FSSEDOVnimUtil.FirstNonEmpty(FSSEDOVnimUtil.Value(xml, "//*[local-name()='insuredInfo']/*[local-name()='snils']"), FSSEDOVnimUtil.Value(xml, "//*[local-name()='snils']")));
            XmlNode fio = xml.SelectSingleNode("//*[local-name()='insuredInfo']/*[local-name()='fullName']");
            // A missing fullName gives an empty ФИО instead of calling FioFromFullNameNode.
            FSSEDOVnimUtil.AddHeader(document, docNode, "ФИО", fio == null ? "" : FSSEDOVnimUtil.FioFromFullNameNode(fio));
            FSSEDOVnimUtil.AddHeader(document, docNode, "РегНомерСФР", FSSEDOVnimUtil.Value(xml, "//*[local-name()='insurerInfo']/*[local-name()='regNumSFR']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "BatchNum", FSSEDOVnimUtil.Value(xml, "//*[local-name()='batchNo']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "responseOn", GetResponseOn(xml));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Uuid10910", GetMessageUuid10910(xml));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ВерсияСпецификации", FSSEDOVnimUtil.Attr(xml.DocumentElement, "specVersion"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ДатаСообщения", FSSEDOVnimUtil.Attr(xml.DocumentElement, "messageDateTime"));
            // Either marker element adds Перерасчет="Да"; without them no Перерасчет header is
            // written.
            if (xml.SelectSingleNode("//*[local-name()='recalculation']") != null || xml.SelectSingleNode("//*[local-name()='recalculationFlag']") != null)
                FSSEDOVnimUtil.AddHeader(document, docNode, "Перерасчет", "Да");
        }

        static void AddCalculationHeaders(CourierDocument document, XmlDocument xml, XmlNode docNode)
        {
            FSSEDOVnimUtil.AddHeader(document, docNode, "РасчетныеГоды", CollectYears(xml));
            // assignmentMethod is preferred over paymentMethod, and mobilDaysAmount over
            // mobilDays.
            FSSEDOVnimUtil.AddHeader(document, docNode, "МетодНазначения", FSSEDOVnimUtil.FirstNonEmpty(FSSEDOVnimUtil.Value(xml, "//*[local-name()='assignmentMethod']"), FSSEDOVnimUtil.Value(xml, "//*[local-name()='paymentMethod']")));
            FSSEDOVnimUtil.AddHeader(document, docNode, "НесколькоСтрахователей", FSSEDOVnimUtil.Value(xml, "//*[local-name()='insuredWorksSeveralInsurers']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ДниМобилизации", FSSEDOVnimUtil.FirstNonEmpty(FSSEDOVnimUtil.Value(xml, "//*[local-name()='mobilDaysAmount']"), FSSEDOVnimUtil.Value(xml, "//*[local-name()='mobilDays']")));
        }

        static string GetBenefitName(string code)
        {
            // Five codes have names. Any other code, null included since a null string matches no
            // case, maps to an empty string.
            switch (code)
            {
                case "benefit1": return "Временная нетрудоспособность";
                case "benefit2": return "Беременность и роды";
                case "benefit4": return "Единовременное пособие при рождении ребенка";
                case "benefit5": return "Уход за ребенком до 1,5 лет";
                case "benefit6": return "Несчастный случай или профессиональное заболевание";
                default: return "";
            }
        }

        /// <summary>
        /// Returns trimmed, non-empty, distinct years in first-seen order. Years 2022, 2023, 2022
        /// give "2022, 2023".
        /// </summary>
        static string CollectYears(XmlNode xml)
        {
            List<string> years = new List<string>();
            XmlNodeList nodes = xml.SelectNodes(".//*[local-name()='year']");
            if (nodes == null)
                return "";
            foreach (XmlNode node in nodes)
            {
                string value = (node.InnerText ?? "").Trim();
                if (!string.IsNullOrEmpty(value) && !years.Contains(value))
                    years.Add(value);
            }
            return string.Join(", ", years);
        }

        /// <summary>
        /// Each yearSum becomes "year: label=value, …", and rows are joined with "; ". A yearSum
        /// with year 2023, all-insurers 100 and current 50 gives "2023: все страхователи=100,
        /// текущий страхователь=50".
        /// </summary>
        static string CollectSalary(XmlDocument xml)
        {
            List<string> rows = new List<string>();
            XmlNodeList rowsInfo = xml.SelectNodes("//*[local-name()='yearSum']");
            if (rowsInfo == null)
                return "";
            foreach (XmlNode rowInfo in rowsInfo)
            {
                string year = FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='year']");
                // Pair returns "" for blank values, and Where then drops them, so only amounts
                // that are present appear.
                var values = new[] {
                    Pair("все страхователи", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='amountForAllInsurers']")),
                    Pair("текущий страхователь", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='amountForCurrentInsurer']")),
                    Pair("все ГПХ", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='amountForAllInsurersGph']")),
                    Pair("текущий ГПХ", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='amountForCurrentInsurerGph']")),
                    Pair("текущий ОПС", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='salaryByCurrentInsurer']/*[local-name()='sumOPS']")),
                    Pair("текущий ГПХ", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='salaryByCurrentInsurer']/*[local-name()='sumGPH']")),
                    Pair("текущий ОПС без ГПХ", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='salaryByCurrentInsurer']/*[local-name()='sumOPS-GPH']")),
                    Pair("все ОПС", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='salaryByAllInsurers']/*[local-name()='sumOPS']")),
                    Pair("все ГПХ", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='salaryByAllInsurers']/*[local-name()='sumGPH']")),
                    Pair("все ОПС без ГПХ", FSSEDOVnimUtil.Value(rowInfo, "*[local-name()='salaryByAllInsurers']/*[local-name()='sumOPS-GPH']"))
                }.Where(x => !string.IsNullOrEmpty(x));
                string value = string.Join(", ", values);
                // A row without a year is just its list of values.
                rows.Add(string.IsNullOrEmpty(year) ? value : year + ": " + value);
            }
            return string.Join("; ", rows.Where(x => !string.IsNullOrWhiteSpace(x)));
        }

        static string Pair(string name, string value)
        {
            // A blank value yields "" instead of "name=", so the callers' empty-string filters can
            // remove it.
            return string.IsNullOrWhiteSpace(value) ? "" : name + "=" + value;
        }

        static string JoinNonEmpty(params string[] values)
        {
            // Blank parts are skipped, so an empty separator never stands at either end.
            return string.Join(": ", values.Where(v => !string.IsNullOrWhiteSpace(v)));
        }
    }
}
