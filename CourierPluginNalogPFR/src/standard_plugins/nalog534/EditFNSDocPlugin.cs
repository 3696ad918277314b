/*
 * Edits tax documents of type NALOGXML534. edit() first checks whether the stored document was
 * imported; if so, or if no matching CourierExtDocForm exists, it falls back to the base XML
 * editor in Windows-1251. Otherwise the form edits the document node, then the transport XML is
 * regenerated, the recipient resolved, the header attributes rewritten, the file and content XML
 * stored, history recorded, attachments updated, and a warrant added when the form gives no MCHD.
 * Derived plugins change behaviour through the virtual hooks for recipient code, headers,
 * attachments and warrant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;


namespace CourierPluginNalogPFR.standard_plugins.nalog534 {
	[CourierDocPlugin]
    public class EditFNSDocPlugin : Courier.NET.standard_plugins.nalog.EditNalogXmlDocPlugin {
		protected override void init() {
			base.init();
			docType = "NALOGXML534";
		}

		/// <summary>
		/// Shows raw bytes in the file viewer. Signature info is either merged into the content or,
		/// when that is not needed, passed to the viewer as extra HTML text. Derived view() methods
		/// use this for both unfiltered and filtered data.
		/// </summary>
		protected void runContentLikeBase(byte[] content) {
			string addedText = "";
			if (IsAddingSignaturesToViewNeeded) {
				content = addSignaturesInfo(content, document.getSignatures());
			} else
				addedText = askAndAppendSignDataToHtml();
			MNSFileViewerUtil.viewFile(document.filename, content, true, addedText);
		}

		public override List<string> getPluginAliasTypes() {
			return new List<string>();
		}

		/// <summary>
		/// Sets this plugin's code and version as a side effect, then returns null when the plugin
		/// manager has no CourierExtDocForm for that type.
		/// </summary>
		protected CourierExtDocForm loadDocEditForm(string doctype, string code, string version) {
			this.code = code;
			this.version = version;
			CourierExtDocForm form = engine.PluginsManager.getDocFormPlugin(doctype, code, version) as CourierExtDocForm;
			if (form == null) return null;
			form.docPlugin = this;
			form.EditMode = CourierDocumentBaseForm.FormEditMode.NEW;
			return form;
		}

		public override System.Xml.XmlDocument generateXMLForTransport(CourierDocumentBaseForm form) {
			return (form as CourierExtDocForm).createGenerator().generateXMLForTransport();
		}

		protected override bool guessIfDocWasImported(XmlNode docnode) {
			// Setting Источник to "CREATED" in setDocHeaders is not enough on its own: a node
			// without an NP subnode still counts as imported.
			var isImported = XmlUtil.getFirstSubnodeByTag(docnode, "NP") == null ||
			   XmlUtil.getAttrValue(docnode, "Источник") == "IMPORTED";
			return isImported;
		}

		public override bool edit() {
			CourierExtDocForm form = null;
			XmlDocument xml = new XmlDocument();
			string content = document.getDocContentXML();
			xml.LoadXml(content);
			XmlNodeList nl = xml.DocumentElement.GetElementsByTagName("Документ");
			// Only the first "Документ" element under the root is edited.
			XmlNode docnode = nl[0];

			// Документ не создан -> редактируем что получили
			if (guessIfDocWasImported(docnode)) {
				return base.editDocument(Encoding.GetEncoding(1251));
			}

			// Пытаемся получить форму создания документа (т.е. редактируем НАШ документ)
			form = loadDocEditForm(document.docType, document.Code, document.version);
			if (form == null) return base.editDocument(Encoding.GetEncoding(1251));
			form.docPlugin = this;
			form.init(engine);
			form.Document = document;

			// Подготовим форму к редактированию
			beforeEdit(form);
			// When the form's edit returns false, nothing is saved.
			if (!form.edit(docnode)) return false;
			afterEdit(form, docnode);
			XmlDocument documentWithNewData = generateXMLForTransport(form);
			var oldCode = form.taxAgency.getValue();
			var realAddressedTo = oldCode;
			// In one-window mode the real addressee is the organization's КодНО rather than the
			// authority picked on the form; both codes are passed to addWarrantIfNeeded.
			if (isOneWindowMode())
				realAddressedTo = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");
			document.receiverAbnId = getRecipientId(form);

			// ----------------- Сохранение документа ------------------
			document.description = form.generateDescription();
			document.lastEditedDate = DateTime.Now;
			xml = document.generateXmlHeaders(docnode);
			xml.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;
			docnode = updateXMLHeaders(form, xml);
			document.update();
			// ---вниз важно стоит до записи в Исход, это нужно для отображения мчд в peopleMCHDListView---
			form.Document = document;
			// The file store gets the form's transport XML in Windows-1251 with one-space
			// indentation, while the document's content XML gets the header XML built above.
			engine.getFileStore().writeFile(document.Id, document.filename,
								XmlUtil.getXmlByteArray(documentWithNewData, Encoding.GetEncoding(1251), false, " "));

			document.updateDocContentXML(xml);
			document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");
			document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");
			updateAttachments(form);

			SignerMCHD = CreateFNSDocPlugin.getMCHD(form);
			if (string.IsNullOrEmpty(SignerMCHD))
				addWarrantIfNeeded(oldCode, realAddressedTo);

			return true;
		}



		/// <summary>
		/// Looks among unblocked, undeleted НО subscribers with the target code and returns the
		/// largest ABN_ID, throwing when there is none. With domain checking on, the subscriber
		/// email must end with the organization's domain: the part of its email from the first "@"
		/// onward, prefixed with "%" for LIKE. An email with no "@" after its first character is
		/// used whole.
		/// </summary>
		protected int getRecipientId(CourierDocumentBaseForm form) {
			string TaxCode = getTargetNOCode(form);

			string domain = CourierEngine.Instance.LocalOrganization.email;
			if(domain.IndexOf("@") > 0)
				domain = domain.Substring(domain.IndexOf("@")); //"@ht.mns.ru"
			string s = " AND ABN_EMAIL LIKE @param2 ";
			if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded())
				s = "";
			int? abnId = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_TYPE='НО' AND ABN_BLOCKED=0 and ABN_DELETED=0 " + s, TaxCode, "%" + domain);
			if (abnId == null)
				throw new Exception("Не удалось обнаружить НО (непосредственный получатель) с кодом " + TaxCode);

			return abnId.Value;
		}

		protected virtual string getTargetNOCode(CourierDocumentBaseForm form) {
			string TaxCode = (form as CourierExtDocForm).taxAgency.getValue();
			if (isOneWindowMode())
				TaxCode = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");
			return TaxCode;

		}


		protected string SignerMCHD = "";
		/// <summary>
		/// Writes the header attributes from the form; ДатаДок is today's date as dd.MM.yyyy, and
		/// underscores in the signer's name become spaces.
		/// </summary>
		public static void setDocHeaders(XmlNode docnode, CourierExtDocForm form) {
			XmlUtil.setAttrValue(docnode, "КНД", form.DocCode);
			XmlUtil.setAttrValue(docnode, "Версия", form.DocVersion);
			XmlUtil.setAttrValue(docnode, "Источник", "CREATED");
			XmlUtil.setAttrValue(docnode, "ИдПол", form.taxAgency.getValue());
			XmlUtil.setAttrValue(docnode, "ИдФайл", Path.GetFileNameWithoutExtension(form.Document.filename));
			XmlUtil.setAttrValue(docnode, "ИНННП", form.payerAbn.code);
			XmlUtil.setAttrValue(docnode, "НаимНП", form.payerAbn.Name);
			XmlUtil.setAttrValue(docnode, "ДатаДок", DateTime.Now.ToString("dd.MM.yyyy"));

			string s = form.kppTextBox.Text;
			// A 12-character payer code gets an empty КПП; codes of any other length keep the
			// form's value.
			if (form.payerAbn.code.Length == 12)
				s = "";
			XmlUtil.setAttrValue(docnode, "КПП", s);

			string sgnFIO = CreateFNSDocPlugin.getSignerFIO(form);
			XmlUtil.setAttrValue(docnode, "Подписант", sgnFIO.Replace("_", " "));
			XmlUtil.setAttrValue(docnode, "ПрПодп", CreateFNSDocPlugin.getSignerType(form));
			XmlUtil.setAttrValue(docnode, "МЧД", CreateFNSDocPlugin.getMCHD(form));
		}

		protected virtual XmlNode updateXMLHeaders(CourierExtDocForm form, XmlDocument xml) {
			XmlNode docnode = document.getDocumentXmlNode(xml);
			setDocHeaders(docnode, form);
			return docnode;
		}

		protected virtual void updateAttachments(CourierExtDocForm form) {
			// The base behaviour drops every attachment; EditFNSDocWithAttachesPlugin overrides
			// this to keep the listed ones.
			document.deleteAllAttachments();
			
		}

		protected virtual void addWarrantIfNeeded(string TaxCode2, string TaxCode1) {
			// The arguments reach addWarrantIfNeed in swapped order: edit() calls this with (form
			// code, real addressee), so the helper receives the real addressee first.
			CreateInfoRequestPlugin534.addWarrantIfNeed(document, TaxCode1, TaxCode2);
		}
	}
}
