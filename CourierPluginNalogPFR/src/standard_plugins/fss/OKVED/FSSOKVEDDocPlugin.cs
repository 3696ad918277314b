/*
 * Drives the lifecycle of a sent ОКВЭД_Заяв request. Sending posts the stored content through the
 * FSS OKVED client, checks the signatures on the reply, and marks the document SENT with an
 * initial external state. Polling asks the service for the result, checks the signatures, maps the
 * returned status to an external state and, on a final state, creates a linked incoming
 * "ОКВЭД_Квит" receipt holding the raw response. Which actions are enabled follows from the state
 * values these two steps write.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED.util;
using System;
using System.Linq;
using System.Text;
using System.Xml;
using MelveLin.GUI;
using System.IO;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    [CourierDocPlugin]
    public class FSSOKVEDDocPlugin : FSSSOAPDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ОКВЭД_Заяв";
            this.isEditApplicable = false;
            this.isFormatCheckApplicable = true;
        }

        /// <summary>
        /// An empty state counts as pending, like REGISTERED (the service's answer to the sending),
        /// CONFIRMED and DELIVERED, the states the exchange polls. Any other state stops status polling.
        /// </summary>
        public bool isExtStatePending()
        {
            return document.extState == "" || document.extState == "REGISTERED" || document.extState == "CONFIRMED" || document.extState == "DELIVERED";
        }

        /// <summary>
        /// Signing is disabled outright. Sending needs CHECKED. Polling needs SENT plus a pending
        /// external state. Other actions fall through to the base plugin.
        /// </summary>
        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "SIGN" || actionName == "CHECK_SIGNATURES") return false;
            if (actionName == "SEND_TO_SERVER") return document.state == "CHECKED";
            if (actionName == "QUERY_PROCESS_RESULT") return document.state == "SENT" && isExtStatePending();
            // CRYPT also checks the code, since it is read from the document rather than from this
            // plugin.
            if (actionName == "CRYPT") return document.Code == "ОКВЭД_Заяв" && document.state == "CHECKED";
            return base.isActionEnabled(actionName);
        }

        public override bool isActionAdvertised(string actionName)
        {
            return base.isActionAdvertised(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "SEND_TO_SERVER") return performSendToServer();
            if (actionName == "QUERY_PROCESS_RESULT") return performQueryProcessResult();
            if (actionName == "CHECK_SIGNATURES")
            {
                // Signature checks are refused with a message, matching the CHECK_SIGNATURES gate
                // in isActionEnabled.
                CourierGUI.Instance.showMessage("В силу особенностей формата (криптографические операции осуществляются на лету) это действие для данного типа документов неприменимо!");
                return false;
            }

            return base.performAction(actionName, parameter, targets);
        }

        /// <summary>
        /// Prefers the first processing result's message over the top-level response message. Any
        /// exception while reading the nested data is ignored and the top-level message is kept;
        /// null becomes "".
        /// </summary>
        private static string getErrorMsg(OKVEDProcessResultResponse resp)
        {
            string message = resp.Message;
            try
            {
                if (resp.respData?.processingResult?.results?.Count() > 0)
                {
                    message = resp.respData.processingResult.results[0].message;
                }
            }
            catch { }
            if (message == null) message = "";
            return message;
        }

        /// <summary>
        /// Maps the service status to an external state. PROCESSING_ERROR becomes ERROR, REGISTERED
        /// becomes CONFIRMED, and READY_TO_PROCESS and PROCESSING become DELIVERED. PROCESSED takes
        /// the last claimStatusInfo entry: a final CONFIRMED gives EOD_OK with success, REJECTED
        /// gives EOD_ERROR, CANCELED gives CANCELLED, and SEND or REGISTERED give DELIVERED.
        /// Unmatched cases return "", which isExtStatePending still treats as pending.
        /// </summary>
        private static string getProcessingExtState(OKVEDProcessResultResponse resp, out bool isFinalState, out bool isFinalSuccess, out string message)
        {
            FSSOkved.requestHistoryResponse respInfo = resp.respData;
            FSSOkved.enumRequestStatus status = respInfo.requestStatus;
            string res = "";
            isFinalState = false;
            isFinalSuccess = false;
            message = getErrorMsg(resp);
            switch (status)
            {
                case FSSOkved.enumRequestStatus.PROCESSING_ERROR:
                    res = "ERROR";
                    isFinalState = true;
                    break;
                case FSSOkved.enumRequestStatus.REGISTERED:
                    res = "CONFIRMED";
                    break;
                case FSSOkved.enumRequestStatus.READY_TO_PROCESS:
                    res = "DELIVERED";
                    break;
                case FSSOkved.enumRequestStatus.PROCESSING:
                    res = "DELIVERED";
                    break;
                case FSSOkved.enumRequestStatus.PROCESSED:
                    // An empty claimStatusInfo leaves the result as "" and the message unchanged.
                    int n = respInfo.processingResult.claimStatusInfo.Count();
                    if (n > 0)
                    {
                        // Only the latest entry counts; earlier entries are ignored.
                        FSSOkved.requestState st = respInfo.processingResult.claimStatusInfo[n - 1];
                        FSSOkved.enumOKVEDStatus subStatus = st.status;
                        switch (subStatus)
                        {
                            case FSSOkved.enumOKVEDStatus.CANCELED:
                                isFinalState = true;
                                res = "CANCELLED";
                                break;
                            case FSSOkved.enumOKVEDStatus.CONFIRMED:
                                res = "EOD_OK";
                                isFinalState = true;
                                isFinalSuccess = true;
                                break;
                            case FSSOkved.enumOKVEDStatus.REJECTED:
                                res = "EOD_ERROR";
                                isFinalState = true;
                                break;
                            case FSSOkved.enumOKVEDStatus.SEND:
                                res = "DELIVERED";
                                break;
                            case FSSOkved.enumOKVEDStatus.REGISTERED:
                                res = "DELIVERED";
                                break;
                        }
                        // For example, message "Отказ" with reason "нет данных" becomes "Отказ;
                        // нет данных".
                        if (!string.IsNullOrEmpty(st.reason)) message += "; " + st.reason;
                    }

                    break;
            }
            RennefenLogger.infoDevMode("На основании пришедшего документа, считаем доп.статус исходного документа " + res);

            return res;
        }

        /// <summary>
        /// Polls once. It returns false only when the response signatures fail, and then nothing is
        /// changed. ExtraData is reset first so it carries a status text only when the state
        /// actually changed.
        /// </summary>
        private bool performQueryProcessResult()
        {
            var clnt = FSSOKVEDUtil.createFSSOKVEDClient(document.sender);
            var resp = clnt.getResultById(document);
            this.ExtraData = "";
            var g = CourierGUI.Instance;
            var owner = engine.LocalOrganization;
            var sender = owner.getMailServer();
            var res = checkSOAPSignatures(resp.signatures);
            if (!res)
            {
                g.showErrorMessage("Ответ сервера СФР не содержит валидных ЭП.");
                return false;
            }
            bool isFinalState, isFinalSuccess;
            string message;
            string newExtState = getProcessingExtState(resp, out isFinalState, out isFinalSuccess, out message);
            // The state update, the history entry and confirmDate are skipped when the mapped
            // state equals the stored one.
            if (document.extState != newExtState)
            {
                document.updateDocExtState(newExtState);
                var verboseState = VerboseExtDocStatePlugin.verboseExtState(document);
                this.ExtraData = "Статус документа " + document.filename + " изменен на " + verboseState;
                // Final states get their own ERROR or INFO entry below instead of this one.
                if (!isFinalState)
                    document.addDocHistoryItem("INFO", "[PROCESS]", string.Format("Статус документа  изменен на {0}", verboseState));
                // Intermediate states stamp confirmDate with the local time of this poll.
                if (newExtState == "DELIVERED" || newExtState == "REGISTERED" || newExtState == "CONFIRMED")
                {
                    document.confirmDate = DateTime.Now;
                    document.update();
                }
            }

            // Final states are not in isExtStatePending's list, so after this the query action is
            // disabled and the receipt is not repeated by that action.
            if (isFinalState)
            {
                document.addDocHistoryItem(isFinalSuccess ? "INFO" : "ERROR", "MAIL", "Документ " + (isFinalSuccess ? "ПРИНЯТ" : "ОТКЛОНЕН по причине: " + (message ?? "[Не указано]")));
                var receipt = new CourierDocument();
                // The receipt runs from the mail server to the owner, is already PROCESSED, and is
                // named after the service's requestId.
                receipt.init("ФСС", "ОКВЭД_Квит", "", resp.respData.requestId + ".xml", (isFinalSuccess ? "Квитанция (OK)" : "Квитанция (ОШИБКА)") + " на запрос подтверждения ОВЭД", sender.Id, owner.Id, "PROCESSED");
                receipt.isIncoming = true;
                receipt.extState = "UNREAD";
                receipt.transferDate = DateTime.Now;
                var headers = receipt.generateXmlHeaders();
                var xe = receipt.getDocumentXmlNode(headers);
                // Links the receipt to this request and carries over the request's own
                // original-document link.
                receipt.relatedDocId = document.Id;
                receipt.relatedOriginalDocId = document.relatedOriginalDocId;
                // The whole response XML is copied into the receipt's content node and, below,
                // also stored as its file in UTF-8.
                XmlUtil.CopyNode(resp.xmlDoc.DocumentElement, xe);
                receipt.insert();
                receipt.updateDocContentXML(headers);
                CourierEngine.Instance.Filestore.writeFile(receipt.Id, receipt.filename, Encoding.UTF8.GetBytes(resp.xmlDoc.OuterXml));
                resp.insertSignatures(receipt);

            }

            return true; 
        }

        /// <summary>
        /// Sets the state right after sending: REGISTERED stays REGISTERED, READY_TO_PROCESS or
        /// PROCESSING become DELIVERED, and anything else becomes "", so polling is still enabled
        /// afterwards.
        /// </summary>
        private static string getInitialExtState(string status)
        {
            if (status == "REGISTERED") return status;
            if (status == "READY_TO_PROCESS" || status == "PROCESSING") return "DELIVERED";
            return "";
        }

        /// <summary>
        /// On a signature failure it returns before any update, so the document stays CHECKED and
        /// can be sent again.
        /// </summary>
        private bool performSendToServer()
        {
            var messageFromServer = new XmlDocument();
            var req = new FSSOKVEDRequest();
            // The namespaces are registered on the XmlDocument before the stored content is loaded
            // into it.
            req.addSOAPNamespaces(messageFromServer);
            using (var ms = new MemoryStream(document.getDocContent()))
            {
                messageFromServer.Load(ms);
            }
            var clnt = FSSOKVEDUtil.createFSSOKVEDClient(document.sender);
            // Passes the DoverGUID header set at creation, if any, to the client.
            clnt.DoverGUID = document.getHeader("DoverGUID");
            var resp = clnt.sendRequest(document, messageFromServer);
            var g = CourierGUI.Instance;
            var res = checkSOAPSignatures(resp.signatures);
            if (!res)
            {
                g.showErrorMessage("Ответ сервера СФР не содержит валидных ЭП.");
                return false;
            }
            document.transferDate = DateTime.Now;
            document.update();
            // Stores the service's transportId as a header.
            document.setHeader("transportId", resp.SoapResponse.transportId);
            // For example, a requestStatus of PROCESSING stores SENT with external state
            // DELIVERED.
            document.updateDocState("SENT", getInitialExtState(resp.SoapResponse.requestStatus.ToString()));
            CourierGUI.Instance.selectFolder("INCOMING");
            return true;
        }
    }
}
