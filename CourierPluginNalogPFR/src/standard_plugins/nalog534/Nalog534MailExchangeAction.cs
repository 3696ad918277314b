using System;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_actions;
using CourierPluginNalogPFR.standard_plugins.rosstat;
using MelveLin.network;
using MelveLin.network.mime;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Обмен с ФНС по почте (SMTP/POP3) в формате 534: транспортные контейнеры с именами FNS_..., отправитель -
    /// учетная запись НП, сервер обмена - абонент СОЭД учетной записи. Основа для обмена через портал и каталоги.
    /// </summary>
    [Plugin]
    public class Nalog534MailExchangeAction : StandardMailExchangeAction
    {
        /// <summary>Имя вложения текущего входящего не разбирается как имя файла 534 (старый формат)</summary>
        protected bool oldFormat = false;

        protected override string getLocalAbonentType()
        {
            return "НП";
        }

        protected override bool initExchangeEngine()
        {
            ExchServerDescription = "ФНС";
            return initExchangeEngineBase();
        }

        /// <summary>
        /// Настройки почтового обмена без описания сервера (для наследников со своим описанием)
        /// </summary>
        protected bool initExchangeEngineBase()
        {
            return base.initExchangeEngine();
        }

        /// <summary>
        /// Учетная запись работает через HTTP-портал ФНС (у нее есть адрес портала)
        /// </summary>
        public static bool isAccountForPortal(CourierAbonent abn)
        {
            return !string.IsNullOrEmpty(CourierAbonentNP.getPortalUrl(abn));
        }

        /// <summary>
        /// По почте не обмениваются учетные записи, обслуживаемые порталом (при включенном MailServer/HttpPortal),
        /// и учетные записи только для ФСС
        /// </summary>
        protected override bool isAbonentSuitable(CourierAbonent abn)
        {
            if (abn.getExtProperty("OnlyFSS").Equals("true", StringComparison.OrdinalIgnoreCase))
                return false;
            return !(engine.getBoolSetting("MailServer", "HttpPortal", false) && isAccountForPortal(abn));
        }

        /// <summary>
        /// Документы Росстата и ЕГРН уходят своими обменами
        /// </summary>
        protected override string getExtraFilterForOutcomingDocs()
        {
            return " AND DOC_TYPE_ID NOT IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE LIKE '" + RSDocPlugin.RS_TYPE_PREFIX + "%' OR DT_TYPE IN ('EGRUL', 'EGRIP'))";
        }

        protected virtual Filename534Parser getFilenameParser(String filename)
        {
            Filename534Parser parser = createFilenameParser();
            parser.parse(filename);
            return parser;
        }

        /// <summary>
        /// Разборщик имен вложений этого обмена (у Росстата - STAT_...)
        /// </summary>
        protected virtual Filename534Parser createFilenameParser()
        {
            return new Filename534Parser();
        }

        /// <summary>
        /// Формат письма определяется по имени вложения до внесения письма в БД (наследники читают oldFormat в initIncomingDocument)
        /// </summary>
        protected override bool processIncomingMessage(SharpMessage msg, SimpleSingleAttachmentMessage bigMessage = null)
        {
            string attachName = bigMessage != null ? bigMessage.AttName : (msg.Attachments.Count > 0 ? msg.Attachments[0].Name : "");
            isOldFormatName(attachName);
            return base.processIncomingMessage(msg, bigMessage);
        }

        private bool isOldFormatName(string filename)
        {
            try
            {
                getFilenameParser(filename);
                oldFormat = false;
            }
            catch (Exception)
            {
                RennefenLogger.info("Имя вложения " + filename + " не в формате 534 - принимаем как сообщение старого формата");
                oldFormat = true;
            }
            return oldFormat;
        }

        /// <summary>
        /// Сообщение 534: тип NALOG534IN, код - коды типа документооборота и транзакции из имени файла
        /// </summary>
        protected override CourierDocument initIncomingDocument(CourierAbonent sender, string filename)
        {
            if (isOldFormatName(filename))
                return base.initIncomingDocument(sender, filename);
            Filename534Parser fnparser = getFilenameParser(filename);
            CourierDocument ndoc = base.initIncomingDocument(sender, filename);
            ndoc.docType = ExchangeIncomingDocPlugin534.DOCTYPE534_IN_OUT;
            ndoc.Code = fnparser.ExchangeTypeCode + "_" + fnparser.TransactionTypeCode;
            return ndoc;
        }

        /// <summary>
        /// Тип, заданный по имени файла, сохраняется; сообщения старого формата (UNKNOWN) разбираются по описанию контейнера
        /// </summary>
        protected override void processIncomingMessage(CourierDocument doc, byte[] containerBytes)
        {
            if (doc.docType == "UNKNOWN")
            {
                base.processIncomingMessage(doc, containerBytes);
                return;
            }
            UniFormatContainer container = createIncomingContainer(doc.filename, containerBytes);
            doc.GUID = container.ExchangeId;
            doc.update();
            IExchangeDocPlugin exchPlugin = engine.PluginsManager.getExchangeDocPlugin(doc);
            RennefenLogger.info("Плагин-обработчик: " + exchPlugin.GetType().Name);
            // the plug-in reads the container in its own format (Росстат: RSUniContainer)
            bool res = exchPlugin.processIncoming(containerBytes);
            if (!res)
                writeToLog("Ошибка обработки сообщения " + doc.filename + ": " + exchPlugin.getErrorMessageForIncoming(), ICON_ERROR);
        }

        /// <summary>
        /// Проверка размера контейнера для отправки без ограничения почтового сервера (портал, каталоги)
        /// </summary>
        protected bool checkMsgSize(CourierDocument doc, long containerLen)
        {
            return checkMsgSize(doc, containerLen, containerLen, Int64.MaxValue);
        }
    }
}
