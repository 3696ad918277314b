using MelveLin.transport;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using MelveLin.util;
using CourierPluginNalogPFR.standard_actions;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.standard_actions;
using CourierPluginSverka.util;
using System;

namespace CourierPluginSverka.actions
{
    /// <summary>
    /// Действие, реализующее обмен документами по Report-сверке через порталы в сети Интернет
    /// </summary>   
    public class SverkaHttpExchangeAction : FNSHttpExchangeAction
    {
        /// <summary>
        /// Готовит действие к выполнению, инициализирует HTTP-клиент
        /// Реализует статический конфиг, конфигурационный файл не заполняется пользователем
        /// </summary>
        /// <returns></returns>
        protected override bool initExchangeEngine()
        {
            bool initParent = base.initExchangeEngine();
            ExchServerDescription = "Сверки с контрагентами";
            // An empty portal setting falls back to the SOEDHttpPortal path on the host configured
            // by the base initialisation.
            portalUrl = engine.getSetting("SverkaParams", "SOEDHTTPPortalURL").Trim();
            portalUrl = (portalUrl == "") ? "http://" + host + "/SOEDHttpPortal" : portalUrl;
            // ExchServerDescription was just set, so the description suffix is always appended
            // here.
            ExchangeServerName = "Портал " + portalUrl + 
                (String.IsNullOrEmpty(ExchServerDescription) ? "" : " (" + ExchServerDescription + ")");           
            return initParent;
        }

        protected override string getLocalAbonentType()
        {
            return "СверкаКлиент";
        }

        /// <summary>
        /// Инициализация HTTP-клиента узла
        /// </summary>
        protected override void setHttpClientSettings()
        {
            client.Url = portalUrl;
            // The login address is the account identifier at the configured mail domain, the same
            // form used for recipients.
            client.Email = currentAccount.subjectIdentifier + "@" + getPostServerDomain();
            client.Password = currentAccount.getExtProperty("Пароль");
            // The chunk size defaults to 65536 when the setting is absent.
            client.MaxChunkSize = engine.getIntSetting("SverkaParams", "MaxChunkSize", 65536);

        }

        protected override void generateXmlConfig()
        {
            var node = checkMailConfigXml.CreateElement("Account");
            checkMailConfigXml.DocumentElement.AppendChild(node);
            XmlUtil.setAttrValue(node, "Name", currentAccount.Name + "(" + currentAccount.type + ")");
            // This writes the setting with the same host-based fallback that initExchangeEngine
            // applies to portalUrl.
            string Host = engine.getSetting("SverkaParams", "SOEDHTTPPortalURL").Trim();
            Host = (Host == "") ? "http://" + host + "/SOEDHttpPortal" : Host;
            XmlUtil.setAttrValue(node, "Host", Host);

            XmlUtil.setAttrValue(node, "Email", currentAccount.subjectIdentifier + "@" + getPostServerDomain());
            XmlUtil.setAttrValue(node, "Pwd", DBLoginForm.encodePassword(currentAccount.getExtProperty("Пароль")));
        }

        private string getPostServerDomain()
        {
            return engine.getSetting("SverkaParams", "PostServerDomain", "post.example");
        }

        /// <summary>
        /// Получение адреса электронной почты получателя исходящего документа. Адрес почтового сервера
        /// сверки в настройках сверки
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        protected override string getRecipientEmail(CourierDocument doc)
        {
            return doc.recipient.subjectIdentifier + "@" + getPostServerDomain();
        }

        /// <summary>
        /// Формирование служебного заголовка исходящего документа на основе кода транзакции и кода типа документа
        /// </summary>
        /// <param name="attName"></param>
        /// <returns></returns>
        protected override string generateSubject(string attName)
        {
            return SverkaReference.getSubject(attName);
        }


        protected override Filename534Parser getFilenameParser(String filename)
        {
            return new SverkaFilenameParser(filename);
        }

