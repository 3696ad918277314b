/*
 * Describes one external program, built from an XML node's attributes, and starts it on request.
 * The constructor reads Name, FileName and Title through the indexer, so a node missing any of
 * them throws. Params, Description, AbnType and Icon are read through XmlUtil.getAttrValue. The
 * FileName value has a fixed set of %...% tokens expanded. runUtil checks that the expanded path
 * exists before starting the process.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.IO;

using MelveLin.util;
using MelveLin.GUI;

namespace MelveLin.engine
{
    public class UtilityRunner
    {
        public String name { get; set; }
        public String fname { get; set; }
        public String args { get; set; }
        public String title { get; set; }
        public String description { get; set; }
        public String abnType { get; set; }
        public String iconFileName { get; set; }

        public UtilityRunner(XmlNode node)
        {
            name = node.Attributes["Name"].Value;
            fname = node.Attributes["FileName"].Value;
            // Only these exact, case-sensitive spellings are expanded. Example:
            // "%WorkDir%\tools\x.exe" becomes the startup folder followed by \tools\x.exe. If a
            // variable is unset, GetEnvironmentVariable returns null and Replace then removes the
            // token.
            fname = fname.Replace("%ProgramFiles%", System.Environment.GetEnvironmentVariable("ProgramFiles"));
            fname = fname.Replace("%windir%", System.Environment.GetEnvironmentVariable("windir"));
            fname = fname.Replace("%SystemDrive%", System.Environment.GetEnvironmentVariable("SystemDrive"));
            fname = fname.Replace("%USERPROFILE%", System.Environment.GetEnvironmentVariable("USERPROFILE"));
            fname = fname.Replace("%HOMEPATH%", System.Environment.GetEnvironmentVariable("HOMEPATH"));
            fname = fname.Replace("%WorkDir%", System.Windows.Forms.Application.StartupPath);

            args = XmlUtil.getAttrValue(node, "Params");
            title = node.Attributes["Title"].Value;
            description = XmlUtil.getAttrValue(node, "Description");
            abnType = XmlUtil.getAttrValue(node, "AbnType");
            iconFileName = XmlUtil.getAttrValue(node, "Icon");
        }

        /// <summary>
        /// Запустить внешнюю программу
        /// </summary>
        public Process runUtil(Boolean silentMode)
        {
            RennefenLogger.info("Запуск " + title + " [" + fname + "] [" + args + "]...");

            if (!isFileAvailable())
            {
                if (!silentMode)
                {
                    GenericArmGUI.getInstance().showWarningMessage("Не удалось найти исполняемый файл " + fname + "!");
                }
                // A missing file returns null; the warning is shown only when silentMode is false,
                // so callers must check for null.
                return null;
            }

            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(fname);
            // The program runs in its own folder; a relative fname is first resolved against the
            // current directory by GetFullPath.
            p.StartInfo.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(fname));
            p.StartInfo.Arguments = args;
            p.Start();
            // The started process is returned at once without waiting for it to exit.
            return p;
        }

        public Boolean isFileAvailable()
        {
            // File.Exists also returns false for a directory or a path that cannot be accessed.
            return File.Exists(fname);
        }       
    }
}
