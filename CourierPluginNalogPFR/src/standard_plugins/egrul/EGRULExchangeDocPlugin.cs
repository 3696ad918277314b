/*
 * Handles EGRUL documents, and EGRIP documents through an alias. Before sending, the prepared
 * container is written to the file store as [filename].zip and an INFO entry is added to the
 * document history. Incoming content is decrypted with the plugin's certificates and unzipped, and
 * the first file is parsed into the document, which is then set to PROCESSED.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.egrul
{
    /// <summary>
    /// Плагин обмена документов услуги ЕГРЮЛ/ЕГРИП: запрос уходит контейнером EGRN_JE
    /// (CourierJEUtil.prepareJEContainer), ответ расшифровывается, распаковывается и разбирается
    /// (CourierJEUtil.parseCourierJEContainer: поля, подписи оператора, выписки во вложениях).
    /// </summary>
    [CourierDocPlugin]
    public class EGRULExchangeDocPlugin : DefaultExchangeDocPlugin
    {
        protected override void init()
        {
            docType = EGRULIPConsts.EGRUL;
        }

        public override List<string> getPluginAliasTypes()
        {
            // EGRIP documents are routed to this same plugin, so both services share one send and
            // receive path.
            return new List<string>() { EGRULIPConsts.EGRIP };
        }

        public override bool prepareToSend(X509Certificate2Collection rcptCerts)
        {
            engine.getFileStore().writeFile(document.Id, document.filename + ".zip", CourierJEUtil.prepareJEContainer(document, rcptCerts));
            document.addDocHistoryItem("INFO", "CRYPT", "Документ подготовлен к отправке");
            return true;
        }

        public override bool processIncoming(byte[] content)
        {
            // The message is cleared first, so a successful run leaves it empty and a failed run
            // holds only that run's error text.
            errorMsgForIncoming = "";
            try
            {
                EnvelopedCms ecms;
                // Only the first unzipped file is parsed. An empty archive throws on files[0], and
                // like any decrypt or parse error it is caught, stored in errorMsgForIncoming, and
                // returns false without changing the state.
                List<MemoryFile> files = ZipUtils.unzipToMemory(CryptUtils.decrypt(content, certsToDecrypt, out ecms));
                CourierJEUtil.parseCourierJEContainer(document, files[0].Content);
                document.updateDocState("PROCESSED");
                return true;
            }
            catch (Exception ex)
            {
                errorMsgForIncoming = ex.Message;
                return false;
            }
        }
    }
}
