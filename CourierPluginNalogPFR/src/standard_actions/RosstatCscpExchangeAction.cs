using System;

using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CSCPClient;

namespace CourierPluginNalogPFR.standard_actions
{
    /// <summary> Класс для обмена с сервером CSCP в режиме Росстата
    /// </summary>
    public class RosstatCscpExchangeAction : PfrCscpExchangeAction
    {
        // сервер CSCP от Росстата
        protected CourierAbonent sos = null;

        /// <summary> В этом обмене обмен с УДЦ не нужен
        /// </summary>
        protected override bool IsExchangeWithUDCNeeded
        {
            get
            {
                // Exchange with the УДЦ is always turned off for this kind of exchange.
                return false;
            }
        }

        /// <summary> Своя организация - это идентификатор субъекта
        /// </summary>
        protected override string localOrganizationCode
        {
            get { return this.currentAccount.subjectIdentifier; }
        }

        /// <summary> удаленная организация по умолчанию - код ОГС
        /// </summary>
        protected override string DefaultRemoteOrgCode
        {
            get { return this.currentAccount.getExtProperty("РосстатКодОГС"); }
        }

        /// <summary> инициализируем логин и пароль для доступа на сервер
        /// </summary>
        protected override void initAuthParameters()
        {
            this.login = this.currentAccount.subjectIdentifier;
            // The password comes from the account's extended property, and the login is the
            // subject identifier.
            this.password = this.currentAccount.getExtProperty("ПарольРосстат");
        }

        /// <summary> фильтр для исходящих документов - только Росстат
        /// </summary>
        /// <returns></returns>
        protected override string getExtraFilterForOutcomingDocs()
        {
            // Only documents whose type starts with the statistics prefix are sent through this
            // exchange.
            return " AND DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE LIKE '" + standard_plugins.rosstat.RSDocPlugin.RS_TYPE_PREFIX + "%')";
        }

        /// <summary> устанавливаем хост и порт для подключения
        /// </summary>
        protected override void fillCSCPServerData()
        {
            sos = getCSCPServerForRosstat(currentAccount);
            this.host = sos.getExtProperty("host");
            this.port = sos.getExtProperty("port");
        }

        /// <summary> В Росстате имя абонента - второй элемент имени файла (с обрамляющими круглыми скобками)
        /// </summary>
        /// <param name="nameparts"></param>
        /// <returns></returns>
        protected override CourierAbonent getRemoteAbonentByFilename(string[] nameparts)
        {
            // Element 1 of the split file name is used as the abonent code, so the caller must
            // pass at least two parts.
            return getRemoteAbonentForCode(nameparts[1]);
        }

        /// <summary> абонент определяется по коду организации, общий
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        protected override CourierAbonent getRemoteAbonentForCode(string code)
        {
            // Sorting by ABN_ID DESC makes the most recently added matching abonent win when
            // several share a code; null is returned when none match.
            var abonents = CourierAbonent.getAll<CourierAbonent>
                ("ABN_CODE=@param1 AND ABN_TYPE IN ('Росстат', 'Сервер CSCP') AND ABN_DELETED=CAST(0 as bit) ", "ABN_ID DESC", code);
            if (abonents.Count == 0)
                return null;
            return abonents[0];
        }

        protected override CourierDocument initIncomingDocument(CourierAbonent sender, string filename)
        {
            RSFilenameParser fnp = new RSFilenameParser();
            try
            {
                fnp = new RSFilenameParser(filename);
            }
            catch (Exception ex)
            {
                GenericArmGUI.getInstance().showErrorMessage("Фатальная ошибка приема и внесения в БД сообщения ввиду невозможности разбора!\r\n"
                    + "При необходимости, запросите копию в Центре поддержки клиентов!", ex);
            }
            CourierDocument incomingDoc = new CourierDocument(((GenericArmEngine)this.engine).getDBConnection(), engine);
            // The document code is built from the exchange type code and the transaction type code
            // joined by "_", which is what selects the handler plugin later.
            incomingDoc.init(standard_plugins.rosstat.RSDocPlugin.RS_TYPE_PREFIX, fnp.ExchangeTypeCode + "_" + fnp.TransactionTypeCode, "",
              filename, "", sender.Id, this.engine.LocalOrganization.Id, "RECEIVED");
            incomingDoc.isIncoming = true;
            // A received document counts as transferred at the moment it is created here.
            incomingDoc.transferDate = incomingDoc.createDate;

            return incomingDoc;
        }

