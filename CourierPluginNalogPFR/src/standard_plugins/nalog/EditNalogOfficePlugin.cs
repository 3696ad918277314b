/*
 * Handles office documents stored as binary files. The file extension comes from the description,
 * and text views are allowed only for filenames starting with T. Opening writes the stored bytes
 * to the temp folder, launches the associated application through the shell and pumps UI messages
 * until that process exits.
 */
using System;
using System.Text;
using System.IO;
using Courier.NET.engine;
using MelveLin.engine;
using Courier.NET.DB;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    public class EditNalogOfficePlugin : CourierPluginNalogPFR.standard_plugins.plaintext.EditTextPlugin
    {
        protected override void init()
        {
            docType = "NALOG-OFFICE";
        }

        protected override string getExtension()
        {
            // A description of Report.DOCX gives .docx. A description without a dot yields an
            // empty extension.
            string extension = document.description.ToLower();
            
            return Path.GetExtension(extension);
        }

        public override byte[] getContentInWin1251(byte[] content)
        {
            // Filenames starting with T pass through unchanged. All others get a fixed placeholder
            // text encoded in Windows-1251.
            if (document.filename.StartsWith("T")) return content;
            return Encoding.GetEncoding(1251).GetBytes("[Предпросмотр в виде текста недоступен]");
        }

        public override void viewDocAsText()
        {
            // Binary files get a warning and are opened with view instead of as text.
            if (!document.filename.StartsWith("T"))
            {
                engine.getGUI().showWarningMessage("Данный файл имеет двоичный формат (файл MS Office) и не может быть открыт в виде текста!");
                view();
                return;
            }
            base.viewDocAsText();
        }

        public override bool nativePreview(out string filename)
        {
            // The preview file has no extension and is overwritten each time the same document is
            // previewed.
            filename = GenericArmEngine.TempPath + "/preview" + document.Code;
            byte[] content = document.getDocContent();
            File.WriteAllBytes(filename, content);
            return true;
        }

        protected override void openFile(string extension)
        {
            ICourierFilestore fstore = CourierEngine.Instance.getFileStore();
            byte[] content = null;
            try
            {
                content = fstore.readFile(document.Id, document.filename);
                // A null read is turned into an exception so both failure kinds end in the same
                // error dialog.
                if (content == null) throw new Exception("Не удалось прочесть файл из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
            }
            catch (Exception ex)
            {
                engine.getGUI().showErrorMessage("Ошибка открытия файла", ex);
                return;
            }

            // tmpname keeps the written copy's path. The name is the stored filename plus the
            // extension derived from the description.
            tmpname = GenericArmEngine.TempPath + Path.DirectorySeparatorChar + document.filename + extension;
            File.WriteAllBytes(tmpname, content);

                Process p = new Process();
                p.StartInfo = new ProcessStartInfo { UseShellExecute = true, FileName = tmpname };
                p.Start();

                // The loop checks every 200 ms whether the external program has exited. Any
                // exception while polling ends the wait silently.
                try
                {
                    while (!p.HasExited)
                    {
                      Application.DoEvents();
                      Thread.Sleep(200);
                    }
                }
                catch { }
        }
    }
}
