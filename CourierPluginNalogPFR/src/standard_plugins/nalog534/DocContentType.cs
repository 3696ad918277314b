/*
 * Maps a file name to a content type string by its extension, loading the extension table from a
 * properties file on first use and reusing it afterwards.
 */
using System.Collections.Generic;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    //Типы контента документов
    public class DocContentType
    {

        /// <summary>
        /// Stays null until the first lookup fills it.
        /// </summary>
        private static Dictionary<string, string> contentTypes = null; //caching


        //Возвращает тип контента по расширению файла
        public static string GetByFileExtension(string filename)
        {

            if (contentTypes == null)
            {
                contentTypes = SimplePropertiesReader.readProperties("DocContentTypes.txt");
            }

            string EXT = System.IO.Path.GetExtension(filename);
            // The extension comes back with its dot, e.g. "a.pdf" gives ".pdf"; removing it looks
            // up "pdf".
            if (EXT.StartsWith("."))
            {
                EXT = EXT.Remove(0, 1);
            }

            if (contentTypes.ContainsKey(EXT))
            {
                return contentTypes[EXT];
            }
            else
            {
                // Returned for any extension not in the table, including a name with no extension.
                return "unknown";
            }
        }

    }

}
