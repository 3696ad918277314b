/*
 * Creates a request for tax information service in formats 5.01–5.04. createDoc clears the
 * remembered principal, picks the form version from the ion/useVersion setting and lets the user
 * fill in the form. After that it sets the file name and routing codes, finds the tax office
 * recipient and inserts the document. It then writes the request file, rebuilds the headers with
 * routing attributes, stores the content XML, runs the format check and adds a power of attorney
 * if needed. The order matters: the file store and the headers need document.Id, which exists only
 * after insert. The public static helpers take everything they use as parameters, so they can be
 * called without an instance.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.util;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Создание запроса на информационное обслуживание (ИОН) форматов 5.01-5.04 через форму
    /// CreateInfoRequest5Form нужной версии (настройка ion/useVersion), с доверенностью при
    /// подписании представителем.
    /// </summary>
    [CourierDocPlugin]
    public class CreateInfoRequestPlugin534 : Courier.NET.standard_plugins.nalog.CreateInfoRequestPlugin
    {
        /// <summary>
        /// Представляемое лицо (доверитель), выбранное в форме; сбрасывается при каждом создании/правке
        /// </summary>
        public static CourierAbonent doverAbn;

        protected override void init()
        {
            base.init();
            // только тип: CreateIONPlugin (IONALL) ищет create-плагин NALOGION534 без кода и версии
            docType = "NALOGION534";
            ion5version = true;
        }

        /// <summary>
        /// Дата перехода на формат 5.03 (настройка ion/Date503)
        /// </summary>
        public static DateTime getFormat503Date()
        {
            // Falls back to the built-in default when the ion/Date503 setting is absent.
            return CourierEngine.Instance.getDateSetting("ion", "Date503", new DateTime(2015, 1, 1));
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            // doverAbn is static and shared by every instance, so it is cleared so that a
            // principal from an earlier request is not carried over.
            doverAbn = null;
            AvailableRecipientType = "НО";
            string formVersion = engine.getSetting("ion", "useVersion", "5.04");
            // Looks up the form plugin for the configured version, default "5.04". If none is
            // registered, or it is not a CreateInfoRequest5Form, a 5.04 form is used, and the
            // document then takes its version from that form rather than from the setting.
            CreateInfoRequest5Form f = engine.PluginsManager.getDocFormPlugin("ION-REQUEST5", "1166101", formVersion) as CreateInfoRequest5Form
                ?? new CreateInfoRequest504Form();
            f.init(engine);

            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(doctype, "1166101", f.DocVersion, "tmp", "Запрос на информационное обслуживание", engine.LocalOrganization.Id, engine.LocalOrganization.Id, "DRAFT");
            document.GUID = TextUtils.getGUIDNoDashes();
            XmlDocument docXml = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(docXml);
            // Copying the cloned document's node before edit pre-fills the form with its values.
            if (docToClone != null)
                copyDocNodeFromClone(docToClone, docNode);

            f.Document = document;
            // Cancelling returns null before anything is inserted or written.
            if (!f.edit(docNode)) return null;

            document.description = f.Description;
            document.filename = generateFileName(f, document);
            TaxCode2 = f.getTargetTaxcode();
            TaxCode1 = TaxCode2;
            if (CourierEngine.isOneWindowMode()) TaxCode1 = engine.LocalOrganization.getExtProperty("КодНО");
            // Item 0 stands for the organization itself, so only a later item loads a separate
            // principal by its ABN_ID.
            if (f.npComboBox.SelectedIndex > 0)
                doverAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", (f.npComboBox.SelectedItem as TextAndValueItem).value);

            string domain = engine.LocalOrganization.email ?? "";
            if (domain.IndexOf("@") > 0) domain = domain.Substring(domain.IndexOf("@"));
            string cond = DefaultCreateDocPlugin.isCheckRcptByDomainNeeded() ? " AND ABN_EMAIL LIKE @param2 " : "";
            // Same lookup as CreateFNSDocPlugin.getRecipientId: the highest active tax office id
            // with code TaxCode1, optionally limited to the organization's mail domain.
            int? rcptId = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_TYPE='НО' AND ABN_BLOCKED=0 and ABN_DELETED=0 " + cond, TaxCode1, "%" + domain);
            if (!rcptId.HasValue) throw new Exception("Не удалось обнаружить НО (непосредственный получатель) с кодом " + TaxCode1);
            document.receiverAbnId = rcptId.Value;
            // The form's code and version are applied before insert so the stored row carries
            // them.
            document.setDocType(document.docType, f.DocCode, f.DocVersion);
            document.insert();

            XmlDocument zapr = new XmlDocument();
            zapr.LoadXml(f.generateXml());
            // The request is written under document.Id, which exists only after insert, and is
            // saved in Windows-1251 by XmlUtil.saveIn1251.
            engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.saveIn1251(zapr));

            docXml = document.generateXmlHeaders(docNode);
            docXml.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;
            docNode = document.getDocumentXmlNode(docXml);
            XmlUtil.setAttrValue(docNode, "Источник", "CREATED");
            // ИдПол gets the destination office and КодНОРег the direct recipient; ИдФайл is the
            // file name without ".xml".
            XmlUtil.setAttrValue(docNode, "ИдПол", TaxCode2);
            XmlUtil.setAttrValue(docNode, "КодНОРег", TaxCode1);
            XmlUtil.setAttrValue(docNode, "ИдФайл", Path.GetFileNameWithoutExtension(document.filename));
            setXmlHeaders(f, document, docNode);
            document.insertDocContentXML(docXml);

            ICheckDocPlugin checkPlugin = engine.PluginsManager.getCheckDocPlugin(document);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            // A missing check plugin counts as a pass, so the document is marked CHECKED.
            if (checkPlugin == null || checkPlugin.check()) document.updateDocState("CHECKED");
            else
            {
                StringBuilder s = new StringBuilder();
                foreach (IMNSFormatError e in checkPlugin.getErrorList())
                    s.AppendLine("Ошибка в стр." + e.getErrorLine() + ", поз." + e.getErrorCol() + ": " + e.getErrorDesc());
                GenericArmGUI.getInstance().showWarningMessage("Форматно-логический контроль обнаружил ошибки в сгенерированном файле запроса:\r\n" + s.ToString() +
                    "\r\nРекомендуется отредактировать запрос (кнопка \"Правка\") для устранения проблем.");
            }
            // Unlike CreateFNSDocPlugin, the warrant step runs after the check and whatever its
            // result.
            addWarrantIfNeed(document, TaxCode1, TaxCode2);
            return document.Id;
        }

        /// <summary>
        /// IU_ZAPR_НОполучатель_НОназначения_ИНН[КПП]_дата_GUID.xml
        /// </summary>
        public static string generateFileName(CreateInfoRequest5Form form, CourierDocument document)
        {
            string taxCode2 = form.getTargetTaxcode();
            string taxCode1 = CourierEngine.isOneWindowMode() ? CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО") : taxCode2;
            CourierAbonent co = CourierEngine.Instance.LocalOrganization;
            // A 10-digit INN is followed by the KPP and a 12-digit INN stands alone: INN
            // 1234567890 with KPP 123401001 gives "1234567890123401001".
            string np = co.code + (co.code.Length == 10 ? co.getExtProperty("КПП") : "");
            // Guid.ToString() keeps the dashes here, unlike document.GUID, which is set without
            // them.
            return "IU_ZAPR_" + taxCode1 + "_" + taxCode2 + "_" + np + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString() + ".xml";
        }

        /// <summary>
        /// Заголовки запроса для списка документов и доверенности: НП, КПП, вид услуги, период, подписант
        /// </summary>
        public static void setXmlHeaders(CreateInfoRequest5Form form, CourierDocument document, XmlNode docnode)
        {
            CourierAbonent payer = form.payerAbn ?? CourierEngine.Instance.LocalOrganization;
            XmlUtil.setAttrValue(docnode, "КНД", CreateInfoRequest5Form.knd);
            XmlUtil.setAttrValue(docnode, "Версия", document.version);
            XmlUtil.setAttrValue(docnode, "ИНННП", payer.code);
            XmlUtil.setAttrValue(docnode, "НаимНП", payer.Name);
            // A 12-digit INN always gets an empty KPP, whatever the form's KPP box holds.
            XmlUtil.setAttrValue(docnode, "КПП", payer.code.Length == 12 ? "" : form.kppTextBox.Text);
            // The selected request type must be a TextAndValueItem; with no selection the cast
            // gives null and this line throws.
            XmlUtil.setAttrValue(docnode, "ВидУсл", (form.requestType.SelectedItem as TextAndValueItem).value);
            // A start or end date is written only while its picker is enabled, so service types
            // without a period carry no date attributes.
            if (form.startDate.Enabled) XmlUtil.setAttrValue(docnode, "ДатаНач", form.startDate.Value.ToString("dd.MM.yyyy"));
            if (form.endDate.Enabled) XmlUtil.setAttrValue(docnode, "ДатаКон", form.endDate.Value.ToString("dd.MM.yyyy"));
            string signer = "";
            // Item 0 takes the director of the local organization, even when the form has a
            // payerAbn.
            if (form.signerComboBox.SelectedIndex <= 0)
                signer = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
            else
            {
                CourierRefEntry cr = CourierEngine.Instance.Reference.get((form.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
                if (cr != null) signer = (cr.Value.Trim() + " " + cr.Val2.Trim() + " " + cr.Val3.Trim()).Trim();
            }
            XmlUtil.setAttrValue(docnode, "Подписант", signer);
        }

        public static void addWarrantIfNeed(CourierDocument doc, string TaxCode1, string TaxCode2)
        {
            // Messages are always shown, and the principal that is found is not kept.
            CreateFNSDocPlugin.addWarrantIfNeed(doc, true, TaxCode1, TaxCode2, new ImportNalogXmlPlugin534());
        }
    }
}
