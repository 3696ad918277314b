/*
 * Plugins for the reconciliation document type. The base class fixes the document type and sign
 * flags, ranks invitation extended states by priority, and compares two extracts. It turns their
 * discrepancies into a result XML, which is previewed, optionally commented on and passed to the
 * result-creation plugin, and then offers the signing wizard. It also stores generated protocol
 * files as service messages linked to the current document. The denial and result subclasses
 * override deletion so that removing either document puts the linked invitation back into an
 * earlier extended state, through the shared deleteImportantDocument routine with a lookup
 * callback and a revert callback.
 */
using System;
using System.Collections.Generic;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.mns;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginSverka.documents;
using CourierPluginSverka.util;

namespace CourierPluginSverka.plugins
{
    [CourierDocPlugin]
    public class SverkaDocPlugin : DefaultDocumentPlugin
    {

        #region define document codes
        public const string SVERKA_DOC_TYPE = "Сверка";

        public const string SVERKA_KNIGA_POKUPOK_CODE = "КнигаПокупок";
        public const string SVERKA_KNIGA_PRODAZH_CODE = "КнигаПродаж";
        public const string SVERKA_KNIGA_CODE = "Книга";
        public const string SVERKA_KNIGA_IMPORT_PROTOCOL_CODE = "КнигаПротоколИмпорта";
        public const string SVERKA_KNIGA_DIFF_PROTOCOL_CODE = "КнигаПротоколСравнения";
        public const string SVERKA_INVITATION_DOC_CODE = "Приглашение";
        public const string SVERKA_AGREEMENT_DOC_CODE = "Согласие";
        public const string SVERKA_DENIAL_DOC_CODE = "Отказ";
        public const string SVERKA_RESULT_DOC_CODE = "Результат";
        public const string SVERKA_VYPISKA_DOC_CODE = "Выписка";

        public const string SVERKA_IZV_DOC_CODE = "Извещение";
        public const string SVERKA_PDO_DOC_CODE = "ПДО";

        public const string SVERKA_ERROR_DOC_CODE = "Ошибка";

        /// <summary>
        /// Used as the version key, together with SVERKA_DOC_TYPE and SVERKA_RESULT_DOC_CODE, when
        /// createSverkaResult looks up the result-creation plugin.
        /// </summary>
        public const string CURRENT_INVITATION_VERSION = "1.0";
        #endregion

        #region State priorities
        /// <summary>
        /// Static, so every plugin instance shares one map from extended state to rank; the empty
        /// state ranks 0, and REJECTED and ACCEPTED are tied at 3.
        /// </summary>
        protected static Dictionary<string, int> statePriorities;

        protected override void init()
        {
            docType = SverkaDocPlugin.SVERKA_DOC_TYPE;
            permittedSignFlags = 1;

            isEditApplicable = false;
            isFormatCheckApplicable = false;

            // Built only while still null, so each later init reuses the same dictionary.
            if (statePriorities == null)
            {
                statePriorities = new Dictionary<string, int>()
                {
                    {"", 0},
                    {"CONFIRMED", 1},
                    {"DELIVERED", 2},
                    {"REJECTED", 3},
                    {"ACCEPTED", 3},
                    {"VYPISKA_RCVD", 4},
                    {"CANCELLED", 5},
                    {"EOD_UU", 6},
                    {"EOD_OK", 7}
                };
            }
        }
        
        /// <summary>
        /// For example, EOD_OK gives 7 and an unlisted state gives -1. This relies on init having
        /// run at least once, since only init builds the dictionary, and a null state makes
        /// ContainsKey throw.
        /// </summary>
        public static int getStatePriority(string state)
        {
            if (!statePriorities.ContainsKey(state)) { return -1; }
            return statePriorities[state];
        }
        #endregion

