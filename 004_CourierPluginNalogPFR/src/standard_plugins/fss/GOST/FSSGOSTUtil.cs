using System.IO;
using System.Text;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.GOST
{
    /// <summary>
    /// Общие приемы работы с XML сообщений СФР перед подписью ГОСТ
    /// </summary>
    public class FSSGOSTUtil
    {
        /// <summary>
        /// Удаляет переносы строк и пробельные узлы между тэгами (подпись считается от документа в таком виде)
        /// </summary>
        public static XmlDocument removeWhitespaces(XmlDocument xml)
        {
            XmlDocument res = new XmlDocument() { PreserveWhitespace = false };
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings() { Encoding = new UTF8Encoding(false), Indent = false }))
                    xml.Save(w);
                ms.Position = 0;
                res.Load(ms);
            }
            res.PreserveWhitespace = true;
            return res;
        }
    }
}
