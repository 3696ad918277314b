/*
 * Protocol document plugin for PFR reports that opens attachments in the shell or as text. It
 * recodes .txt content from code page 866 to 1251 before display.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr {
    [CourierDocPlugin]
    public class PFRSvedProtocolEditPlugin : PfrSvedEditPlugin {

        protected override void init() {
            // The inherited initialized flag makes repeat calls do nothing.
            if (initialized)
                return;
            base.init();
            code = "протокол";
        }
        public override void viewAttachment(CourierAttachment attachment, string parameter) {
           
            string fileName = Path.GetFileNameWithoutExtension(attachment.FileName);
            string ext = getExtension(attachment.FileName);           
            fileName += ext;
            
            // The file name is the attachment's base name plus the extension from getExtension.
            // The file is written into the system temp folder, replacing any file with that name,
            // and then opened by the shell.
            string tempFile = Path.Combine(Path.GetTempPath(), fileName);
            try {
                
                byte[] content = attachment.getFile();
                // Only a name ending in .txt is recoded; other content is written unchanged.
                if(fileName.EndsWith(".txt"))
                    content = Encoding.GetEncoding(1251).GetBytes(Encoding.GetEncoding(866).GetString(content));
                File.WriteAllBytes(tempFile, content);
                GenericArmEngine.viewInShell(tempFile);
            } catch (Exception e) {
                // Read, write or open failures are shown to the user as an error message.
                engine.getGUI().showErrorMessage("Ошибка просмотра вложения", e);
            }
           
        }       
        
        public override void viewAttachmentAsText(CourierAttachment attachment) {
            byte[] content = attachment.getFile();
            // Same recoding as viewAttachment, but no exception is caught here.
            if(attachment.FileName.EndsWith(".txt"))
                content = Encoding.GetEncoding(1251).GetBytes(Encoding.GetEncoding(866).GetString(content));
            viewFileAsText(attachment.FileName, content);
        }
    }
}
