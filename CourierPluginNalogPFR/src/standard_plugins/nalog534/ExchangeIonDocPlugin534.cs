/*
 * Configures the exchange plugin for incoming ИОН request documents. init fills in the exchange,
 * transaction and attachment type codes, then decides from a transition date whether the 503
 * format is in effect. That decision selects the notification file prefix and the receive
 * notification class. Before signing, the description attachment is rebuilt from document headers,
 * and getAttachments leaves it out so it is not handled twice.
 */
using System;
using System.Collections.Generic;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using Courier.NET;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Плагин, отвечающий за обработку входящих документов ФОРМАТ/НАЛОГ534 - запроса на получение сведений об участии в ИОН
    /// </summary>

    [CourierDocPlugin]
    public class ExchangeIonDocPlugin534 : ExchangeIncomingDocPlugin534
    {
        /// <summary>
        /// Set only in init and only outside plugin loading; while it stays false, the older
        /// notification class is used.
        /// </summary>
        protected bool isFormat503;

        #region Реализация требуемых методов

        protected override void init()
        {
            // base.init runs first so the values assigned below override the base defaults.
            base.init();
            docType = "NALOGION534";
            mainDocType = "запрос";
            mainDocTypeCode = "01";
            exchangeType = "ИОН";
            exchangeTypeCode = "06";
            transactionType = "ЗапросНП";
            transactionTypeCode = "01";
            descriptionFileName = "TR_ZAPION.xml";
            descriptionDocType = "описание";
            confirmationDocTypeCode = "08";
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["запрос"] = "01";
            docTypeCodes["описание"] = "02";
            docTypeCodes["доверенность"] = "03";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["квитанцияОПриеме"] = "05";
            docTypeCodes["уведомлениеОбОтказе"] = "06";
            docTypeCodes["ответ"] = "07";
            docTypeCodes["извещениеОПолучении"] = "08";

            // While plugins are still loading, the date lookup is skipped and izvFilePrefix keeps
            // whatever the base set.
            if (!GenericPluginsManager.pluginsLoadingInProgress)
            {
                DateTime formatTransitionDate = CreateInfoRequestPlugin534.getFormat503Date();
                // True when the transition date is today or earlier; for example, a date equal to
                // today gives CompareTo 0, so the format is 503 and the prefix is IZ_.
                isFormat503 = formatTransitionDate.CompareTo(DateTime.Now.Date) <= 0;
                if (isFormat503)
                    izvFilePrefix = "IZ_";
                else
                    izvFilePrefix = "IP_";
            }
        }

        protected override List<CourierAttachment> getAttachments()
        {
            // The description attachment is excluded because prepareToSign regenerates it.
            return CourierAttachment.getAll<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE!=@param2", "", document.Id, "описание");
        }
        protected override void parseMainDocument()
        {
        }
        /// <summary>
        /// Выполнить действия по подготовке документа к подписанию
        /// </summary>

        public override bool prepareToSign()
        {
            // Any earlier description is deleted first, so repeated calls leave exactly one.
            CourierAttachment descAtt = CourierAttachment.get<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, "описание");
            if (descAtt != null)
                descAtt.delete();

            string nalogPlace = document.getHeader("КодНОРег");
            string zaprosNp = document.getHeader("ИдПол");

            XmlDocument xml = new XmlDocument();
            System.IFormatProvider culture = System.Globalization.CultureInfo.InvariantCulture;

            // Header ВидУсл fills кодЗапроса, КодНОРег fills НОПоМестуПредставления, and ИдПол
            // fills НОПоМестуНахождения.
            xml.LoadXml(string.Format(@"<описание>
                    <кодЗапроса>{0}</кодЗапроса>
                    <НОПоМестуПредставления>{1}</НОПоМестуПредставления>
                    <НОПоМестуНахождения>{2}</НОПоМестуНахождения>
                </описание>", document.getHeader("ВидУсл"), nalogPlace, zaprosNp));
            // The bytes come from XmlUtil.saveIn1251 and are attached with type "описание"; the
            // method always reports success.
            document.attachFile(descriptionFileName, XmlUtil.saveIn1251(xml), "описание", false);
            return true;
        }

        protected override ReceiveNotificationDoc createReceiveNotification()
        {
            // TCReceiveNotificationDoc is used only under the 503 format.
            if (!isFormat503)
                return new ReceiveNotificationDoc();
            ReceiveNotificationDoc notif = new TCReceiveNotificationDoc();
            return notif;
        }

        #endregion
    }
}
