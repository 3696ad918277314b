/*
 * Writes a text summary of the given documents, one line each, to support_request.txt in the temp
 * folder in UTF-8, replacing any earlier file, and logs the path. When the SupportIS/Email setting
 * is present, it also opens the default mail handler through a mailto link, with the same text as
 * the body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using MelveLin.engine;
using MelveLin.util;

namespace Courier.NET.Utils
{
    /// <summary>
    /// Запрос в службу поддержки по документам (CREATE_IS): текст с данными документов в файле
    /// support_request.txt во временной папке и письмо на адрес SupportIS/Email.
    /// </summary>
    public static class ISRequestHelper
    {
        public static void createIs(List<IGenericArmDocument> docs)
        {
            GenericArmEngine engine = GenericArmEngine.getGenericEngineInstance();
            // With no engine or no address configured, only the file is written.
            string email = engine == null ? "" : engine.getSetting("SupportIS", "Email");
            StringBuilder sb = new StringBuilder("Запрос в службу поддержки по документам:\r\n");
            foreach (IGenericArmDocument d in docs)
                sb.Append("ID=" + d.Id + " " + d.docType + " " + d.Code + " " + d.version + " [" + d.filename + "] " + d.description
                    + ", состояние " + d.state + (String.IsNullOrEmpty(d.extState) ? "" : "/" + d.extState) + "\r\n");
            string file = Path.Combine(Path.GetTempPath(), "support_request.txt");
            File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
            RennefenLogger.info("Запрос в поддержку записан в " + file);
            if (String.IsNullOrEmpty(email))
                return;
            try
            {
                // The subject and body are percent-escaped so that spaces, line breaks and '&' do
                // not break the link. If the mail handler fails to start, the failure is only
                // logged and the file remains.
                Process.Start("mailto:" + email + "?subject=" + Uri.EscapeDataString("Запрос по документам") + "&body=" + Uri.EscapeDataString(sb.ToString()));
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось открыть почтовую программу: " + ex.Message);
            }
        }
    }
}
