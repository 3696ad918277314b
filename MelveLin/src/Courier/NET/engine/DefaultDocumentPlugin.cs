/*
 * Decides which actions a document allows in its current state and carries them out. It delegates
 * to the edit, check, sign, exchange and create plug-ins that PluginsManager returns for the same
 * document. For outgoing documents the enabling rules follow this order: DRAFT, then the checked
 * state (CHECKED by default), then SIGNED, then CRYPTED, then OUTBOX. UNSIGN leads back to the
 * checked state, and DELETE followed by PURGE removes a document. performAction resets GoToFolder
 * on every call and may set it as a folder hint for the caller. Subclasses adjust behaviour
 * through the applicability flags and the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин-тип документа: доступность действий над документом по его состоянию и их выполнение
    /// через плагины редактирования, проверки, подписи и обмена того же типа.
    /// </summary>
    public class DefaultDocumentPlugin : GenericDocPlugin, IDocumentPlugin
    {
        /// <summary>
        /// Применима ли к документу проверка формата (CHECK)
        /// </summary>
        public bool isFormatCheckApplicable = true;
        /// <summary>
        /// Можно ли редактировать документ (EDIT)
        /// </summary>
        public bool isEditApplicable = true;
        /// <summary>
        /// Можно ли править описание документа
        /// </summary>
        public bool isEditDescApplicable = false;

        /// <summary>
        /// Reset to null at the start of every performAction. It is set to "*" after an unread
        /// incoming document is viewed and to "OUTBOX" after SEND_TO_SERVER.
        /// </summary>
        public string GoToFolder { get; set; }
        /// <summary>
        /// Assigned here only through setHotCountFoldersToRefresh, which stores the passed array
        /// itself.
        /// </summary>
        public string[] HotCountFoldersToRefresh { get; set; }

        protected void setHotCountFoldersToRefresh(params string[] folders)
        {
            HotCountFoldersToRefresh = folders;
        }

        /// <summary>
        /// Состояние, в которое переходит документ после успешной проверки
        /// </summary>
        public virtual string getCheckedDocState()
        {
            // Overridable so a document type can use its own checked state. performCheckAction,
            // SIGN and UNSIGN in performAction, isActionEnabled and isActionAdvertised all read
            // the state from here, so one override changes them all consistently.
            return "CHECKED";
        }

        /// <summary>
        /// Находится ли документ в одном из расширенных состояний (в том числе непрочитанных, с префиксом UNREAD_)
        /// </summary>
        protected bool isDocInExtStatesIncludingUnread(params string[] states)
        {
            // A missing document or an empty extended state never matches. For a given state X,
            // both "X" and "UNREAD_X" count as a match.
            string ext = document == null ? null : document.extState;
            if (String.IsNullOrEmpty(ext))
                return false;
            foreach (string s in states)
            {
                if (ext == s || ext == "UNREAD_" + s)
                    return true;
            }
            return false;
        }

        protected bool isDocInState(params string[] states)
        {
            // An exact, case-sensitive comparison with document.state. Returns false when there is
            // no document.
            return document != null && Array.IndexOf(states, document.state) >= 0;
        }

        #region icons
        public virtual string getDocTypeIcon()
        {
            return "doc.png";
        }

        public virtual string getDocStateIcon()
        {
            // For example, state "SIGNED" gives "state_signed.png", and a null state gives
            // "state_.png".
            return document == null ? getDocTypeIcon() : "state_" + (document.state ?? "").ToLower() + ".png";
        }

        public virtual int getOverlayIconIndex()
        {
            return -1;
        }
        #endregion

        #region actions availability
        public virtual bool isActionVisible(string actionName)
        {
            return true;
        }

        /// <summary>
        /// Доступность действия по состоянию документа
        /// </summary>
        public virtual bool isActionEnabled(string actionName)
        {
            // Without a document every action is disabled, including VIEW.
            if (document == null)
                return false;
            bool outgoing = !document.isIncoming;
            // CHECKED still counts as a draft, so a checked document can still be edited, checked
            // again or given attachments.
            bool draft = isDocInState("DRAFT", "CHECKED");
            switch (actionName)
            {
                case "VIEW":
                case "VIEW_SPECIAL":
                case "CHECK_SIGNATURES":
                    return true;
                case "EDIT":
                    // EDIT and CHECK also need a matching plug-in from PluginsManager, so a
                    // document type without one never enables them, whatever its state.
                    return isEditApplicable && outgoing && draft && engine.PluginsManager.getEditDocPlugin(document) != null;
                case "CHECK":
                    return isFormatCheckApplicable && outgoing && draft && engine.PluginsManager.getCheckDocPlugin(document) != null;
                case "SIGN":
                    // SIGN stays enabled on already SIGNED documents, so more signatures can be
                    // added before encryption.
                    return outgoing && isDocInState(getCheckedDocState(), "SIGNED") && engine.PluginsManager.getSignDocPlugin(document) != null;
                case "UNSIGN":
                    // UNSIGN needs no plug-in and also applies to CRYPTED documents.
                    return outgoing && isDocInState("SIGNED", "CRYPTED");
                case "CRYPT":
                    return outgoing && isDocInState("SIGNED") && engine.PluginsManager.getExchangeDocPlugin(document) != null;
                case "SEND_TO_SERVER":
                    return outgoing && isDocInState("CRYPTED");
                case "DELETE":
                    // DELETE also applies to incoming documents, except sent or already deleted
                    // ones. PURGE is allowed only after DELETE, so removal takes two steps.
                    return !isDocInState("SENT", "DELETED");
                case "PURGE":
                    return isDocInState("DELETED");
                case "ATTACH":
                    return outgoing && draft && isAttachAvailable();
                case "DELETE_ATTACHMENT":
                    return outgoing && draft && document.hasAttachments;
                case "CREATE_CLONE":
                    // Needs a create plug-in for the same type, code and version as this document.
                    return outgoing && engine.PluginsManager.getCreateDocPlugin(document.docType, document.Code, document.version) != null;
                case "PROCESS_AGAIN":
                    return document.isIncoming && isDocInState("PROCESSING_ERROR");
            }
            // Names not listed here, such as REPLY, are reported disabled, although performAction
            // has a branch for them.
            return false;
        }

        public virtual bool isActionAdvertised(string actionName)
        {
            // Only outgoing documents are advertised, and only for the next step: CHECK on DRAFT,
            // SIGN in the checked state, CRYPT on SIGNED.
            if (document == null || document.isIncoming)
                return false;
            switch (actionName)
            {
                case "CHECK": return isDocInState("DRAFT");
                case "SIGN": return isDocInState(getCheckedDocState());
                case "CRYPT": return isDocInState("SIGNED");
            }
            return false;
        }
        #endregion

        #region actions
        /// <summary>
        /// Мастер подписи и подготовки к отправке для только что созданного документа (в режиме мастера,
        /// настройка GUI/WizardMode, и не во время автосценария)
        /// </summary>
        public void runWizard()
        {
            // Returns quietly when there is no document, when the GUI/WizardMode setting is off,
            // or during an automated script, so scripts never see the confirmation dialog.
            if (document == null || !engine.getBoolSetting("GUI", "WizardMode", true) || AutoScripterSettings.IsAutoScriptRunning)
                return;
            if (!engine.getGUI().showConfirmDlg("Подписать и подготовить к отправке вновь созданный документ \"" + document.description + "\"?"))
                return;
            CourierDocWizard wiz = new CourierDocWizard(document);
            // The wizard's own start question and success message are turned off, because the
            // dialog above has already asked.
            wiz.askForStart = false;
            wiz.showSuccessMsg = false;
            // The folder counters and the document list are refreshed only when the wizard reports
            // success.
            if (wiz.Run())
            {
                engine.getGUI().MainFoldersTree.refreshHotCount();
                engine.getGUI().refreshDocList();
            }
        }

        /// <summary>
        /// Выполнение действия над документом: VIEW, EDIT, CHECK, SIGN, UNSIGN, CRYPT, SEND_TO_SERVER, CHECK_SIGNATURES,
        /// DELETE, PURGE, ATTACH, DELETE_ATTACHMENT, CREATE_CLONE, REPLY, REPLY_RETRO_YES/NO, PROCESS_AGAIN
        /// </summary>
        public virtual bool performAction(string actionName, string parameter = "", params object[] targets)
        {
            // Cleared first so that a folder hint from an earlier action is never reused.
            GoToFolder = null;
            switch (actionName)
            {
                case "VIEW":
                case "VIEW_SPECIAL":
                    {
                        IEditDocPlugin edit = engine.PluginsManager.getEditDocPlugin(document);
                        if (edit == null)
                        {
                            engine.getGUI().showWarningMessage("Для документов типа " + document.docType + " просмотр не предусмотрен");
                            return false;
                        }
                        edit.view();
                        // просмотренный непрочитанный входящий документ помечается прочитанным (уходит из Непрочитанных)
                        if (document.isIncoming && document.isUnread())
                        {
                            document.setRead();
                            GoToFolder = "*";
                        }
                        return true;
                    }
                case "EDIT":
                    {
                        IEditDocPlugin edit = engine.PluginsManager.getEditDocPlugin(document);
                        if (edit == null)
                            return false;
                        // The same multiDocContext is handed to every plug-in this class delegates
                        // to, before it is used.
                        edit.multiDocContext = multiDocContext;
                        return edit.edit();
                    }
                case "CHECK":
                    {
                        DialogResult dr;
                        // Shows the success message (silentIfOK is false) and passes
                        // isMultiDocAction() as showCancelBtn. The dialog result is discarded
                        // here.
                        return performCheckAction(null, false, isMultiDocAction(), out dr);
                    }
                case "SIGN":
                    return performSignAction();
                case "UNSIGN":
                    // Removes every signature and returns the document to the checked state, so it
                    // has to be signed again before CRYPT is enabled.
                    document.deleteAllSignatures();
                    document.updateDocState(getCheckedDocState());
                    document.addDocHistoryItem("INFO", "UNSIGN", "Подписи документа удалены");
                    return true;
                case "CRYPT":
                    return performCryptDoc();
                case "SEND_TO_SERVER":
                    // Only queues the document: the state becomes OUTBOX and a history entry is
                    // added. The caller is pointed at that folder.
                    document.updateDocState("OUTBOX");
                    document.addDocHistoryItem("INFO", "SEND_TO_SERVER", "Документ поставлен в очередь на отправку");
                    GoToFolder = "OUTBOX";
                    return true;
                case "CHECK_SIGNATURES":
                    {
                        // Only a DefaultSignDocPlugin or a subclass of it can show signatures. Any
                        // other sign plug-in makes the action return false.
                        DefaultSignDocPlugin sign = engine.PluginsManager.getSignDocPlugin(document) as DefaultSignDocPlugin;
                        if (sign == null)
                            return false;
                        sign.checkAndShowDocSignatures();
                        return true;
                    }
                case "DELETE":
                    return performDelete(parameter);
                case "PURGE":
                    return performPurge();
                case "ATTACH":
                    performAttachAction();
                    return true;
                case "DELETE_ATTACHMENT":
                    {
                        // вложение - параметром действия или выбранное пользователем из вложений документа
                        int attId;
                        // A parameter that parses as an integer is used as the attachment id
                        // directly. Otherwise a list dialog asks the user. For example, "" opens
                        // the dialog, while "17" deletes attachment 17 if the document has one.
                        if (!Int32.TryParse(parameter, out attId) && !chooseAttachment("Выберите удаляемое вложение", out attId))
                            return false;
                        performDeleteAttachmentAction(attId);
                        return true;
                    }
                case "CREATE_CLONE":
                    return performCreateByExample();
                case "REPLY":
                    return performReplyAction() != null;
                case "REPLY_RETRO_YES":
                case "REPLY_RETRO_NO":
                    // Both retro replies go through one method and differ only in the action
                    // string passed to it.
                    return performReplyRetro(actionName == "REPLY_RETRO_YES" ? "принятьРетроконверсию" : "отвергнутьРетроконверсию") != null;
                case "PROCESS_AGAIN":
                    return performProcessAgain();
            }
            // Unknown names are logged as a warning and return false; no exception is thrown.
            RennefenLogger.warn("Действие " + actionName + " не поддерживается для документов типа " + document.docType);
            return false;
        }

        /// <summary>
        /// Проверка документа его плагином проверки; при успехе черновик переходит в состояние getCheckedDocState()
        /// </summary>
        protected virtual bool performCheckAction(CourierAction action, bool silentIfOK, bool showCancelBtn, out DialogResult dialogResult)
        {
            // OK is the default result. Only a failed check changes it to Abort.
            dialogResult = DialogResult.OK;
            ICheckDocPlugin plugin = engine.PluginsManager.getCheckDocPlugin(document);
            if (plugin == null)
            {
                engine.getGUI().showWarningMessage("Для документов типа " + document.docType + " проверка не предусмотрена");
                return false;
            }
            plugin.multiDocContext = multiDocContext;
            // Captured before the plug-in runs. Documents outside DRAFT and CHECKED keep their
            // state whatever the result, and only get a history entry.
            bool draft = isDocInState("DRAFT", "CHECKED");
            bool res = plugin.check();
            if (res)
            {
                if (draft)
                    document.updateDocState(getCheckedDocState());
                document.addDocHistoryItem("INFO", "CHECK", "Документ проверен, ошибок нет");
                if (!silentIfOK)
                    engine.getGUI().showMessage("Проверка успешно завершена.");
            }
            else
            {
                // A failed check sends a CHECKED document back to DRAFT, so SIGN stays disabled
                // until a check passes again.
                if (draft)
                    document.updateDocState("DRAFT");
                document.addDocHistoryItem("WARN", "CHECK", "При проверке документа обнаружены ошибки");
                dialogResult = DialogResult.Abort;
            }
            return res;
        }

        /// <summary>
        /// Подпись сертификатом текущего пользователя
        /// </summary>
        protected virtual bool performSignAction()
        {
            ISignDocPlugin plugin = engine.PluginsManager.getSignDocPlugin(document);
            if (plugin == null)
                return false;
            plugin.multiDocContext = multiDocContext;
            bool hasError;
            // Existing signatures are read once, before the dialog, and passed into the
            // certificate filter.
            List<CourierSignature> signatures = document.getSignatures(false, false);
            CourierCert cert = chooseCertificate("Выберите сертификат для подписи",
                (reasons, c, x509) => chooseCertHandlerCondition(signatures, reasons, c), out hasError);
            // If no certificate is chosen, the method returns false without calling the plug-in.
            return cert != null && plugin.sign(cert);
        }

        /// <summary>
        /// Подготовка подписанного документа к отправке (шифрование в транспортный контейнер)
        /// </summary>
        protected virtual bool performCryptDoc()
        {
            // Cast to DefaultExchangeDocPlugin because prepareToSend is called on it. Any other
            // exchange plug-in makes CRYPT return false.
            DefaultExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(document) as DefaultExchangeDocPlugin;
            if (plugin == null)
                return false;
            plugin.multiDocContext = multiDocContext;
            X509Certificate2Collection rcptCerts = new X509Certificate2Collection();
            // Every encryption certificate of the recipient is added to the collection passed to
            // prepareToSend.
            foreach (CourierCert c in document.getRecipient().getCertificatesForCrypting())
                rcptCerts.Add(c.getX509Certificate());
            if (!plugin.prepareToSend(rcptCerts))
                return false;
            // The state becomes CRYPTED only after prepareToSend succeeds. On failure the document
            // stays SIGNED.
            document.updateDocState("CRYPTED");
            return true;
        }

        protected virtual bool performDelete(string parameter)
        {
            // A soft delete: only the state and history change. The record and its files remain
            // until PURGE calls document.delete().
            document.updateDocState("DELETED");
            document.addDocHistoryItem("INFO", "DELETE", "Документ удален");
            return true;
        }

        protected virtual bool performPurge()
        {
            document.delete();
            return true;
        }

        protected virtual bool performProcessAgain()
        {
            IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(document);
            if (plugin == null)
                return false;
            // принятый контейнер хранится как файл документа + ".zip" (сообщение без контейнера, как СЭДО, - файлом документа)
            byte[] content = engine.Filestore.readFile(document.Id, document.filename + ".zip", false)
                ?? engine.Filestore.readFile(document.Id, document.filename);
            return plugin.processIncoming(content);
        }

        protected virtual int? performReplyAction()
        {
            // The base returns null, so REPLY, REPLY_RETRO_YES and REPLY_RETRO_NO all report
            // failure unless a subclass overrides these methods.
            return null;
        }

        protected virtual int? performReplyRetro(string action)
        {
            return null;
        }

        /// <summary>
        /// Создание нового документа по образцу текущего
        /// </summary>
        protected virtual bool performCreateByExample()
        {
            ICreateDocPlugin plugin = engine.PluginsManager.getCreateDocPlugin(document.docType, document.Code, document.version);
            if (plugin == null)
                return false;
            // The current document is passed in as the example. A non-null result counts as
            // success.
            return plugin.createDoc(document.docType, document.Code, document.version, document) != null;
        }
        #endregion

        #region attachments
        protected virtual bool isAttachAvailable()
        {
            // Attaching is off by default, which keeps ATTACH disabled in isActionEnabled.
            return false;
        }

        protected virtual bool isFileAttacheable(string file)
        {
            // The base accepts any file that exists.
            return File.Exists(file);
        }

        protected virtual string getAttacmentDocType(string file)
        {
            return "вложение";
        }

        protected virtual bool isAttachmentDeletable(CourierAttachment att)
        {
            return true;
        }

        public virtual void afterAddAttachment(CourierAttachment att)
        {
        }

        public virtual void afterDeleteAttachment(CourierAttachment att)
        {
        }

        /// <summary>
        /// Прикрепить файл к документу
        /// </summary>
        public virtual CourierAttachment attachFile(string file)
        {
            if (!isFileAttacheable(file))
            {
                engine.getGUI().showWarningMessage("Файл " + file + " не может быть приложен к документу");
                return null;
            }
            CourierAttachment att = new CourierAttachment();
            // The whole file is read into memory and stored under its bare name. The returned id
            // reloads the attachment, so the hook and the history entry work with the stored
            // record.
            att.getById(document.attachFile(Path.GetFileName(file), File.ReadAllBytes(file), getAttacmentDocType(file), true));
            afterAddAttachment(att);
            document.addDocHistoryItem("INFO", "ATTACH", "Приложен файл " + Path.GetFileName(file));
            return att;
        }

        protected virtual void performAttachAction()
        {
            string[] files = GenericArmGUI.showMultiselectOpenFileDlg("Выберите файлы для вложения", "Все файлы|*.*");
            // Null means the dialog was cancelled. Files are attached one by one, so a rejected
            // file only causes a warning and the rest still go through.
            if (files == null)
                return;
            foreach (string f in files)
                attachFile(f);
        }

        protected virtual void performDeleteAttachmentAction(int attId)
        {
            // Only the attachment with the given id is touched. If none matches, the method does
            // nothing and shows nothing.
            foreach (CourierAttachment att in document.getAttachments())
            {
                if (att.Id != attId)
                    continue;
                // An attachment that may not be deleted stops the method with a warning before
                // anything changes.
                if (!isAttachmentDeletable(att))
                {
                    engine.getGUI().showWarningMessage("Это вложение удалить нельзя");
                    return;
                }
                att.delete();
                afterDeleteAttachment(att);
                document.addDocHistoryItem("INFO", "DELETE_ATTACHMENT", "Удалено вложение " + att.FileName);
                return;
            }
        }

        /// <summary>
        /// Выбор одного из вложений документа в списке; false - вложений нет или выбор отменен
        /// </summary>
        protected bool chooseAttachment(string title, out int attId)
        {
            attId = 0;
            using (SelectListItemForm form = new SelectListItemForm())
            {
                form.Text = title;
                form.fillColumns("Файл", "Тип", "Размер");
                foreach (CourierAttachment att in document.getAttachments())
                {
                    ListViewItem item = new ListViewItem(att.FileName);
                    item.SubItems.Add(att.attDocType);
                    item.SubItems.Add(att.Size.ToString());
                    item.Tag = att.Id;
                    form.list.Items.Add(item);
                }
                // With no attachments the form is never shown and the method returns false. The
                // chosen object is cast to int, the same type as the attachment id stored in each
                // item's Tag.
                object chosen = form.list.Items.Count == 0 ? null : form.selectItem();
                if (chosen == null)
                    return false;
                attId = (int)chosen;
                return true;
            }
        }

        /// <summary>
        /// Исходное имя файла вложения
        /// </summary>
        public string getAttOrigFilename(CourierAttachment att)
        {
            return att.FileName;
        }

        /// <summary>
        /// Загрузка входящего транспортного контейнера документа из хранилища
        /// </summary>
        protected virtual byte[] loadIncomingContainerFile(ref string zipname)
        {
            // The value passed in is replaced by the document's file name, which is also the file
            // read.
            zipname = document.filename;
            return engine.Filestore.readFile(document.Id, zipname);
        }

        protected virtual string generateClonedFileName(CourierDocument clone)
        {
            // The base keeps the clone's own file name unchanged.
            return clone.filename;
        }
        #endregion
    }
}
