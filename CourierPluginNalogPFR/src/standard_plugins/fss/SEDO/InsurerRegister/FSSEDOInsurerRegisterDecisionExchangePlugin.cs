/*
 * Imports insurer-register decisions. An abstract base does all the parsing, and five subclasses
 * only supply the message code and the decision title. init sets code from MessageCode.
 * processMessageXml reads direct children of the root by local name and formats dates, department
 * and organization size. Each non-blank value is added as a trimmed header, and the content XML is
 * saved once at the end.
 */
using System;
using System.Globalization;
using System.Xml;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.InsurerRegister
{
    /// <summary>
    /// Базовый импорт решений по страхователям.
    /// </summary>
    public abstract class FSSEDOInsurerRegisterDecisionExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        /// <summary>
        /// Read during init to set code; the subclasses below return constants.
        /// </summary>
        protected abstract string MessageCode
        {
            get;
        }

        protected abstract string DecisionName
        {
            get;
        }

        protected override void init()
        {
            base.init();
            code = MessageCode;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode documentNode = document.getDocumentXmlNode();
            XmlElement decision = xmlBody.DocumentElement;
            // Lookups go only one level down, in any namespace. A missing department or attachment
            // gives null, and the headers that depend on it are skipped.
            XmlNode department = SelectChild(decision, "department");

            AddHeader(documentNode, "ВидРешения", DecisionName);
            AddHeader(documentNode, "НомерДок", ChildValue(decision, "number"));
            AddHeader(documentNode, "ДатаДок", FormatDate(ChildValue(decision, "date")));
            AddHeader(documentNode, "ОрганСФР", FormatDepartment(department));
            AddHeader(documentNode, "РегНомерОСС", ChildValue(decision, "regNum"));
            AddHeader(documentNode, "РегНомерСФР", ChildValue(decision, "regNumSFR"));
            AddHeader(documentNode, "СрокПодтверждения", FormatDate(ChildValue(decision, "dateDeadline")));
            AddHeader(documentNode, "Численность", FormatOrganizationSize(ChildValue(decision, "organizationSize")));

            XmlNode attachment = SelectChild(decision, "attachment");
            AddHeader(documentNode, "НаименованиеДокумента", ChildValue(attachment, "name"));

            // Writes all the headers added to documentNode back in one save.
            document.updateDocContentXML(documentNode.OwnerDocument);
        }

        /// <summary>
        /// Null or whitespace values add nothing; other values are trimmed before they are stored.
        /// </summary>
        private void AddHeader(XmlNode documentNode, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                document.addXmlDocHeader(documentNode, name, value.Trim(), true);
            }
        }

        private static XmlNode SelectChild(XmlNode node, string localName)
        {
            // A null node yields null instead of throwing, so missing parents pass through
            // ChildValue harmlessly.
            return node?.SelectSingleNode(string.Format("./*[local-name()='{0}']", localName));
        }

        private static string ChildValue(XmlNode node, string localName)
        {
            return SelectChild(node, localName)?.InnerText;
        }

        /// <summary>
        /// Code 0100 and name N give "0100 - N". A missing code gives the name alone and a missing
        /// name gives the code alone. With both missing, no header results.
        /// </summary>
        private static string FormatDepartment(XmlNode departmentNode)
        {
            var code = ChildValue(departmentNode, "code")?.Trim();
            var name = ChildValue(departmentNode, "name")?.Trim();

            if (string.IsNullOrEmpty(code))
            {
                return name;
            }

            if (string.IsNullOrEmpty(name))
            {
                return code;
            }

            return string.Format("{0} - {1}", code, name);
        }

        /// <summary>
        /// Only an exact invariant yyyy-MM-dd value, after trimming, becomes dd.MM.yyyy. Other text
        /// is returned untouched, and blank input returns null.
        /// </summary>
        private static string FormatDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            DateTime parsed;
            if (DateTime.TryParseExact(value.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                return parsed.ToString("dd.MM.yyyy");
            }

            return value;
        }

        /// <summary>
        /// Maps "1" and "0" to the two size texts. Any other value, null included, passes through,
        /// and AddHeader decides whether it is kept.
        /// </summary>
        private static string FormatOrganizationSize(string value)
        {
            switch (value?.Trim())
            {
                case "1":
                    return "Более 10 сотрудников";
                case "0":
                    return "Не более 10 сотрудников";
                default:
                    return value;
            }
        }
    }

    /// <summary>
    /// Each subclass from here on is a registered plugin bound to one message code and one decision
    /// title.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOInsurerRegisterDiscountDecisionExchangePlugin : FSSEDOInsurerRegisterDecisionExchangePlugin
    {
        protected override string MessageCode => "600";

        protected override string DecisionName => "Решение об установлении (отказе в установлении) скидки к страховому тарифу";
    }

    [CourierDocPlugin]
    public class FSSEDOInsurerRegisterDiscountCancellationExchangePlugin : FSSEDOInsurerRegisterDecisionExchangePlugin
    {
        protected override string MessageCode => "601";

        protected override string DecisionName => "Решение об отмене установленной скидки к страховому тарифу на обязательное социальное страхование от несчастных случаев на производстве и профессиональных заболеваний";
    }

    [CourierDocPlugin]
    public class FSSEDOInsurerRegisterSurchargeDecisionExchangePlugin : FSSEDOInsurerRegisterDecisionExchangePlugin
    {
        protected override string MessageCode => "602";

        protected override string DecisionName => "Решение об установлении надбавки к страховому тарифу";
    }

    [CourierDocPlugin]
    public class FSSEDOInsurerRegisterOkvedDeskAuditDecisionExchangePlugin : FSSEDOInsurerRegisterDecisionExchangePlugin
    {
        protected override string MessageCode => "611";

        protected override string DecisionName => "Решение о несоответствии сведений об ОВЭД страхователя по результатам камеральной проверки";
    }

    [CourierDocPlugin]
    public class FSSEDOInsurerRegisterOkvedFieldAuditDecisionExchangePlugin : FSSEDOInsurerRegisterDecisionExchangePlugin
    {
        protected override string MessageCode => "612";

        protected override string DecisionName => "Решение о несоответствии сведений об ОВЭД страхователя по результатам выездной проверки";
    }
}