        #region Comparison and Result generation
        /// <summary>
        /// With no discrepancies this only shows a message. Otherwise it builds a result XML for
        /// the counterpart (the local organization when rcpt is null) and opens it in the viewer as
        /// a preview. The discrepancy list is returned either way.
        /// </summary>
        protected List<string> compareExtracts(VypiskaXmlDocument vyp1, VypiskaXmlDocument vyp2, CourierAbonent rcpt = null)
        {
            VypiskaComparer comparer = new VypiskaComparer();
            List<string> errs = comparer.compare(vyp1, vyp2);
            if (errs.Count == 0)
            {
                CourierGUI.Instance.showMessage("Расхождений не обнаружено!");
            }
            else
            {
                // generate result
                SverkaResultXmlDocument res = generateSverkaResultXml(vyp1, vyp2, errs, (rcpt == null ? CourierEngine.Instance.LocalOrganization : rcpt));
                byte[] cont = res.getXmlContent();
                MNSFileViewerUtil.viewFile(res.idFile + ".xml", cont, true);
            }
            return errs;
        }

        /// <summary>
        /// The counterpart is the sender of an incoming document and the recipient of an outgoing
        /// one. Comments are requested only when the comparison found discrepancies, and the XML is
        /// then regenerated to include them.
        /// </summary>
        protected int? createSverkaResult(CourierDocument document, VypiskaXmlDocument vyp1, VypiskaXmlDocument vyp2, out List<string> errs)
        {
            CourierAbonent rcpt = document.isIncoming ? document.sender : document.recipient;
            errs = compareExtracts(vyp1, vyp2, rcpt);

            string comments = errs.Count > 0 ? GenericArmGUI.getSimpleMultilineTextInputFromUser("Комментарии по расхождениям (опционально)") : "";
            SverkaResultXmlDocument xmldoc = generateSverkaResultXml(vyp1, vyp2, errs, rcpt, comments);

            // The creator receives the recipient, the source document and the finished XML before
            // createDoc is called, and its result is returned as is.
            CreateSverkaResultDocPlugin creator = engine.PluginsManager.getCreateDocPlugin(SVERKA_DOC_TYPE, SVERKA_RESULT_DOC_CODE, CURRENT_INVITATION_VERSION) as CreateSverkaResultDocPlugin;
            creator.Recipient = rcpt;
            creator.originalDocument = document;
            creator.sverkaResult = xmldoc;
            return creator.createDoc();
        }

        /// <summary>
        /// Buyer, vendor, period and operation codes come from vyp1 alone. The book file fields are
        /// split by role: if vyp1's Role is the buyer value, vyp1 fills the buyer fields and vyp2
        /// the vendor ones, otherwise the two are swapped. generateXml runs last so the XML
        /// reflects every field set above.
        /// </summary>
        public static SverkaResultXmlDocument generateSverkaResultXml(VypiskaXmlDocument vyp1, VypiskaXmlDocument vyp2, List<string> errs, CourierAbonent rcpt, string comments = "")
        {
            SverkaResultXmlDocument xmldoc = new SverkaResultXmlDocument();
            bool vyp1IsBuyer = vyp1.Role == "Покупатель";
            xmldoc.Buyer = vyp1.Buyer;
            xmldoc.Vendor = vyp1.Vendor;
            xmldoc.Sender = CourierEngine.Instance.LocalOrganization.getAbonentInfo();
            xmldoc.Recipient = rcpt.getAbonentInfo();

            xmldoc.BookFileDateBuyer = vyp1IsBuyer ? vyp1.BookFileDate : vyp2.BookFileDate;
            xmldoc.BookFileNameBuyer = vyp1IsBuyer ? vyp1.BookFileName : vyp2.BookFileName;
            xmldoc.BookFileDateVendor = vyp1IsBuyer ? vyp2.BookFileDate : vyp1.BookFileDate;
            xmldoc.BookFileNameVendor = vyp1IsBuyer ? vyp2.BookFileName : vyp1.BookFileName;

            xmldoc.periodStart = vyp1.periodStart;
            xmldoc.periodEnd = vyp1.periodEnd;
            xmldoc.OperationCodes = vyp1.OperationCodes;
            xmldoc.errors = errs;
            xmldoc.Comment = comments;
            xmldoc.generateXml();
            return xmldoc;
        }
        #endregion

