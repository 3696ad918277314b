/*
 * Text viewer and editor for incoming tax-office documents. It chooses the display extension and
 * the encoding from the file name. Known XML reply files are shown through the MNS viewer with
 * XSLT; everything else goes through the inherited text handling.
 */
using System.IO;
using MelveLin.engine;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogIncomingEditDocPlugin : CourierPluginNalogPFR.standard_plugins.plaintext.EditTextPlugin
    {
        protected override void init()
        {
            docType = "NALOG-IN";
        }

        public override byte[] getContentInWin1251(byte[] content)
        {
            string upc = document.filename.ToUpper();
            //документы с символьными именами в DOS (транслитерируем)
            if ((upc.StartsWith("O") || upc.StartsWith("A") || upc.StartsWith("Z")) & !upc.EndsWith(".RCPT") & !upc.EndsWith(".LOG")) {
                string s1 = System.Text.Encoding.GetEncoding(866).GetString(content);
                byte[] b1 = System.Text.Encoding.GetEncoding(1251).GetBytes(s1);
                return b1;
            }
            return content;
        }

        protected override string getExtension()
        {
            string upc = document.filename.ToUpper();
            // These prefixes and the .LOG and .RCPT endings open as .txt so they show in a text
            // editor; every other name keeps its own extension.
            if (upc.StartsWith("T") || upc.StartsWith("Z") ||
                upc.StartsWith("O") || upc.StartsWith("P") || upc.StartsWith("A")
                || upc.EndsWith(".LOG") || upc.EndsWith(".RCPT"))
                return ".txt";
            return Path.GetExtension(document.filename);
        }

        public override void view()
        {
            string upc = document.filename.ToUpper();

            // Only .XML files with one of these prefixes go to the MNS viewer. For example,
            // NO_X.xml does, while report.xml falls back to openFile with .xml.
            if (upc.EndsWith(".XML") && 
                (upc.StartsWith("NO_") || upc.StartsWith("NP_")
                || upc.StartsWith("ДОХОД_2НДФЛ_")
                || upc.StartsWith("UU_")))
            {
                //XSLT XML справа
                MNSFileViewerUtil.viewFile(document.filename, CourierEngine.Instance.Filestore.readFile(document.Id, document.filename, true), true, "");
            } else
            {
                //по расширению
                openFile(getExtension());
            }
        }
    }
}
