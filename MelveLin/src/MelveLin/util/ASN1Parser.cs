/*
 * Splits a certificate Subject string into name-value pairs and reads owner details from them.
 * parse builds a dictionary keyed by OID, with known Russian and Latin aliases such as ИНН, INN or
 * EMAIL mapped onto one key. The get methods look keys up through getCustomOidValue and then check
 * or combine the values. Keys are case-sensitive in the result, so lookups must use the exact
 * names or OIDs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MelveLin.util
{
    /// <summary>
    /// Разбор строки Subject сертификата (X.500 DN вида "CN=..., O=..., OID.1.2.643.3.131.1.1=...")
    /// на пары имя-значение и выборка из них реквизитов владельца.
    /// </summary>
    public static class ASN1Parser
    {
        public const string OID_INN = "1.2.643.3.131.1.1";
        public const string OID_INNLE = "1.2.643.100.4";
        public const string OID_OGRN = "1.2.643.100.1";
        public const string OID_SNILS = "1.2.643.100.3";

        // Названия, под которыми OID могут стоять в строке Subject
        private static readonly Dictionary<string, string> aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"ИНН", OID_INN}, {"INN", OID_INN},
            {"ИНН ЮЛ", OID_INNLE}, {"INNLE", OID_INNLE},
            {"ОГРН", OID_OGRN}, {"OGRN", OID_OGRN},
            {"СНИЛС", OID_SNILS}, {"SNILS", OID_SNILS},
            {"E", "E"}, {"EMAIL", "E"}
        };

        /// <summary>
        /// Разбирает строку Subject. Ключ OID дается без префикса "OID."; у повторяющегося имени остается первое значение.
        /// </summary>
        public static Dictionary<string, string> parse(string subject)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // An empty or null subject gives an empty dictionary, so every getter then returns
            // null or "".
            if (String.IsNullOrEmpty(subject))
                return result;
            List<string> parts = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < subject.Length; i++)
            {
                char c = subject[i];
                // Quote marks themselves are dropped; they only switch separator handling off
                // between them, so O="A, B" keeps its comma.
                if (c == '"')
                {
                    // Удвоенная кавычка внутри значения в кавычках - это сама кавычка
                    if (quoted && i + 1 < subject.Length && subject[i + 1] == '"')
                    {
                        sb.Append('"');
                        i++;
                        continue;
                    }
                    quoted = !quoted;
                    continue;
                }
                // A backslash is dropped and the next character is kept as is, even a separator or
                // a quote. A trailing backslash stays in the value.
                if (c == '\\' && i + 1 < subject.Length)
                {
                    sb.Append(subject[++i]);
                    continue;
                }
                // Comma, semicolon and plus all end a pair, so the parts of a multi-valued RDN
                // become separate entries.
                if ((c == ',' || c == ';' || c == '+') && !quoted)
                {
                    parts.Add(sb.ToString());
                    sb.Length = 0;
                    continue;
                }
                sb.Append(c);
            }
            // The text after the last separator is added too; an empty part is later skipped for
            // lacking '='.
            parts.Add(sb.ToString());
            foreach (string part in parts)
            {
                int pos = part.IndexOf('=');
                // Parts with no '=' or an empty name are dropped.
                if (pos <= 0)
                    continue;
                string key = part.Substring(0, pos).Trim();
                string val = part.Substring(pos + 1).Trim();
                if (key.StartsWith("OID.", StringComparison.OrdinalIgnoreCase))
                    key = key.Substring(4);
                string oid;
                // Aliases are matched ignoring case, so "inn=123" and "OID.1.2.643.3.131.1.1=123"
                // both end up under OID_INN.
                if (aliases.TryGetValue(key, out oid))
                    key = oid;
                // The first value under a key wins, even when it was reached through a different
                // alias.
                if (!result.ContainsKey(key))
                    result[key] = val;
            }
            return result;
        }

        /// <summary>
        /// Значение по OID (или имени), null если его нет
        /// </summary>
        public static string getCustomOidValue(Dictionary<string, string> dn, string oid)
        {
            if (dn == null || oid == null)
                return null;
            // Only the "OID." prefix is removed; aliases are not translated here, so
            // getCustomOidValue(dn, "ИНН") finds nothing and callers must ask by OID.
            if (oid.StartsWith("OID.", StringComparison.OrdinalIgnoreCase))
                oid = oid.Substring(4);
            string val;
            return dn.TryGetValue(oid, out val) ? val : null;
        }

        private static bool isDigits(string s, params int[] lengths)
        {
            // Accepts only ASCII digits 0-9, and only at one of the given lengths; null is
            // rejected.
            if (s == null || Array.IndexOf(lengths, s.Length) < 0)
                return false;
            foreach (char c in s)
                if (c < '0' || c > '9')
                    return false;
            return true;
        }

        /// <summary>
        /// ИНН из сертификата: null - реквизита нет, "" - заполнен некорректно
        /// </summary>
        public static string getINN(Dictionary<string, string> dn)
        {
            string inn = getCustomOidValue(dn, OID_INN);
            if (inn == null)
                return null;
            inn = inn.Trim();
            // A value of 10 or 12 digits is returned trimmed; anything else, such as "12345",
            // gives "".
            return isDigits(inn, 10, 12) ? inn : "";
        }

        /// <summary>
        /// ИНН владельца - физического лица (12 цифр), иначе ""
        /// </summary>
        public static string getOwnerINNFL(Dictionary<string, string> dn)
        {
            string inn = getINN(dn);
            // A null or "" from getINN fails isDigits, so a missing INN also yields "". A 10-digit
            // INN or one starting "00" gives "" as well.
            return isDigits(inn, 12) && !inn.StartsWith("00") ? inn : "";
        }

        public static string getSnils(Dictionary<string, string> dn)
        {
            return getCustomOidValue(dn, OID_SNILS) ?? "";
        }

        /// <summary>
        /// ФИО владельца: фамилия (SN) и имя-отчество (G), а без них - CN
        /// </summary>
        public static string getName(Dictionary<string, string> dn)
        {
            string sn = getCustomOidValue(dn, "SN");
            // GN is consulted only when G is absent; a G present but empty is not replaced by GN.
            string g = getCustomOidValue(dn, "G") ?? getCustomOidValue(dn, "GN");
            // For example, SN=A with G=B C gives "A B C". Without SN the CN is used, and "" when
            // there is no CN either.
            if (!String.IsNullOrEmpty(sn))
                return String.IsNullOrEmpty(g) ? sn : sn + " " + g;
            return getCustomOidValue(dn, "CN") ?? "";
        }

        public static string getTitle(Dictionary<string, string> dn)
        {
            return getCustomOidValue(dn, "T") ?? "";
        }

        public static string getCompany(Dictionary<string, string> dn)
        {
            return getCustomOidValue(dn, "O") ?? "";
        }
    }
}
