/*
 * Runs the base mail-exchange workflow over file-system folders instead of a mail server. Outgoing
 * documents are composed as .eml messages and written to the current account's subfolder of
 * OutFolder. Incoming .eml files are read from the account's subfolder of InFolder and its
 * immediate subfolders. initExchangeEngine must run first, since sending and receiving both build
 * paths from the folders it reads. Each received file is parsed by the base class and then
 * deleted, whether or not parsing succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.Utils;

using Application = System.Windows.Forms.Application;

namespace CourierPluginNalogPFR.standard_actions {


/// <summary>
/// Обмен документами через каталоги файловой системы (сообщения в виде файлов .eml)
/// </summary>
public class FNSFileExchangeAction : Nalog534MailExchangeAction {
    /// <summary>
    /// входящий каталог с файлами для отправки (для определённого абонента)
    /// </summary>
    string ExchangeInDir;
    /// <summary>
    /// исходящий каталог с файлами полученных документов
    /// </summary>
    string ExchangeOutDir;

    protected override bool initExchangeEngine() {
        base.initExchangeEngine();
        // InFolder is read by receiveMail and OutFolder is written by sendDocument.
        ExchangeInDir = engine.getSetting("FileExchange", "InFolder");
        ExchangeOutDir = engine.getSetting("FileExchange", "OutFolder");
        // ExchangeServerName shows both folders in place of a server name.
        ExchangeServerName = "Файловый обмен через каталоги [IN]" + ExchangeInDir + " и [OUT]" + ExchangeOutDir;
        return true;
    }

    protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend) {
        setCurrentState("Отправка " + docsToSend.Count + " сообщений [" + login + "] на сервер " + host);
        // для индикатора. Считаем проценты по количеству отправленных писем, прочая инфа - объемы посланных данных по "Протоколу"
        int i = 0;
        bool res = true;
        foreach (CourierDocument doc in docsToSend) {
            // Progress is the share of documents already handled; with 4 documents it reports 0,
            // 25, 50, 75. The division runs only inside the loop, so an empty list never divides
            // by zero.
            updateCurrentState("Отправка сообщения " + i + " из " + docsToSend.Count, 0, 100 * i / docsToSend.Count);
            // A failed send is reported by sendDocument itself, and the loop goes on with the next
            // document.
            sendDocument(doc);
            i++;
        }
        return res;
    }

    protected override String getLocalAbonentType() {
        return "НП";  // альбомы акты и зЛ для НП
    }

    protected virtual bool sendDocument(CourierDocument doc) {
        try {
            // Messages for each account go to a subfolder named by its subjectIdentifier, which is
            // created on first use.
            string outfolder = ExchangeOutDir + "/" + currentAccount.subjectIdentifier;
            if (!Directory.Exists(outfolder))
                Directory.CreateDirectory(outfolder);

            // The document-type plugin supplies the headers, the attachment file name and an
            // optional notice.
            IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(doc);
            RennefenLogger.info("При генерации сообщения используем плагин " + plugin.GetType().FullName + ". Тип документа " + doc.docType + " Код " + doc.Code);

            CourierAbonent recipient = doc.getRecipient();
            string recipientMail = recipient.email;
            string recepientName = recipient.Name;

            List<string> headers = plugin.generateHeaders();

            //подготовка письма
            ICourierFilestore filestore = CourierEngine.Instance.getFileStore();
            // The attachment is the document's stored .zip; an empty one aborts the send before
            // anything is written.
            byte[] attachment = CourierEngine.Instance.getFileStore().readFile(doc.Id, doc.filename + ".zip", true);
            if (attachment.Length == 0)
                throw new Exception("Попытка отправки пустого вложения!");

            string subject = generateSubject(doc, plugin);
            RennefenLogger.info("Сгенерировали тему: " + subject);
            string saveAs = plugin.generateAttachmentName(doc);
            string newMessage = smtpMessage.composeMessage(recipientMail, recepientName, subject, saveAs, attachment, headers.ToArray());

            byte[] mmm = System.Text.Encoding.ASCII.GetBytes(newMessage);
            // The file is named after the generated attachment name, so an existing .eml with that
            // name is overwritten.
            File.WriteAllBytes(outfolder + "/" + saveAs + ".eml", mmm);
            // The document is marked as sent only after the file exists, so a failure above leaves
            // it unmarked.
            updateSentDocumentState(doc, saveAs);
            sentMsgSubjects.Add(subject);
            string message = plugin.getNoticeAfterExchange();
            if (!String.IsNullOrEmpty(message))
                ExtraNoticeMsg += message + "\r\n";

            // An error in the export steps below still goes to the catch, but by then the document
            // is already marked as sent.
            exportToNorravelIfNeeded(doc);
            // если корпоративный пакет, то выполнить и автоэкспорт документа
            if(CourierEngine.CorporateMode)
                NBOAutoExportUtil.autoExportDocument(currentAccount, doc);
        }
        catch (Exception ex) {
            // Any error is shown to the user, and the document counts as not sent.
            CourierGUI.Instance.showErrorMessage("Ошибка отправки документа " + doc.filename + " на сервер", ex);
            return false;
        }
        return true;
    }

    protected override bool receiveMail() {
        // Without the account's incoming subfolder there is nothing to receive, and false is
        // returned.
        string infolder = ExchangeInDir + "/" + currentAccount.subjectIdentifier;
        if (!Directory.Exists(infolder))
            return false;

        if (checkMailboxOnly) {
            long totalMessagesLength = 0;
            int totalNumOfMessages = 0;
            RennefenLogger.infoDevMode("Проверка ящика " + currentAccount.email + "...");
            // In check-only mode no files are counted; totals of zero are passed on to the base
            // class.
            return base.fillAutocheckResInfo(totalMessagesLength, totalNumOfMessages, true);
        }

        base.setCurrentState("Получение списка входящих сообщений...");
        // Files directly in the account folder are read first, then each immediate subfolder;
        // deeper levels are not scanned.
        receiveFromFolder(infolder);
        DirectoryInfo dir = new DirectoryInfo(infolder);
        
        DirectoryInfo[] subfolders= dir.GetDirectories();
        foreach (DirectoryInfo subdir in subfolders) {
            receiveFromFolder(subdir.FullName);
        }
        return true;
    }

    private void receiveFromFolder(string dir) {
        DirectoryInfo dirinfo = new DirectoryInfo(dir);
        FileInfo[] messages = dirinfo.GetFiles("*.eml");
        int i = 0;
        foreach (FileInfo message in messages) {
            updateCurrentState("Получение сообщения " + i + " из " + messages.Length, 0, 100 * i / messages.Length);
            byte[] weMessage = File.ReadAllBytes(message.FullName);
            bool success = parseMessage(weMessage);
            if (success)
                writeToLog("Получено сообщение", "ok");
            else {
                writeToLog("Ошибка обработки входящего сообщения", "no");
            }
            // The file is deleted after parsing even when parsing failed, so a bad message
            // survives only as a log entry.
            File.Delete(message.FullName);
            i++;
        }
    }

    protected virtual CourierAbonent findSender(string attName, string from) {
        // The attachment name is split on underscores. With more than three parts, the second is
        // used as the abonent code: "A_123_B_C" gives code "123", and the sender must match both
        // e-mail and code. Otherwise only the e-mail is matched.
        string[] parts = attName.Split("_".ToCharArray());
        List<CourierAbonent> senders;
        if (parts.Length > 3) {
            string code = parts[1];
            senders = AGenericDBRecord.getAll<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_CODE=@param2 AND ABN_DELETED=0 ", "", new object[]{from, code});
        }
        else {
            senders = AGenericDBRecord.getAll<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_DELETED=0 ", "", new object[]{from});
        }
        // With several matches the first one returned is used; with none, the miss is logged and
        // null is returned.
        if (senders.Count == 0) {
            writeToLog("Не удалось найти абонента с email '" + from + "'.", "no");
            return null;
        }
        return senders[0];
    }

	
    protected override bool isAbonentSuitable(CourierAbonent abn) {
        // Every abonent is accepted.
        return true;
    }

}
}
