/*
 * Opens a new message to the support address in the user's mail handler, after first showing the
 * user a GUI reminder about what to attach. The subject is prefixed with a bracketed user
 * identifier from the engine. The body is escaped for a mailto link and capped at 1900 characters.
 * Any failure along the way ends in a message box that names the support address for manual
 * mailing.
 */
using System;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.engine;
using System.Diagnostics;

namespace MelveLin.util
    {
    public class SupportUtils
        {
        /// <summary>
        /// Вывести сообщение и опрбовать создать письмо для отправки в поддержку
        /// </summary>
        public static void sendMailToSupport (string subject, string errorText)
            {
            string supportemail = GenericArmEngine.SupportEmail;
            try
                {
                string userid = "[неизвестно]";
                // If the engine lookup throws, the error is swallowed and the placeholder
                // identifier is kept, so the mail is still composed.
                try
                    {
                    userid = "["+GenericArmGUI.getInstance().getEngine().getUserSupportIdentifier()+"]";
                    } catch { }
                    
                subject = userid + " " + subject;

                GenericArmGUI.getInstance().showMessage(
                    "Не забудьте приложить к письму СНИМОК ЭКРАНА и ДИАГНОСТИЧЕСКУЮ ИНФОРМАЦИЮ и указать КОНТАКТНУЮ ИНФОРМАЦИЮ для обратной связи. " +
                    "\r\n" +
                    "Это поможет быстрее решить Вашу проблему. " +
                    "\r\n" +
                    "Также, обязательно убедитесь, что снимок экрана НЕ СОДЕРЖИТ КОНФИДЕНЦИАЛЬНОЙ ИНФОРМАЦИИ!" +
                    "\r\n" +
                    "В случае, если возникла ошибка создания/отправки письма (это возможно, если у Вас нестандартный почтовый клиент либо альтернативный Web-браузер), создайте письмо вручную в своём почтовом клиенте для адресата " + supportemail);

                string errorText2 = errorText;
                // An ampersand would start a new query parameter and cut the body short, so each
                // one becomes a space.
                errorText2 = errorText2.Replace ("&", " ");
                // Each CRLF is replaced by its 6-character encoded form, so a text with 100 line
                // breaks grows by 400 characters. A bare \n is left as is.
                errorText2 = errorText2.Replace ("\r\n", "%0D%0A");


                // The limit is checked on the encoded text, not on the original.
                if (errorText2.Length > 1900)
                    {
                    // The clipboard gets the original, unencoded text.
                    Clipboard.SetText (errorText);
                    GenericArmGUI.getInstance ().showMessage ("Длина сообщения об ошибке слишком велика для автоматического составления письма, сообщение будет усечено.\r\nПолный текст скопирован в буфер обмена, откуда Вы сможете перенести его в письмо вручную.");
                    errorText2 = errorText2.Substring(0, 1900);
                    }
                string mailtoQuery = string.Format ("mailto:{0}?subject={1}&body={2}", supportemail, subject, errorText2);

                Process.Start (mailtoQuery);
                }
            catch (Exception ex)
                {
                // This also catches clipboard and Process.Start failures.
                MessageBox.Show (Form.ActiveForm, "Не удалось сформировать сообщение: " + ex.Message + "\r\nЭто возможно, если у Вас нестандартный почтовый клиент либо альтернативный Web-браузер.\r\nСоздайте письмо вручную в своем почтовом клиенте для адресата " + supportemail);
                }

            }

        }
    }
