/*
 * Handles an incoming critical-error message. It marks the related original document as errored,
 * logs a warning in its history, and stores the message body as a text file on the incoming
 * document, which is then marked processed.
 */
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog_old;
using System;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogCryticalErrorExchangePlugin : OldNalogIncomingExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = "ОШИБКА";
        }

        public override bool processIncoming(byte[] content)
        {
            CourierDocument origDoc = getOrigRelatedDocument();

            if (origDoc != null)
            {
                // Only an empty or CONFIRMED external state becomes ERROR; any other state, such
                // as an EOD_ result, is kept. The confirm date and the history entry are updated
                // in every case.
                if (string.IsNullOrEmpty(origDoc.extState) || origDoc.extState.Equals("CONFIRMED"))
                    origDoc.extState = "ERROR";
                origDoc.confirmDate = DateTime.Now;
                origDoc.update();
                origDoc.addDocHistoryItem("WARN", "PROCESS", "Пришло сообщение о критической ошибке!", document.Id);
            } else {
                document.addDocHistoryItem("WARN", "PROCESS", "Для данного сообщения не найден исходный документ!");
            }

            // Runs whether or not the original was found, so the message always ends PROCESSED
            // with its content saved as ОШИБКА.txt, and the method returns true.
            document.state = "PROCESSED";
            document.filename = "ОШИБКА.txt";
            document.update();
            engine.Filestore.writeFile(document.Id, "ОШИБКА.txt", content);
            return true;
        }
    }
}
