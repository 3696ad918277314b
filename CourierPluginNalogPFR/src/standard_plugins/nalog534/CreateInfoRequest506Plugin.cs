/*
 * Builds and stores an information-service request document. `createDoc` is the entry point: it
 * opens an edit form, finds the receiving tax-office abonent, and inserts the document. It then
 * saves the form's XML body to the file store, writes the header XML, runs the format check and
 * finally may attach a warrant. The static helpers `setXmlHeaders`, `generateFileName` and
 * `addWarrantIfNeed` hold the header rules, file naming and warrant decision. The static
 * `doverAbn` is reset at the start of every `createDoc` call and shared by all instances.
 */
using System;
using System.Text;
using Courier.NET.engine;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using System.Windows.Forms;
using Courier.NET.VisualComponents;
using MelveLin.GUI;
using MelveLin.engine;
using System.IO;
using Courier.NET.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Request plugin for version 5.06; it reuses the 5.05 plugin and replaces its document
    /// creation.
    /// </summary>
    public class CreateInfoRequest506Plugin : CreateInfoRequest505Plugin
    {
        /// <summary>
        /// Static, so one value is shared by every instance and overwritten by each `createDoc`
        /// call; it stays null unless a taxpayer other than the first combo entry is picked.
        /// </summary>
        public static CourierAbonent doverAbn;

        protected override void init()
        {
            base.init();
            // Runs after `base.init()` so that the value set by the base class is replaced.
            version = "5.06";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            // Cleared first so that a taxpayer chosen in an earlier call does not carry over.
            doverAbn = null;
            AvailableRecipientType = "НО";
            CreateInfoRequest506Form form = createEditForm();
            form.init(engine);
            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(doctype, code, version, "tmp", "Запрос на информационное обслуживание", engine.LocalOrganization.Id, engine.LocalOrganization.Id, "DRAFT");
            bool isNegociate = false;
            base.selectGroupForPrimaryDocument(isNegociate, false);
            document.GUID = TextUtils.getGUIDNoDashes();
            XmlDocument xml = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(xml);
            
            if (docToClone != null)
            {   
                copyDocNodeFromClone(docToClone, docNode);
            }
            form.Document = document;

            // On cancel, nothing has been inserted yet, so returning null leaves no database rows
            // behind.
            if (!form.edit(docNode))
            {
                return null;
            }
            document.description = form.Description;
            document.filename = generateFileName(form, document);
            // `TaxCode2` is the form's target office and `TaxCode1` the registering one. They
            // differ only in one-window mode, e.g. target 7701 with local КодНО 7700 gives
            // `TaxCode1` 7700 and `TaxCode2` 7701.
            TaxCode2 = form.getTargetTaxcode();
            TaxCode1 = TaxCode2;
            if (CourierEngine.isOneWindowMode())
                TaxCode1 =engine.LocalOrganization.getExtProperty("КодНО");
            // Index 0 means no taxpayer selected; any other entry carries the abonent id in its
            // value.
            if (form.npComboBox.SelectedIndex > 0)
            {
                TextAndValueItem np = form.npComboBox.SelectedItem as TextAndValueItem;
                doverAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", np.value);
            }
            string domain = engine.LocalOrganization.email.Substring(engine.LocalOrganization.email.IndexOf("@")).Replace("'", "");
            string additionDomainCondition = " AND ABN_EMAIL LIKE @param2 ";
            if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded()) 
                additionDomainCondition = "";
            // `param2` becomes "%@b.ru", so `LIKE` matches emails ending in the local domain; with
            // the domain check off, the condition is empty and `param2` goes unused. `MAX` picks
            // the highest matching id, and NULL means no match.
            int? receiverAbnId = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_TYPE='НО' " + additionDomainCondition +" AND ABN_BLOCKED=0 and ABN_DELETED=0", TaxCode1, "%" + domain);
            if (receiverAbnId == null)
                throw new Exception("Не удалось обнаружить НО (непосредственный получатель) с кодом " + TaxCode1);
            document.receiverAbnId = receiverAbnId.Value;
            
            document.setDocType(document.docType, form.DocCode, form.DocVersion);
            // Inserting assigns `document.Id`, which the file store write, headers, history and
            // warrant steps all need.
            document.insert();

            string content = form.generateXml();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);

            engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.saveIn1251(doc));

            // Headers are rebuilt from the edited `docNode`, so `docNode` must be fetched again
            // from the new `XmlDocument` before it is changed.
            xml = document.generateXmlHeaders(docNode);

            xml.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;

            docNode = document.getDocumentXmlNode(xml);
            XmlUtil.setAttrValue(docNode, "Источник", "CREATED");
            XmlUtil.setAttrValue(docNode, "Версия", version);

            XmlUtil.setAttrValue(docNode, "ИдПол", TaxCode2);
            XmlUtil.setAttrValue(docNode, "КодНОРег", TaxCode1);
            XmlUtil.setAttrValue(docNode, "ИдФайл", System.IO.Path.GetFileNameWithoutExtension(form.Document.filename));

            setXmlHeaders(form, document, docNode);

            // Writes the headers through a Windows-1251 writer and reads them back with the same
            // encoding, giving the text stored by `insertDocContentXML`.
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.GetEncoding("Windows-1251"));
            xml.WriteTo(writer);
            writer.Flush();
            stream.Position = 0;
            StreamReader reader = new StreamReader(stream, System.Text.Encoding.GetEncoding("Windows-1251"));
            string headerContent = reader.ReadToEnd();

            document.insertDocContentXML(headerContent);

            ICheckDocPlugin checkPlugin = engine.PluginsManager.getCheckDocPlugin(document);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

            // A failed check does not stop creation: the state stays unchanged, the errors are
            // shown with line and position, and the id is still returned.
            if (checkPlugin.check())
                document.updateDocState("CHECKED");
            else
            {
                StringBuilder sb = new StringBuilder();
                foreach (com.rennefen.mns.formatchecker.intf.IMNSFormatError error in checkPlugin.getErrorList())
                {
                    sb.AppendLine("Ошибка в стр." + error.getErrorLine().ToString() + ", поз." + error.getErrorCol().ToString() + ": " + error.getErrorDesc());
                }

                GenericArmGUI.getInstance().showWarningMessage("Форматно-логический контроль обнаружил ошибки в сгенерированном файле запроса:\r\n" + sb.ToString() +
                "\r\nРекомендуется отредактировать запрос (кнопка \"Правка\") для устранения проблем.");
            }

            string printCode = TaxCode2;

            // Request type index 4 (signers) sends "0000", which `addWarrantIfNeed` replaces with
            // `TaxCode1` before adding the warrant.
            if (!CourierEngine.isOneWindowMode() && form.requestType.SelectedIndex == 4)
            {
                // выбран пункт Подписантов выбираем все
                printCode = "0000";
            }

            addWarrantIfNeed(document, TaxCode1, printCode);

            return document.Id;
        }


        protected CreateInfoRequest506Form createEditForm()
        {
            return new CreateInfoRequest506Form();
        }

        /// <summary>
        /// Writes the request attributes onto the header node. КПП is blanked for a 12-character
        /// taxpayer code, and each date is written only when its control is enabled. Signer index 0
        /// uses the local organization's director; any other index looks the person up in "Физлица"
        /// and joins three trimmed parts, or leaves the signer empty if none is found. ПрПодп is
        /// "2" when a warrant is needed, else "1".
        /// </summary>
        public static void setXmlHeaders(CreateInfoRequest506Form form, CourierDocument document, XmlNode docnode)
        {
            XmlUtil.setAttrValue(docnode, "КНД", "1166101");
            XmlUtil.setAttrValue(docnode, "Версия", document.version);
            XmlUtil.setAttrValue(docnode, "ИНННП", form.payerAbn.code);
            XmlUtil.setAttrValue(docnode, "НаимНП", form.payerAbn.Name);
            string kppValue = form.kppTextBox.Text;
            if(form.payerAbn.code.Length == 12)
                kppValue = "";
            XmlUtil.setAttrValue(docnode, "КПП", kppValue);
            XmlUtil.setAttrValue(docnode, "ВидУсл", (form.requestType.SelectedItem as TextAndValueItem).value);
            if (form.startDate.Enabled)
                XmlUtil.setAttrValue(docnode, "ДатаНач", form.startDate.Value.ToString("dd.MM.yyyy"));
            if (form.endDate.Enabled)
                XmlUtil.setAttrValue(docnode, "ДатаКон", form.endDate.Value.ToString("dd.MM.yyyy"));

            string signer = "";

            if (form.signerComboBox.SelectedIndex == 0)
            {
                signer = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
            }
            else
            {
                CourierRefEntry physLic = CourierEngine.Instance.Reference.get((form.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
                if (physLic != null)
                    signer = (physLic.Value.Trim() + " " + physLic.Val2.Trim() + " " + physLic.Val3.Trim()).Trim();
            }

            XmlUtil.setAttrValue(docnode, "Подписант", signer);
            XmlUtil.setAttrValue(docnode, "ПрПодп", form.IsWarrantNeeded ? "2" : "1");
        }

        /// <summary>
        /// Same as the four-argument overload, with the information message shown.
        /// </summary>
        public static void addWarrantIfNeed(CourierDocument doc, string TaxCode1, string TaxCode2)
        {
            addWarrantIfNeed(doc, true, TaxCode1, TaxCode2);
        }

        /// <summary>
        /// Reads the ИНННП and КПП header rows saved for `doc.Id`, using "" when КПП is absent.
        /// `ImportNalogXmlPlugin534` then decides from INN, KPP, signer and ПрПодп whether a
        /// warrant is needed and returns the proxy abonent it adds.
        /// </summary>
        public static void addWarrantIfNeed(CourierDocument doc, bool showInfoMsg, string TaxCode1, string TaxCode2)
        {
            CourierDocHeaders npInnNode = CourierDocHeaders.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='ИНННП'", doc.Id);
            CourierDocHeaders npKppNode = CourierDocHeaders.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='КПП'", doc.Id);

            string innValue = npInnNode.headerValue;
            string kppValue = npKppNode == null ? "" : npKppNode.headerValue;

            ImportNalogDocPlugin plugin = new ImportNalogXmlPlugin534();
            plugin.setDocument(doc);

            CourierAbonent doverAbnIn = null;
            string signer = doc.getHeader("Подписант");
            string prpodp = doc.getHeader("ПрПодп");
            bool cr = plugin.checkForWarrantNeeded(innValue, kppValue, signer, prpodp, out doverAbnIn, showInfoMsg);

            if (cr)
            {
                string TaxCode2_1 = TaxCode2;
                if (TaxCode2 == "0000")
                {
                    TaxCode2_1 = TaxCode1;
                }
                plugin.addWarrantDocument(doverAbnIn, TaxCode1, TaxCode2_1);
            }
        }


        /// <summary>
        /// Produces IU_ZAPR_&lt;operating office&gt;_&lt;target
        /// office&gt;_&lt;sender&gt;_&lt;yyyyMMdd&gt;_&lt;dashed GUID&gt;.xml. The operating office
        /// equals the target unless one-window mode reads КодНО.
        /// </summary>
        public static string generateFileName(CreateInfoRequest506Form form, CourierDocument document)
        {
            string mnsCode=form.getTargetTaxcode();
            string opersNO = mnsCode;
            CourierAbonent me = CourierEngine.Instance.LocalOrganization;
            if (CourierEngine.isOneWindowMode())
                opersNO = me.getExtProperty("КодНО");
            // A 10-character code gets the КПП appended, e.g. "1234567890" plus "123401001"; any
            // other length is used alone.
            string sender = me.code + (me.code.Length == 10 ? me.getExtProperty("КПП") : "");

            return "IU_ZAPR_" + opersNO + "_" + mnsCode + "_" + sender + "_" + System.DateTime.Now.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString() + ".xml";
        }

    }
}
