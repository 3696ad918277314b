/*
 * Edits an existing 5.07 information-service request. A document with fewer than 10 child nodes
 * under "Документ" that was not created by the request plugin goes to the generic XML editor in
 * code page 1251. Any other document goes back through the request form, gets its receiver
 * resolved again and its filename renamed while keeping its GUID, and has its file and headers
 * rewritten. It reuses the static helpers of CreateInfoRequest507Plugin and the doverAbn field of
 * CreateInfoRequestPlugin534. After a save, all attachments are deleted and a warrant is added
 * when no МЧД is recorded.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION;

public class EditION507DocPlugin : EditInfoRequestPlugin534 {

    protected override void init() {
        base.init();
        code = "1166101"; // "ION"
        version = "5.07";
    }

    public override bool edit() {
        XmlDocument doc = new XmlDocument();
        string content = document.getDocContentXML();
        doc.LoadXml(content);
        XmlNodeList docNodeList = doc.DocumentElement.GetElementsByTagName("Документ");
        XmlNode docnode = docNodeList[0];

        // The child-node count together with the "CREATED" source header tells form-built requests
        // apart from imported ones, which the form cannot load.
        if (docnode.ChildNodes.Count < 10 && document.getHeader("Источник") != "CREATED") {
            return base.editDocument(Encoding.GetEncoding(1251));
        }
        else {
            string oldVersion = document.version;

            CreateInfoRequest507Form form = new CreateInfoRequest507Form();
            form.init(engine);

            form.Document = document;
            // Cancelling returns false before any field of the document is changed.
            if (!form.edit(docnode)) {
                return false;
            }

            bool isIntraService = form.requestType.SelectedIndex == 4;
            TaxCode2 = form.getTargetTaxcode();
            TaxCode1 = TaxCode2;
            if (CourierEngine.isOneWindowMode())
                TaxCode1 = engine.LocalOrganization.getExtProperty("КодНО");
            CreateInfoRequestPlugin534.doverAbn = null;

            if (form.npComboBox.SelectedIndex > 0) {
                TextAndValueItem vi = form.npComboBox.SelectedItem as TextAndValueItem;
                CreateInfoRequestPlugin534.doverAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", vi.value);
            }

            var email = CourierEngine.Instance.LocalOrganization.email;
            if (email.IndexOf("@") > 0)
                email = email.Substring(email.IndexOf("@"));
            string domainlike = " AND ABN_EMAIL LIKE @param2 ";
            if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded())
                domainlike = "";

            // Same newest-abonent lookup as on creation, filtered by domain only when that check
            // is enabled; no match throws.
            int? newrcpt = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0 and ABN_DELETED=0 " + domainlike, TaxCode1, "%" + email);
            if (newrcpt == null)
                throw new Exception("Не удалось обнаружить НО с кодом " + TaxCode1);

            document.receiverAbnId = newrcpt.Value;

            document.description = form.Description;
            document.lastEditedDate = DateTime.Now;

            doc = document.generateXmlHeaders(docnode);
            string fname = CreateInfoRequest507Plugin.generateFileName(form, document);

            // Splices the old GUID tail onto the new name: new "..._G2.xml" and old "..._G1.xml"
            // give "..._G1.xml", so only the tax codes, sender and date part can change.
            string[] p1 = fname.Split("_".ToCharArray());
            string[] p2 = document.filename.Split("_".ToCharArray());
            p1[p1.Length - 1] = p2[p2.Length - 1];
            string name = p1[0];
            for (int i = 1; i < p1.Length; i++)
                name += "_" + p1[i];

            document.filename = name;
            doc.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;
            docnode = document.getDocumentXmlNode(doc);

            XmlUtil.setAttrValue(docnode, "ИдПол", TaxCode2);
            XmlUtil.setAttrValue(docnode, "КодНОРег", TaxCode1);

            XmlUtil.setAttrValue(docnode, "ИдФайл", Path.GetFileNameWithoutExtension(form.Document.filename));

            // The record is saved with the new filename before the file is written under it.
            document.update();

            form.Document = document;
            string c = form.generateXml();
            XmlDocument resdoc = new XmlDocument();
            resdoc.LoadXml(c);
            MemoryStream memoryStream = new MemoryStream();
            XmlWriter sw = XmlWriter.Create(memoryStream, new XmlWriterSettings { OmitXmlDeclaration = false, Encoding = Encoding.GetEncoding(1251) });
            resdoc.Save(sw);
            engine.getFileStore().writeFile(document.Id, document.filename, memoryStream.ToArray());

            // setXmlHeaders writes into docnode, which belongs to doc, so the update on the next
            // line saves those attributes too.
            CreateInfoRequest507Plugin.setXmlHeaders(form, document, docnode);

            document.updateDocContentXML(doc);
            document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");
            document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");

            // Attachments made for the previous content, such as a warrant, are dropped; the call
            // below may add a new warrant.
            document.deleteAllAttachments();

            if (string.IsNullOrEmpty(document.getHeader("МЧД")))
                CreateInfoRequestPlugin534.addWarrantIfNeed(document, TaxCode1, TaxCode2);

            return true;
        }
    }
}
