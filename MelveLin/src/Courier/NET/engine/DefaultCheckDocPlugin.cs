/*
 * Checks a document before it can go further. First the recipient must exist and be neither
 * deleted nor blocked. Then the stored document file goes through the format parser that the
 * engine supplies, and its error list is kept. check() clears the result of any earlier run. It
 * stops before reading the file when the route fails, and shows errors only when format control
 * fails. check(byte[]) waits for the parser by polling its completion flag. getErrorList returns
 * the errors of the last run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.engine;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин проверки документа: форматный контроль файла документа (разборщик файлов ФНС
    /// по описаниям XDesc) и маршрута (получатель существует и не заблокирован).
    /// </summary>
    public class DefaultCheckDocPlugin : CourierDocPlugin, ICheckDocPlugin
    {
        /// <summary>
        /// Replaced rather than cleared on each run, so a list returned earlier by getErrorList
        /// keeps its old contents.
        /// </summary>
        protected List<IMNSFormatError> errors = new List<IMNSFormatError>();
        /// <summary>
        /// Вложение, не прошедшее проверку
        /// </summary>
        protected CourierAttachment incorrectAttachment;

        public virtual bool check()
        {
            // Reset before the route check, so a failed route leaves an empty error list and no
            // incorrect attachment.
            errors = new List<IMNSFormatError>();
            incorrectAttachment = null;
            if (!checkRoute())
                return false;
            byte[] content = engine.getFileStore().readFile(document.Id, document.filename);
            bool res = check(content);
            if (!res)
                showErrors();
            return res;
        }

        /// <summary>
        /// Форматный контроль содержимого
        /// </summary>
        public virtual bool check(byte[] content)
        {
            MNSFileParser parser = engine.getMNSFileParser();
            parser.checkMNSFile(content);
            // Polls every 50 ms and calls DoEvents so the window keeps processing messages. There
            // is no timeout, so the loop ends only when the parser sets CheckCompleted.
            while (!parser.CheckCompleted)
            {
                System.Threading.Thread.Sleep(50);
                System.Windows.Forms.Application.DoEvents();
            }
            // A null error list from the parser counts as no errors, and the check then passes.
            errors = parser.Errors ?? new List<IMNSFormatError>();
            return errors.Count == 0;
        }

        /// <summary>
        /// Проверка маршрута: получатель задан, не удален и не заблокирован
        /// </summary>
        public virtual bool checkRoute()
        {
            CourierAbonent rcpt = document.getRecipient();
            if (rcpt == null || rcpt.isDeleted || rcpt.isBlocked)
            {
                engine.getGUI().showErrorMessage("Получатель документа " + document.filename + " не найден или заблокирован");
                return false;
            }
            return true;
        }

        public virtual List<IMNSFormatError> getErrorList()
        {
            return errors;
        }

        protected virtual void showErrors()
        {
            // Nothing is shown during an automated script or when there are no errors. Callers
            // still get false from check and can read the errors through getErrorList.
            if (MelveLin.GUI.AutoScripterSettings.IsAutoScriptRunning || errors == null || errors.Count == 0)
                return;
            System.Text.StringBuilder sb = new System.Text.StringBuilder("Ошибки проверки " + document.filename + ":\r\n");
            foreach (IMNSFormatError e in errors)
                sb.Append(e.ToString()).Append("\r\n");
            engine.getGUI().showErrorMessage(sb.ToString());
        }
    }
}
