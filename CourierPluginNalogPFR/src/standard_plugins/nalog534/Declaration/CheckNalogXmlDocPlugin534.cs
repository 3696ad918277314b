/*
 * Checks an outgoing report and its XML attachments with the engine's MNS file parser, and stops
 * at the first file that yields errors. check() validates the main document first. It then walks
 * the "приложение" attachments and passes each eligible one to check(filename, content), which
 * starts the parser and polls it on the UI thread until it finishes. The errors field holds the
 * errors of the last file checked. incorrectAttachment is the failing attachment, or null when the
 * main document failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.transport;
using MelveLin.util;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    /// <summary>Плагин для проверки отчетности для ПФР по НК РФ 153</summary>
    [CourierDocPlugin]
    public class CheckNalogXmlDocPlugin534 : CheckNalogXmlDocPlugin
    {
        public override bool check()
        {
            byte[] documentContent = document.getDocContent();
            
            bool res = check(document.filename, documentContent);

            //если главный документ не прошел проверку, останавливаем проверку
            if (!res)
            {
                this.incorrectAttachment = null;
                return false;
            }

            //Все вложения...
            List<CourierAttachment> attachments = document.getAttachments("приложение");
            //для xml вложений вызываем проверку рекурсивно
            foreach (CourierAttachment att in attachments)
            {
                // The name is lowered so the extension and prefix tests are case-insensitive; for
                // example, "NO_ABC.XML" passes both.
                string filename = att.FileName.ToLower();
                if (!filename.EndsWith(".xml")) continue;

                // для вложений проверяем только те, которые начинаются с определённых префиксов
                if (!(
                            filename.StartsWith("no_") ||
                            filename.StartsWith("on_") ||
                            filename.StartsWith("ut_") ||
                            filename.StartsWith("sr_") ||
                            filename.StartsWith("ko_")
                    ))
                    continue;

                // Attachments whose Size exceeds 10485760 are copied to a temp file and checked by
                // path with null content; smaller ones are checked from memory.
                if (att.Size > 10485760L)
                {
                    string attachmentFilename = att.getFileToTmp();
                    res = check(attachmentFilename, null);
                }
                else
                    res = check(att.FileName, att.getFile());
                // The temp folder is cleared after every attachment, before a failure can return.
                GenericArmGUI.clearTmpFolder();
                //если документ не прошел проверку, останавливаем проверку всех остальных
                if (!res)
                {
                    this.incorrectAttachment = att;
                    return false;
                }
            }
            // res is always true here: either every checked attachment passed, or none matched the
            // filters.
            return res;
        }

        /// <summary>Выполняет проверку файла</summary>
        /// <param name="filename">Имя файла</param>
        /// <param name="content">Содержимое файла, если null - filename указывает на фактический файл</param>
        /// <returns>true, если проверка пройдена</returns>
        public bool check(string filename, byte[] content)
        {
            //start the procedure
            GenericArmGUI.showProgressForm(String.Format("Проверка документа {0}", TextUtils.truncateFileName(Path.GetFileName(filename), 32)), -1);
            MNSFileParser parser = engine.getMNSFileParser();

            // checkXMLFile only starts the check; the loop polls CheckCompleted every 50 ms and
            // pumps window messages so the progress form keeps repainting.
            parser.checkXMLFile(filename, content, "", null);
            int i = 0;
            while (!parser.CheckCompleted)
            {
                // The text is refreshed when i is 0, 10, 20 and so on, roughly every half second,
                // and shows the parser's current position.
                if (i % 10 == 0)
                    GenericArmGUI.showProgressForm("Проверка " + TextUtils.truncateFileName(Path.GetFileName(filename), 32)
                        + " (" + parser.getCurrentPosition() + " байт)", -1);

                Application.DoEvents();
                Thread.Sleep(50);
                i++;
            }
            // errors is overwritten on every call, so after a failure it holds only that file's
            // errors.
            errors = parser.Errors;
            GenericArmGUI.hideProgressForm();
            return (errors.Count == 0);
        }

        protected override void init()
        {
            docType = "NALOGXML534";
        }

        /// <summary>
        /// Returns a new empty list on each call, so the plugin declares no alias types.
        /// </summary>
        public override System.Collections.Generic.List<string> getPluginAliasTypes ()
        {
            List<string> res = new List<string>();
            return res;
        }
    }
}
