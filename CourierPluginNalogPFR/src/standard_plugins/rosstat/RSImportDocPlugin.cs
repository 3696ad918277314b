/*
 * Imports a Rosstat statistics file as an outgoing document. import checks availability, lists the
 * recipients, lets the subclass parse and check the file, and previews it in a dialog; it then
 * creates the database record, its XML content, history entries and the stored copy of the file.
 * Subclasses hook in through parseInputFile, checkFormat, generateDescription, generateXmlContent
 * and chooseDefaultRecipient, which import calls in that order. Fields filled during parsing, such
 * as content, are therefore ready for the later hooks. Recipients are the local respondent's
 * contragents, and the default one is matched by TOGS code.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;
using System.Windows.Forms;
using System.IO;
using Courier.NET.engine;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.transport;
using System.Drawing;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
	public class RSImportDocPlugin:DefaultImportDocPlugin {

		protected String senderRSCode = "";
		protected Dictionary<string,string> attTypes = new Dictionary<string,string>();
		protected Dictionary<string,string> attGUIDs = new Dictionary<string,string>();
		protected string description;
		/// <summary>
		/// Returns false when the availability check throws ImportCancelException, when the dialog
		/// is not confirmed, or when the XML content cannot be stored. Missing recipients, an
		/// unknown TOGS recipient and subclass format failures propagate as exceptions before any
		/// record is inserted.
		/// </summary>
		public override bool import(string filename) {
			FullFileName = filename;try {
			checkImportAvailability();} catch (ImportCancelException) {
				return false;
			}

			GenericArmGUI.showProgressForm("Проверка документов", -1);
			GenericArmGUI.hideProgressForm();

				checkRecipientEmailDomain = false;

			senderRSCode = getRosstatCode();
			using (DefaultImportDocForm dialogbox = new DefaultImportDocForm()) {
				docstr = null;
				dialogbox.MsgTextBox.BackColor = System.Drawing.Color.BlanchedAlmond;
				dialogbox.Text = "Импорт файлов Росстата";
				dialogbox.SetEnableViewFormLink = true;
				dialogbox.plugin = this;
				internalName = Path.GetFileName(filename);
				// rcpts keeps the same order as the combo box items, so a combo index maps
				// straight into rcpts later.
				rcpts = fillRecipientsList(dialogbox.RcptBox);
				
				if (rcpts.Count == 0) {
					throw new Exception("Не найдено абонентов для такого типа сообщений!");
				}

				parseInputFile(filename); // сами разбираем в плагине-наследнике
				checkFormat(filename, content);
				internalName = generateInternalFileName(filename);
				dialogbox.FileNameBox.Text = internalName;
				// A subclass may set docstr while parsing; otherwise the raw bytes are decoded
				// with the encoding read from the XML declaration.
				if (docstr == null) docstr = XmlUtil.getXmlEncodingFast(content).GetString(content);
				// Only a preview is shown: a 10000-character text shows its first 4096 characters
				// followed by a note.
				dialogbox.MsgTextBox.Text = (docstr.Length > 4096) ? docstr.Substring(0, 4096) + "\r\n[Выведены первые 4кб файла]" : docstr;
				dialogbox.SubjectBox.Text = generateDescription();
				chooseDefaultRecipient(dialogbox.RcptBox);
				// In automated script runs the dialog is skipped, so the recipient is whatever
				// chooseDefaultRecipient selected.
				if (!AutoScripterSettings.IsAutoScriptRunning) {
					if (!(dialogbox.ShowDialog() == DialogResult.OK)) {
						return false;
					}
				}
				
				
				// With no collected errors the document is saved as CHECKED with extended state
				// NOFLK; otherwise it is saved as DRAFT and gets a warning history entry below.
				bool formcheckOk = (errors == null || errors.Count == 0);
				
				
				document = new CourierDocument(engine.getDBConnection(), engine);
				recipient = rcpts[dialogbox.RcptBox.SelectedIndex];
				
				CourierAbonentRespondent responder = engine.LocalOrganization as CourierAbonentRespondent;
				bool isToGs;
				// The chosen entry may be replaced by the actual TOGS contragent, and the document
				// is addressed to that one; generateXmlContent still reads this.recipient.
				var realrecipient = CourierAbonentRespondent.fixCEMPContragent(this.recipient, out isToGs);
				if (realrecipient == null)
					throw new RegularExceptionWithMessage("Не удалось обнаружить ТОГС-получатель в БД!", "WARN");
				document.init(docType, code, version, internalName, dialogbox.SubjectBox.Text, engine.LocalOrganization.Id, realrecipient.Id, formcheckOk ? "CHECKED" : "DRAFT");
				if (formcheckOk) document.extState = "NOFLK";
				document.description = dialogbox.SubjectBox.Text.Trim();
				document.GUID = TextUtils.getGUIDNoDashes();
				selectGroupForPrimaryDocument(false, isDocGroupAutoSelectable());
				// The insert must come before the XML content and the file store because both are
				// keyed by the new document Id.
				document.insert();
				XmlDocument xml = generateXmlContent();
				XmlNode docNode = document.getDocumentXmlNode(xml);
				if (!document.insertDocContentXML(xml))
					return false;
				document.update();

				document.addDocHistoryItem("INFO", "IMPORT", "Документ импортирован из файла " + filename);
				if (!formcheckOk) document.addDocHistoryItem("WARN", "CHECK", "Импортированный документ не прошел форматно-логический контроль!");

				ICourierFilestore fstore = CourierEngine.Instance.getFileStore();

				(engine.getGUI() as GenericArmGUI).MainFoldersTree.refreshHotCount(new String[]{"DRAFT", "DRAFT_ALL"});
				(engine.getGUI() as GenericArmGUI).lastSelectedDocId = document.Id;
				importedDocs.Add(document);
				fstore.writeFile(document.Id, internalName, content);

				return true;
			}
		}

		public override void showPrintForm(string filename, byte[] content) {
			try {
				RosstatHelper.viewStatFile(filename, content, true, "");
			} catch (Exception e) {
				GenericArmGUI.getInstance().showErrorMessage("Ошибка просмотра печатной формы", e);
			}
		}

		protected virtual void checkFormat(String filename, byte[] content) {}
		
		protected override string generateInternalFileName(string filename) {
			return Path.GetFileName(filename);
		}

		protected virtual void parseInputFile(string filename) {

		}

		protected virtual string generateDescription(string firstDocType) { return docType + " " + code; }

		protected String getRosstatCode() {
			return engine.LocalOrganization.code;
		}
		public override String getXmlContent() {
			return "";
		}

		/// <summary>
		/// Only abonents of type "Респондент" may use this import.
		/// </summary>
		public override bool isAvailableForAbonent(CourierAbonent abn, out string errorMessage) {
			errorMessage = "";
			return abn.type.Equals("Респондент");
		}

		public override bool isMultiFile() {
			return true;
		}

		/// <summary>
		/// Recipients come from the local organization treated as a respondent, excluding CEMP
		/// contragents.
		/// </summary>
		public override List<CourierAbonent> getAvailableRecipients() {
			CourierAbonentRespondent respondent = engine.LocalOrganization as CourierAbonentRespondent;
			return respondent.getAvailableContragentsNoCEMP();
		}

		protected virtual void checkAttTypes(Dictionary<string, int> types, string first) {
		}

		protected virtual string generateDescription() { return "Стат.отчетность"; }

		/// <summary>
		/// The default recipient is the TOGS whose code equals the organisation's "РосстатКодОГС"
		/// extended property.
		/// </summary>
		protected override void chooseDefaultRecipient(ComboBox combo) {
			string tc = engine.LocalOrganization.getExtProperty("РосстатКодОГС");
			chooseRcptByTOGS(combo, tc);
		}

		/// <summary>
		/// Выбрать получателя с указанным кодом ТОГС
		/// </summary>
		/// <param name="combo"></param>
		/// <param name="tc"></param>
		/// <returns></returns>
		protected bool chooseRcptByTOGS(ComboBox combo, string tc) {
			RennefenLogger.infoDevMode("Ищем ТОГС-получатель с кодом " + tc);
			// Takes the first rcpts entry with a matching code and applies its index directly to
			// the combo. With no match, the current selection stays as it was.
			for (int i = 0; i < this.rcpts.Count; i++) {
				CourierAbonent rep = rcpts[i];
				if (rep.code == tc) {
					combo.SelectedIndex = i;
					RennefenLogger.infoDevMode(String.Format("Нашли #{0}", i));
					return true;
				}
			}
			RennefenLogger.infoDevMode("Не нашли");
			return false;

		}
	}
}
