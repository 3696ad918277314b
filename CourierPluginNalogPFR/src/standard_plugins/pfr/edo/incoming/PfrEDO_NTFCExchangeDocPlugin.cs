using System.Xml;
using System.IO;

using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport.pfredo;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.incoming
{
    /// <summary>
    /// Плагин типа 1 для входящих ответных документов "УУОН-ПУ" (ответ на документ Информационный реестр (ИР) РСВ, ИЗВЕЩЕНИЕ СВЕДЕНИЙ (ИС РСВ), sign_РСВ_ИЗВЕЩЕНИЕ, Счет-фактура (сведения), ЗАЯВЛЕНИЕ ФЛ (ЗФЛ)). Обычно из сообщения в теге ТекстСообщения извлекается текст "Получен протокол проверок", а из тега ИныеСведения - "Протокол проверок n ошибок", и, по идее, если ошибок нет, значит все нормально, также должен быть и сам протокол, которым нужно ответить на основной, если ошибки (число ошибок не равно нулю) - этим ответом нужно указать наличие ошибок в основном сообщении.
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDO_NTFCExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        /// <summary>
        /// Keeps the highest KodRezultata value between processMainDoc and updateOriginalDocState,
        /// so processMainDoc has to run first.
        /// </summary>
        private int maxErrorCode = 0;// максимальный код результата проверок

        protected override void init()
        {
            base.init();

            this.code = "УУОН-ПУ";
        }

        /// <summary>
        /// Threshold for the result codes: 0 means accepted, 1 to 29 means warnings, 30 or higher
        /// means rejected.
        /// </summary>
        private const int CODE_LEVEL_ERROR = 30;

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Уведомление об устранении ошибок и (или) несоответствий между представленными страхователем сведениями и сведениями, имеющимися у СФР";
        }
        /// <summary>
        /// Scans every check result found inside the embedded protocol and keeps the largest code.
        /// </summary>
        protected override void processMainDoc(PFREDODocument uniDoc)
        {
            base.processMainDoc(uniDoc);

            // получение реальных описаний элементов контента
            XmlDocument contentDoc = new XmlDocument();
            // An invalid XML body makes Load throw, and processing stops before any state is
            // changed.
            contentDoc.Load(new MemoryStream(uniDoc.DocContent));

            // The path uses local-name() so that XML namespaces and prefixes do not matter; it
            // descends through the embedded ЭДПФР/УПП protocol nested in УППО.
            XmlNodeList nl = contentDoc.SelectNodes("/*[local-name() = 'ЭДПФР']" +
                                                    "/*[local-name() = 'УУОН-ПУ']" +
                                                    "/*[local-name() = 'УППО']" +
                                                    "/*[local-name() = 'ЭДПФР']" +
                                                    "/*[local-name() = 'УПП']" +
                                                    "/*[local-name() = 'ПроверочныйМодуль']" +
                                                    "/*[local-name() = 'ПроверкаФайлов']" +
                                                    "/*[local-name() = 'Файл']" +
                                                    "/*[local-name() = 'Результат']" +
                                                    "/*[local-name() = 'БлокПроверок']" +
                                                    "/*[local-name() = 'Проверка']" + 
                                                    "/*[local-name() = 'КодРезультата']"); 
            
            // Reset here so the value left from an earlier document handled by this instance does
            // not leak into this one.
            maxErrorCode = 0;

            foreach (XmlNode node in nl)
            {
                // int.Parse throws on an empty or non-numeric code. If no nodes match, the maximum
                // stays 0 and the document counts as accepted.
                int currentCode = int.Parse(node.InnerText);
                if (currentCode > maxErrorCode)
                {             
                    maxErrorCode = currentCode;
                    RennefenLogger.infoDevMode("Код ошибки: " + currentCode);
                    // Once the maximum is above 30 the outcome is already "rejected", so the rest
                    // of the list does not need to be read. A code of exactly 30 does not stop the
                    // loop but still falls into the rejected branch.
                    if (maxErrorCode > CODE_LEVEL_ERROR) { break; } // Быстрее выходим из цикла
                }
            }
        }

        /// <summary>
        /// The three branches map the maximum code to a result: 0 gives ACCEPTED, 1 to 29 gives
        /// EOD_UU with a warning, and 30 or more gives REJECTED with an error. For example, codes
        /// {0, 10, 5} give 10, which means warnings.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            // If the package could not be linked to an original document, nothing is written.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            if (maxErrorCode == 0)
            {
                // параметры и комментарий
                this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_INFO, GenericPlugInDocuments.W_MAIL,
                    "Получено ответное сообщение: " + this.document.description,
                    this.document.Id);
                this.originalDocument.updateExtStateByPriority(DocState.ACCEPTED,
                    PfrEDOExchangeDocPlugin.getStatePriority);
            }
            else if (maxErrorCode < CODE_LEVEL_ERROR)
            {
                // параметры и комментарий
                this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_WARN, GenericPlugInDocuments.W_MAIL,
                    "Получен протокол проверок С ПРЕДУПРЕЖДЕНИЯМИ: " + this.document.description,
                    this.document.Id);
                this.originalDocument.updateExtStateByPriority(DocState.EOD_UU,
                    PfrEDOExchangeDocPlugin.getStatePriority);
            }
            else // если здесь, можно смело ставить ошибку
            {
                // параметры и комментарий
                this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_ERROR, GenericPlugInDocuments.W_MAIL,
                    "Получен протокол проверок С ОШИБКАМИ: " + this.document.description,
                    this.document.Id);
                this.originalDocument.updateExtStateByPriority(DocState.REJECTED,
                    PfrEDOExchangeDocPlugin.getStatePriority);
            }

            // One save covers whichever branch ran.
            this.originalDocument.update();
        }

        #endregion
    }
}
