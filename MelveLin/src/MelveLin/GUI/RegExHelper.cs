using System.Text.RegularExpressions;

namespace MelveLin.GUI
{
    public static class RegExHelper
    {
        /// <summary>
        /// A regular expression for a file mask: * any characters, ? one character, the rest
        /// literal, anchored at both ends ("PFR-*.xml" -> "^PFR-.*\.xml$").
        /// </summary>
        public static string WildcardToRegex(string mask)
        {
            return "^" + Regex.Escape(mask).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        /// <summary>
        /// KPP: nine characters, four digits, two digits or capital latin letters, three digits.
        /// </summary>
        public static bool isValidKPP(string kpp)
        {
            return kpp != null && Regex.IsMatch(kpp, "^[0-9]{4}[0-9A-Z]{2}[0-9]{3}$");
        }
    }
}
