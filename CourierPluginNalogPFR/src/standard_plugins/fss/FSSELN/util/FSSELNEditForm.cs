/*
 * Editor for the employer's answer to an ELN: it holds the number and SNILS, the employer's
 * details, the sender's contacts and the benefit amounts. fillFormValues fills the form from the
 * ELN XML received from the service and keeps that XML's row in OrigRow. When a saved document is
 * opened, loadFromXML rebuilds OrigRow from the document file if it is still unset.
 * generateTransportXml then wraps everything in a prParseReestrFile SOAP envelope. It copies every
 * element of OrigRow and overrides or removes the employer fields with the form's values, so
 * OrigRow must be set first for the service data to be carried over.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierNETLib.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util
{
    /// <summary>
    /// Данные работодателя для ЭЛН (ответ страхователя, формат 1.1): реквизиты страхователя, отправитель,
    /// суммы пособия. Транспортный XML - SOAP-сообщение prParseReestrFile со строкой ЭЛН (ROW).
    /// </summary>
    [CourierDocForm]
    public class FSSELNEditForm : CourierDocumentBaseForm, IGeneratingTransportXml
    {
        /// <summary>
        /// Every element of the transport message is created in this namespace with the prefix fil.
        /// </summary>
        public const string NS = FSSELNResponseBase.XMLNS_ELN;

        /// <summary>
        /// The number, SNILS and correction fields are created read-only. All the other boxes can
        /// be edited.
        /// </summary>
        public CourierTextBox ELNCodeLabel;
        public CourierTextBox SNILSLabel;
        public CourierTextBox CorrectionLabel;
        public CourierTextBox EmployerNameEdit;
        public CourierTextBox EmplRegNumEdit;
        public CourierTextBox EmplPodchCodeEdit;
        public CourierTextBox FIODirEdit;
        public CourierTextBox FIOBuhEdit;
        public CourierTextBox FIOSender;
        public CourierTextBox EmailSenderEdit;
        public CourierTextBox PhoneSenderEdit;
        public CourierTextBox AvgSalEdit;
        public CourierTextBox EmplPayEdit;
        public CourierTextBox FSSPayEdit;
        public CourierTextBox TotalPayEdit;
        public Label ELNInfolabel;

        /// <summary>
        /// Row index used by field() for layout. Each call places its row 30 pixels below the
        /// previous one and advances the index.
        /// </summary>
        private int row = 0;

        /// <summary>
        /// Строка ЭЛН, полученная с сервиса: переносится в ответ с данными работодателя
        /// </summary>
        public XmlNode OrigRow { get; set; }

        public FSSELNEditForm()
        {
            DocType = "ФСС";
            DocCode = "ЭЛН_Ответ";
            DocVersion = "V11";
            Text = "Данные работодателя для ЭЛН";
            StartPosition = FormStartPosition.CenterParent;
            AutoScroll = true;
            ClientSize = new Size(560, 620);

            ELNInfolabel = new Label() { Location = new Point(12, 36), Size = new Size(530, 18) };
            Controls.Add(ELNInfolabel);
            // Row 0 is left to the info label at y = 36, so the first field lands at y = 66.
            row = 1;
            ELNCodeLabel = field("Номер ЭЛН", "LN_CODE", 12, true);
            SNILSLabel = field("СНИЛС", "SNILS", 14, true);
            // This box is not among the fields that generateTransportXml writes, so its value
            // never reaches the transport XML.
            CorrectionLabel = field("Признак исправления", "Исправление", 20, true);
            EmployerNameEdit = field("Наименование страхователя", "EMPLOYER", 255, false);
            EmplRegNumEdit = field("Рег. номер страхователя", "EMPL_REG_NO", 10, false);
            EmplPodchCodeEdit = field("Код подчиненности", "EMPL_PARENT_NO", 90, false);
            FIODirEdit = field("Руководитель", "EMPL_CHIEF", 90, false);
            FIOBuhEdit = field("Главный бухгалтер", "EMPL_ACCOUNTANT", 90, false);
            FIOSender = field("Отправитель (ФИО)", "AUTHOR", 120, false);
            EmailSenderEdit = field("E-mail отправителя", "EMAIL", 40, false);
            PhoneSenderEdit = field("Телефон отправителя", "PHONE", 30, false);
            AvgSalEdit = field("Средний дневной заработок", "BASE_AVG_DAILY_SAL", 20, false);
            EmplPayEdit = field("Сумма за счет работодателя", "EMPL_PAYMENT", 20, false);
            FSSPayEdit = field("Сумма за счет СФР", "FSS_PAYMENT", 20, false);
            TotalPayEdit = field("Итого начислено", "TOTAL_PAYMENT", 20, false);
            // field() sets DontCheckEmpty on every box. Only these two boxes are additionally
            // marked Required.
            EmplRegNumEdit.Required = true;
            EmployerNameEdit.Required = true;

        }

        /// <summary>
        /// Adds a label at x = 12 and a text box at x = 220 on the current row, then advances row.
        /// For row 1: y = 36 + 1 × 30 = 66, the box is placed at 66 and the label 3 pixels lower,
        /// at 69.
        /// </summary>
        private CourierTextBox field(string title, string tag, int maxLength, bool readOnly)
        {
            int y = 36 + row * 30;
            Controls.Add(new Label() { Text = title + ":", Location = new Point(12, y + 3), Size = new Size(200, 18) });
            CourierTextBox box = new CourierTextBox() { Location = new Point(220, y), Width = 320, MaxLength = maxLength, XmlTagName = tag, Description = title, ReadOnly = readOnly };
            box.DontCheckEmpty = true;
            Controls.Add(box);
            row++;
            return box;
        }

        /// <summary>
        /// Значение первого тэга исходного ЭЛН с этим именем (без учета регистра и подчеркиваний) - в поле
        /// </summary>
        public static void setValueFromOrigXml(XmlDocument origDoc, CourierTextBox control, string tagName, FSSELNUtil.ElnVersions elnVersion)
        {
            // Searches the whole document, not only the row. When no element matches, the control
            // gets an empty string.
            control.setValue(FSSELNResponseBase.getValue(origDoc, tagName));
        }

        /// <summary>
        /// Заполнение формы по исходному ЭЛН (строка ROW): номер, СНИЛС и уже указанные суммы
        /// </summary>
        public static void fillFormValues(FSSELNEditForm form, XmlDocument origDoc, FSSELNUtil.ElnVersions elnVersion)
        {
            // The row is searched in any namespace, first as ROW and then as row. If neither
            // exists, the document element itself becomes OrigRow, and all of its child elements
            // will then be copied into the transport row.
            XmlNodeList rows = origDoc.GetElementsByTagName("ROW", "*");
            if (rows.Count == 0)
                rows = origDoc.GetElementsByTagName("row", "*");
            form.OrigRow = rows.Count > 0 ? rows[0] : origDoc.DocumentElement;
            // The number is always overwritten. SNILS is filled only when the box is still empty,
            // so a value set earlier by the caller is kept.
            form.ELNCodeLabel.setValue(FSSELNResponseBase.getValue(origDoc, "LN_CODE"));
            if (string.IsNullOrEmpty(form.SNILSLabel.getValue()))
                form.SNILSLabel.setValue(FSSELNResponseBase.getValue(origDoc, "SNILS"));
            // The amounts are read from OrigRow rather than the whole document. An empty or
            // missing value leaves the box's current content in place.
            foreach (CourierTextBox box in new[] { form.AvgSalEdit, form.EmplPayEdit, form.FSSPayEdit, form.TotalPayEdit })
            {
                string v = FSSELNResponseBase.getValue(form.OrigRow, box.XmlTagName);
                if (!string.IsNullOrEmpty(v))
                    box.setValue(v);
            }
        }

        /// <summary>
        /// Runs after the base class has loaded the fields. OrigRow is rebuilt only when
        /// fillFormValues has not already set it, by reading the stored file as UTF-8 text and
        /// taking its first ROW element in any namespace. Only the uppercase tag name is tried
        /// here.
        /// </summary>
        public override void loadFromXML(XmlNode docNode)
        {
            base.loadFromXML(docNode);
            if (OrigRow == null && Document != null)
            {
                try
                {
                    XmlDocument file = new XmlDocument();
                    file.LoadXml(Encoding.UTF8.GetString(Document.getFile()));
                    XmlNodeList rows = file.GetElementsByTagName("ROW", "*");
                    if (rows.Count > 0)
                        OrigRow = rows[0];
                }
                catch (Exception ex)
                {
                    // A read or parse failure is only logged. OrigRow then stays null, and the
                    // transport row will hold the form fields alone.
                    RennefenLogger.warn("Не удалось прочитать строку ЭЛН документа: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Matches child elements by local name only, ignoring namespace. If several match, the
        /// loop keeps the last one, so only that one is changed or removed. An empty value removes
        /// the element, so no empty tag is sent. Otherwise the element is created in NS when
        /// missing, appended at the end of the row, and its text is replaced.
        /// </summary>
        private static void set(XmlElement row, string name, string value)
        {
            XmlElement e = null;
            foreach (XmlNode n in row.ChildNodes)
                if (n is XmlElement && n.LocalName == name)
                    e = (XmlElement)n;
            if (string.IsNullOrEmpty(value))
            {
                if (e != null)
                    row.RemoveChild(e);
                return;
            }
            if (e == null)
                e = (XmlElement)row.AppendChild(row.OwnerDocument.CreateElement("fil", name, NS));
            e.InnerText = value;
        }

        /// <summary>
        /// SOAP-сообщение prParseReestrFile: строка ЭЛН с данными работодателя
        /// </summary>
        public byte[] generateTransportXml()
        {
            // The envelope is built directly here instead of through
            // FSSSOAPBase.generateSOAPTemplate. The fil prefix is declared once on Envelope so
            // that child elements can use it.
            XmlDocument doc = new XmlDocument();
            XmlElement env = (XmlElement)doc.AppendChild(doc.CreateElement("soapenv", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/"));
            env.SetAttribute("xmlns:fil", NS);
            env.AppendChild(doc.CreateElement("soapenv", "Header", "http://schemas.xmlsoap.org/soap/envelope/"));
            XmlElement body = (XmlElement)env.AppendChild(doc.CreateElement("soapenv", "Body", "http://schemas.xmlsoap.org/soap/envelope/"));
            XmlElement op = (XmlElement)body.AppendChild(doc.CreateElement("fil", "prParseReestrFile", NS));
            XmlElement request = (XmlElement)op.AppendChild(doc.CreateElement("fil", "request", NS));
            // The registration number is written empty if the field is empty, because it does not
            // go through set().
            request.AppendChild(doc.CreateElement("fil", "regNum", NS)).InnerText = EmplRegNumEdit.getValue();
            XmlElement file = (XmlElement)request.AppendChild(doc.CreateElement("fil", "pXmlFile", NS));
            XmlElement rowset = (XmlElement)file.AppendChild(doc.CreateElement("fil", "ROWSET", NS));
            // "2.0" is written only for DocVersion "V20". The constructor sets "V11", so the
            // default result is "1.1".
            rowset.SetAttribute("version", DocVersion == "V20" ? "2.0" : "1.1");
            rowset.SetAttribute("software", "Courier.NET");
            rowset.SetAttribute("author", FIOSender.getValue());
            rowset.SetAttribute("phone", PhoneSenderEdit.getValue());
            rowset.SetAttribute("email", EmailSenderEdit.getValue());

            // Each child element of OrigRow is recreated under the same local name in NS, with its
            // inner XML copied as text. Non-element nodes are skipped. The form values below are
            // applied after the copy, so they take precedence.
            XmlElement row = (XmlElement)rowset.AppendChild(doc.CreateElement("fil", "ROW", NS));
            if (OrigRow != null)
                foreach (XmlNode n in OrigRow.ChildNodes)
                    if (n is XmlElement)
                    {
                        XmlElement copy = (XmlElement)row.AppendChild(doc.CreateElement("fil", n.LocalName, NS));
                        copy.InnerXml = ((XmlElement)n).InnerXml;
                    }
            set(row, "LN_CODE", ELNCodeLabel.getValue());
            set(row, "SNILS", SNILSLabel.getValue());
            // The sender's name, phone and email go into ROWSET attributes, not into the row.
            // Those attributes are written even when empty.
            foreach (CourierTextBox box in new[] { EmployerNameEdit, EmplRegNumEdit, EmplPodchCodeEdit, FIODirEdit, FIOBuhEdit, AvgSalEdit, EmplPayEdit, FSSPayEdit, TotalPayEdit })
                set(row, box.XmlTagName, box.getValue());
            // The result is encoded as UTF-8 without a byte order mark.
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
