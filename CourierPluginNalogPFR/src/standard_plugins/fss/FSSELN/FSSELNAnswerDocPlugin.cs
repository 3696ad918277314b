/*
 * Runs the actions for an answer to a sick-leave record: it limits which actions each state
 * allows, swaps in an edited file from disk, and submits the answer to the fund's server.
 * Submitting parses the stored SOAP content through the version-specific client and rejects a
 * reply without a valid signature. It then always stores a receipt document, and sets the states
 * of the answer and of the original record from the server's verdict and the user's choice. The
 * "Источник" mark written on import is what the edit plugin checks to refuse editing such
 * documents.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using MelveLin;
using CourierNETLib.DB;
using Courier.NET;
using MelveLin.GUI;
using Courier.NET.DB;
using System;
using TcKs.MSOffice.Excel;
using System.Text;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using CourierNETLib;
using CourierNETLib.VisualComponents;
using Courier.NET.GUI;
using System.IO;
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPluginAttribute()]
    public class FSSELNAnswerDocPlugin : FSSSOAPDocPlugin
    {
        /// <summary>
        /// Sets the document kind this plugin serves, turns editing on and format checking off;
        /// these follow base.init so they take precedence over any values it set.
        /// </summary>
        protected override void init()
        {
            base.init();
            docType = "ФСС";
            code = code = "ЭЛН_Ответ";
            isEditApplicable = true;
            isFormatCheckApplicable = false;
        }

        public override bool isActionEnabled(string actionName)
        {
            // Signing and signature checking are off for this kind; encrypting, importing an
            // edited file and sending are enabled only in the CHECKED state, and every other
            // action falls through to the base.
            if (actionName == "SIGN" || actionName == "CHECK_SIGNATURES")
                return false;
            else if (actionName == "CRYPT")
                return document.state == "CHECKED";
            else if (actionName == "IMPORT_EDITED")
                return document.state == "CHECKED";
            else if (actionName == "SEND_TO_SERVER")
                return document.state == "CHECKED";
            else
                return base.isActionEnabled(actionName);
        }

        public override bool isActionAdvertised(string actionName)
        {
            // Sending is offered to the user only while the document is CHECKED, matching the
            // enabling rule above.
            if (actionName == "SEND_TO_SERVER")
                return document.state == "CHECKED";
            else
                return base.isActionAdvertised(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            // CHECK_SIGNATURES is answered with a message saying the operation does not apply
            // here, and returns false without touching the document.
            if (actionName == "SEND_TO_SERVER")
                return performSendToServer();
            else if (actionName == "IMPORT_EDITED")
                return performImportEdited();
            else if (actionName == "CHECK_SIGNATURES")
            {
                ((GenericArmGUI)CourierGUI.Instance).showMessage("В силу особенностей формата (криптографические операции осуществляются на лету) это действие для данного типа документов неприменимо!");
                return false;
            }
            else
                return base.performAction(actionName, parameter, targets);
        }

        /// <summary>
        /// Replaces the stored body with a same-named file from a chosen folder, and marks the
        /// document as imported; returns false when the folder is cancelled or the file is absent.
        /// </summary>
        private bool performImportEdited()
        {
            string dir = "";

            object savedDir;
            // multiDocContext is shared across the documents handled in one run, so the folder
            // dialog appears only for the first document of a batch.
            if (!multiDocContext.TryGetValue("Dir", out savedDir))
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                fbd.Description = "Укажите каталог импорта";
                using (fbd)
                {
                    if (fbd.ShowDialog() != DialogResult.OK)
                    {
                        // On cancel a non-string placeholder is saved, so later documents in the
                        // batch read it back through "as string", get null and stop at the null
                        // check without prompting again.
                        multiDocContext["Dir"] = new object();
                        return false;
                    }
                    dir = fbd.SelectedPath;
                    multiDocContext["Dir"] = dir;
                }
            }
            else
            {
                dir = savedDir as string;
            }

            if (dir == null)
                return false;

            // The file is looked up under exactly the document's own filename, e.g. folder C:\in
            // plus a.xml gives C:\in\a.xml.
            string fn = Path.Combine(dir, document.filename);

            if (!File.Exists(fn))
            {
                ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Файл " + document.filename + " не обнаружен в каталоге " + dir + ", будет пропущен!");
                return false;
            }

            byte[] newBody = File.ReadAllBytes(fn);
            var filesStore = CourierEngine.Instance.Filestore;
            // Overwrites the stored body for this document id in place.
            filesStore.writeFile(document.Id, document.filename, newBody);

            //контент обновился!
            document.updateDocExtState("IMPORTED");
            // The IMPORTED attribute on the document node is what makes the edit plugin refuse to
            // open the document afterwards.
            XmlNode node = document.getDocumentXmlNode();
            XmlUtil.setAttrValue(node, "Источник", "IMPORTED");
            document.updateDocContentXML(node.OwnerDocument);

            return true;
        }

        /// <summary>
        /// Sends the answer and returns false only when the reply lacks valid signatures; a server
        /// rejection still stores a receipt and returns true.
        /// </summary>
        private bool performSendToServer()
        {
            XmlDocument doc = new XmlDocument();

            // The ELN version taken from the document version picks both the response format and
            // the client used to parse it.
            FSSELNResponse ear = new FSSELNResponse(FSSELNUtil.getElnVersion(document.version));
            ear.addSOAPNamespaces(doc);

            using (MemoryStream stream = new MemoryStream(document.getDocContent()))
                doc.Load(stream);

            FSSELNUtil util = FSSELNUtil.createFSSELNClient(document.sender, FSSELNUtil.getElnVersion(document.version));
            // DoverGUID is copied from the document header onto the client before parsing.
            util.DoverGUID = document.getHeader("DoverGUID");
            FSSELNReestrResponse reestrResponse = util.parseReestrFile((CourierDocument)document, doc);

            string lnNumber = document.getHeader("LN_CODE");

            var gui = CourierGUI.Instance;
            CourierAbonent local = engine.LocalOrganization;
            CourierAbonent gateway = local.getMailServer();

            // A reply without valid signatures stops here, before any receipt is created or any
            // state is changed.
            bool isSigned = checkSOAPSignatures(reestrResponse.signatures);
            
            if (!isSigned)
            {
                ((GenericArmGUI)gui).showErrorMessage("Ответ сервера СФР по ЭЛН " + lnNumber + " не содержит валидных ЭП.");
                return false;
            }

            // Acceptance needs Status "1" and an empty error list; Status "1" with one error still
            // counts as a failure.
            bool success = reestrResponse.Status == "1" && reestrResponse.errors.Count == 0;

            if (!success)
            {
                StringBuilder sb = new StringBuilder("На стороне СФР обнаружены следующие ошибки при отправке ЭЛН " + lnNumber + " (документ НЕ принят):\r\n" + reestrResponse.Message + "\r\n");
                foreach (string error in reestrResponse.errors)
                    sb.AppendLine(error);

                ((GenericArmGUI)CourierGUI.Instance).showErrorMessage(sb.ToString());
            }

            // A receipt is created on both outcomes, addressed from the mail gateway to the local
            // organization, named after the request id and already PROCESSED.
            CourierDocument archiveDoc = new CourierDocument();
            archiveDoc.init("ФСС", "ЭЛН_Квит", document.version, reestrResponse.Request_ID + ".xml",
                (success? "Квитанция (OK) " : "Квитанция (Error) ") + "на данные работодателя для ЭЛН №" + reestrResponse.LNNumber, gateway.Id, local.Id, "PROCESSED");

            archiveDoc.isIncoming = true;
            archiveDoc.extState = "UNREAD";
            archiveDoc.transferDate = DateTime.Now;

            XmlDocument archiveDocXmlNode = archiveDoc.generateXmlHeaders();
            XmlNode insNode = archiveDoc.getDocumentXmlNode(archiveDocXmlNode);
            archiveDoc.addXmlDocHeader(insNode, "LN_CODE", reestrResponse.LNNumber, true);
            // LN_STATE is read from the parsed reply document, while LN_CODE comes from the parsed
            // response object.
            archiveDoc.addXmlDocHeader(insNode, "LN_STATE", FSSELNResponseBase.getValue(doc, "LN_STATE"), true);

            archiveDoc.relatedDocId = document.Id;
            archiveDoc.relatedOriginalDocId = document.relatedOriginalDocId;

            // The reply root is copied under the receipt's document node before insert; the file
            // store write and signature insertion both use archiveDoc.Id and come after insert.
            XmlUtil.CopyNode(doc.DocumentElement, insNode);
            archiveDoc.insert();
            archiveDoc.updateDocContentXML(archiveDocXmlNode);
            
            CourierEngine.Instance.Filestore.writeFile(archiveDoc.Id, archiveDoc.filename, Encoding.UTF8.GetBytes(reestrResponse.xmlDoc.OuterXml));

            reestrResponse.insertSignatures(archiveDoc);

            if (success)
            {
                // On acceptance the answer becomes SENT/ACCEPTED, and the original record gets the
                // ANSWER state that disables CREATE_ANSWER on it; relatedOriginalDocId must hold a
                // value, or .Value throws.
                document.updateDocState("SENT", "ACCEPTED");
                document.transferDate = document.confirmDate = DateTime.Now;
                document.update();

                CourierDocument origDoc = new CourierDocument();
                origDoc.getById(document.relatedOriginalDocId.Value);

                document.addDocHistoryItem("INFO", "MAIL", "Файл успешно отправлен на сервер СФР", archiveDoc.Id);
                origDoc.updateDocExtState("ANSWER");
                origDoc.addDocHistoryItem("INFO", "MAIL", "Созданный ответ успешно отправлен на сервер СФР", document.Id);
            }
            else
            {
                // On rejection the user either returns the answer to DRAFT for re-editing, or
                // closes it as SENT/REJECTED with a history entry linking the receipt.
                bool leaveDraft = ((GenericArmGUI)gui).showWarningDlgYesNo("Вы можете либо исправить ошибки и повторно попытаться отправить документ после редактирования, " + 
                    "либо запросить заново ЭЛН " + lnNumber + " с сервера и заполнить с нуля (второе может быть нужно в редких случаях).\r\n" + "Оставить документ в черновиках для повторной правки?");

                if (leaveDraft)
                {
                    document.updateDocState("DRAFT", "");
                }
                else
                {
                    document.updateDocState("SENT", "REJECTED");
                    document.transferDate = DateTime.Now;
                    document.update();

                    document.addDocHistoryItem("WARN", "MAIL", "СФР вернул ошибку", archiveDoc.Id);
                }
            }

            ((GenericArmGUI)CourierGUI.Instance).selectFolder("INCOMING");

            return true;
        }
    }
}
