/*
 * Edits an existing outgoing information request in the 5.34 format. When the stored document has
 * fewer than ten child elements it falls back to the generic XML editor. Otherwise a
 * CreateInfoRequest504Form edits the data, and the edit works out two tax authority codes and
 * finds the receiving abonent. It then rebuilds the file name and headers, regenerates the XML,
 * writes it to the file store in windows-1251, and resets attachments and the warrant.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;

using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins.nalog;
using CourierPluginNalogPFR;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    [CourierDocPlugin]
    public class EditInfoRequestPlugin534 : EditNalogXmlDocPlugin
    {
        
        /// <summary>
        /// TaxCode2 is the authority chosen on the form and goes into ИдПол. TaxCode1 is the
        /// registration authority: it picks the receiver and fills КодНОРег, and both feed the
        /// warrant step.
        /// </summary>
        protected string TaxCode1, TaxCode2;
       
        protected override void init()
        {
            base.init();
            this.docType = "NALOGION534";
        }

        public override System.Collections.Generic.List<string> getPluginAliasTypes()
        {
            return new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Здесь вернуть фрагмент XML текста с блоком электронной подписи для вставки в основной документ
        /// </summary>
        protected override string askAndAppendSignDataToHtml()
        {
            return "";
        }

        public override bool edit()
        {
            XmlDocument xml = new XmlDocument();
            string xmlText = document.getDocContentXML();
            xml.LoadXml(xmlText);
            XmlNodeList nodeList = xml.DocumentElement.GetElementsByTagName("Документ");
            XmlNode currDocNode = nodeList[0];
            // Fewer than ten children under the first Документ element sends the document to the
            // generic editor instead of the form.
            if (currDocNode.ChildNodes.Count < 10)//такое может быть при создании входящих или если в схеме остались старые элементы. Якобы другого способа отследить нет (version использовать нельзя)
            {
                return base.editDocument(System.Text.Encoding.GetEncoding(1251));//нужно использовать заданную в классе кодировку
            }


            CreateInfoRequest504Form form = new CreateInfoRequest504Form();
            form.init(engine);
            form.Document = document;
            
            if (!form.edit(currDocNode)) return false;

            // Request type index 4 is the mode where the registration authority comes from the
            // form's extra code field.
            bool isMode0000 = form.requestType.SelectedIndex == 4;

            TaxCode2 = form.getTargetTaxcode();
            TaxCode1 = TaxCode2;
            // One-window mode takes precedence over mode index 4. In it the registration code is
            // the local organization's КодНО property, not the form's target.
            if (CourierEngine.isOneWindowMode()) TaxCode1 = engine.LocalOrganization.getExtProperty("КодНО");
            else if (isMode0000) TaxCode1 = form.extraNoCode.getValue();

            // doverAbn is static and shared with the create plugin, so it is cleared first;
            // otherwise a taxpayer picked in an earlier edit would carry over.
            CreateInfoRequestPlugin534.doverAbn = null;

            if (form.npComboBox.SelectedIndex > 0)//тут уже либо для ЮЛ, либо для ФЛ
            {
                TextAndValueItem tvitem = form.npComboBox.SelectedItem as TextAndValueItem;
                CreateInfoRequestPlugin534.doverAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", new object[] { tvitem.value });
            }	

            string cond = "";
            string receiverDomain = CourierEngine.Instance.LocalOrganization.email;
            if (receiverDomain.IndexOf("@") > 0) receiverDomain = receiverDomain.Substring(receiverDomain.IndexOf("@"));
            cond = " AND ABN_EMAIL LIKE @param2 ";
            if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded()) cond = "";
            // MAX(ABN_ID) picks the newest matching abonent when several unblocked, undeleted ones
            // share the code. The second parameter stays bound even when cond is empty.
            int? receiverAbnId = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0 and ABN_DELETED=0 " + cond, new object[] { TaxCode1, "%" + receiverDomain });
            if (!receiverAbnId.HasValue) throw new Exception("Не удалось обнаружить НО с кодом " + TaxCode1);
            document.receiverAbnId = receiverAbnId.Value;
           
            ///обновляем XML-файлы документов
            document.description = form.Description;

            document.lastEditedDate = DateTime.Now;
            xml            = document.generateXmlHeaders(currDocNode);
            ///формируем названия файлов, как если бы они создавались из scratch
            string docFileName = CreateInfoRequestPlugin534.generateFileName(form, document);
            
            ///историю оставляем из старого документа
            string[] docFn = docFileName.Split("_".ToCharArray());
            // Only the last underscore-separated part of the old name is kept. For example, new
            // "P_Q_R_new.xml" and old "P_Q_S_old.xml" give "P_Q_R_old.xml".
            string[] _docFN = document.filename.Split("_".ToCharArray());
            docFn[docFn.Length - 1] = _docFN[_docFN.Length - 1];
            string tmp = docFn[0];
            for (int i = 1; i < docFn.Length; i++) tmp += "_" + docFn[i];
            document.filename = tmp;
            // The Инфо header must carry the rebuilt name before the document node is taken from
            // the regenerated headers.
            xml.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;
            currDocNode = document.getDocumentXmlNode(xml);

            XmlUtil.setAttrValue(currDocNode, "ИдПол", TaxCode2);
            XmlUtil.setAttrValue(currDocNode, "КодНОРег", TaxCode1);
            
            XmlUtil.setAttrValue(currDocNode, "ИдФайл", System.IO.Path.GetFileNameWithoutExtension(form.Document.filename));

            // The document row is saved before the form regenerates the XML from the updated
            // document.
            document.update();


            form.Document = document;
            string _xmlText = form.generateXml();
            
            XmlDocument _xml = new XmlDocument();
            _xml.LoadXml(_xmlText);

            
            MemoryStream mem = new System.IO.MemoryStream();
            XmlWriter _xmlWriter = XmlWriter.Create(mem, new XmlWriterSettings { OmitXmlDeclaration = false, Encoding = System.Text.Encoding.GetEncoding(1251) });
            _xml.Save(_xmlWriter);
            // The XmlWriter is never flushed or closed before mem.ToArray(), so whatever it still
            // buffers is not part of the stored bytes.
            this.engine.getFileStore().writeFile(this.document.Id, document.filename, mem.ToArray());
            CreateInfoRequestPlugin534.setXmlHeaders(form, this.document, currDocNode);
            document.updateDocContentXML(xml);

            document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");
            document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");
            // Attachments are dropped because addWarrantIfNeed may attach a new warrant for the
            // current pair of codes.
            document.deleteAllAttachments();
            CreateInfoRequestPlugin534.addWarrantIfNeed(this.document, TaxCode1, TaxCode2);
            return true;
        }
        
    }
}
