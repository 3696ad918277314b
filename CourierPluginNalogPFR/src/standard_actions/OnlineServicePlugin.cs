/*
 * Opens an online-services page. It reads an HTML template, whose path is first passed through
 * getAbnTypeRelatedFileName, and fills its ###…### placeholders with the support FAQ and forum
 * links, the OnlineService/HelpURL setting and a table of bookmark rows. The result is written to
 * tmp/page.htm and opened with the GUI's openUrl. Bookmark rows come from URL elements under
 * OnlineService in the engine settings, filtered by AbnType against the local organisation's type.
 * Both template and output use Windows-1251.
 */
using Courier.NET.engine;
using Courier.NET.standard_actions;
using System.IO;
using System.Text;
using Courier.NET.GUI;
using System.Windows.Forms;
using MelveLin.GUI;
using System.Xml;
using System;
using MelveLin.util;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_actions
{
    [PluginAttribute]
    public class OnlineServicePlugin : IActionPlugin
    {
        public bool execute(MelveLin.engine.GenericArmEngine engine, string parameter)
        {
            return execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            showOnlineServicePage();
            return true;
        }

        private void showOnlineServicePage()
        {
            MelveLin.GUI.GenericArmGUI.getInstance();
            string filepath = CourierEngine.Instance.getAbnTypeRelatedFileName(Application.StartupPath + "/html/onlineservices.htm");
            StreamReader sr = new StreamReader(filepath, Encoding.GetEncoding(1251));
            StringBuilder sb = new StringBuilder(sr.ReadToEnd());

            // Becomes the ###urls### replacement; it is an empty string when no bookmark matches.
            string urlList = getBookmarks();

            sb.Replace("###onlinefaq###", MelveLin.engine.GenericArmEngine.SupportFAQ);
            sb.Replace("###forum###", MelveLin.engine.GenericArmEngine.SupportForum);
            sb.Replace("###onlinehelp###", ((MelveLin.engine.GenericArmEngine)CourierEngine.Instance).getSetting("OnlineService", "HelpURL"));
            sb.Replace("###urls###", urlList);

            string s = sb.ToString();
            sr.Close();

            // Passing false overwrites the file, so each call replaces the previous page.
            StreamWriter w = new StreamWriter(Application.StartupPath + "/tmp/page.htm", false, Encoding.GetEncoding(1251));
            w.Write(s);
            w.Close();

            MelveLin.GUI.GenericArmGUI.getInstance().openUrl(Application.StartupPath + "/tmp/page.htm");
        }

        private string getBookmarks()
        {
            string LocalOrganization = CourierEngine.Instance.LocalOrganization.type;
            StringBuilder sb = new StringBuilder();
            XmlNodeList nodeList = ((MelveLin.engine.GenericArmEngine)CourierEngine.Instance).Settings.GetElementsByTagName("URL");
            foreach (XmlNode node in nodeList)
            {
                // Only URL elements whose direct parent is OnlineService count; URL tags elsewhere
                // in the settings are ignored.
                if (node.ParentNode.Name == "OnlineService")
                {
                    string abnType = XmlUtil.getAttrValue(node, "AbnType");
                    // An empty AbnType matches every organisation type, while a non-empty one must
                    // equal the local type exactly: AbnType='X' is skipped unless the local type
                    // is 'X'.
                    if (abnType != "")
                    {
                        if (abnType != LocalOrganization)
                        {
                            continue;
                        }
                    }

                    string type = XmlUtil.getAttrValue(node, "Type");

                    // Only entries whose Type is Bookmark produce rows; all other types are
                    // skipped.
                    if (type == "Bookmark")
                    {
                        // Every bookmark uses this same icon, given as a path relative to the
                        // generated page in tmp.
                        string url = "../images/32x32/web.png";
                        string s = XmlUtil.getAttrValue(node, "Desc");
                        if (s != "")
                            s = "<p class='small'>" + s + "</p>";

                        // The same opening anchor wraps both the icon cell and the name cell, so
                        // both link to the URL attribute.
                        string fmt = "<a href='" + XmlUtil.getAttrValue(node, "URL") + "' style='vertical-align:middle'>";

                        // Each row holds a 5%-wide icon cell and a cell with the Name link,
                        // followed by the optional Desc paragraph.
                        sb.AppendLine("<tr><td width='5%'>" + fmt + "<img src='" + url + "' border=0 width=32 hight=32/></a></td><td>" + fmt + XmlUtil.getAttrValue(node, "Name") + "</a>" + s + "</td></tr>");
                    }
                }
            }


            return sb.ToString();
        }
    }
}