        protected override void processIncomingMessage(CourierDocument doc, byte[] containerBytes)
        {
            // распаковываем
            UniFormatContainer incomingContainer = createIncomingContainer(doc.filename, containerBytes);
            // The exchange identifier from the unpacked container becomes the document GUID, and
            // it is saved before the plugin runs so the record is stored even if processing fails.
            doc.GUID = incomingContainer.ExchangeId;
            RennefenLogger.info("Определен тип как " + doc.docType + " " + doc.Code + " " + doc.version);
            doc.update();
            //обработка сообщения
            // получаем нужный плагин
            IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(doc);
            RennefenLogger.info("Плагин-обработчик: " + plugin.GetType().Name);
            bool success = true;
            // The default plugin receives the already unpacked container, while any other plugin
            // gets the raw bytes and unpacks them itself.
            if (plugin is DefaultExchangeDocPlugin)
            {
                success = (plugin as DefaultExchangeDocPlugin).processIncoming(incomingContainer);
            }
            else
            {
                success = plugin.processIncoming(containerBytes);
            }
            // A failed handler only writes a log entry; the document stays registered and the
            // exchange goes on.
            if (!success)
            {
                writeToLog("Ошибка обработки сообщения " + doc.filename + ": " + plugin.getErrorMessageForIncoming(), "no");
            }
        }

        /// <summary> создаем контейнер. Идея в том, что в наследниках мы меняем класс входящего контейнера и тогда автоматом будет распаковываться правильный контейнер
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="containerBytes"></param>
        /// <returns></returns>
        protected override UniFormatContainer createIncomingContainer(string filename, byte[] containerBytes)
        {
            // Every incoming file is unpacked as the statistics container type, whatever the name
            // of its sender.
            return new RSUniContainer(filename, containerBytes);
        }

        /// <summary> используем имя файла из плагина
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        protected override string getOutcomingFileName(CourierDocument doc)
        {
            IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(doc);
            RennefenLogger.info("При генерации сообщения используем плагин " + plugin.GetType().FullName + ". Тип документа " + doc.docType + " Код " + doc.Code);

            string fileName = plugin.generateAttachmentName(doc);
            RennefenLogger.info("Сгенерировали имя вложения: " + fileName);
            return (fileName);
        }

        /// <summary> Инициализация движка обмена - задаем имя сервера
        /// </summary>
        /// <returns></returns>
        protected override bool initExchangeEngine()
        {
            // The base initialisation runs first, and its result is returned unchanged after the
            // server name is set.
            bool fine = base.initExchangeEngine();

            ExchServerDescription = "Росстат (CSCP)";
            ExchangeServerName = "Сервер обмена " + ExchServerDescription + " на " + host + ":" + port;

            return fine;
        }

        /// <summary> Получение почты с сервера В Росстате почтовые ящики - никнеймы, поэтому не используем их
        /// </summary>
        /// <returns></returns>
        protected override bool receiveMail()
        {
            CSCPFileSystemWrapper csCPFileSystemWrapper = new CSCPFileSystemWrapper(cscp);
            // получение
            String receiveFrom = RootFolder + "/" + this.DefaultRemoteOrgCode + "/" + this.localOrganizationCode;
            receiveFilesFromFolder(receiveFrom);
            // The second folder is named after the CSCP server's subject identifier, so sos must
            // already be set by fillCSCPServerData before mail is received.
            receiveFrom = RootFolder + "/" + this.sos.subjectIdentifier + "/" + this.localOrganizationCode;
            receiveFilesFromFolder(receiveFrom);
            return true;
        }

        /// <summary> определяем путь для отправки на сервер в Росстате
        /// </summary>
        /// <returns></returns>
        protected override string getServerOutcomingPath(CourierDocument doc)
        {
            // Outgoing files go to "root/own code/recipient code/file name", the mirror of the
            // incoming path layout, so the recipient must have a code.
            return RootFolder + "/" + localOrganizationCode + "/" + doc.getRecipient().code + "/" + getOutcomingFileName(doc);
        }

        /// <summary> получаем сервер СОС
        /// </summary>
        /// <returns></returns>
        public static CourierAbonent getCSCPServerForRosstat(CourierAbonent abonent)
        {
            // The subject identifier must look like "prefix.code" with a non-empty prefix; for
            // "12.345678" pos is 2 and the prefix "12" is looked up as the CSCP server code, while
            // a leading dot or no dot at all throws.
            int pos = abonent.subjectIdentifier.IndexOf(".");
            if (pos <= 0)
                throw new Exception("Неверно сформирован идентификатор субъекта (" + abonent.subjectIdentifier + ") - должен выглядеть как [префикс СОС].[ОКПО]");
            string sosPrefix = abonent.subjectIdentifier.Substring(0, pos);
            // Only a server abonent that is neither deleted nor blocked is accepted, and a missing
            // one throws, so exchange stops before any host or port is read.
            CourierAbonent subordinateARM = CourierAbonent.get<CourierAbonent>("ABN_CODE=@param1 and ABN_TYPE='Сервер CSCP' AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", sosPrefix);
            if (subordinateARM == null)
            {
                throw new Exception("Для абонента \"" + abonent.subjectIdentifier + "\" отсутствует транспортный сервер Росстат.");
            }
            return subordinateARM;
        }
    }
}
