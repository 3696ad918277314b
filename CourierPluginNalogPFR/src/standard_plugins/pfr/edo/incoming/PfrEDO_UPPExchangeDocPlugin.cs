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
    /// Плагин типа 1 для входящих ответных документов "УППО" (ответ на документ ЗАПРОС ИС РСВ, ЗАПРОС РСВ, ЗАПРОС_ЛС, ЗАПРОС_ПЛАТ, ЗАПРОС_ЛС_УЧЕТ, ЗАПРОС_ПЛАТ_УЧЕТ). Обычно из сообщения в теге ТекстСообщения извлекается текст "Получен протокол проверок", а из тега ИныеСведения - "Протокол проверок %s", где s - число ошибок, и, по идее, если ошибок нет, значит все нормально, также должен быть и сам протокол, которым нужно ответить на основной, если ошибки (число ошибок не равно 0) - этим ответом нужно указать наличие ошибок в основном сообщении.
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDO_UPPExchangeDocPlugin : PfrEDOExchangeDocPlugin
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

            this.code = DOCCODE_UPPO;
        }

        /// <summary>
        /// Threshold for the result codes: 0 means accepted, 1 to 29 means warnings, 30 or higher
        /// means rejected.
        /// </summary>
        private const int CODE_LEVEL_ERROR = 30;

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Унифицированный протокол проверок";
        }
        /// <summary>
        /// Unlike the УУОН-ПУ plugin, here the УПП protocol is the root content, so the path starts
        /// directly at ЭДПФР/УПП.
        /// </summary>
        protected override void processMainDoc(PFREDODocument uniDoc)
        {
            base.processMainDoc(uniDoc);

            // получение реальных описаний элементов контента
            XmlDocument contentDoc = new XmlDocument();
            contentDoc.Load(new MemoryStream(uniDoc.DocContent));

            // The path uses local-name() so that XML namespaces and prefixes do not matter.
            XmlNodeList nl = contentDoc.SelectNodes("/*[local-name() = 'ЭДПФР']" +
                                                    "/*[local-name() = 'УПП']" +
                                                    "/*[local-name() = 'ПроверочныйМодуль']" +
                                                    "/*[local-name() = 'ПроверкаФайлов']" +
                                                    "/*[local-name() = 'Файл']" +
                                                    "/*[local-name() = 'Результат']" +
                                                    "/*[local-name() = 'БлокПроверок']" +
                                                    "/*[local-name() = 'Проверка']" + 
                                                    "/*[local-name() = 'КодРезультата']"); 
            
            // Reset so the value left from an earlier document handled by this instance does not
            // carry over.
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
                    // Once the maximum is above 30 the outcome is already "rejected", so the loop
                    // stops early. A code of exactly 30 also ends up rejected.
                    if (maxErrorCode > CODE_LEVEL_ERROR) { break; } // Быстрее выходим из цикла
                }
            }
        }

        /// <summary>
        /// Maps the maximum code to a result: 0 gives ACCEPTED, 1 to 29 gives EOD_UU, and 30 or
        /// more gives REJECTED. For example, codes {5, 35} give 35, which means rejected.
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
