/*
 * Creates a tax-office information-service request (КНД 1166101, version 5.05). A form collects
 * the request and the plugin builds a draft CourierDocument from it, finds the direct recipient
 * abonent, and stores the request XML in the file store and the header XML in the database. It
 * then runs the format check and adds a warrant document when the import plugin reports one is
 * needed. createDoc drives this whole flow and calls the static helpers generateFileName,
 * setXmlHeaders and addWarrantIfNeed, which take the form and document as arguments rather than
 * instance state.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.util;
using com.rennefen.mns.formatchecker.intf;
using Courier.NET.standard_plugins.nalog;
using MelveLin.GUI;
using CourierPluginNalogPFR;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class CreateInfoRequest505Plugin : Courier.NET.standard_plugins.nalog.CreateInfoRequestPlugin
    {
        /// <summary>
        /// Static, so it is shared by every instance; createDoc resets it to null each run and sets
        /// it only when a representative is picked in npComboBox.
        /// </summary>
        public static CourierAbonent doverAbn;

        /// <summary>
        /// base.init runs first, so these assignments replace any values the base sets for the same
        /// fields.
        /// </summary>
        protected override void init()
        {
            base.init();
            this.docType = "NALOGION534";
            this.code = "1166101";
            this.version = "5.05";
            this.ion5version = true;
        }

        /// <summary>
        /// Returns the new document Id, or null if the user cancels the form; on cancel nothing is
        /// inserted into the database.
        /// </summary>
        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            doverAbn = null;
            AvailableRecipientType = "НО";
           
            CreateInfoRequest505Form f = createEditForm();
            f.init(engine);

            this.document = new CourierDocument(this.engine.getDBConnection(), engine);
            this.document.init(doctype, code, version, "tmp", "Запрос на информационное обслуживание",
                engine.LocalOrganization.Id, engine.LocalOrganization.Id, "DRAFT");

            base.selectGroupForPrimaryDocument(false, false);

            this.document.GUID = MelveLin.util.TextUtils.getGUIDNoDashes();
            XmlDocument docXml = this.document.generateXmlHeaders();
            XmlNode docNode = this.document.getDocumentXmlNode(docXml);
            // Copying the clone's header node into the fresh one lets the form open prefilled with
            // the old request's values.
            if (docToClone != null)
            {
                copyDocNodeFromClone(docToClone, docNode);
            }

            f.Document = this.document;
            if (!f.edit(docNode)) return null; // edit cancelled

            document.description = f.Description;
            document.filename = generateFileName(f, document);

            bool isNo = (f.requestType.SelectedIndex == 4); //! Pay attention to the order of items in field

            // Целевой НО
            this.TaxCode2 = f.getTargetTaxcode();

            // Непосредственный получатель
            this.TaxCode1 = this.TaxCode2;
            // In one-window mode the direct recipient is the local organization's own tax office,
            // while TaxCode2 stays the form's target office.
            if (Courier.NET.engine.CourierEngine.isOneWindowMode()) TaxCode1 = engine.LocalOrganization.getExtProperty("КодНО");
            if (f.npComboBox.SelectedIndex > 0)
            {
                TextAndValueItem tavi = f.npComboBox.SelectedItem as TextAndValueItem;
                doverAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", new object[] { tavi.value });
            }

            string npEmailEnd = engine.LocalOrganization.email.Substring(engine.LocalOrganization.email.IndexOf("@")).Replace("'", "");
            string emailDomain = " AND ABN_EMAIL LIKE '%" + npEmailEnd + "' ";
            if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded()) emailDomain = "";
            // MAX picks the highest matching id when several active, unblocked abonents share the
            // code; no match gives null and the exception below.
            int? nalognoSubsystemId = MelveLin.util.DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_TYPE='НО' " + emailDomain + " AND ABN_BLOCKED=0 and ABN_DELETED=0", new object[] { TaxCode1 });
            if (!nalognoSubsystemId.HasValue) throw new Exception("Не удалось обнаружить НО (непосредственный получатель) с кодом " + TaxCode1);
            document.receiverAbnId = nalognoSubsystemId.Value;
            // The form may supply its own code and version, so the type is reset before insert.
            this.document.setDocType(this.document.docType, f.DocCode, f.DocVersion);
            // Insert must come before writing the file and headers, because both are keyed by
            // document.Id.
            this.document.insert();

            string xml = f.generateXml();
            XmlDocument ZaprDoc = new XmlDocument();
            ZaprDoc.LoadXml(xml);
            this.engine.getFileStore().writeFile(document.Id, document.filename, MelveLin.util.XmlUtil.saveIn1251(ZaprDoc));

            // Headers are regenerated after insert so the Инфо node can receive the final file
            // name.
            docXml = this.document.generateXmlHeaders(docNode);
            XmlNode infNode = docXml.SelectSingleNode("/Сообщение/Инфо");
            infNode.Attributes["ИмяФайла"].Value = document.filename;
            docNode = this.document.getDocumentXmlNode(docXml);

            MelveLin.util.XmlUtil.setAttrValue(docNode, "Источник", "CREATED");
            MelveLin.util.XmlUtil.setAttrValue(docNode, "Версия", version);
            MelveLin.util.XmlUtil.setAttrValue(docNode, "ИдПол", TaxCode2);
            MelveLin.util.XmlUtil.setAttrValue(docNode, "КодНОРег", TaxCode1);
            MelveLin.util.XmlUtil.setAttrValue(docNode, "ИдФайл", Path.GetFileNameWithoutExtension(f.Document.filename));
            setXmlHeaders(f, document, docNode);

            // The header XML is written and read back with the same Windows-1251 encoding, so the
            // stored string matches the encoding the writer declares.
            MemoryStream memStream = new MemoryStream();
            XmlWriter xmlwriter = new XmlTextWriter(memStream, Encoding.GetEncoding("Windows-1251"));
            docXml.WriteTo(xmlwriter);
            xmlwriter.Flush();
            memStream.Position = 0;
            StreamReader memreader = new StreamReader(memStream, Encoding.GetEncoding("Windows-1251"));
            string docxmlContent = memreader.ReadToEnd();
            document.insertDocContentXML(docxmlContent); // сохранение только в БД

            ICheckDocPlugin checkPlugin = engine.PluginsManager.getCheckDocPlugin(document);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            // Only a passing check moves the state to CHECKED; on failure the document stays as
            // created, the user sees the errors, and the Id is still returned.
            if (checkPlugin.check()) document.updateDocState("CHECKED");
            else
            {
                // отображаем в диалоговом окне список ошибок для пользователя
                StringBuilder s = new StringBuilder();
                foreach (IMNSFormatError e in checkPlugin.getErrorList())
                {
                    s.AppendLine("Ошибка в стр." + e.getErrorLine() + ", поз." + e.getErrorCol() + ": " + e.getErrorDesc());
                }
                GenericArmGUI.getInstance().showWarningMessage(
                    "Форматно-логический контроль обнаружил ошибки в сгенерированном файле запроса:\r\n" + s.ToString() +
                    "\r\nРекомендуется отредактировать запрос (кнопка \"Правка\") для устранения проблем.");
            }

            string TaxCode2Target = TaxCode2;
            // Outside one-window mode, item 4 means an unspecified tax office, and "0000" is used
            // as the network-wide target; addWarrantIfNeed maps it back to TaxCode1.
            if (!Courier.NET.engine.CourierEngine.isOneWindowMode() && f.requestType.SelectedIndex == 4)
            {
                // НО (неопределенному) - посылаем на всю сеть
                //! Pay attention to the order of items in the Запросы УВФ subtypes field
                TaxCode2Target = "0000";
            }

            addWarrantIfNeed(document, TaxCode1, TaxCode2Target);

            return document.Id;
        }

        protected CreateInfoRequest505Form createEditForm()
        {
            return new CreateInfoRequest505Form();
        }

        /// <summary>
        /// Fills the header attributes from the form's current state; createDoc calls it after the
        /// fixed routing attributes are set.
        /// </summary>
        public static void setXmlHeaders(CreateInfoRequest505Form form, CourierDocument document, XmlNode docnode)
        {
            MelveLin.util.XmlUtil.setAttrValue(docnode, "КНД", "1166101");
            MelveLin.util.XmlUtil.setAttrValue(docnode, "Версия", document.version);
            MelveLin.util.XmlUtil.setAttrValue(docnode, "ИНННП", form.payerAbn.code);
            MelveLin.util.XmlUtil.setAttrValue(docnode, "НаимНП", form.payerAbn.Name);
            string KPP = form.kppTextBox.Text;
            // A 12-character payer code clears KPP, so the attribute is written empty.
            if (form.payerAbn.code.Length == 12) KPP = "";
            MelveLin.util.XmlUtil.setAttrValue(docnode, "КПП", KPP);
            MelveLin.util.XmlUtil.setAttrValue(docnode, "ВидУсл", ((form.requestType.SelectedItem as TextAndValueItem).value));
            // The dates are written only while their pickers are enabled, formatted day.month.year
            // with leading zeros.
            if (form.startDate.Enabled) MelveLin.util.XmlUtil.setAttrValue(docnode, "ДатаНач", form.startDate.Value.ToString("dd.MM.yyyy"));
            if (form.endDate.Enabled) MelveLin.util.XmlUtil.setAttrValue(docnode, "ДатаКон", form.endDate.Value.ToString("dd.MM.yyyy"));
            string signer = "";
            // Item 0 means the local organization's director; any other item is looked up in the
            // "Физлица" reference. If that lookup fails, the signer stays empty.
            if (form.signerComboBox.SelectedIndex == 0)
            {
                //! NB: REALLY DIRECTOR OR DIRECTOR COPY (org.Instance.LocalOrganization)
                signer = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
            }
            else
            {
                //! From 'Физлица'
                CourierRefEntry cr = CourierEngine.Instance.Reference.get((form.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
                if (cr != null)
                    signer = (cr.Value.Trim() + " " + cr.Val2.Trim() + " " + cr.Val3.Trim()).Trim();
            }
            MelveLin.util.XmlUtil.setAttrValue(docnode, "Подписант", signer);
        }

        public static void addWarrantIfNeed(CourierDocument doc, string TaxCode1, string TaxCode2)
        {
            addWarrantIfNeed(doc, true, TaxCode1, TaxCode2);
        }

        /// <summary>
        /// Reads the INN and KPP headers stored for doc.Id, so the document must already be
        /// inserted. A missing INN header gives a null reference on the next line, while a missing
        /// KPP becomes "". The import plugin decides whether a warrant is needed and returns the
        /// abonent it is for.
        /// </summary>
        public static void addWarrantIfNeed(CourierDocument doc, bool showInfoMsg, string TaxCode1, string TaxCode2)
        {
            CourierDocHeaders innHeader = AGenericDBRecord.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='ИНННП'", new object[] { doc.Id });
            CourierDocHeaders kppHeader = AGenericDBRecord.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='КПП'", new object[] { doc.Id });
            string ipecode = innHeader.headerValue;
            string ipkpp = kppHeader == null ? "" : kppHeader.headerValue;
            ImportNalogDocPlugin ip = new ImportNalogXmlPlugin534();
            ip.setDocument(doc);
            CourierAbonent newDoverAbn = null;
            string signerFio = doc.getHeader("Подписант");
            if (ip.checkForWarrantNeeded(ipecode, ipkpp, signerFio, out newDoverAbn, showInfoMsg))
            {
                string TaxCode2Target = TaxCode2;
                // A network-wide "0000" target is replaced by the direct recipient, so the warrant
                // goes to a concrete tax office.
                if (TaxCode2 == "0000")
                {
                    TaxCode2Target = TaxCode1;
                }
                ip.addWarrantDocument(newDoverAbn, TaxCode1, TaxCode2Target);
            }
        }

        /// <summary>
        /// Repeats createDoc's TaxCode1/TaxCode2 choice. For example, TaxCode1 "7701", TaxCode2
        /// "7702" and a 10-character org code "1234567890" with KPP "123456789" give
        /// "IU_ZAPR_7701_7702_1234567890123456789_" plus today's yyyyMMdd, "_" and a new GUID, then
        /// ".xml". A 12-character org code gets no KPP appended, and the GUID keeps same-day names
        /// distinct.
        /// </summary>
        public static string generateFileName(CreateInfoRequest505Form form, CourierDocument document)
        {
            string TaxCode2 = form.getTargetTaxcode();
            string TaxCode1 = TaxCode2;
            CourierAbonent co = CourierEngine.Instance.LocalOrganization;
            if (Courier.NET.engine.CourierEngine.isOneWindowMode()) TaxCode1 = co.getExtProperty("КодНО");
            string nppEcode = co.code + (co.code.Length == 10 ? co.getExtProperty("КПП") : "");
            return "IU_ZAPR_" + TaxCode1 + "_" + TaxCode2 + "_" + nppEcode + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString() + ".xml";
        }
    }
}
