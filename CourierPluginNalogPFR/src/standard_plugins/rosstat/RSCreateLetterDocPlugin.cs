/*
 * Creates informal letters from a respondent to a Rosstat territorial body and decides who they
 * may be sent to. createDoc shows the message dialog and inserts the document row. It then writes
 * the XML headers, the body file and the attachments, which all depend on the inserted document's
 * Id. getAvailableRecipients offers every contragent without CEMP for a primary letter, and only
 * the original sender's TOGS for a reply. The rcpts and attNames fields carry state from createDoc
 * into generateXmlHeaders and addAttachments.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    
    [CourierDocPlugin]
    public class RSCreateLetterDocPlugin:DefaultCreateDocPlugin {

        /// <summary>
        /// Attachment file names already added during the current createDoc call. It is recreated
        /// on each call and is used only to detect duplicate names.
        /// </summary>
        private Dictionary<string, string> attNames = null;
		/// <summary>
		/// Recipients shown in the dialog's recipient box. Entries are looked up by
		/// RcptBox.SelectedIndex, so their order must match the box.
		/// </summary>
		private List<CourierAbonent> rcpts = null;

        public override Nullable<int> createDoc(string doctype, String code, String version, CourierDocument docToClone) {

            this.checkRecipientEmailDomain = false;
            this.attNames = new Dictionary<string, string>();
            
            using (EditPfrMsgForm cdf = new EditPfrMsgForm()) {
                cdf.Text = "Создание неформализованного сообщения";
                cdf.MsgTextBox.ReadOnly = false;
                cdf.MsgTextBox.BackColor = System.Drawing.Color.White;
                cdf.categoryComboBox.Enabled = false;
                cdf.FaqLink = "cr_letter_stat.htm";
                // The Rosstat abonent-type filter is set before the recipient list is filled.
                this.targetAbonentFilterExtraCondition = "ABN_TYPE='Росстат'";
				this.rcpts = fillRecipientsList(cdf.RcptBox);
                // With no recipients the method returns null before any document is created.
                if (rcpts.Count == 0) {
                    GenericArmGUI.getInstance().showErrorMessage("Не найдено абонентов для такого типа сообщений!");
                    return null;
                }
                // For a reply the subject is locked and prefixed. For example, an original
                // described as "Отчет" gives the subject "RE: Отчет".
                if (this.originalDocument != null) {
                    cdf.SubjectBox.Enabled = false;
                    cdf.SubjectBox.Text = "RE: " + this.originalDocument.description;
                }
                this.document = new CourierDocument(engine.getDBConnection(), this.engine);
                string newGUID = TextUtils.getGUIDNoDashes();
                document.GUID = newGUID;
				// The document starts with file name GUID + ".txt", the local organization as both
				// sender and receiver, and state "CHECKED". The receiver and the description are
				// replaced after the dialog closes.
				document.init(this.docType, this.code,
										this.version,
										newGUID + ".txt",
										cdf.SubjectBox.Text,
										engine.LocalOrganization.Id,
										engine.LocalOrganization.Id,
										"CHECKED");
                base.selectGroupForPrimaryDocument(false, false);
                // Cancelling returns null before insert, so nothing is saved.
                if (cdf.ShowDialog() != DialogResult.OK) return null;
				CourierAbonent rcpt = rcpts[cdf.RcptBox.SelectedIndex];
				CourierAbonentRespondent respondent = engine.LocalOrganization as CourierAbonentRespondent;
				bool oldTOGSConverted;
				// The chosen recipient is mapped through fixCEMPContragent. If no TOGS is found,
				// an exception is thrown before the row is inserted.
				CourierAbonent TOGSByCode = CourierAbonentRespondent.fixCEMPContragent(rcpt, out oldTOGSConverted);
				if(TOGSByCode == null) throw new RegularExceptionWithMessage("Не удалось обнаружить ТОГС-получатель в БД!", "WARN");
				this.document.receiverAbnId = TOGSByCode.Id;
                this.document.description = cdf.SubjectBox.Text;
                if (cdf.getAttachments().Count > 0) document.hasAttachments = true;
                // In a reply, relatedOriginalDocId is copied from the original's own value and
                // relatedDocId points at the original. A chain of replies therefore keeps the same
                // root document.
                if (this.originalDocument != null) {
                    this.document.relatedOriginalDocId = this.originalDocument.relatedOriginalDocId;
                    this.document.relatedDocId = this.originalDocument.Id;
                }
				// The insert must come first because the header, file and attachment writes below
				// all use document.Id.
				this.document.insert();
                generateXmlHeaders(cdf);
                // The body file is stored in Windows-1251 exactly as typed; only the copy in the
                // XML headers is trimmed.
                byte[] cont = Encoding.GetEncoding(1251).GetBytes(cdf.MsgTextBox.Text);
                engine.getFileStore().writeFile(document.Id, document.filename, cont);
                addAttachments(cdf);
				((GenericArmGUI)this.engine.getGUI()).MainFoldersTree.refreshHotCount(new string[] { "DRAFT", "DRAFT_ALL" });
                this.document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
                return document.Id;
            }
        }

		public override List<CourierAbonent> getAvailableRecipients() {
			CourierAbonentRespondent respondent = engine.LocalOrganization as CourierAbonentRespondent;
			// A primary letter, or a reply whose sender id is 0, gets every contragent without
			// CEMP.
			if ((originalDocument == null) || (originalDocument.senderAbnId == 0)) {
				return respondent.getAvailableContragentsNoCEMP();
			} else {
				List<CourierAbonent> initialRcpt = CourierAbonent.getAll<CourierAbonent>("ABN_ID=@param1", "ABN_ID", originalDocument.senderAbnId);
				// Only a sender with a two-character code is replaced by a concrete TOGS. The code
				// comes from the original's "ТОГС" header, or else from the respondent's own TOGS
				// code when it starts with the sender code. For example, sender "77" and
				// respondent TOGS "77001" give "77001".
				if (initialRcpt.Count > 0 && initialRcpt[0].code.Length == 2) {
					CourierAbonent TOGSToSend = initialRcpt[0];
					string TOGSCode = originalDocument.getXmlDocHeader(originalDocument.getDocumentXmlNode(), "ТОГС");
					if (string.IsNullOrEmpty(TOGSCode)) {
						if (respondent.GetTOGSCode().StartsWith(TOGSToSend.code)) TOGSCode = respondent.GetTOGSCode(); //дефолтный кейс, когда пакет приходит от ТОГСа в респондентский ящик
						else throw new RegularExceptionWithMessage("Не удается установить код подразделения ТОГС для отправки ответа. Сформируйте письмо как первичное с указанием нужного ТОГС!", "WARN"); //такого тоже быть не должно
					}
					// The TOGS lookup requires the abonent to be neither deleted nor blocked. A
					// null result throws.
					TOGSToSend = CourierAbonent.get < CourierAbonent>("ABN_CODE=@param1 AND ABN_DELETED=0 AND ABN_BLOCKED=0", TOGSCode);
					if (TOGSToSend == null) throw new RegularExceptionWithMessage("Не удалось обнаружить активный ТОГС с кодом " + TOGSCode + " - возможно, он расформирован. Попробуйте создать письмо как первичное с указанием нужного ТОГС!", "WARN");
					initialRcpt.Clear();
					initialRcpt.Add(TOGSToSend);
				}
				// Otherwise the sender row is returned as found, which may be an empty list.
				return initialRcpt;
			} 
		}

        /// <summary>
        /// Duplicates are detected by file name only: the first file keeps the name, and later
        /// files with the same name trigger a warning and are skipped. Dictionary.Add throws on a
        /// repeated key, which is how a repeat is detected. Each file is read into memory whole.
        /// </summary>
        private void addAttachments(EditPfrMsgForm cdf) {
            foreach (String attFullName in cdf.getAttachments()) {
                string attName = Path.GetFileName(attFullName);
                try {
                    this.attNames.Add(attName, attName);
                } catch {
                    ((GenericArmGUI)engine.getGUI()).showWarningDlg("Вложение с именем " + attName + " уже существует - второе/последующее будет пропущено!", null);
                    continue;
                }
                byte[] cont = File.ReadAllBytes(attFullName);
                this.document.attachFile(attName, cont, "приложениеПисьма", TextUtils.getGUIDNoDashes(), true);
            }
        }

        /// <summary>
        /// Adds Источник="CREATED", the trimmed body as Содержимое, the trimmed subject, and the
        /// document GUID as идентификаторПисьма, then saves the header XML into the document.
        /// </summary>
        protected void generateXmlHeaders(EditPfrMsgForm cdf) {
            XmlDocument doc = document.generateXmlHeaders();
			XmlNode docNode = document.getDocumentXmlNode(doc);
			XmlUtil.setAttrValue(docNode, "Источник", "CREATED");
			XmlNode msg = doc.CreateElement("Содержимое");
            msg.AppendChild(doc.CreateTextNode(cdf.MsgTextBox.Text.Trim()));
            docNode.AppendChild(msg);
            msg = doc.CreateElement("тема");
            msg.InnerText = cdf.SubjectBox.Text.Trim();
            docNode.AppendChild(msg);
            msg = doc.CreateElement("идентификаторПисьма");
            msg.InnerText = this.document.GUID;
            docNode.AppendChild(msg);
			// The ТОГС attribute uses the code of the recipient picked in the box, not the code of
			// the TOGS returned by fixCEMPContragent.
			XmlUtil.setAttrValue(docNode, "ТОГС", rcpts[cdf.RcptBox.SelectedIndex].code);
			document.insertDocContentXML(doc);
        }

        /// <summary>
        /// Offered only to abonents whose type is exactly "Респондент"; string.Equals is
        /// case-sensitive.
        /// </summary>
        public override bool isAvailableForAbonent(CourierAbonent abn) {
            return abn.type.Equals("Респондент");
        }
        
		protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "письмоРеспондент";
            code = "письмо";
        }
    }
}
