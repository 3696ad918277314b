/*
 * Document plugin for incoming FZ229 requests (type NALOG534IN, code 10_01). It decides which
 * actions are enabled or advertised and carries them out. performAction reloads the document,
 * rechecks isActionEnabled, then dispatches on the action. Accept and reject build an answer
 * through ExchangeFZ229DocNOPlugin534 and set the request's extState to CONFIRMED or REJECTED.
 * Inventories and other replies are created through StandardCreateDocAction with a create-doc
 * plugin picked by form code and version. findOrigNDSDoc links a request to an earlier sent VAT
 * document, using the period data in its 1165050 attachment.
 */
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_actions;
using CourierPluginNalogPFR.standard_plugins.nalog;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
    [CourierDocPlugin]
    public class FZ229DocPlugin534 : DefaultFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "NALOG534IN";
            code = "10_01";
        }

        /// <summary>
        /// Any action, including those handled by the base plugin, is disabled when the license
        /// check fails. A request is ready for an answer only when it is incoming, is its own
        /// original (relatedOriginalDocId equals Id), and its extState is one of the listed answer
        /// states.
        /// </summary>
        public override bool isActionEnabled(string actionName)
        {
            bool isIncoming = document.isForLocalOrg();

            if (!StandardCreateDocAction.checkLicenseIfNeeded())
                return false;

            bool isReadyForAnswer = isIncoming && document.relatedOriginalDocId == document.Id && 
                isDocInExtStatesIncludingUnread("CONFIRMED", "ANSWER_CREATED", "ANSWER_REJECTED", "ANSWER_SENT", "ANSWER");
            
            if (actionName == "CREATE_OPDOCNO" || actionName == "CREATE_UVNPDUS")
            {
                return isReadyForAnswer;
            }
            // Automatic inventory creation additionally needs corporate mode.
            if(actionName == "CREATE_OPDOCNO_AUTO")
            {
                return isReadyForAnswer && CourierEngine.CorporateMode;
            }
            // Marking as answered does not require the document to be incoming. It must only be
            // its own original in CONFIRMED, ANSWER_SENT or ANSWER_REJECTED.
            if (actionName == "MARK_ANSWERED_FZ229")
                return document.relatedOriginalDocId == document.Id && isDocInExtStatesIncludingUnread("CONFIRMED", "ANSWER_SENT", "ANSWER_REJECTED");

            // Archiving is allowed for an already archived document, or for a read one in ANSWER.
            if (actionName.Equals("ARCHIVEDOC"))
                return document.isArchived || (!document.isUnread() && isDocInExtStatesIncludingUnread("ANSWER"));                    

            // Accept and reject apply only to incoming requests still PENDING. In dev mode both
            // are always enabled.
            if (actionName.Equals("FZ229_ANSWER_YES"))
                return (isIncoming && (isDocInExtStatesIncludingUnread("PENDING"))) || GenericArmEngine.devMode; 

            if (actionName.Equals("FZ229_ANSWER_NO"))
               return (isIncoming && (isDocInExtStatesIncludingUnread("PENDING"))) || GenericArmEngine.devMode;

            // This reply form needs a ready request whose file name starts with ON_INFSOOB_ or
            // ON_DOCNPNO_. It also needs at least one attachment named 1165050… ending in .xml or
            // .pdf in any case; the 1165050 prefix itself is matched case-sensitively.
            if (actionName == "CREATE_OTTRNDS")
            {
                return isReadyForAnswer && (document.filename.StartsWith("ON_INFSOOB_") || document.filename.StartsWith("ON_DOCNPNO_")) &&
                    document.getAttachments().Where(a => (a.FileName.ToUpper().EndsWith(".XML") || a.FileName.ToUpper().EndsWith(".PDF")) &&
                    a.FileName.StartsWith("1165050")).Count() > 0;
            }

            return base.isActionEnabled(actionName);
        }

        /// <summary>
        /// Advertising is separate from enabling. CREATE_OPDOCNO is always advertised, and
        /// FZ229_ANSWER_YES only while the request is PENDING.
        /// </summary>
        public override bool isActionAdvertised(string actionName)
        {
            if (actionName == "CREATE_OPDOCNO")
            {
                return true;
            }
            if (actionName == "FZ229_ANSWER_YES")
            {
                return document.extState == "PENDING";
            }
            return base.isActionAdvertised(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            GenericArmAction action = GenericArmEngine.ActionList.getAction(actionName);
            // Reloading first lets isActionEnabled below see the current extState, for example
            // after an earlier action changed it.
            document.getById(document.Id); //обновим данные документа - например для того чтобы правильно отрисовалась кнопка при нажатии                        

            if (!isActionEnabled(actionName))
                return false;

            bool result = false;

            if (actionName == "CREATE_OPDOCNO")
            {
                result = performCreateOPDOCNO(document, parameter);
                // Only the three create actions and MARK_ANSWERED_FZ229 ask to refresh the
                // hot-count folders listed on the action.
                setHotCountFoldersToRefresh(action.UpdateHotCountFolders.ToArray());
                return result;
            }
            if (actionName == "CREATE_OPDOCNO_AUTO")
            {
                result = performAutoCreateOPDOCNO(document, parameter);
                setHotCountFoldersToRefresh(action.UpdateHotCountFolders.ToArray());
                return result;
            }
            if (actionName == "CREATE_UVNPDUS")
            {
                result = performCreateUVNPDUS(document, parameter);
                setHotCountFoldersToRefresh(action.UpdateHotCountFolders.ToArray());
                return result;
            }
            if (actionName == "MARK_ANSWERED_FZ229")
            {
                document.updateDocExtState("ANSWER");
                setHotCountFoldersToRefresh(action.UpdateHotCountFolders.ToArray());
                return true;
            }
            if (actionName == "CREATE_OTTRNDS")
            {
                return performCreateOttrNDS();
            }
            if (actionName.Equals("FZ229_ANSWER_YES"))
            {
                return performAnswerYes();
            }
            if (actionName.Equals("FZ229_ANSWER_NO"))
            {
                return performAnswerNo();
            }
            
            return base.performAction(actionName, parameter, targets);
        }

        /// <summary>
        /// Refuses documents that are not their own original. Otherwise it passes the document Id,
        /// as a string, to the external OpisAutoImportAction plugin and returns its result.
        /// </summary>
        private bool performAutoCreateOPDOCNO(CourierDocument document, string parameter)
        {
            if (document.relatedOriginalDocId != document.Id)
            {
                GenericArmGUI.getInstance().showErrorMessage("Для этого типа документа нельзя создавать опись!");
                return false;
            }
            IActionPlugin actionPlugin = CourierEngine.Instance.PluginsManager.getActionPlugin("CourierPluginCustomForms.autoscript.FZ229.OpisAutoImportAction");
            return actionPlugin.execute(CourierEngine.Instance, String.Format("{0}", document.Id));
        }

        /// <summary>
        /// Asks the user for a rejection reason, prefilled from the FZ229/ReasonText setting. An
        /// empty result returns false before anything is changed.
        /// </summary>
        private bool performAnswerNo()
        {
            string reason = GenericArmGUI.getSimpleMultilineTextInputFromUser("Укажите причину отказа", 
                engine.getSetting("FZ229", "ReasonText", 
                "[причина не указана]"), "", 0);
            if (reason == "")
                return false;
                        
            // The reason must be set, and the document and incoming container loaded, before
            // createAnswer builds the refusal.
            ExchangeFZ229DocNOPlugin534 plugin = engine.PluginsManager.getExchangeDocPlugin(document) as ExchangeFZ229DocNOPlugin534;
            plugin.errorMsgForIncoming = reason;
            plugin.setDocument(document);
            // DOCNPNO mode follows from the file name prefix, compared in upper case.
            plugin.isDOCNPNOMode = document.filename.ToUpper().StartsWith("ON_DOCNPNO_");

            plugin.loadIncomingContainerFromFileStore();
            plugin.createAnswer(false, false);
            
            // Unlike performAnswerYes, the history item and the REJECTED state are written
            // whatever createAnswer returns.
            document.addDocHistoryItem("WARN", "PROCESS", "Требование отвергнуто вручную: " + reason);

            document.updateDocExtState("REJECTED");

            promptToSendAnswer();
            return true;
        }

        /// <summary>
        /// In a multi-document action, the send prompt appears once, for the last document in the
        /// batch. Confirming runs MAIL, which sends every outgoing document ready to go, not just
        /// this answer.
        /// </summary>
        private void promptToSendAnswer()
        {
            bool isMultiAction = isMultiDocAction();
            bool askAgain = !isMultiAction || isLastInMultiDocBatch();
            if (askAgain)
            {
                if (CourierGUI.Instance.showConfirmDlgYesNo("Отправить " + (isMultiAction ? "созданные ответы" : "созданный ответ") + " (будут отправлены все исходящие документы, подготовленные к отправке)?", null))
                {
                    CourierEngine.Instance.performAction("MAIL");
                }
                else
                {
                    CourierGUI.Instance.showMessage("Пожалуйста, не забудьте отправить ответ" + (isMultiAction ? "ы" : "") + " в установленные законом сроки!");
                }
            }
        }

        private bool performAnswerYes()
        {
            ExchangeFZ229DocNOPlugin534 plugin = engine.PluginsManager.getExchangeDocPlugin(document) as ExchangeFZ229DocNOPlugin534;
            plugin.setDocument(document);
            plugin.isDOCNPNOMode = document.filename.ToUpper().StartsWith("ON_DOCNPNO_");

            plugin.loadIncomingContainerFromFileStore();
            CourierDocument answerDoc = plugin.createAnswer(true, false);
            // History and the CONFIRMED state are recorded only when an answer document was
            // created. The send prompt and the true result follow either way.
            if (answerDoc != null)
            {
                document.addDocHistoryItem("INFO", "REPLY", "Сформирована квитанция", answerDoc.Id);
                document.updateDocExtState("CONFIRMED");
            }

            promptToSendAnswer();
            return true;
        }

        private bool performCreateOttrNDS()
        {
            if (document.relatedOriginalDocId != document.Id)
            {
                GenericArmGUI.getInstance().showErrorMessage("Для этого типа документа нельзя создавать опись!");
                return false;
            }            
            // Version 5.02 is used once the FZ229/1160200_502Date setting, or its default, lies
            // before now; otherwise 5.01 is used.
            string vers = (engine.getDateSetting("FZ229", "1160200_502Date", new DateTime(2017, 01, 01)).CompareTo(DateTime.Now) < 0) ? "5.02" : "5.01";
			                    
            ICreateDocPlugin createDocPlugin = engine.PluginsManager.getCreateDocPlugin("UT229", "1160200", vers);            

            return new StandardCreateDocAction().createDocument(engine, "UT229", "1160200", vers, createDocPlugin, null, document, null);
        }

        /// <summary>
        /// Builds extraData from parameter. UTOCHNENIE adds IsUtochnenie, plus the original VAT
        /// file name when one is found, but only for requests not starting with ON_DOCNPNO.
        /// SHOW_ALL_TREBS adds ShowAllTrebs. Both comparisons ignore case.
        /// </summary>
        protected virtual bool performCreateOPDOCNO(CourierDocument document, string parameter)
        {
            if (document.relatedOriginalDocId != document.Id)
            {
                GenericArmGUI.getInstance().showErrorMessage("Для этого типа документа нельзя создавать опись!");
                return false;
            }

            string vers;
            // vers is set by getCreateOpisPlugin from the request's file name.
            ICreateDocPlugin createDocPlugin = getCreateOpisPlugin(document, out vers);

            Dictionary<string, object> extraData = new Dictionary<string, object>();
            if (parameter.Equals("UTOCHNENIE", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!document.filename.ToUpper().StartsWith("ON_DOCNPNO"))
                {
                    extraData.Add("IsUtochnenie", true);
                    //find .xml in reply
                    string fileName = findOrigNDSDoc(document);
                    if (fileName != null)
                    {
                        extraData.Add("OrigNDSFileName", fileName);
                    }
                }
            }
            if (parameter.Equals("SHOW_ALL_TREBS", StringComparison.CurrentCultureIgnoreCase))
            {
                extraData.Add("ShowAllTrebs", true);
            }            
            // The form code passed is the chosen plugin's own, so it stays consistent with
            // getCreateOpisPlugin.
            return new StandardCreateDocAction().createDocument(engine, "UT229", createDocPlugin.getPluginCode(), vers, createDocPlugin, null, document, extraData);
        }

        private bool performCreateUVNPDUS(CourierDocument document, string parameter)
        {          
            // Form 1125045 version 5.02 is fixed, and the request itself is passed in extraData as
            // OrigTrebDocument.
            ICreateDocPlugin createDocPlugin = engine.PluginsManager.getCreateDocPlugin("UT229", "1125045", "5.02");
            Dictionary<string, object> extraData = new Dictionary<string, object>();
            extraData.Add("OrigTrebDocument", document);

            return new StandardCreateDocAction().createDocument(engine, "UT229", "1125045", "5.02", createDocPlugin, null, document, extraData);
        }
        /// <summary>
        /// ON_DOCNPNO requests, checked in upper case, get form 1184002 version 5.02; all others
        /// get form 1165034 version 5.03.
        /// </summary>
        public static ICreateDocPlugin getCreateOpisPlugin(CourierDocument document, out string vers)
        {
            bool isOldFormVers = document.filename.ToUpper().StartsWith("ON_DOCNPNO");
            vers = isOldFormVers ? "5.02" : "5.03";
            CourierEngine engine = CourierEngine.Instance;
            ICreateDocPlugin createDocPlugin = isOldFormVers ? engine.PluginsManager.getCreateDocPlugin("UT229", "1184002", vers) :
                engine.PluginsManager.getCreateDocPlugin("UT229", "1165034", vers);
            return createDocPlugin;
        }

        /// <summary>
        /// Searches the local organisation's sent documents of type NALOGXML534 and code 1151001,
        /// with header fields joined in, for one matching INN, KPP, correction number, year and
        /// period. The parameter order here (period, year, correction) differs from the SQL
        /// parameter order.
        /// </summary>
        protected static CourierDocument findOriginalNDS(string innPayer, string kppPayer, string periodCode, string periodYear, string corrNum)
        {
            string sql = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND DT_TYPE='NALOGXML534' AND DT_CODE='1151001' AND DOC_STATE='SENT'";
            sql = GenericArmFolders.resolveVariables(sql);
            string required = "ИНННП,КПП,КоррНом,ГодОтч,ПериодОтч";
            sql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(sql, required.Split(','));
            string kpp_condition = "";
            // KPP joins the filter only for a 10-character INN or when a KPP is given. A
            // 12-character INN without a KPP matches on INN alone; @param3 is still passed but not
            // referenced.
            if ((innPayer.Length == 10) || (!string.IsNullOrEmpty(kppPayer)))
                kpp_condition = " AND [КПП]=@param3 ";
            sql = "SELECT * FROM(" + sql + ") TT WHERE [ИНННП]=@param2 " + kpp_condition + " AND [КоррНом]=@param4 AND [ГодОтч]=@param5 AND [ПериодОтч]=@param6 ORDER BY DOC_ID DESC";

            // Arguments map in order to @param1–@param6: organisation Id, INN, KPP, correction
            // number, year, period.
            List<CourierDocument> resultList = CourierDocument.select<CourierDocument>(sql, CourierEngine.Instance.LocalOrganization.Id, innPayer, kppPayer, corrNum, periodYear, periodCode);
            // No match shows a warning and returns null, which callers treat as not found.
            if (resultList.Count == 0) // не надено исходного документа
            {
                CourierGUI.Instance.showWarningMessage(String.Format("Не обнаружено ни одного исходного документа (НДС) по следующим параметрам:\r\nИНННП: {0}, КППНП: {1}, КоррНом: {2}, ГодОтч: {3}, ПериодОтч: {4}",
                    innPayer, kppPayer, corrNum, periodYear, periodCode), null);
                return null;
            }
            // Ordering by DOC_ID descending puts the newest document first, so resultList[0] is
            // the latest of several matches.
            if (resultList.Count > 1)
            {
                CourierGUI.Instance.showWarningMessage(String.Format("Найдено " + TextUtils.verboseDocNum(resultList.Count) + ", удовлетворяющих условиям:\r\nИНННП: {0}, КППНП: {1}, КоррНом: {2}, ГодОтч: {3}, ПериодОтч: {4}\r\nБудет выбран последний.",
                    innPayer, kppPayer, corrNum, periodYear, periodCode), null);
            }

            CourierDocument korReplyDoc = resultList[0];
            return korReplyDoc;
        }

        /// <summary>
        /// Reads INN and KPP from the request's own header, then scans its приложение attachments
        /// for a 1165050 file ending in .xml or .pdf. Without trebAttFileName, the first XML wins
        /// and stops the scan; otherwise the last PDF seen is kept. With a name given, only that
        /// file (case-insensitive) counts. For XML, the matching sent document's file name is
        /// returned; for PDF, the attachment's own name is returned.
        /// </summary>
        public static string findOrigNDSDoc(CourierDocument trebDoc, string trebAttFileName = "" )
        {            
            MNSXmlFileHeaderInfo info = new MNSXmlFileHeaderInfo("XDesc");
            // info is reused: INN and KPP are copied out here before parse1 on the XML attachment
            // refills it with period data.
            info.parse1(trebDoc.filename, trebDoc.getDocContent());
            string innPayer = info.INN;
            string kppPayer = info.KPP;

            List<CourierAttachment> attList = trebDoc.getAttachments("приложение");
            CourierAttachment trebIncAtt = null;
            //Ищем XML с текстом требования, либо PDF            
            foreach (CourierAttachment att in attList)
            {
                string attFilenameUp = att.FileName.ToUpper();
                bool isXML = attFilenameUp.EndsWith(".XML");
                if (att.FileName.StartsWith("1165050") && (isXML || attFilenameUp.EndsWith(".PDF")))
                {
                    if (!string.IsNullOrEmpty(trebAttFileName) && !att.FileName.Equals(trebAttFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }                    
                    trebIncAtt = att;
                    if (isXML && string.IsNullOrEmpty(trebAttFileName))
                    {
                        break; //широкая поддержка для PDF, а для XML - желательно точно это приложение
                    }
                }
            }
            if (trebIncAtt == null)
            {
                CourierEngine.Instance.getGUI().showWarningMessage("Не найден файл xml/pdf с требованием о пояснениях!", null);
                return null;
            }            
            // Only an XML attachment carries the period, year and correction number needed to
            // search for the original document.
            if (trebIncAtt.FileName.ToUpper().EndsWith(".XML"))
            {
                info.parse1(trebIncAtt.FileName, trebIncAtt.getFile());
                RennefenLogger.info(string.Format("Параметры связывания: ИНННП {0}, КППНП: {1}, НомКорр {2}, ГодОтч {3}, ПериодОтч {4}",
                    innPayer, kppPayer, info.CorrNum, info.PeriodYear, info.PeriodCode));
                CourierDocument korReplyDoc = findOriginalNDS(innPayer, kppPayer, info.PeriodCode, info.PeriodYear, info.CorrNum);
                if (korReplyDoc != null)
                {
                    RennefenLogger.info("Нашли исходный НДС: " + korReplyDoc.filename);
                }
                return korReplyDoc == null ? null : korReplyDoc.filename;
            }
            else
                return trebIncAtt == null ? null : trebIncAtt.FileName;
        }
    }
}
