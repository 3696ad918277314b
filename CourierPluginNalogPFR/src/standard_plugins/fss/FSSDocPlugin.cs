/*
 * Defines the FSS document type and its FSS_GETPROTOCOL action. The action is enabled only for a
 * sent document that has an "Идентификатор" header. It asks the FSS4 client for "Форма_4"
 * documents or the FSS client for any other code, and maps the returned status text to an extended
 * state. It then stores a linked, unread incoming receipt whose XML holds the ticket fields, and
 * records the outcome on the document, in its history and in ExtraData.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    /// <summary>
    /// Документы СФР (ФСС): отчеты Формы 4, 4а, реестры ЛН. Действие FSS_GETPROTOCOL запрашивает у сервиса
    /// СФР состояние отправленного файла по присвоенному ему идентификатору и записывает квитанцию.
    /// </summary>
    [CourierDocPlugin]
    public class FSSDocPlugin : DefaultDocumentPlugin
    {
        public const string FSS_DOC_TYPE = "ФСС";
        public const string FSS_ERROR_TYPE = "ошибка";
        public const string FSS_RECEIPT_TYPE = "Квитанция";

        protected override void init()
        {
            docType = FSS_DOC_TYPE;
        }

        /// <summary>
        /// Расширение подписанного и зашифрованного файла, отправляемого в СФР ("regnum_2024_01.xml" -> "regnum_2024_01.ef4")
        /// </summary>
        public static string getFileContainerExt(CourierDocument doc)
        {
            // The document argument is not used, so every document gets ".ef4".
            return ".ef4";
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "FSS_GETPROTOCOL")
                return document.state == "SENT" && !string.IsNullOrEmpty(document.getHeader("Идентификатор"));
            return base.isActionEnabled(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "FSS_GETPROTOCOL")
                return performGetProtocol(parameter == "SILENT");
            return base.performAction(actionName, parameter, targets);
        }

        /// <summary>
        /// Состояние файла на стороне СФР -> доп. статус документа
        /// </summary>
        public static string getExtStateByStatus(string status)
        {
            // Error words are checked before acceptance words, so "принят с ошибками" maps to
            // REJECTED. A null status becomes "" and maps to DELIVERED, as does any text that
            // matches neither group.
            string s = (status ?? "").ToLowerInvariant();
            if (s.Contains("ошибк") || s.Contains("отклон") || s.Contains("error") || s.Contains("reject"))
                return "REJECTED";
            if (s.Contains("принят") || s.Contains("обработан") || s.Contains("accept") || s.Contains("success"))
                return "ACCEPTED";
            return "DELIVERED";
        }

        private bool performGetProtocol(bool silent)
        {
            // ExtraData is cleared first, so an early return leaves it null.
            ExtraData = null;
            string extID = document.getHeader("Идентификатор");
            if (string.IsNullOrEmpty(extID))
            {
                if (!silent)
                    CourierGUI.Instance.showWarningMessage("Документу не присвоен идентификатор: он не отправлен на сервис СФР.");
                return false;
            }

            string status, fileName, regNum, uploadDate;
            if (document.Code == "Форма_4")
            {
                FSS4.UPLOADS res = new FSS4ClientUtil().getTicket(extID);
                // Both clients yield the same four fields. A missing UploadDate gives a null date
                // string.
                status = res.Status; fileName = res.FileName; regNum = res.RegNum; uploadDate = res.UploadDate?.ToString("dd.MM.yyyy HH:mm:ss");
            }
            else
            {
                FSS.UPLOADS res = new FSSClientUtil().getTicket(extID);
                status = res.Status; fileName = res.FileName; regNum = res.RegNum; uploadDate = res.UploadDate?.ToString("dd.MM.yyyy HH:mm:ss");
            }
            RennefenLogger.info("Состояние файла " + document.filename + " (" + extID + ") на сервисе СФР: " + status);

            string newExtState = getExtStateByStatus(status);
            // A status that stays DELIVERED creates nothing new, so polling again adds no
            // duplicate receipts. The first DELIVERED result still creates one.
            if (newExtState == "DELIVERED" && document.extState == "DELIVERED")
                return true;

            CourierAbonent owner = engine.LocalOrganization;
            // The receipt is shown as coming from the local organization's mail server and
            // addressed to the organization, so that server must exist.
            CourierAbonent sender = owner.getMailServer();
            CourierDocument receipt = new CourierDocument();
            receipt.init(FSS_DOC_TYPE, FSS_RECEIPT_TYPE, "", "receipt_" + extID + ".xml",
                "Квитанция на файл " + document.filename + ": " + status, sender.Id, owner.Id, "PROCESSED");
            receipt.isIncoming = true;
            receipt.extState = "UNREAD";
            receipt.transferDate = DateTime.Now;
            receipt.relatedDocId = document.Id;
            // The original document link is carried down the chain, falling back to this
            // document's own Id when it has none.
            receipt.relatedOriginalDocId = document.relatedOriginalDocId ?? document.Id;

            XmlDocument ticket = new XmlDocument();
            // The ticket XML has an UPLOADS root with five children. It is stored as the receipt
            // file and also copied into the receipt's XML headers.
            XmlElement root = (XmlElement)ticket.AppendChild(ticket.CreateElement("UPLOADS"));
            XmlUtil.AppendNode(root, "ExtID", extID);
            XmlUtil.AppendNode(root, "FileName", fileName);
            XmlUtil.AppendNode(root, "RegNum", regNum);
            XmlUtil.AppendNode(root, "Status", status);
            XmlUtil.AppendNode(root, "UploadDate", uploadDate);

            XmlDocument headers = receipt.generateXmlHeaders();
            XmlNode node = receipt.getDocumentXmlNode(headers);
            receipt.addXmlDocHeader(node, "Идентификатор", extID, true);
            XmlUtil.CopyNode(root, node);
            // The receipt file is stored under receipt.Id, so the insert comes before the header
            // update and the file write.
            receipt.insert();
            receipt.updateDocContentXML(headers);
            engine.getFileStore().writeFile(receipt.Id, receipt.filename, Encoding.UTF8.GetBytes(ticket.OuterXml));

            document.updateDocExtState(newExtState);
            // The confirmation date is set only for a final outcome, accepted or rejected, and not
            // for a plain delivery.
            if (newExtState != "DELIVERED")
            {
                document.confirmDate = DateTime.Now;
                document.update();
            }
            // A rejection is logged as ERROR and anything else as INFO, and the history entry is
            // linked to the new receipt.
            document.addDocHistoryItem(newExtState == "REJECTED" ? "ERROR" : "INFO", "MAIL", "Получена квитанция СФР: " + status, receipt.Id);
            ExtraData = "Квитанция СФР на файл " + document.filename + ": " + status;
            // ExtraData is set in both modes; only the message box depends on silent.
            if (!silent)
                CourierGUI.Instance.showMessage((string)ExtraData);
            return true;
        }
    }
}
