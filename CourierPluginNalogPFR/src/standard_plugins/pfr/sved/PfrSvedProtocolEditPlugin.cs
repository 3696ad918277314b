/*
 * Edit plugin for protocol documents. Its attachment viewers convert .txt content from code page
 * 866 to 1251 before showing it, either through the shell from a temp file or as text. init
 * returns early once initialized and sets the code after the base setup.
 */
using System;
using System.IO;
using System.Text;
using Courier.NET.standard_plugins.pfr.sved;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.GUI;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.sved
{
    [CourierDocPlugin]
    public class PFRSvedProtocolEditPlugin : PfrSvedEditPlugin
    {
        protected override void init()
        {
            if (this.initialized)
                return;
            
            base.init();
            
            code = "протокол";
        }

        public override void viewAttachment(CourierAttachment attachment, string parameter)
        {
            // The base name is recombined with getExtension's result, so the temp file can get a
            // different extension than the stored name. The .txt check then runs on that new name.
            string fileName = Path.GetFileNameWithoutExtension(attachment.FileName);
            string extension = getExtension(attachment.FileName);
            fileName += extension;
            string tmpFileName = Path.Combine(Path.GetTempPath(), fileName);
            try
            {
                byte[] buffer = attachment.getFile();
                // Decoding as 866 and re-encoding as 1251 turns DOS Cyrillic text into Windows
                // Cyrillic. Any failure here is reported as an error message.
                if (fileName.EndsWith(".txt"))
                    buffer = Encoding.GetEncoding(1251).GetBytes(Encoding.GetEncoding(866).GetString(buffer));
                File.WriteAllBytes(tmpFileName, buffer);
                MelveLin.engine.GenericArmEngine.viewInShell(tmpFileName);
            }
            catch (Exception e)
            {
                engine.getGUI().showErrorMessage("Ошибка просмотра вложения", e);
            }
        }

        public override void viewAttachmentAsText(CourierAttachment attachment)
        {
            byte[] bytes = attachment.getFile();
            // Here the check uses the stored file name, and it is case-sensitive, so a name ending
            // in .TXT is shown unconverted.
            if (attachment.FileName.EndsWith(".txt"))
                bytes = Encoding.GetEncoding(1251).GetBytes(Encoding.GetEncoding(866).GetString(bytes));
            viewFileAsText(attachment.FileName, bytes);
        }
	}
}