        /// <summary>
        /// Любой абонент считается подходящим для обмена по Сверке
        /// </summary>
        /// <param name="abn"></param>
        /// <returns></returns>
        protected override bool isAbonentSuitable(CourierAbonent abn)
        {
            return true;
        }


        /// <summary>
        /// Возвращает серверный абонент, работающий с учетной записью текущего клиентского абонента
        /// </summary>
        /// <returns></returns>
        protected override CourierAbonent getMailServerAbn()
        {
            CourierAbonent account = currentAccount, svServerAbn = null;
            // The server abonent is looked up only when the identifier is longer than four
            // characters, so a bare prefix such as SV ends in the exception below.
            if (account.subjectIdentifier.Length > 4) {
                svServerAbn = CourierAbonent.get<CourierAbonent>("ABN_TYPE='СверкаСервер' AND ABN_DELETED=0 AND ABN_BLOCKED=0 ");
            }
            if (svServerAbn == null)
            {
                throw new Exception("Отсутствует почтовый сервер, предназначенный для обмена документами по Сверке (обратитесь в Центр поддержки клиентов).");
            }
            return svServerAbn;
        }


        /// <summary>
        /// Возвращает абонента-отправителя без изменений
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        protected override CourierAbonent updateSenderInfo(CourierAbonent sender)
        {
            return sender;
        }

        /// <summary>
        /// Создает и инициализирует новый документ Сверки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected override CourierDocument initIncomingDocument(CourierAbonent sender, string filename)
        {
            Filename534Parser svFilename = new SverkaFilenameParser(filename);
            CourierDocument doc = new CourierDocument(engine.getDBConnection(), engine);
            // The incoming document code is looked up by transaction type and document type joined
            // with an underscore.
            string operCode = CourierPluginSverka.plugins.exchange.SverkaExchangeDocPlugin.getIncomingDocCode(svFilename.TransactionTypeCode + "_" + svFilename.DocTypeCode);
            // Exchange type 07 overrides the looked-up code and marks the document as an error.
            if (svFilename.ExchangeTypeCode == "07")
                operCode = "Ошибка";
            doc.init("Сверка", operCode, "", filename, "", sender.Id, currentAccount.Id, "RECEIVED");
            doc.isIncoming = true;
            doc.transferDate = doc.createDate;
            return doc;
        }

        /// <summary>
        /// Определяет отправителя документа, если его нет в базе - добавляет в базу
        /// </summary>
        /// <param name="attacmentName"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        protected override CourierAbonent findSender(String attName, String from)
        {
            string[] parts = attName.Split("_".ToCharArray());
            // The fallback keeps the text before the @ sign, domain excluded; it is replaced
            // when the attachment name has more than three underscore-separated parts.
            string senderId = from.Split('@')[0];

            if (parts.Length > 3)
            {
                // With four or more parts, the second part of the attachment name is taken as the
                // sender identifier.
                senderId = parts[1];
            }

            //пробуем определить отправителя в базе
            CourierAbonent abn = CourierAbonent.get<CourierAbonent>("ABN_IDENTIFIER=@param1 AND ABN_DELETED=0 AND ABN_TYPE IN ('СверкаКонтрагент', 'СверкаСервер')", senderId);
            // Only identifiers of at least 10 characters are queried from the server and
            // registered as a counterparty; shorter unknown ones raise an error.
            if (abn == null && senderId.Length >= 10)
            {
                //попробуем получить информацию по идентификатору 
                abn = CourierAbonent.addOrUpdateAbonent(client, senderId, "УчастникСверки", "СверкаКонтрагент", null);
            }
            else if (abn == null)
                throw new Exception("Не удалось обнаружить абонента-отправителя по идентификатору " + senderId);

            //пробуем получить информацию по идентификатору 
            if (abn.type == "СверкаКонтрагент")
            {
                bool infoUpdated;
                abn = CourierAbonent.updateContragentInfoIfNecessary(client, abn, "УчастникСверки", out infoUpdated);
            }

            return abn;
        }


    }
}
