using System.Text;

namespace MelveLin.transport.pfredo
{
    /// <summary>
    /// Коды типов документов ЭДО ПФР в именах файлов: в имени части разделены '_', поэтому
    /// подчёркивания внутри кода пишутся дефисами; латинское имя - транслитерация кода (АДВ-1 -> ADV-1).
    /// </summary>
    public static class PFREDODocTypeReference
    {
        private static readonly string[] latin = {
            "A", "B", "V", "G", "D", "E", "ZH", "Z", "I", "J", "K", "L", "M", "N", "O", "P",
            "R", "S", "T", "U", "F", "H", "C", "CH", "SH", "SCH", "", "Y", "", "E", "YU", "YA" };

        public static string fixDashesToUnderscores(string code)
        {
            return code == null ? null : code.Replace('-', '_');
        }

        public static string fixUnderscoresToDashes(string code)
        {
            return code == null ? null : code.Replace('_', '-');
        }

        /// <summary>
        /// Upper-case latin transliteration of a Cyrillic type name; other characters are kept.
        /// </summary>
        public static string getLatinName(string docType)
        {
            if (docType == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in docType.ToUpperInvariant())
            {
                if (ch >= 'А' && ch <= 'Я') sb.Append(latin[ch - 'А']);
                else if (ch == 'Ё') sb.Append("E");
                else sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
