using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.util;

namespace Courier.NET.DB
{
    /// <summary>
    /// Помощники отчётности в Росстат: справочник форм (ref/CURS.txt, 1251, поля через ';' в
    /// порядке ОКУД; код вида информации; ID периода; наименование; код формата; тэг ОКПО),
    /// имена файлов бухгалтерской отчётности и просмотр отчёта.
    /// </summary>
    public static class RosstatHelper
    {
        private static List<CURSItem> cursItems;

        public static List<CURSItem> getCURSItems()
        {
            if (cursItems != null) return cursItems;
            List<CURSItem> res = new List<CURSItem>();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ref/CURS.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.GetEncoding(1251)))
                {
                    string[] f = line.Split(';');
                    if (f.Length < 6) continue;
                    CURSItem it = new CURSItem();
                    it.okud = f[0].Trim();
                    it.code = f[1].Trim();
                    it.idp = f[2].Trim();
                    it.title = f[3].Trim();
                    it.formCode = f[4].Trim();
                    it.okpoName = f[5].Trim();
                    res.Add(it);
                }
            }
            cursItems = res;
            return res;
        }

        /// <summary>
        /// The form's short title from the reference (by OKUD, and format code when it matches),
        /// else "Форма по ОКУД okud".
        /// </summary>
        public static string getReadableFormNameByOKUD(string okud, string idf)
        {
            CURSItem byOkud = null;
            foreach (CURSItem it in getCURSItems())
            {
                if (it.okud != okud) continue;
                if (!string.IsNullOrEmpty(idf) && it.formCode == idf) return it.title;
                if (byOkud == null) byOkud = it;
            }
            return byOkud != null && !string.IsNullOrEmpty(byOkud.title) ? byOkud.title : "Форма по ОКУД " + okud;
        }

        /// <summary>
        /// True for the FNS-format file names of accounting reports (NO_..._.xml, at least six parts).
        /// </summary>
        public static bool isRosstatNBOFilename(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return false;
            string up = filename.ToUpperInvariant();
            return up.StartsWith("NO_") && up.EndsWith(".XML") && up.Split('_').Length >= 6;
        }

        /// <summary>
        /// Shows a statistics report as an HTML page: the title items, then one table per section
        /// (rows by code, columns by code); signStampsFile, an HTML file of signature stamps, is
        /// added below. Other content is shown as text.
        /// </summary>
        public static void viewStatFile(string filename, byte[] content, bool openInShell, string signStampsFile)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><meta charset=\"utf-8\"><title>").Append(XmlUtil.escapeXml(filename)).Append("</title></head><body>");
            try
            {
                XmlDocument xml = XmlUtil.loadFromBytes(content);
                html.Append("<table border=\"1\" cellspacing=\"0\">");
                foreach (XmlNode item in xml.SelectNodes("//title/item"))
                    html.Append("<tr><td>").Append(XmlUtil.escapeXml(XmlUtil.getAttrValue(item, "name"))).Append("</td><td>")
                        .Append(XmlUtil.escapeXml(XmlUtil.getAttrValue(item, "value"))).Append("</td></tr>");
                html.Append("</table>");
                foreach (XmlNode section in xml.SelectNodes("//sections/section"))
                {
                    html.Append("<h3>Раздел ").Append(XmlUtil.escapeXml(XmlUtil.getAttrValue(section, "code"))).Append("</h3>");
                    html.Append("<table border=\"1\" cellspacing=\"0\"><tr><th>Строка</th><th>Графы</th></tr>");
                    foreach (XmlNode row in section.SelectNodes("row"))
                    {
                        html.Append("<tr><td>").Append(XmlUtil.escapeXml(XmlUtil.getAttrValue(row, "code"))).Append("</td><td>");
                        foreach (XmlNode col in row.SelectNodes("col"))
                            html.Append("[").Append(XmlUtil.escapeXml(XmlUtil.getAttrValue(col, "code"))).Append("] ")
                                .Append(XmlUtil.escapeXml(col.InnerText)).Append("; ");
                        html.Append("</td></tr>");
                    }
                    html.Append("</table>");
                }
            }
            catch (XmlException)
            {
                html.Append("<pre>").Append(XmlUtil.escapeXml(Encoding.GetEncoding(1251).GetString(content))).Append("</pre>");
            }
            if (!string.IsNullOrEmpty(signStampsFile) && File.Exists(signStampsFile))
                html.Append(File.ReadAllText(signStampsFile, Encoding.GetEncoding(1251)));
            html.Append("</body></html>");

            string outFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(filename) + "_" + TextUtils.getGUIDNoDashes() + ".html");
            File.WriteAllText(outFile, html.ToString(), Encoding.UTF8);
            if (openInShell) Process.Start(outFile);
        }
    }
}
