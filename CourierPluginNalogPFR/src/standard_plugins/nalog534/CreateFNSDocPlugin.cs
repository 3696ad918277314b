/*
 * Creates FNS format-534 documents from an extended document form. generateXMLForTransport has the
 * form's generator build the file to send and keeps it in xmlForTransport, and getRecipientId
 * picks the tax office subscriber. After the document row exists, afterDocumentInserted writes the
 * file name and form headers into the stored content XML. If the signer has no machine-readable
 * power of attorney, it then attaches a power of attorney, and finally runs the format check and
 * marks the document CHECKED. TaxCode1, TaxCode2 and SelectedDoveritel are instance state carried
 * between these steps. The static signer helpers read signerComboBox, where item 0 is the
 * organization's director.
 */
using System;
using System.Text;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using Courier.NET.standard_plugins.nalog;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using com.rennefen.mns.formatchecker.intf;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Создание документа ФНС (534-й формат) через форму его типа: заголовки документа, файл для
    /// передачи, доверенность представителя (если подписант без МЧД), форматно-логический контроль.
    /// </summary>
    [CourierDocPlugin]
    public class CreateFNSDocPlugin : DefaultCreateDocPlugin
    {
        /// <summary>
        /// НО - непосредственный получатель и НО назначения (в режиме "одного окна" различаются)
        /// </summary>
        protected string TaxCode1;
        /// <summary>
        /// Set in afterDocumentInserted. TaxCode1 differs from TaxCode2 only in one-window mode,
        /// where it holds the organization's КодНО.
        /// </summary>
        protected string TaxCode2;
        /// <summary>
        /// Сформированный формой файл для передачи
        /// </summary>
        protected XmlDocument xmlForTransport;
        /// <summary>
        /// Доверитель, выбранный при добавлении доверенности (повторно не спрашивается)
        /// </summary>
        public CourierAbonent SelectedDoveritel;

        protected override void init()
        {
            base.init();
            docType = "NALOGXML534";
        }

        public override XmlDocument generateXMLForTransport(CourierDocumentBaseForm form)
        {
            // The form must be a CourierExtDocForm; with any other form the as-cast gives null and
            // the call throws NullReferenceException.
            xmlForTransport = (form as CourierExtDocForm).createGenerator().generateXMLForTransport();
            return xmlForTransport;
        }

        /// <summary>
        /// Получатель - НО с кодом из формы (в режиме "одного окна" - НО организации)
        /// </summary>
        protected override int getRecipientId(CourierDocumentBaseForm form)
        {
            string taxCode = (form as CourierExtDocForm).taxAgency.getValue();
            if (CourierEngine.isOneWindowMode())
                taxCode = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");
            string domain = CourierEngine.Instance.LocalOrganization.email ?? "";
            if (domain.IndexOf("@") > 0)
                domain = domain.Substring(domain.IndexOf("@"));
            string s = isCheckRcptByDomainNeeded() ? " AND ABN_EMAIL LIKE @param2 " : "";
            // MAX picks the highest id when several active tax office records share the code. With
            // no match it returns NULL, which triggers the exception below. @param2 is always
            // passed but is used only when the domain check adds its condition.
            int? abnId = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_TYPE='НО' AND ABN_BLOCKED=0 and ABN_DELETED=0 " + s, taxCode, "%" + domain);
            if (abnId == null)
                throw new Exception("Не удалось обнаружить НО (непосредственный получатель) с кодом " + taxCode);
            return abnId.Value;
        }

        protected override void afterDocumentInserted(CourierDocumentBaseForm form)
        {
            CourierExtDocForm cdf = form as CourierExtDocForm;
            // The codes are worked out again here because getRecipientId does not store them.
            TaxCode2 = cdf.taxAgency.getValue();
            TaxCode1 = TaxCode2;
            if (CourierEngine.isOneWindowMode())
                TaxCode1 = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(document.getDocContentXML());
            // Writes the final file name into the header's Инфо element so the stored content XML
            // matches document.filename.
            xml.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;
            XmlNode docNode = document.getDocumentXmlNode(xml);
            EditFNSDocPlugin.setDocHeaders(docNode, cdf);
            document.updateDocContentXML(xml);

            bool addWarrantSuccess = true;
            // A power of attorney is looked for only when the signer has no machine-readable one.
            // For the director (item 0) getMCHD always returns "", so addWarrantIfNeed still runs
            // and decides for itself.
            if (String.IsNullOrEmpty(getMCHD(cdf)))
            {
                try
                {
                    addWarrantIfNeed(TaxCode1, TaxCode2);
                }
                catch (Exception e)
                {
                    RennefenLogger.error("Ошибка добавления доверенности", e);
                    GenericArmGUI.getInstance().showWarningMessage("Создание прервано из-за ошибки добавления доверенности: " + e.Message +
                        "\r\nДокумент БУДЕТ сохранен в БД, однако Вам необходимо устранить проблемы с доверенностью, открыть файл на редактирование и сохранить с добавлением доверенности, иначе он будет отвергнут в НО.");
                    addWarrantSuccess = false;
                }
            }

            if (addWarrantSuccess)
            {
                ICheckDocPlugin plugin = engine.PluginsManager.getCheckDocPlugin(document);
                // Without a check plugin for this document type the state is left unchanged.
                if (plugin == null)
                    return;
                if (plugin.check())
                    document.updateDocState("CHECKED");
                else
                {
                    StringBuilder sb = new StringBuilder();
                    // Each format error becomes one line with its row, column and description,
                    // shown together in a single warning.
                    foreach (IMNSFormatError error in plugin.getErrorList())
                        sb.AppendLine("Ошибка в стр." + error.getErrorLine() + ", поз." + error.getErrorCol() + ": " + error.getErrorDesc());
                    GenericArmGUI.getInstance().showWarningMessage("Форматно-логический контроль обнаружил ошибки в сгенерированном файле:\r\n" + sb.ToString() +
                        "\r\nРекомендуется отредактировать документ (кнопка \"Правка\") для устранения проблем.");
                }
            }
        }

        /// <summary>
        /// Доверенность представителя к документу, если подписант - не руководитель
        /// </summary>
        public virtual void addWarrantIfNeed(string TaxCode1, string TaxCode2)
        {
            // Once a principal is known, the warrant is added for it directly, without
            // checkForWarrantNeeded and without asking the user again.
            if (SelectedDoveritel != null)
            {
                ImportNalogXmlPlugin534 ip = new ImportNalogXmlPlugin534();
                ip.setDocument(document);
                ip.addWarrantDocument(SelectedDoveritel, TaxCode1, TaxCode2);
                return;
            }
            // Only a non-null principal is remembered, so a later call asks again if no warrant
            // was needed this time.
            CourierAbonent doverit = addWarrantIfNeed(document, true, TaxCode1, TaxCode2, new ImportNalogXmlPlugin534());
            if (doverit != null) SelectedDoveritel = doverit;
        }

        /// <summary>
        /// Проверяет по заголовкам документа (ИНННП, КПП, Подписант), нужна ли доверенность, и
        /// прикладывает её средствами импортера. Возвращает доверителя или null.
        /// </summary>
        public static CourierAbonent addWarrantIfNeed(CourierDocument doc, bool showInfoMsg, string TaxCode1, string TaxCode2, ImportNalogDocPlugin importer)
        {
            importer.setDocument(doc);
            string inn = doc.getHeader("ИНННП");
            string kpp = doc.getHeader("КПП") ?? "";
            string signerFio = doc.getHeader("Подписант");
            string signerType = doc.getHeader("ПрПодп");
            // A missing signer-type header is treated as "1", the director.
            if (String.IsNullOrEmpty(signerType)) signerType = "1";
            CourierAbonent doveritel = null;
            // A false result means no warrant is needed, and null is returned; otherwise doveritel
            // holds the principal to attach.
            if (!importer.checkForWarrantNeeded(inn, kpp, signerFio, signerType, out doveritel, showInfoMsg))
                return null;
            // "0000" не может быть адресатом доверенности: она направляется непосредственному получателю
            importer.addWarrantDocument(doveritel, TaxCode1, TaxCode2 == "0000" ? TaxCode1 : TaxCode2);
            return doveritel;
        }

        /// <summary>
        /// ФИО подписанта: руководитель организации (элемент 0) или лицо из справочника "Физлица"
        /// </summary>
        public static string getSignerFIO(CourierExtDocForm form)
        {
            // An index of 0, or -1 when nothing is selected, means the director, taken from
            // payerAbn or, when that is null, from the local organization.
            if (form.signerComboBox.SelectedIndex <= 0)
                return CourierAbonentNP.getDirectorFIO(form.payerAbn ?? CourierEngine.Instance.LocalOrganization);
            CourierRefEntry cr = getSignerEntry(form);
            // The outer Trim removes the gaps left by empty parts, so "A", "B" and "" give "A B".
            return cr == null ? "" : (cr.Value.Trim() + " " + cr.Val2.Trim() + " " + cr.Val3.Trim()).Trim();
        }

        /// <summary>
        /// Признак подписанта: 1 - руководитель, 2 - представитель
        /// </summary>
        public static string getSignerType(CourierExtDocForm form)
        {
            // An index of -1, nothing selected, also counts as the director, "1".
            return form.signerComboBox.SelectedIndex <= 0 ? "1" : "2";
        }

        /// <summary>
        /// Номер машиночитаемой доверенности представителя (из справочника "Физлица"), иначе ""
        /// </summary>
        public static string getMCHD(CourierExtDocForm form)
        {
            if (form.signerComboBox.SelectedIndex <= 0)
                return "";
            CourierRefEntry cr = getSignerEntry(form);
            // A person with no МЧД column value yields "", which makes afterDocumentInserted look
            // for a paper power of attorney.
            return cr == null ? "" : (cr.getColumnValue("МЧД") ?? "");
        }

        private static CourierRefEntry getSignerEntry(CourierExtDocForm form)
        {
            // Returns null when the selected item is not a TextAndValueItem, and the callers then
            // return "".
            TextAndValueItem item = form.signerComboBox.SelectedItem as TextAndValueItem;
            if (item == null)
                return null;
            return CourierEngine.Instance.Reference.get(item.value, "Физлица");
        }
    }
}