        #region Wizard-invocation functions

        /// <summary>
        /// withWarning adds a note telling the user to cancel and delete the generated result if
        /// they want to correct the book and reconcile again.
        /// </summary>
        protected void RunWizardForSverkaResult(CourierDocument doc, bool withWarning)
        {
            string msg = "Подписать и подготовить к отправке вновь созданный документ \"" + doc.description + "\"?";
            if (withWarning)
                msg += "\r\nЕсли Вы вначале желаете устранить найденные расхождения и повторить сверку на откорректированной книге, нажмите \"Отмена\", а затем удалите сгенерированный результат сверки. Статус приглашения вернется к исходному автоматически.";
            runWizard(doc, msg);
        }

        protected void runWizard(CourierDocument doc, string confirmMsg = null)
        {
            // Returns without doing anything when the GUI/WizardMode setting (default "true",
            // compared ignoring case) is not true, when doc is null, or while an auto script is
            // running.
            if (!(engine.getSetting("GUI", "WizardMode", "true").Equals("true", StringComparison.OrdinalIgnoreCase)
                   && doc != null) || AutoScripterSettings.IsAutoScriptRunning) return;

            // A null or empty confirmMsg falls back to the standard sign-and-prepare question;
            // declining stops here.
            if (!engine.getGUI().showConfirmDlg(string.IsNullOrEmpty(confirmMsg)
                    ? "Подписать и подготовить к отправке вновь созданный документ \"" + doc.description + "\"?"
                    : confirmMsg)) return;

            CourierDocWizard wiz = new CourierDocWizard(doc);
            // The wizard's own start prompt and success message are turned off; a successful run
            // refreshes the folder hot counts and the document list.
            wiz.askForStart = false;
            wiz.showSuccessMsg = false;
            if (wiz.Run())
            {
                engine.getGUI().MainFoldersTree.refreshHotCount();
                engine.getGUI().refreshDocList();
            }
        }
        #endregion
        /// <summary>
        /// Stores a generated protocol as a new STORED service message of this plugin's type with
        /// the given code, sent from and to the local organization and named after prot.idFile. It
        /// is linked to the current document and inherits that document's original-document link.
        /// The file is written under doc.Id only after insert, so these two steps must stay in this
        /// order.
        /// </summary>
        protected void saveGeneratedFile(Document534Base prot, byte[] content, string docCode, string description)
        {
            CourierDocument doc = new CourierDocument(engine.getDBConnection(), engine);
            doc.init(docType, docCode, "", prot.idFile + ".xml", description, engine.LocalOrganization.Id, engine.LocalOrganization.Id, "STORED");
            doc.GUID = TextUtils.getGUIDNoDashes();
            doc.isServiceMessage = true;
            doc.relatedDocId = document.Id;
            doc.relatedOriginalDocId = document.relatedOriginalDocId;
            doc.insert();
            ICourierFilestore fs = CourierEngine.Instance.getFileStore();
            fs.writeFile(doc.Id, doc.filename, content);
        }

