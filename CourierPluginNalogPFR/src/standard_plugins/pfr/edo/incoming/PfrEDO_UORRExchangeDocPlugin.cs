/*
 * Handles an incoming УОРР notification and applies its result to the linked original document.
 * processMainDoc runs the base processing, then reads the СведенияОРезультатеРассмотрения element
 * of the content XML and sets isMsgPositive. updateOriginalDocState reads that flag, so it relies
 * on processMainDoc having run first on the same instance. The original document gets a history
 * entry and is moved to ACCEPTED or REJECTED through the priority function. A positive answer to a
 * ZPED-version сведения document also marks the local organisation as registered.
 */
using System;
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
    /// Плагин типа 1 для ответных документов на создание представителя.
    ///
    /// Обработка на основе УОРР (уведомление о результате рассмотрения представленных сведений).
    /// 
    /// Особенности:
    /// - указать по-умолчанию описание и содержание
    /// - записать сведения об обработке в связанный документ 
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDO_UORRExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        protected override void init()
        {
            base.init();

            this.code = DOCCODE_UORR;
        }

        protected override void processMainDoc(PFREDODocument uniDoc)
        {
            base.processMainDoc(uniDoc);

            // получение реальных описаний элементов контента
            XmlDocument contentDoc = new XmlDocument();
            contentDoc.Load(new MemoryStream(uniDoc.DocContent));

            // тип результат анализа содержимого пакета / документа
            XmlNode resultContent = contentDoc.SelectSingleNode("/*[local-name() = 'ЭДПФР']" +
                                                                "/*[local-name() = 'УОРР']" +
                                                                "/*[local-name() = 'СведенияОРезультатеРассмотрения']");
            // A missing element throws instead of being counted as a negative result.
            if (resultContent == null) throw new Exception("Не обнаружен тэг <СведенияОРезультатеРассмотрения>");

            RennefenLogger.infoDevMode("Содержимое тэга <СведенияОРезультатеРассмотрения>: " + resultContent.InnerText);
            // Only the exact text "1" is positive. Values such as "0", "2" or " 1" with a space
            // all lead to a warning entry and REJECTED.
            this.isMsgPositive = resultContent.InnerText == "1";
        }
        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Уведомление о результате рассмотрения";
        }
        protected override void updateOriginalDocState()
        {
            // Returns before making any change when no original document is linked.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            // параметры и комментарий
            this.originalDocument.addDocHistoryItem(
                this.isMsgPositive ? GenericPlugInDocuments.LVL_INFO : GenericPlugInDocuments.LVL_WARN, 
                GenericPlugInDocuments.W_MAIL,
                "Получено ответное сообщение: " + this.document.description,
                this.document.Id);
            this.originalDocument.updateExtStateByPriority(this.isMsgPositive ? DocState.ACCEPTED : DocState.REJECTED,
                PfrEDOExchangeDocPlugin.getStatePriority);
            this.originalDocument.update();

            // Runs after the original document is saved. The registration flag is set only on a
            // positive answer, and nothing here ever resets it to false.
            if (this.isMsgPositive && 
                this.originalDocument.version == PfrEDODocPlugin.VERSION_ZPED &&
                this.originalDocument.Code == PfrEDODocPlugin.DOCCODE_SVEDENIA)
            {
                CourierEngine.Instance.LocalOrganization.setExtInfoProperty(
                    GenericPlugInDocuments.EXTINFO_ORG_IS_REGISTERED_ON_EDPFR, "true");
            }
        }

        #endregion
    }
}
