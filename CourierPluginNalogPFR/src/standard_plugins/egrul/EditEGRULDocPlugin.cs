/*
 * Edits and views EGRUL documents, and also serves the EGRIP alias. After the base edit succeeds,
 * extra headers are added. After the form is edited, its contents become JE XML, the signable
 * bytes are written to the file store under the document's id and filename, and a description is
 * generated. Requests are viewed through an XSLT form, and responses open their first attachment.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.VisualComponents;
using MelveLin.GUI;
using MelveLin.engine;
using Courier.NET.DB;
using System.Collections.Generic;
using Courier.NET;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.egrul {
	[CourierDocPlugin]
	public class EditEGRULDocPlugin : DefaultEditDocPlugin {

		protected override void init() {		
			docType = "EGRUL"; 
		}

		public override List<string> getPluginAliasTypes() {
			return new List<string>(new string[] {"EGRIP"});
		}
		
		public override bool edit() {
			// When the base edit reports false, the extra headers are not added.
			if (!base.edit()) 
				return false;

			CreateEGRULRequestPlugin.addExtraHeaders(document);
			
			return true;
		}

		protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode) {
			// Генерим xml
			XmlDocument doc = new XmlDocument();
			var abon = document.recipient;
			doc.LoadXml(CourierJEUtil.generateJEXml(form, abon));

			// Генерим подписываемые данные
			byte[] signableData = CourierJEUtil.generateJESignableData(doc);

			// Записываем их
			engine.getFileStore().writeFile(document.Id, document.filename, signableData);

			// Генерим описание
			document.description = CreateEGRULRequestPlugin.generateDescription(form, document, docnode);
		}

		public override void view() {
			if (document.Code == "REQUEST") {
				// The form path comes from type and code, e.g. EGRUL and REQUEST give
				// forms/EGRUL_REQUEST.xslt under the startup folder.
				byte[] xsltBytes = File.ReadAllBytes(Application.StartupPath + "/forms/" + document.docType + "_" + document.Code + ".xslt");
				GenericArmGUI.getInstance().showWithSaxon(document, System.Text.Encoding.UTF8.GetBytes(CourierJEUtil.generateJEXml(document)), xsltBytes, false);
			} else if (document.Code == "RESPONSE" && document.hasAttachments) {
				List<CourierAttachment> docs = document.getAttachments();
				if (docs.Count > 1)
					CourierGUI.Instance.showMessage("Прислано более одного ответа (выписки).\r\nСейчас будет открыт первый ответ из списка, остальные Вы можете открыть на просмотр двойным щелчком в списке вложений (в нижней части формы предпросмотра)");

				// A response flagged as having attachments but returning an empty list falls back
				// to the default view.
				if (docs.Count > 0) {
					viewAttachment(docs[0], "");
				} else {
					base.view();
				}
			} else {
				base.view();
			}
		}
	}
}
