/*
 * Static helpers the benefit plugins share for reading values out of incoming XML, turning them
 * into document headers and linking a reply to an earlier document. The readers return empty
 * strings instead of null, and AddHeader drops blank values, so callers chain Value,
 * ConvertDateFromYMD and AddHeader without checks. FindOriginalByUuid performs the database
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using MelveLin;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits
{
    /// <summary>Служебные методы для вспомогательных ВНИМ-документов.</summary>
    public static class FSSEDOVnimUtil
    {
        /// <summary>
        /// Returns an empty string when the node is null and also when XmlUtil.getAttrValue yields
        /// null.
        /// </summary>
        public static string Attr(XmlNode node, string attrName)
        {
            var value = node == null ? "" : XmlUtil.getAttrValue(node, attrName);
            return value ?? "";
        }

        /// <summary>
        /// Runs xpath relative to node, so an XmlDocument with // searches the whole body. Returns
        /// the first match's trimmed text, or empty when the node or the match is missing.
        /// </summary>
        public static string Value(XmlNode node, string xpath)
        {
            var child = node == null ? null : node.SelectSingleNode(xpath);
            return (child == null ? "" : child.InnerText ?? "").Trim();
        }

        /// <summary>
        /// Returns the first argument that is not blank, trimmed: ("  ", " A ", "B") gives "A". All
        /// blank gives empty.
        /// </summary>
        public static string FirstNonEmpty(params string[] values)
        {
            foreach (var v in values)
            {
                if (!string.IsNullOrWhiteSpace(v)) return v.Trim();
            }
            return "";
        }

        public static string ConvertDateFromYMD(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";
            DateTime d;
            // Only the first 10 characters are parsed, so a date-time loses its time part.
            // Unparseable input comes back unchanged.
            return DateTime.TryParse(value.Substring(0, Math.Min(10, value.Length)), out d) ? d.ToString("dd.MM.yyyy") : value;
        }

        public static string GetBenefitResponseDeadline(CourierDocument document, XmlDocument xml)
        {
            // An explicit expirationDate wins. Otherwise the deadline is counted from the
            // document's creation date, or from today when it has none.
            var expiration = Value(xml, "//*[local-name()='expirationDate']");
            if (!string.IsNullOrWhiteSpace(expiration)) return ConvertDateFromYMD(expiration);
            var benefitCode = GetBenefitCode(xml);
            if (string.IsNullOrEmpty(benefitCode) || benefitCode == "benefit5") return "";
            // benefit4 gets 2 working days and every other found code gets 3. benefit5 and no code
            // have already returned empty.
            var workingDays = benefitCode == "benefit4" ? 2 : 3;
            return HolidaysReference.addWorkingDays((document.createDate ?? DateTime.Now).Date, workingDays).ToString("dd.MM.yyyy");
        }

        public static string GetBenefitCode(XmlDocument xml)
        {
            // Codes are tried in this fixed order, matching an element named as the code or as the
            // code plus Approve. A body with both benefit2 and benefit4 elements yields benefit2.
            foreach (var code in new[] { "benefit1", "benefit2", "benefit4", "benefit5", "benefit6" })
            {
                if (xml.SelectSingleNode("//*[local-name()='" + code + "' or local-name()='" + code + "Approve']") != null) return code;
            }
            return "";
        }

        public static void AddHeader(CourierDocument document, XmlNode docNode, string name, string value, bool addIfEmpty = false)
        {
            if (addIfEmpty || !string.IsNullOrWhiteSpace(value)) document.addXmlDocHeader(docNode, name, value, true);
        }

        public static string FioFromFullNameNode(XmlNode fullNameNode) { return FSSEDOUtil.getFIO(fullNameNode).Trim(); }

        /// <summary>
        /// Falls back from lastName to secondName and from middleName to patronymic. Parts are
        /// joined by single spaces and only the outer spaces are trimmed.
        /// </summary>
        public static string FioFromParts(XmlNode node)
        {
            if (node == null) return "";
            var last = FirstNonEmpty(Value(node, "*[local-name()='lastName']"), Value(node, "*[local-name()='secondName']"));
            var first = Value(node, "*[local-name()='firstName']");
            var middle = FirstNonEmpty(Value(node, "*[local-name()='middleName']"), Value(node, "*[local-name()='patronymic']"));
            return (last + " " + first + " " + middle).Trim();
        }

        public static string JoinNodeTexts(IEnumerable<XmlNode> nodes, string separator = "; ")
        {
            return string.Join(separator, nodes.Select(n => (n.InnerText ?? "").Trim()).Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// Matches local names in any namespace. Texts are grouped in localNames order, then in
        /// document order, and blanks are dropped.
        /// </summary>
        public static string CollectTexts(XmlDocument xml, params string[] localNames)
        {
            var list = new List<XmlNode>();
            foreach (var localName in localNames)
            {
                foreach (XmlNode n in xml.GetElementsByTagName(localName, "*")) list.Add(n);
            }
            return JoinNodeTexts(list, "\r\n");
        }

        public static string Truncate(string value, int length)
        {
            // Null, empty or short-enough strings are returned as they are; only longer ones go to
            // TextUtils.truncate.
            return string.IsNullOrEmpty(value) || value.Length <= length ? value : TextUtils.truncate(value, length);
        }

        /// <summary>
        /// Matches documents where the local organization is sender or recipient, other than the
        /// current one, whose DOC_GUID or Uuid header equals uuid, ordered by DOC_ID. A blank uuid
        /// returns null without a query.
        /// </summary>
        public static CourierDocument FindOriginalByUuid(object localOrganizationId, object currentDocumentId, string uuid)
        {
            if (string.IsNullOrWhiteSpace(uuid)) return null;
            return AGenericDBRecord.get<CourierDocument>(
                "(DOC_SENDER_ABN_ID=@param1 OR DOC_RECIPIENT_ABN_ID=@param1) AND DOC_ID<>@param2 AND " +
                "(DOC_GUID=@param3 OR EXISTS(SELECT * FROM DOC_HEADERS WHERE HEADER_DOC_ID=DOC_ID AND HEADER_NAME='Uuid' AND HEADER_VALUE=@param3)) order by DOC_ID",
                localOrganizationId, currentDocumentId, uuid);
        }
    }
}
