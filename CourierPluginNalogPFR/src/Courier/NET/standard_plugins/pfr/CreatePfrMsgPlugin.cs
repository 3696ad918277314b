/*
 * Builds an outgoing informal message document for a pension fund section. createDoc limits
 * recipients to the local organization's section code and lets autoSetSubject prefill the form
 * when replying. It then shows the form, inserts the document, and stores its XML section, a
 * Windows-1251 text body and any attachments. IsRetroConvAccepted must be set before createDoc for
 * a retroconversion reply; for a reply, autoSetSubject turns it into isRetroConversion, which
 * skips the dialog and may copy the original's attachments. attNames is recreated on each
 * createDoc and shared by both attachment methods, so each file name is attached once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using Courier.NET.DB;
using System.IO;
using System.Drawing;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.GUI;


namespace Courier.NET.standard_plugins.pfr
{
	[CourierDocPluginAttribute()]
	public class CreatePfrMsgPlugin : DefaultCreateDocPlugin
	{
		/// <summary>
		/// Keys are file names already attached to the current document; a second Add of the same
		/// name throws, and both attachment methods catch that to skip the file.
		/// </summary>
		private Dictionary<string, string> attNames = null;
        /// <summary>
        /// Null means an ordinary message; true or false means the message accepts or rejects a
        /// retroconversion.
        /// </summary>
        public bool? IsRetroConvAccepted = null;
        protected bool isRetroConversion = false;

		public override int? createDoc(String doctype, String code, string version, CourierDocument docToClone)
		{
			attNames = new Dictionary<string, string>();
			using (EditPfrMsgForm cdf = createEditForm())
			{
			    cdf.MsgTextBox.ReadOnly = false;
			    cdf.MsgTextBox.BackColor = Color.White;

			    // Limits recipients to abonents of type ПФР whose code equals the local
			    // organization's КодУчасткаПФР property; single quotes are stripped because the
			    // value is pasted into the condition text.
			    targetAbonentFilterExtraCondition = "(ABN_CODE='" + 
                    this.engine.LocalOrganization.getExtProperty("КодУчасткаПФР").Replace("'", "") +
					"' AND ABN_TYPE='ПФР') ";

                List<CourierAbonent> recipients = fillRecipientsList(cdf.RcptBox);

			    if (recipients.Count == 0)
			    {
                    CourierGUI.Instance.showErrorMessage("Не найдено абонентов для такого типа сообщений!");
			        return null;
			    }

                // A false result means the user tried to answer a retroconversion without the
                // accept or reject commands, so nothing is created.
                if (!autoSetSubject(cdf))
                    return null;

                document = new CourierDocument((engine).getDBConnection(), this.engine);
				// The local organization is passed for both parties here; the real receiver is set
				// after the dialog from the selected recipient index.
				document.init(docType, code, version, "Письмо.txt", "",
					this.engine.LocalOrganization.Id, this.engine.LocalOrganization.Id, "CHECKED");

                selectGroupForPrimaryDocument(false, false);
				// For a retroconversion reply the form is never shown, and the values
				// autoSetSubject put into it are used as they are.
				if (!isRetroConversion)
					if (cdf.ShowDialog() != DialogResult.OK)
					    return null;

				document.description = cdf.SubjectBox.Text;
				document.receiverAbnId = recipients[cdf.RcptBox.SelectedIndex].Id;

				if (originalDocument != null)
				{
					document.relatedDocId = originalDocument.Id;
					document.relatedOriginalDocId = originalDocument.relatedOriginalDocId;
				}

				// The flag is set before insert so it is saved with the row; an accepted
				// retroconversion counts because the original's attachments are copied below.
				if (cdf.getAttachments().Count > 0 || (isRetroConversion && (this.IsRetroConvAccepted ?? false)))
					document.hasAttachments = true;

				// Insert has to come first, since the XML content, file store write and
				// attachments all use document.Id.
				document.insert();

                // Создадим XML-документ
			    XmlDocument MsgContentXMLDoc = generateXmlHeaders(cdf);
				document.insertDocContentXML(MsgContentXMLDoc);

			    byte[] buffer = Encoding.GetEncoding(1251).GetBytes(generateMessageBody(cdf.SubjectBox.Text,cdf.categoryComboBox.Text, cdf.MsgTextBox.Text));
                engine.getFileStore().writeFile(document.Id, document.filename, buffer);

			    // Retroconversion attachments go in before the user's files, so on a name clash in
			    // attNames the original's file is kept.
			    if (isRetroConversion && (this.IsRetroConvAccepted ?? false))
			        this.addRetroAttachments();

			    addAttachments(cdf);
                CourierGUI.Instance.MainFoldersTree.refreshHotCount(new String[] { "DRAFT", "DRAFT_ALL" });
			    document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

			    return document.Id;
			}
		}

        protected virtual EditPfrMsgForm createEditForm()
	    {
	        EditPfrMsgForm cdf = new EditPfrMsgForm();
	        cdf.Text = "Создание неформализованного сообщения";
	        return cdf;
	    }

	    /// <summary>
	    /// Acts only when replying. The subject is locked to "RE: " plus the original's
	    /// description. The category comes from the original's категорияПисьма header, or is forced
	    /// to Ретроконверсия when IsRetroConvAccepted is set. Example: if the original's category
	    /// is Ретроконверсия and IsRetroConvAccepted is null, a warning is shown and false is
	    /// returned. If it is true, the text is fixed and attachments are disabled. If it is false,
	    /// the text box is disabled and attachments stay allowed.
	    /// </summary>
	    protected virtual bool autoSetSubject(EditPfrMsgForm cdf)
	    {
	        if (originalDocument != null)
			{
				cdf.SubjectBox.Enabled = false;
				cdf.SubjectBox.Text = "RE: " + originalDocument.description;

				string cp = originalDocument.getXmlDocHeader(originalDocument.getDocumentXmlNode(), "категорияПисьма");

                string ctype = cp;
                if (IsRetroConvAccepted != null)
                    ctype = "Ретроконверсия";

				if (!String.IsNullOrEmpty(ctype))
				{
					cdf.categoryComboBox.SelectedItem = ctype;
					cdf.categoryComboBox.Enabled = false;
				}

				if (ctype == "Ретроконверсия" && IsRetroConvAccepted == null)
				{
					CourierGUI.Instance.showWarningMessage("Чтобы ответить на Ретроконверсию, используйте пункты \"Подтвердить ретроконверсию\" и \"Отвергнуть ретроконверсию\".");
					return false;
				}

				isRetroConversion = (IsRetroConvAccepted != null);

				if (isRetroConversion)
				{
					if ((bool)IsRetroConvAccepted)
					{
						cdf.MsgTextBox.Text = "Ретроконверсия подтверждена";
						cdf.addAttachmentBtn.Enabled = false;
						cdf.SubjectBox.Enabled = true;
					}
					else
					{
						cdf.MsgTextBox.Text = "Ретроконверсия отвергнута";
						cdf.MsgTextBox.Enabled = false;
						cdf.addAttachmentBtn.Enabled = true;
					}
				}

			}
	        return true;
	    }

        /// <summary>
        /// The letter number is the current time formatted yyMMddHHmmss, so two messages created in
        /// the same second get the same number.
        /// </summary>
        public static string generateMessageBody(string subject, string category, string text)
        {
            string docTextBody = "Дата письма: " + DateTime.Now.ToString("dd.MM.yyyy") +
                    "\r\nНомер письма: " + DateTime.Now.ToString("yyMMddHHmmss") +
                    "\r\nТема письма: " + subject +
                    "\r\nКатегория: " + category +
                    "\r\n\r\n"+text;
                return docTextBody;
        }
	    /// <summary>
	    /// When replying to a document with a known sender, only that sender is offered as
	    /// recipient.
	    /// </summary>
	    public override List<CourierAbonent> getAvailableRecipients()
	    {
	        if (originalDocument == null || originalDocument.senderAbnId == 0)
				return base.getAvailableRecipients();

            return CourierAbonent.getAll<CourierAbonent>("ABN_ID=@param1", "ABN_ID",
                new object[] { originalDocument.senderAbnId });
	    }

		/// <summary>
		/// Copies only письмоПриложение attachments from the original, reading each from the file
		/// store and keeping its GUID. Each signature is repointed to the new document.
		/// </summary>
		private void addRetroAttachments()
		{
			if (originalDocument == null)
				return;

			List<CourierAttachment> atts= originalDocument.getAttachments();

			foreach (CourierAttachment att in atts)
			{
				if (!att.attDocType.Equals("письмоПриложение")) continue;

				string filename = att.FileName;
				try
				{
					attNames.Add(filename, filename);
				}
				catch
				{
					engine.getGUI().showWarningDlg("Вложение с именем " + filename + " уже существует - второе/последующее будет пропущено!");
					continue;
				}
				// The name is already in attNames, so a user file with the same name is rejected
				// later too.
				if (filename.Contains("Письмо.txt"))
				{
					continue;
				}
				byte[] buffer = engine.Filestore.readFile(originalDocument.Id, filename, true);

				int cid = document.attachFile(filename, buffer, att.attDocType, att.GUID, true);
                foreach (CourierSignature sign in att.getSignatures())
                {
                    sign.RelatedDocId = document.Id;
                    sign.update();
                }
			}
		}

		/// <summary>
		/// Only the file name part of each path is kept, so two files with the same name from
		/// different folders collide and the second is skipped with a warning.
		/// </summary>
		protected virtual void addAttachments(EditPfrMsgForm cdf)
		{
			foreach (string curFile in cdf.getAttachments())
			{
				string filename = Path.GetFileName(curFile);
				try
				{
					attNames.Add(filename, filename);
				}
				catch
				{
					engine.getGUI().showWarningDlg("Вложение с именем " + filename + " уже существует - второе/последующее будет пропущено!");
					continue;
				}

				byte[] buffer = File.ReadAllBytes(curFile);

                document.attachFile(filename, buffer, "письмоПриложение", TextUtils.getGUIDNoDashes(), true);
			}
		}

		/// <summary>
		/// Adds the message text, subject, the document GUID as letter id and the category as a
		/// header element. A reply also gets the original's GUID.
		/// </summary>
		protected virtual XmlDocument generateXmlHeaders(EditPfrMsgForm cdf)
		{
			XmlDocument doc = document.generateXmlHeaders();
			XmlNode docNode = document.getDocumentXmlNode(doc);
			MelveLin.util.XmlUtil.setAttrValue(docNode, "Источник", "CREATED");
            XmlElement docSubNode = MelveLin.util.XmlUtil.AppendNode(docNode, "Содержимое", cdf.MsgTextBox.Text.Trim());
            docSubNode = doc.CreateElement("тема");
            docSubNode.InnerText = cdf.SubjectBox.Text.Trim();
            docNode.AppendChild(docSubNode);
			docSubNode = doc.CreateElement("идентификаторПисьма");
			docSubNode.InnerText = document.GUID;
			docNode.AppendChild(docSubNode);

			docSubNode = doc.CreateElement("категорияПисьма");
            // Expects a category to be selected in the form.
            docSubNode.InnerText = cdf.categoryComboBox.SelectedItem.ToString();
			MelveLin.util.XmlUtil.setAttrValue(docSubNode, "header", "true");
            docNode.AppendChild(docSubNode);

			if (originalDocument != null)
			{
				docSubNode = doc.CreateElement("ответНаПисьмо");
				docSubNode.InnerText = originalDocument.GUID;
				docNode.AppendChild(docSubNode);
			}

            addExchangeIdAttribute(document, doc);

			return doc;
		}

		protected override void init()
		{
			// createDoc passes this field, not its doctype argument, to document.init.
			docType = "Письмо";
			AvailableRecipientType = "";
		}

        public override bool isAvailableForAbonent(CourierAbonent abn)
		{
			// The plugin is offered only for abonents of type Страхователь.
			return abn.type.Equals("Страхователь");
		}
		
	}
}
