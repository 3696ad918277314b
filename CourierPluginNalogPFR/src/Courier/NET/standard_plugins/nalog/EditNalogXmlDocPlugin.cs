/*
 * Edits and views a stored tax XML document. edit saves the document in code page 1251 and, only
 * when that succeeds, asks the matching import plugin to rebuild the header block. Before an edit
 * is accepted, extraCheckAfterEdit adds generated headers to the edited XML and rejects any change
 * to a header attribute value. view reads the file from the filestore and either writes signature
 * details into the bytes or builds an HTML block for the viewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.engine;
using System.Windows.Forms;

namespace Courier.NET.standard_plugins.nalog
{
	[CourierDocPlugin]
	public class EditNalogXmlDocPlugin : CourierPluginNalogPFR.standard_plugins.nalog.EditNalogDocPlugin
	{
		public override bool edit() {
			bool retval=editDocument(Encoding.GetEncoding(1251));
			if (retval) {
				try {
					// If the header update fails, the error is logged and the successful edit
					// still returns true.
					updateXmlHeaders();
				} catch (Exception e) {
					RennefenLogger.error("Упали на попытке обновить заголовки в базе - игнорируем", e);
				}
			}
			return retval;
		}

		protected void updateXmlHeaders() {
			// The header update only runs when the import plugin registered for this document's
			// type, code and version is an ImportNalogXmlDocPlugin. For any other plugin the
			// method does nothing.
			IImportDocPlugin plagin=engine.PluginsManager.getImportDocPlugin(document.docType, document.Code, document.version);
			if (plagin is ImportNalogXmlDocPlugin) {
				RennefenLogger.info("Обновляем заголовки документа НБО...");
				ImportNalogXmlDocPlugin importer=(ImportNalogXmlDocPlugin)plagin;
				plagin.setDocument(document);
				MNSXmlFileHeaderInfo header=importer.getParser(document);
				// The header is parsed from the stored content first. addHeaders then writes into
				// the owner document of the document node, and that document is saved back as the
				// content.
				header.parse(document.filename, document.getDocContent());

				XmlDocument doc=document.getDocumentXmlNode().OwnerDocument;
				importer.addHeaders(doc);
				document.updateDocContentXML(doc);
			}
		}

		public override void view() {
			Courier.NET.DB.ICourierFilestore filestore=CourierEngine.Instance.getFileStore();
			byte[] buf=null;

			try {
				buf=filestore.readFile(document.Id, document.filename, false);
				// A null read is turned into an exception so the catch below reports it and leaves
				// view.
				if (buf==null) throw new Exception("Не удалось прочесть файл из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
			} catch (Exception e) {
				GenericArmGUI.getInstance().showErrorMessage("Ошибка открытия файла", e);
				return;
			}

			string html="";
			// Only one path runs. Either signature info goes into the bytes and html stays empty,
			// or the bytes are left alone and the signature data goes into html.
			if (this.IsAddingSignaturesToViewNeeded) { 
				buf=this.addSignaturesInfo(buf, document.getSignatures(false, false));
			} else
				html=askAndAppendSignDataToHtml();

			MelveLin.mns.MNSFileViewerUtil.viewFile(document.filename, buf, true, html);
		}

		protected override void init() {
			docType="NALOGXML";
		}

		protected override bool extraCheckAfterEdit(byte[] content) {
			XmlDocument xml=new XmlDocument();
			// Setting XmlResolver to null keeps external DTDs and entities from being resolved
			// while loading.
			xml.XmlResolver=null;
			xml.Load(new MemoryStream(content));

			XmlDocument backup=new XmlDocument();
			backup.XmlResolver=null;
			backup.Load(new MemoryStream(document.getDocContent()));

			XmlNode node=document.getDocumentXmlNode(xml);
			node.InnerXml+=document.generateXmlHeaders(node).InnerXml;

			Dictionary<string, string> newAttrs=getAttributeCollection(xml);
			Dictionary<string, string> oldAttrs=getAttributeCollection(backup);
			foreach (KeyValuePair<string, string> pair in oldAttrs) {
				// The first value of each attribute name in the old content must match the new
				// one. An attribute name that is missing from the new content makes the lookup
				// throw, which also rejects the edit.
				if (pair.Value!=newAttrs[pair.Key]) throw new Exception("Запрещено вносить изменения в заголовочный тег: "+pair.Key+" !");
			}

			return true;
		}

		private Dictionary<string, string> getAttributeCollection(XmlDocument xml) {
			Dictionary<string, string> dic=new Dictionary<string, string>();
			XmlNode root=xml.DocumentElement;
			collectAttributes(dic, root);
			return dic;
		}

		/// <summary>
		/// Walks every descendant of root depth-first, but not root itself. When a name appears
		/// twice, the first value found is kept, so a later element with the same attribute name is
		/// never compared.
		/// </summary>
		private static void collectAttributes(Dictionary<string, string> dic, XmlNode root) {
			foreach (XmlNode node in root.ChildNodes) {
				if (node.Attributes!=null) {
					foreach (XmlAttribute att in node.Attributes) {
						if (!dic.ContainsKey(att.Name)) dic.Add(att.Name, att.InnerText);
					}
				}

				if (node.HasChildNodes) collectAttributes(dic, node);
			}
		}

		protected virtual bool guessIfDocWasImported(XmlNode docnode) {
			// For example, a node with 3 children and no TaxAgency subnode counts as imported. A
			// node with 12 children does not.
			return (docnode.ChildNodes.Count<10)&&(XmlUtil.getFirstSubnodeByTag(docnode, "TaxAgency")==null);
		}

		protected override void addExtraFieldsToPreviewXml(XmlDocument doc) {
			base.addExtraFieldsToPreviewXml(doc);
			// Any failure while adding preview fields is swallowed, so the preview still opens
			// without them.
			try {
				XmlNode docnode=doc.SelectSingleNode("Сообщение/Документ");

				if (docnode!=null) {
					string periodCode=XmlUtil.getAttrValue(docnode, "ПериодОтч");
					XmlUtil.setAttrValue(docnode, "ПериодОтчТекст", MelveLin.mns.MNSSimpleDocumentOld.getReadablePeriodForCode(periodCode, document.Code, document.version));
				}
				// This runs even when docnode is null.
				addIdPolInfoToPreview(docnode);
			} catch {}
		}
	}
}
