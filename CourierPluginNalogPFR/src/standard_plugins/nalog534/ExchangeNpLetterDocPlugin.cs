/*
 * Taxpayer letter plugin. init fills the map from document type to document code, the exchange
 * codes, and the description and confirmation settings. It then picks the 503 format by comparing
 * a switch-over date with today. prepareToSign rebuilds the description attachment from the user's
 * Subject field. getAttachments leaves that description out of the attachment list.
 * createReceiveNotification returns the notification class that matches the chosen format.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;
using System.Windows.Forms;
using MelveLin.util;
using MelveLin.engine;
using System.Xml;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class ExchangeNpLetterDocPlugin : ExchangeIncomingDocPlugin534
    {
        public const string COURIER_DOCTYPE = "NALOG534NPLETTER";
        /// <summary>
        /// Set only in init when plugins are not loading; otherwise it keeps the default false.
        /// </summary>
        protected bool isFormat503;

        protected override void init()
        {
            base.init();

            docType = COURIER_DOCTYPE;

            // Maps each attachment document type to its two-digit code for this exchange.
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["обращение"] = "01";
            docTypeCodes["подтверждениеДатыОтправки"] = "05";
            docTypeCodes["приложение"] = "03"; // manualInputs если есть
            docTypeCodes["описание"] = "02";
            docTypeCodes["извещениеОПолучении"] = "06";
            docTypeCodes["доверенность"] = "04"; // файл с вложением, который надо получать у пользователя

            exchangeType = "ОбращениеНП";
            exchangeTypeCode = "02";
            transactionType = "ОбращениеНП";
            transactionTypeCode = "01";
            mainDocType = "обращение";
            mainDocContentType = "xml";

            descriptionFileName = "TR_PISRAS.xml"; // имя файла описания

            descriptionDocType = "описание";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";

            // Skipped during plugin loading, so then isFormat503 stays false and izvFilePrefix
            // keeps the value it had before this block.
            if (!MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
            {
                DateTime format503Date = CreateNpLetterPlugin.getDate503();
                // True when the switch-over date is today or earlier; a date after today keeps the
                // older format.
                isFormat503 = format503Date.CompareTo(DateTime.Now.Date) <= 0;
                if (isFormat503)
                {
                    izvFilePrefix = "IZ_"; // вместо прежнего IP_
                }
                else
                {
                    izvFilePrefix = "IP_";
                }
            }
        }

        protected override List<Courier.NET.DB.CourierAttachment> getAttachments()
        {
            // Selects this document's attachments except those of the description type, which
            // prepareToSign regenerates separately.
            return AGenericDBRecord.getAll<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE!=@param2", "", new object[] { document.Id, descriptionDocType });
        }

        public override bool prepareToSign()
        {
            // Always returns true; the description is rebuilt before every signing.
            generateDescription();
            return true;
        }

        // генерим файл описания из темы, которую написал пользователь
        private void generateDescription()
        {
            // Any previous description is deleted first, so repeated signing leaves exactly one.
            CourierAttachment descriptionAttach = AGenericDBRecord.get<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", new object[] { document.Id, "описание" });
            if (descriptionAttach != null)
                descriptionAttach.delete();

            string docContent = document.getDocContentXML();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(docContent);
            XmlNode docNode = document.getDocumentXmlNode(xmlDoc);

            XmlDocument descriptionDoc = new XmlDocument();
            XmlElement descRoot = descriptionDoc.CreateElement("описание");
            XmlElement subjectNode = descriptionDoc.CreateElement("тема");
            descRoot.AppendChild(subjectNode);
            descriptionDoc.AppendChild(descRoot);

            XmlNode Subject = docNode.SelectSingleNode("Subject");
            // A missing Subject node yields a single space as the topic.
            subjectNode.InnerText = Subject == null ? " " : Subject.InnerText;

            // Serialized via XmlUtil.saveIn1251 and attached under descriptionFileName with the
            // description document type.
            document.attachFile(descriptionFileName, XmlUtil.saveIn1251(descriptionDoc), descriptionDocType, false);
        }

        protected override ReceiveNotificationDoc createReceiveNotification()
        {
            // The older format uses the base notification; the 503 format uses
            // TCReceiveNotificationDoc.
            if (!isFormat503) return new ReceiveNotificationDoc();
            else
            {
                ReceiveNotificationDoc nndoc = new TCReceiveNotificationDoc();
                return nndoc;
            }
        }
    }
}
