/*
 * Edits a version 5.06 information request, following the same path as the 5.05 editor but using
 * CreateInfoRequest506Form and CreateInfoRequest506Plugin. A Документ node under 10 children on a
 * document whose Источник header is not CREATED goes to the base editDocument in Windows-1251. Any
 * other document is edited in the form, and then several steps follow: a recipient abonent lookup,
 * a new filename, header and attribute updates, a regenerated content file, and state, history,
 * attachment and warrant changes. The filename is settled before Инфо, ИдФайл and the file store
 * use it.
 */
using System;
using System.Text;
using Courier.NET.engine;
using Courier.NET.DB;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MelveLin.util;
using System.Windows.Forms;
using MelveLin.transport;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    /// <summary>
    /// Плагин редактирования Запроса информации по НДФЛ
    /// </summary>
	public class EditION506DocPlugin : EditInfoRequestPlugin534
	{
		
		/// <summary>
		/// Base init runs first, so code and version here take precedence over the base values.
		/// </summary>
		protected override void init() 
		{
			base.init();
			code = "1166101";
			version = "5.06";
		}
		
		/// <summary>
		/// Returns false if the form edit is declined, throws when no recipient is found, and
		/// returns true once all updates are done.
		/// </summary>
		public override bool edit()
		{

            XmlDocument xdoc = new XmlDocument();
            string xml = document.getDocContentXML();
            xdoc.LoadXml(xml);

            XmlNodeList documents = xdoc.DocumentElement.GetElementsByTagName("Документ");
            // Takes the first Документ element; with none present, docNode is null and the
            // ChildNodes check throws.
            XmlNode docNode = documents[0];

            // A document created in this program (Источник is CREATED) never reaches the generic
            // editor, whatever its node size.
            if (docNode.ChildNodes.Count < 10
                && document.getHeader("Источник") != "CREATED")
            {
                return base.editDocument(Encoding.GetEncoding(1251));
            }
            else
            {
	            string version = document.version;
	            CreateInfoRequest506Form form = new CreateInfoRequest506Form();
	            form.init(engine);
	            form.Document = document;
	
	            // On false, nothing about the document has been changed yet.
	            if (!form.edit(docNode)) return false;
	
	            bool islpea = (form.requestType.SelectedIndex == 4); // ЯВЛЯЕТСЯ ЛИ ЗАПРОС ЛПЭА
	            // The two codes differ only in one-window mode, where TaxCode1 becomes the local
	            // organization's КодНО property.
	            TaxCode2 = form.getTargetTaxcode();
	            TaxCode1 = TaxCode2;
	            if (CourierEngine.isOneWindowMode())
	                TaxCode1 = engine.LocalOrganization.getExtProperty("КодНО");
	
	            // doverAbn is static and shared, so it is reset and then set only when an entry
	            // past index 0 is chosen.
	            CreateInfoRequestPlugin534.doverAbn = null;
	
	            if (form.npComboBox.SelectedIndex > 0)
	            {
	                TextAndValueItem item = form.npComboBox.SelectedItem as TextAndValueItem;
	                CreateInfoRequestPlugin534.doverAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", item.value);
	            }
	
	            string domain = CourierEngine.Instance.LocalOrganization.email;
	            // "a@b" becomes "@b" and the LIKE pattern "%@b"; an address with no '@', or one
	            // starting with it, stays whole.
	            if (domain.IndexOf("@") > 0) domain = domain.Substring(domain.IndexOf("@"));
	            string domainPart = " AND ABN_EMAIL LIKE @param2 ";
	
	            if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded())
	                domainPart = "";
	
	            // Takes the largest matching ABN_ID among unblocked, undeleted rows with code
	            // TaxCode1; the email filter applies only when the domain check is on.
	            int? recipAbnId = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0 and ABN_DELETED=0 " + domainPart, TaxCode1, "%" + domain);
	            // No match stops the edit before any document field is modified.
	            if (recipAbnId == null)
	                throw new Exception("Не удалось обнаружить НО с кодом " + TaxCode1);
	            document.receiverAbnId = recipAbnId.Value;
	 
	            // ЗАПИСЫВАЕМ В ДОК-РЕЧЕЙ ВСЕ ЧТО НАДО.
	            document.description = form.Description;
	            document.lastEditedDate = DateTime.Now;
	            // ИЗМЕНИЛИ ХАРАКТЕРИСТИКИ ДОКУМЕНТА, НАДО ВНЕСТИ ИЗМЕНЕНИЯ В ХЕДЕРЫ ЕГО ФАЙЛА
	            xdoc = document.generateXmlHeaders(docNode);		//обновили хеддеры
	
	            string attributes = CreateInfoRequest506Plugin.generateFileName(form, document);
	            string[] fnAttrs = attributes.Split("_".ToCharArray());
	            //особенность - для ЛПЭА номер документа всегда длиной 9, для обычных может быть меньше, поэтому заныриваем
	            string[] origNameParts = document.filename.Split("_".ToCharArray());
	            // The last '_' segment comes from the current filename, e.g. new A_B_C with old
	            // X_Y_Z gives A_B_Z.
	            fnAttrs[fnAttrs.Length - 1] = origNameParts[origNameParts.Length - 1];
	            
	            // Joins the segments with '_', the same as string.Join.
	            string attrStr = fnAttrs[0];
	            for (int i = 1; i < fnAttrs.Length; i++)
	                attrStr += "_" + fnAttrs[i];
	
	            document.filename = attrStr;
	
	            XmlNode infoNode = xdoc.SelectSingleNode("/Сообщение/Инфо");
	            infoNode.Attributes["ИмяФайла"].Value = document.filename;
	            
	            // Re-reading the node from xdoc makes the following attribute writes land in the
	            // XML that updateDocContentXML stores.
	            docNode =  //узел с обновленной первичкой
	                document.getDocumentXmlNode(xdoc);

	            XmlUtil.setAttrValue(docNode, "ИдПол", TaxCode2);
	            XmlUtil.setAttrValue(docNode, "КодНОРег", TaxCode1);	//коды НО
	            // form.Document is the same object as document, so this takes the name set above,
	            // without extension.
	            XmlUtil.setAttrValue(docNode, "ИдФайл", Path.GetFileNameWithoutExtension(form.Document.filename));
	            
	            // Saved before generateXml reads the document through the form.
	            document.update();
	
	            //генерируем содержимое - печатную форму
	            form.Document = document;
	            string xmlContent = form.generateXml();
	            XmlDocument output = new XmlDocument();
	            output.LoadXml(xmlContent);
	
	            MemoryStream msDoc = new MemoryStream();
	            // Keeps the declaration and uses Windows-1251; the bytes are written under the
	            // document Id and new filename.
	            XmlWriter output_wr = XmlWriter.Create(msDoc, new XmlWriterSettings() { OmitXmlDeclaration = false, Encoding = Encoding.GetEncoding(1251) });
	            output.Save(output_wr);
	            engine.getFileStore().writeFile (document.Id, document.filename, msDoc.ToArray());
	
	            // Modifies docNode inside xdoc, so it has to precede updateDocContentXML.
	            CreateInfoRequest506Plugin.setXmlHeaders(form, document, docNode);
	            
	            document.updateDocContentXML(xdoc);
	            //слегка переделывает состояние документа, чтобы он появился в списке созданных документов.
	            //как бы создает новый
	            document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");
	            document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");
	            // Happens before addWarrantIfNeed, so any warrant added there survives.
	            document.deleteAllAttachments();
	            
	            CreateInfoRequestPlugin534.addWarrantIfNeed(document, TaxCode1, TaxCode2);
	            
	            return true;
            }
		}
	}
}
