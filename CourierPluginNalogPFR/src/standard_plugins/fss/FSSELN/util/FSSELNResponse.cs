/*
 * Parses the getPrivateLNData response, which carries the ELN data for one number and SNILS. The
 * base class stores the whole envelope in soapxml and reads the request ID, status and message.
 * parseData then isolates the first ROW into its own xmlDoc and reads SNILS, number, state, full
 * name and treatment dates from it. Status errors are not thrown, so the caller has to check
 * Status.
 */
using System;
using System.Globalization;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util
{
    /// <summary>
    /// Ответ на запрос данных ЭЛН (getPrivateLNData): строка ЭЛН (ROW) - в xmlDoc, ответ целиком - в
    /// soapxml / SoapXmlString. Статус ответа проверяет вызывающий.
    /// </summary>
    public class FSSELNResponse : FSSELNResponseBase
    {
        public string Snils { get; private set; } = "";
        public string FIO { get; private set; } = "";
        public string LNState { get; private set; } = "";
        public DateTime StartDate { get; private set; }
        public DateTime? EndDate { get; private set; }

        public FSSELNResponse(FSSELNUtil.ElnVersions elnVersion) : base(elnVersion)
        {
            // Set before parseSOAP runs, so the base parseData does not throw on a status other
            // than "1".
            throwErrorIfStatusBad = false;
        }

        public FSSELNResponse(string soap, FSSELNUtil.ElnVersions elnVersion) : base(elnVersion)
        {
            throwErrorIfStatusBad = false;
            parseSOAP(soap);
        }

        public override string getContentNodeName()
        {
            return "getPrivateLNDataResponse";
        }

        private static DateTime? parseDate(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;
            DateTime d;
            // Only the first 10 characters are parsed, so a timestamp with a time part is cut to
            // its date part. Both ISO and dotted day-first formats are accepted. Anything else
            // yields null.
            if (DateTime.TryParseExact(s.Length >= 10 ? s.Substring(0, 10) : s, new[] { "yyyy-MM-dd", "dd.MM.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return null;
        }

        protected override void parseData()
        {
            base.parseData();
            XmlNodeList rows = soapxml.GetElementsByTagName("ROW", "*");
            if (rows.Count == 0)
                rows = soapxml.GetElementsByTagName("row", "*");
            // When there is no row, xmlDoc keeps the whole response and the ELN properties stay
            // empty or default.
            if (rows.Count == 0)
                return;
            XmlNode row = rows[0];
            XmlDocument payload = new XmlDocument();
            payload.AppendChild(payload.ImportNode(row, true));
            // xmlDoc is replaced by a standalone copy that holds only the row. soapxml still
            // refers to the full response.
            xmlDoc = payload;

            Snils = getValue(row, "SNILS");
            LNNumber = getValue(row, "LN_CODE");
            LNState = getValue(row, "LN_STATE");
            // Trim removes spaces only at the ends. A missing first name still leaves a double
            // space in the middle.
            FIO = (getValue(row, "SURNAME") + " " + getValue(row, "NAME") + " " + getValue(row, "PATRONIMIC", "PATRONYMIC")).Trim();
            // translate lowercases the tag name, and because the underscore has no counterpart in
            // the target string it is deleted. TREAT_DT1, treatDt1 and treatdt1 therefore all
            // match.
            XmlNodeList dt1 = row.SelectNodes("descendant::*[translate(local-name(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ_','abcdefghijklmnopqrstuvwxyz')='treatdt1']");
            XmlNodeList dt2 = row.SelectNodes("descendant::*[translate(local-name(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ_','abcdefghijklmnopqrstuvwxyz')='treatdt2']");
            // The start date falls back in order: the first treatDt1, then LN_DATE, then today.
            // The end date comes from the last treatDt2 and stays null if none can be parsed.
            StartDate = (dt1.Count > 0 ? parseDate(dt1[0].InnerText.Trim()) : null) ?? parseDate(getValue(row, "LN_DATE")) ?? DateTime.Today;
            EndDate = dt2.Count > 0 ? parseDate(dt2[dt2.Count - 1].InnerText.Trim()) : null;
        }
    }
}
