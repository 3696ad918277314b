using System;
using System.Xml;
using System.IO;
using System.Globalization;

using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport.pfredo;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.incoming
{
    /// <summary>
    /// Плагин типа 1 для ответных документов на создание письма.
    ///
    /// Обработка на основе ОПЕР-ПДО (подтверждение даты отправки - системная квитанция).
    /// 
    /// Особенности:
    /// - считать вложения служебными
    /// - указать по-умолчанию описание и содержание
    /// - записать сведения об обработке в связанный документ 
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDO_PDOExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        /// <summary>
        /// An exact format that includes the offset, for example "2020-01-15T10:30:00+03:00"; any
        /// other layout makes ParseExact throw.
        /// </summary>
        public const string TIMESTAMP_FORMAT = "yyyy-MM-ddTHH:mm:sszzz";

        protected override void init()
        {
            base.init();

            this.code = DOCCODE_OPER_PDO;
        }

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Подтверждение даты отправки";
        }
        /// <summary>
        /// Every attachment of a PDO receipt is treated as a service attachment.
        /// </summary>
        protected override bool isServiceMessage(PFREDOContainer container)
        {
            return true; // в ЭДО возможны вложения в ответном сообщении
        }

        /// <summary>
        /// Besides the CONFIRMED state, copies the send date taken from the receipt onto the
        /// original document.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            // If the package could not be linked to an original document, nothing is written.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            // параметры и комментарий
            this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_INFO, GenericPlugInDocuments.W_MAIL,                
                "Получено ответное сообщение: " + this.document.description,
                this.document.Id);
            this.originalDocument.updateExtStateByPriority(DocState.CONFIRMED, 
                PfrEDOExchangeDocPlugin.getStatePriority);

            // Depends on processMainDoc having run first; otherwise DateTime.MinValue is written
            // here.
            this.originalDocument.confirmDate = this.confirmDate;
            this.originalDocument.update();
        }

        /// <summary>
        /// Reads the date and time at which the package was sent into confirmDate, which is later
        /// stored on the original document.
        /// </summary>
        protected override void processMainDoc(PFREDODocument uniDoc)
        {
            base.processMainDoc(uniDoc);

            // получение реальных описаний элементов контента
            XmlDocument contentDoc = new XmlDocument();
            contentDoc.Load(new MemoryStream(uniDoc.DocContent));

            // получим дату и время отправки пакета
            XmlNode confirmDateNode = contentDoc.SelectSingleNode("/*[local-name() = 'ЭДПФР']" +
                                        "/*[local-name() = 'ПДО']" +
                                        "/*[local-name() = 'ПереданныйПакет']" +
                                        "/*[local-name() = 'ДатаВремя']");

            // A receipt without this tag stops processing before the original document is touched.
            if (confirmDateNode == null) throw new Exception("Не обнаружили тэг <ДатаВремя>");

            // Parsed with the ru-RU culture and the exact format; the offset in the string is
            // converted to local time.
            this.confirmDate = DateTime.ParseExact(confirmDateNode.InnerText, TIMESTAMP_FORMAT, nfi);            
        }

        // поле для доп. информации
        public DateTime confirmDate = DateTime.MinValue;

        // формат дат для разбора timestamp
        private static CultureInfo nfi = CultureInfo.GetCultureInfo("ru-RU");

        #endregion
    }
}
