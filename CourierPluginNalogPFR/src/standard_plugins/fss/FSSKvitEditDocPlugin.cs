using System;
using System.IO;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]
    public class FSSKvitEditDocPlugin : FSSEditDocPlugin
    {
        protected override void init()
        {
            // docType and code together select this plugin for fund receipts.
            docType = "ФСС"; //FSS id
            code = "квитанция"; //xml file index
        }

        //при просмотре квитанции форматно-логической проверки искать в ней внешние ссылки
        public override void view()
        {
            // Every .htm attachment is opened; the base view is used only when there is none.
            var attachments = document.getAttachments();
            bool isHtmViewed = false;
            foreach (var attach in attachments)
            {
                if (attach.FileName.ToLower().EndsWith(".htm"))
                {
                    viewAttachment(attach, "");
                    isHtmViewed = true;
                }
            }

            if (!isHtmViewed)
                base.view();
        }

        /// <summary>
        /// Receipts whose file name contains "errorfss" are read as 1251, all others as UTF-8.
        /// </summary>
        protected Encoding getEncoding()
        {
            //кодировка 1251 оставлена по ошибке, важно исправить именно ошибки форм.-лог. проверки, остальное по возможности
            return document.filename.Contains("errorfss") ? Encoding.GetEncoding(1251) : Encoding.UTF8;
        }

        public override void viewAttachment(CourierAttachment attachment, string parameter)
        {
            string fileName = Path.GetFileNameWithoutExtension(attachment.FileName);
            // The name is rebuilt from the base name and the extension getExtension returns for
            // it.
            string ext = getExtension(attachment.FileName);
            fileName = fileName + ext;

            var viewFilepath = Path.Combine(Path.GetTempPath(), fileName);
            try
            {
                //вложения до 64Мб обрабатываем как обычно (без дополнительных действий)
                if (attachment.Size < 67108864)
                {
                    // An existing temp file is not overwritten; a GUID prefix gives a new name
                    // instead.
                    if (File.Exists(viewFilepath))
                        viewFilepath = Path.Combine(Path.GetTempPath(), TextUtils.getGUIDNoDashes() + "_" + fileName);

                    // Read and written back as 1251, so characters outside that code page are lost
                    // in the temp copy.
                    var txt = Encoding.GetEncoding(1251).GetString(attachment.getFile());

                    // Takes the first character of the fourth space-separated word of the
                    // description, or a space when that word is missing or empty.
                    var motivWords = document.description.Split(new char[] { ' ' });
                    var findMotiv = motivWords.Length > 3 && motivWords[3].Length > 0 ? motivWords[3][0] : ' ';
                    bool isMotivation = char.IsLetter(findMotiv);

                    // Link repair runs only for attachments under 64 MB (67108864 bytes); larger
                    // ones are opened as stored.
                    txt = FSSEditErrorDocPlugins.fixExternalLinksStatic(true, txt);
                    File.WriteAllBytes(viewFilepath, Encoding.GetEncoding(1251).GetBytes(txt));
                }
                else
                {
                    //а потом неизбежно начнется цитирование вложений, где мы не сможем починить ссылки
                    //в таких вложениях дело может дойти до main-ов
                    viewFilepath = attachment.getFileToTmp();
                }

                // Opened with the shell's default handler for the file's extension.
                GenericArmEngine.viewInShell(viewFilepath);
            }
            catch (Exception ex)
            {
                ((CourierGUI)engine.getGUI()).showErrorMessage("Ошибка просмотра вложения", ex);
            }
        }
    }
}
