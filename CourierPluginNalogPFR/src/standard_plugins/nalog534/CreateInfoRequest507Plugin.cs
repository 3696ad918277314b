/*
 * Creates and stores a version 5.07 information-service request. createDoc opens the edit form,
 * picks the receiving tax-office abonent from the database and inserts the document record. It
 * then writes the form's XML to the file store, rebuilds the message headers and runs the format
 * check, which either marks the document CHECKED or shows the errors. Last, it adds a warrant when
 * the signer needs one. The public static helpers setXmlHeaders, generateFileName and
 * addWarrantIfNeed are also called by the ION edit plugin. The static doverAbn field is shared
 * state that each createDoc call clears first.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System;
using System.IO;
using System.Text;
using System.Xml;
using Courier.NET.standard_plugins.nalog;
using MelveLin.GUI;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534;

public class CreateInfoRequest507Plugin : CreateInfoRequest505Plugin {

    protected override void init() {
        base.init();
        version = "5.07";
    }

    /// <summary>
    /// Abonent chosen in the form's taxpayer combo box; it is static, so createDoc resets it to
    /// null before each run and only refills it when an entry past index 0 is selected.
    /// </summary>
    public static CourierAbonent doverAbn;

    public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone) {
        doverAbn = null;

        AvailableRecipientType = "НО";

        CreateInfoRequest507Form form = createEditForm();
        form.init(engine);

        document = new CourierDocument(engine.getDBConnection(), engine);

        // The document starts as a DRAFT with the local organization as both sender and owner; the
        // real receiver is only set once the tax office lookup below succeeds.
        document.init(doctype, code, version, "tmp", "Запрос на информационное обслуживание", engine.LocalOrganization.Id, engine.LocalOrganization.Id, "DRAFT");
        selectGroupForPrimaryDocument(false, false);

        document.GUID = MelveLin.util.TextUtils.getGUIDNoDashes();
        XmlDocument resultDoc = document.generateXmlHeaders();
        XmlNode docnode = document.getDocumentXmlNode(resultDoc);

        if (docToClone != null) {
            copyDocNodeFromClone(docToClone, docnode);
        }

        form.Document = document;
        // Cancelling the form returns null before anything is inserted, so no record or file is
        // left behind.
        if (!form.edit(docnode)) {
            return null;
        }

        document.description = form.Description;
        document.filename = generateFileName(form, document);
        bool isIntraService = form.requestType.SelectedIndex == 4;
        // TaxCode2 is the target office from the form; TaxCode1 is the office the file goes to,
        // which in one-window mode is the organization's own КодНО instead of the target.
        TaxCode2 = form.getTargetTaxcode();
        TaxCode1 = TaxCode2;
        if (CourierEngine.isOneWindowMode())
            TaxCode1 = engine.LocalOrganization.getExtProperty("КодНО");

        if (form.npComboBox.SelectedIndex > 0) {
            TextAndValueItem vi = form.npComboBox.SelectedItem as TextAndValueItem;
            doverAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", vi.value);
        }

        var email = engine.LocalOrganization.email;
        if (email.IndexOf("@") > 0)
            email = email.Substring(email.IndexOf("@"));
        string domainlike = " AND ABN_EMAIL LIKE @param2 ";
        if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded())
            domainlike = "";

        // MAX(ABN_ID) picks the newest unblocked, undeleted tax-office abonent with that code;
        // @param2 is passed even when the domain filter is switched off and the clause is empty.
        int? newrcpt = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_TYPE='НО' " + domainlike + " AND ABN_BLOCKED=0 and ABN_DELETED=0", TaxCode1, "%" + email);
        if (newrcpt == null)
            throw new Exception("Не удалось обнаружить НО (непосредственный получатель) с кодом " + TaxCode1);
        document.receiverAbnId = newrcpt.Value;

        document.setDocType(document.docType, form.DocCode, form.DocVersion);

        // The record is inserted before the file write because the file store keys the file by
        // document.Id.
        document.insert();

        string content = form.generateXml();
        XmlDocument resdoc = new XmlDocument();
        resdoc.LoadXml(content);
        engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.saveIn1251(resdoc));

        // Headers are rebuilt from the edited node so that ИмяФайла and the attributes set below
        // match the filename generated above.
        resultDoc = document.generateXmlHeaders(docnode);
        resultDoc.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;
        docnode = document.getDocumentXmlNode(resultDoc);
        XmlUtil.setAttrValue(docnode, "Источник", "CREATED");

        XmlUtil.setAttrValue(docnode, "Версия", version);

        XmlUtil.setAttrValue(docnode, "ИдПол", TaxCode2);
        XmlUtil.setAttrValue(docnode, "КодНОРег", TaxCode1);

        XmlUtil.setAttrValue(docnode, "ИдФайл", Path.GetFileNameWithoutExtension(form.Document.filename));

        // setXmlHeaders runs after the attributes above and sets Версия again, from
        // document.version.
        setXmlHeaders(form, document, docnode);

        MemoryStream memoryStream = new MemoryStream();
        // The header XML is written and read back in Windows-1251, so the stored content string
        // has the same encoding as the request file.
        XmlWriter sw = new XmlTextWriter(memoryStream, Encoding.GetEncoding("Windows-1251"));
        resultDoc.WriteTo(sw);
        sw.Flush();
        memoryStream.Position = 0;
        StreamReader sr = new StreamReader(memoryStream, Encoding.GetEncoding("Windows-1251"));

        string c = sr.ReadToEnd();

        document.insertDocContentXML(c);

        var checkdocpl = engine.PluginsManager.getCheckDocPlugin(document);
        document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

        // A failed check leaves the document in its current state and only warns, listing each
        // error as line, column and description.
        if (checkdocpl.check()) {
            document.updateDocState("CHECKED");
        }
        else {
            StringBuilder sbType = new StringBuilder();
            foreach (com.rennefen.mns.formatchecker.intf.IMNSFormatError err in checkdocpl.getErrorList()) {
                sbType.AppendLine("Ошибка в стр." + err.getErrorLine() + ", поз." + err.getErrorCol() + ": " + err.getErrorDesc());
            }
            GenericArmGUI.getInstance().showWarningMessage("Форматно-логический контроль обнаружил ошибки в сгенерированном файле запроса:\r\n" + sbType + "\r\nРекомендуется отредактировать запрос (кнопка \"Правка\") для устранения проблем.");
        }

        var taxcode2 = TaxCode2;
        // Outside one-window mode, request type index 4 passes "0000" as the target code;
        // addWarrantIfNeed then swaps "0000" for TaxCode1, so the warrant goes to the same office
        // as the request.
        if (!CourierEngine.isOneWindowMode() && form.requestType.SelectedIndex == 4) {
            taxcode2 = "0000";
        }
        // A warrant is only looked for when setXmlHeaders wrote no МЧД, i.e. the chosen signer has
        // no warrant code on record.
        if (string.IsNullOrEmpty(document.getHeader("МЧД")))
            addWarrantIfNeed(document, TaxCode1, taxcode2);

        return document.Id;
    }

    protected CreateInfoRequest507Form createEditForm() {
        return new CreateInfoRequest507Form();
    }

    /// <summary>
    /// Copies the form values into the document node's attributes, which the callers then save as
    /// the document's headers.
    /// </summary>
    public static void setXmlHeaders(CreateInfoRequest507Form form, CourierDocument document, XmlNode docnode) {
        XmlUtil.setAttrValue(docnode, "КНД", "1166101");
        XmlUtil.setAttrValue(docnode, "Версия", document.version);

        XmlUtil.setAttrValue(docnode, "ИНННП", form.payerAbn.code);
        XmlUtil.setAttrValue(docnode, "НаимНП", form.payerAbn.Name);
        string kpp = form.kppTextBox.Text;
        // A 12-character ИНН (an individual) gets an empty КПП whatever the text box holds.
        if (form.payerAbn.code.Length == 12)
            kpp = "";
        XmlUtil.setAttrValue(docnode, "КПП", kpp);

        XmlUtil.setAttrValue(docnode, "ВидУсл", (form.requestType.SelectedItem as TextAndValueItem).value);
        // Dates are written only while their pickers are enabled, in dd.MM.yyyy form.
        if (form.startDate.Enabled)
            XmlUtil.setAttrValue(docnode, "ДатаНач", form.startDate.Value.ToString("dd.MM.yyyy"));
        if (form.endDate.Enabled)
            XmlUtil.setAttrValue(docnode, "ДатаКон", form.endDate.Value.ToString("dd.MM.yyyy"));

        string subscriberName = "", mnckod = "";
        // Index 0 means the organization's director signs; any other entry is looked up by value
        // in the "Физлица" reference, and a missing entry leaves both the signer name and МЧД
        // empty.
        if (form.signerComboBox.SelectedIndex == 0) {
            subscriberName = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
        }
        else {
            var issuer = CourierEngine.Instance.Reference.get((form.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
            if (issuer != null) {
                // Joins the three name parts with spaces and trims, so an empty last part leaves
                // no trailing blank.
                subscriberName = issuer.Value.Trim() + " " + issuer.Val2.Trim() + " " + issuer.Val3.Trim();
                subscriberName = subscriberName.Trim();
                mnckod = issuer.getColumnValue("МЧД");
            }
        }

        XmlUtil.setAttrValue(docnode, "Подписант", subscriberName);
        // ПрПодп is "2" when the form says a warrant is needed, otherwise "1".
        XmlUtil.setAttrValue(docnode, "ПрПодп", form.IsWarrantNeeded ? "2" : "1");

        if (!string.IsNullOrEmpty(mnckod))
            XmlUtil.setAttrValue(docnode, "МЧД", mnckod);
    }

    public static void addWarrantIfNeed(CourierDocument doc, string TaxCode1, string TaxCode2) {
        addWarrantIfNeed(doc, true, TaxCode1, TaxCode2);
    }

    /// <summary>
    /// Reads the stored ИНННП and КПП headers (КПП may be absent and becomes "") plus signer and
    /// ПрПодп, and asks the 5.34 import plugin whether a warrant is needed and for whom.
    /// </summary>
    public static void addWarrantIfNeed(CourierDocument doc, bool showInfoMsg, string TaxCode1, string TaxCode2) {
        CourierDocHeaders inn = AGenericDBRecord.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='ИНННП'", doc.Id);
        CourierDocHeaders kpp = AGenericDBRecord.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='КПП'", doc.Id);
        string check_inn = inn.headerValue;
        string check_kpp = kpp == null ? "" : kpp.headerValue;
        ImportNalogDocPlugin plugin = new ImportNalogXmlPlugin534();
        plugin.setDocument(doc);
        CourierAbonent doverAbn = null;
        string check_FIO = doc.getHeader("Подписант");
        string check_priznak = doc.getHeader("ПрПодп");

        if (plugin.checkForWarrantNeeded(check_inn, check_kpp, check_FIO, check_priznak, out doverAbn, showInfoMsg)) {
            string taxcode2 = TaxCode2;
            if (TaxCode2 == "0000") {
                taxcode2 = TaxCode1;
            }
            plugin.addWarrantDocument(doverAbn, TaxCode1, taxcode2);
        }
    }

    /// <summary>
    /// Builds IU_ZAPR_{TaxCode1}_{TaxCode2}_{sender}_{yyyyMMdd}_{guid}.xml. Sender is the ИНН, with
    /// the КПП appended only for a 10-digit ИНН. The dashed GUID has no underscores, so the part
    /// after the last "_" is always "guid.xml".
    /// </summary>
    public static string generateFileName(CreateInfoRequest507Form form, CourierDocument document) {
        string TaxCode2 = form.getTargetTaxcode();
        string TaxCode1 = TaxCode2;

        var ourOrg = CourierEngine.Instance.LocalOrganization;

        if (CourierEngine.isOneWindowMode())
            TaxCode1 = ourOrg.getExtProperty("КодНО");

        string sender = ourOrg.code;
        sender += (ourOrg.code.Length == 10 ? ourOrg.getExtProperty("КПП") : "");

        string fileName = "IU_ZAPR_" + TaxCode1 + "_" + TaxCode2 + "_" + sender + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString() + ".xml";
        return fileName;
    }
}