        /// <summary>
        /// Asks for confirmation, then looks up the linked invitation through getOrigInvitation.
        /// Only when the invitation exists with a nonzero Id is this document deleted and purged,
        /// and the invitation given the state from getRevertedInvitationExtState. Returns false
        /// when the user declines or no invitation is found, and true otherwise, including after an
        /// exception, which is only shown to the user.
        /// </summary>
        protected bool deleteImportantDocument(string warningMsg, Func<CourierDocument> getOrigInvitation, Func<CourierDocument, string> getRevertedInvitationExtState)
        {
            if (!CourierGUI.Instance.showWarningDlg(warningMsg))
                return false;
            document.isServiceMessage = false;
            try
            {
                CourierDocument origInv = getOrigInvitation();

                if (origInv != null && origInv.Id != 0)
                {
                    // Delete and purge run before the invitation state is reverted, so an
                    // exception during the revert comes after this document is already gone.
                    base.performDelete("");
                    base.performAction("PURGE", "");
                    origInv.updateDocExtState(getRevertedInvitationExtState(origInv));
                }
                else
                {
                    CourierGUI.Instance.showWarningMessage("Не удалось найти исходное приглашение, чтобы изменить его статус.\r\nНаиболее вероятно, что уже были созданы другие связанные документы, изменившие его статус (например, выписка после согласия) - они должны быть удалены первыми.");
                    return false;
                }
                // The "*" argument refreshes hot counts across all folders once the revert has
                // succeeded.
                CourierGUI.Instance.MainFoldersTree.refreshHotCount("*");
            }
            catch (Exception e)
            {
                CourierGUI.Instance.showErrorMessage("Не удалось изменить статус исходного приглашения", e);
            }
            return true;
        }

    }




    public class SverkaDenialDocPlugin : SverkaDocPlugin
    {
        protected override void init()
        {
            // base.init runs first so the shared settings and the priority table exist before the
            // denial code is set.
            base.init();
            docType = SverkaDocPlugin.SVERKA_DOC_TYPE;
            code = SverkaDocPlugin.SVERKA_DENIAL_DOC_CODE;
        }

        /// <summary>
        /// Only an invitation whose Id is this denial's relatedDocId and whose extended state is
        /// REJECTED qualifies; it is reverted to the empty state, rank 0.
        /// </summary>
        protected override bool performDelete(string parameter)
        {
            return deleteImportantDocument("Удаляйте сформированный отказ только в крайнем случае.\r\nДля сохранения логики документооборота, исходному приглашению будет возвращен предыдущий статус, а данный документ будет удален БЕЗВОЗВРАТНО.\r\nПродолжить?",
                () => CourierDocument.get<CourierDocument>("DOC_ID=@param1 AND DOC_EXT_STATE=@param2", document.relatedDocId, "REJECTED"),
                (p) => "");
        }
    }

    public class SverkaResultDocPlugin : SverkaDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = SverkaDocPlugin.SVERKA_DOC_TYPE;
            code = SverkaDocPlugin.SVERKA_RESULT_DOC_CODE;
        }
        /// <summary>
        /// Worked example: an incoming invitation in EOD_OK (rank 7) falls back to ACCEPTED (rank
        /// 3), and an outgoing one in EOD_UU (rank 6) falls back to VYPISKA_RCVD (rank 4).
        /// </summary>
        protected override bool performDelete(string parameter)
        {
            // Either the related or the original document matches, but only if it is an
            // invitation file in state EOD_OK or EOD_UU. It is then reverted to ACCEPTED if
            // incoming, or VYPISKA_RCVD if outgoing.
            return deleteImportantDocument("Удаляйте сформированный результат сверки только в крайнем случае, если хотите создать скорректированную версию.\r\nДля сохранения логики документооборота, исходному приглашению будет возвращен предыдущий статус, а данный документ будет удален БЕЗВОЗВРАТНО.\r\nПродолжить?",
                () => CourierDocument.get<CourierDocument>("(DOC_ID=@param1 OR DOC_ID=@param2) AND DOC_FILENAME LIKE 'SVERKA_INVITATION%' AND (DOC_EXT_STATE=@param3 OR DOC_EXT_STATE=@param4)", document.relatedDocId, document.relatedOriginalDocId, "EOD_OK", "EOD_UU"),
                (p) => p.isIncoming ? "ACCEPTED" : "VYPISKA_RCVD");
        }
    }
}
