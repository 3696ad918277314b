/*
 * A form for editing a represented person's record, with a warrant tab for its number, dates,
 * certifier, signer, place of authority and checked authority codes. The constructor builds the
 * controls and the fixed list of codes, and OnLoad fills the certifier and signer drop-downs, each
 * with a placeholder at index 0. validateForm runs the base checks, then the warrant checks, and
 * stops at the first failure. saveStateCustom writes the warrant to the record's XML node as a
 * serialized list plus optional CertifierInn and ПодписантУП elements, and loadStateCustom reads
 * them back. loadStateCustom picks from the drop-downs, so they must already be filled by OnLoad.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.Utils;
using MelveLin.engine;

namespace CourierPluginNalogPFR {
    public partial class DoveritelEditForm : Courier.NET.TaxpayerEditForm {
        public const string ABN_TYPE_DOVERITEL = "ПредстЛицо";
        /// <summary>
        /// Active, non-deleted, non-blocked certifier records, loaded in OnLoad; loadStateCustom
        /// searches it by code, so it is null until OnLoad has run.
        /// </summary>
        List<CourierAbonent> certifiers ;

        /// <summary>
        /// The getter always returns the constant above, whatever was passed to the setter; the
        /// setter only forwards the value to the base class.
        /// </summary>
        public override string AbnType {
            get {
                return ABN_TYPE_DOVERITEL;
            }
            set {
                base.AbnType = value;
            }
        }

        public DoveritelEditForm()
        {
            // While plugins are still loading, the constructor stops here, leaving the designer
            // controls uncreated and the list empty.
            if (GenericPluginsManager.pluginsLoadingInProgress) return;
            InitializeComponent() ;
            fillPolnomochList();
            // Removing and re-adding the extra tab moves it to the end of the tab strip, after the
            // warrant tab added in InitializeComponent.
            tabControl1.TabPages.Remove(this.tabPageExtra);
            tabControl1.TabPages.Add(this.tabPageExtra);
        }

        /// <summary>
        /// The first column holds the two-digit code that saveStateCustom stores and
        /// loadStateCustom matches; the second is the text shown to the user.
        /// </summary>
        protected void fillPolnomochList()
        {
            PolnomochList.Items.Add(new ListViewItem(new string[] { "01", "Подписывать налоговую декларацию, др. отчетность"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "02", "Представлять налоговую декларацию, др. отчетность"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "03", "Получать документы в инспекции ФНС России"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "04", "Вносить изменения в документы налоговой отчетности"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "05", "Подписывать документы, используемые при постановке и снятии с учёта и сообщении сведений, установленных НК РФ (за исключением документов, используемых при  учете и контроле банковских счетов)"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "06", "Представлять документы, используемые при постановке и снятии с учёта и сообщении сведений, установленных НК РФ (за исключением документов,  используемых при  учете и контроле банковских счетов)"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "07", "Получать от налогового органа документы, подтверждающие постановку и снятие с учёта"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "08", "Подписывать документы, используемые при  учете и контроле банковских счетов"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "09", "Представлять документы, используемые при  учете и контроле банковских счетов"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "10", "Представлять документы по применению специальных налоговых режимов, игорному бизнесу и консолидации учета по обособленным подразделениям"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "11", "Получать в инспекции ФНС России документы по применению специальных налоговых режимов, игорному бизнесу  и консолидации учета по обособленным подразделениям"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "12", "Подписывать документы по консолидации учета по обособленным подразделениям"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "13", "Представлять заявления и запросы на проведение сверки расчетов с бюджетом, получению справок о состоянии расчетов с бюджетом"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "14", "Получать в инспекции ФНС России акты сверок и справки о состоянии расчетов с бюджетом"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "15", "Подписывать акт сверки расчетов с бюджетом"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "16", "Подписывать акт и решение налоговой проверки"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "17", "Подписывать заявление на зачет/возврат налога"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "18", "Подписывать заявления о ввозе товаров и уплате косвенных налогов"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "19", "Получать заявления о ввозе товаров и уплате косвенных налогов"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "20", "Подписывать документы по применению специальных налоговых режимов, игорному бизнесу и консолидации учета по обособленным подразделениям"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "21", "Подписывать документы (информацию)"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "22", "Представлять документы (информацию)"}));
            PolnomochList.Items.Add(new ListViewItem(new string[] { "99", "Полные полномочия"}));
        }
       
        protected override bool validateForm()
        {
            // The hidden e-mail and identifier boxes are cleared before the base checks, so values
            // left in them cannot affect base validation.
            emailTextBox.Text = "";
            identifierTextBox.Text = "";
            if (DesignMode)
            {
                return true;
            }
            try
            {
                 // Order of checks: base form, warrant number, at least one authority, extended
                 // info, OKATO, INN and KPP, then dates. The first failure shows its message and
                 // returns false.
                 if (base.validateForm())
                {
                    if (string.IsNullOrEmpty(doveritNum.Text))
                    {
                        showErrorMessage("Не заполнен номер доверенности!");
                        return false;
                    }
                    bool f = false;
                    foreach (ListViewItem item in PolnomochList.Items) {
                        if (item.Checked) {
                            f = true;
                            break;
                        }
                    }
                    if (!f) {
                        showErrorMessage("Не выбраны полномочия!");
                        return false;
                    }
                    string errorMessage;
                    // A failed extended-info check returns false without showing errorMessage
                    // here.
                    if (!AbnExtInfo.check(out errorMessage))
                    {
                        return false;
                    }
                    // OKATO is optional; when filled it must be exactly 11 digits, e.g.
                    // "45286555000" passes and "4528655500" fails.
                    if (!okatoTB.Text.Equals("") && !Regex.IsMatch(okatoTB.Text, "^[0-9]{11}$"))
                    {
                        showErrorMessage("Ошибка проверки ОКАТО: код должен состоять из 11-ти чисел.");
                        return false;
                    }

                    // For an organisation a filled INN must be 10 characters and also passes the
                    // KPP check; an empty INN skips INN and KPP entirely. For a private person a
                    // filled INN must be 12 characters, and KPP is not checked.
                    if (ulRadioButton.Checked)
                    {
                        if (!innTb.Text.Equals(""))
                        {
                            if (innTb.Text.Length != 10)
                            {
                                showErrorMessage("Ошибка проверки ИНН: неверная длина реквизита");
                                return false;
                            }
                            string checkResult = TaxHelper.checkINN(innTb.Text);
                            if (!checkResult.Equals(""))
                            {
                                showErrorMessage("Ошибка проверки ИНН: " + checkResult);
                                return false;
                            }
                            checkResult = TaxHelper.checkKPP(kppTB.Text, false);
                            if (!checkResult.Equals(""))
                            {
                                showErrorMessage("Ошибка проверки КПП: " + checkResult);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (!innTb.Text.Equals(""))
                        {
                            if (innTb.Text.Length != 12)
                            {
                                showErrorMessage("Ошибка проверки ИНН: неверная длина реквизита");
                                return false;
                            }
                            string checkResult = TaxHelper.checkINN(innTb.Text);
                            if (!checkResult.Equals(""))
                            {
                                showErrorMessage("Ошибка проверки ИНН: " + checkResult);
                                return false;
                            }
                        }
                    }
                    // The dates are compared only when the end-date picker is ticked, and the
                    // start must be strictly earlier: equal start and end dates are rejected.
                    if (courierDatePicker2.Checked)
                    {
                        if (courierDatePicker1.Value.CompareTo(courierDatePicker2.Value) >= 0)
                        {
                            showErrorMessage("Дата окончания срока действия доверенности не может быть больше даты начала");
                            return false;
                        }
                    }

                    return true;                    
                }
                return false;
            }
            catch (Exception ex)
            {
                ((MelveLin.GUI.GenericArmGUI)Engine.getGUI()).showErrorMessage("Ошибка проверки формы", ex);
                return false;
            }
        }

        /// <summary>
        /// On top of the base settings, passport number, type, date and issuing-office fields
        /// become required. The OGRN field is not required when the code box holds 12 characters.
        /// </summary>
        protected override OrganizationEditForm setExtInfoRequiredFields() {
            base.setExtInfoRequiredFields();
            OrganizationEditForm subEditForm = AbnExtInfo.subEditForm as OrganizationEditForm;
            subEditForm.passportNumEdit.Required = true;
            subEditForm.passportType.Required = true;
            subEditForm.passportDate.Required = true;
            subEditForm.fmsEdit.Required = true;
            if (codeTextBox.Text.Length == 12)
                subEditForm.OGRNEdit.Required = false;
            return subEditForm;
        }

        void showErrorMessage(String message)
        {
            MessageBox.Show(message, "", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
        }

        /// <summary>
        /// Builds one СвПолн entry from the warrant tab and replaces any earlier ArrayOfСвПолн
        /// child of docNode with its serialized form.
        /// </summary>
        public override void saveStateCustom(XmlNode docNode)
        {
            List<СвПолн> listСвПолн = new List<СвПолн>();
            СвПолн item = new СвПолн();
            // An empty OKATO box is stored as null rather than an empty string.
            if (!okatoTB.Text.Equals(""))
            {
                item.ОКАТО = okatoTB.Text;
            }
            else
            {
                item.ОКАТО = null;
            }
            List<string> scopes = new List<string>();
            foreach (ListViewItem listViewItem in PolnomochList.Items) {
                if (listViewItem.Checked) {
                    // ListViewItem.Text is the first column, so only the trimmed codes such as
                    // "01" or "99" are saved, not their descriptions.
                    scopes.Add(listViewItem.Text.Trim());
                }
            }
            item.ПрОблПолн = scopes.ToArray();
            
            // The place-of-authority block is written only when an INN is entered. An organisation
            // is stored as an object carrying INN and KPP, a private person as the bare INN
            // string; loadStateCustom tells them apart by that type.
            if (!innTb.Text.Equals(""))
            {
                item.ОргФЛ = new СвПолнОргФЛ();
                if (ulRadioButton.Checked)
                {
                    СвПолнОргФЛОрг org = new СвПолнОргФЛОрг();                    
                    org.ИННЮЛ = innTb.Text;
                    org.КПП = kppTB.Text;
                    item.ОргФЛ.Item = org;
                }
                else if (!innTb.Text.Equals(""))
                {
                    item.ОргФЛ.Item = innTb.Text;
                }                
            }
            listСвПолн.Add(item);
            
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<СвПолн>));
            StringWriter stringWriter = new StringWriter();
            // The XML declaration is left out because the text is parsed into a document fragment
            // below, where a declaration would not be accepted.
            XmlWriter xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings
            {
                OmitXmlDeclaration = true //не включает <?xml ...>
            });
            xmlSerializer.Serialize(xmlWriter, listСвПолн);
            //удаляем нод, если он есть и затем добавляем заново
            XmlNode xmlNode = docNode.SelectSingleNode("ArrayOfСвПолн");
            // Removing the old node first keeps repeated saves from adding a second ArrayOfСвПолн
            // to the same parent.
            if (xmlNode != null) docNode.RemoveChild(xmlNode);
            XmlDocumentFragment doc = docNode.OwnerDocument.CreateDocumentFragment();
            doc.InnerXml = stringWriter.ToString();
            docNode.AppendChild(doc);
            // Index 0 holds the placeholder string, which fails the type test, so CertifierInn is
            // written only when a real certifier is chosen.
            if ((certifierComboBox.SelectedItem != null) && (certifierComboBox.SelectedItem is CourierAbonent)) {
                XmlUtil.AppendNode(docNode, "CertifierInn", (certifierComboBox.SelectedItem as CourierAbonent).code);
            }
            // Index 0 is the placeholder for the organisation's head; ПодписантУП is written only
            // for a chosen person and holds that entry's key.
            if (fizLicoComboBox.SelectedIndex > 0) {
                XmlUtil.AppendNode(docNode, "ПодписантУП", (fizLicoComboBox.SelectedItem as TextAndValueItem).value);
            }
        }
       
        /// <summary>
        /// Reverses saveStateCustom: only the first СвПолн in the list is read, and anything
        /// missing leaves the matching controls at their defaults.
        /// </summary>
        public override void loadStateCustom(XmlNode docNode) {
            XmlNode node;
            //заполнение данных полномочий представляемого лица
            node = docNode.SelectSingleNode("ArrayOfСвПолн");
            if (node != null)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<СвПолн>));
                StringReader stringReader = new StringReader(node.OuterXml);
                List<СвПолн> listСвПолн = (List<СвПолн>)xmlSerializer.Deserialize(stringReader);
                if (listСвПолн.Count > 0)
                {
                    СвПолн item = listСвПолн[0];
                    if (item.ОргФЛ != null)
                    {
                        // A string payload means a private person's INN; any other payload is cast
                        // to the organisation type. Setting innTb.Text also fires
                        // innTb_TextChanged, which picks the radio button again from the INN
                        // length.
                        if (item.ОргФЛ.Item is String)
                        {
                            flRadioButton.Checked = true;
                            innTb.Text = item.ОргФЛ.Item.ToString();
                        }
                        else
                        {
                            ulRadioButton.Checked = true;
                            СвПолнОргФЛОрг org = (СвПолнОргФЛОрг)item.ОргФЛ.Item;
                            innTb.Text = org.ИННЮЛ;
                            kppTB.Text = org.КПП;
                        }
                    }
                    okatoTB.Text = item.ОКАТО;
                    if (item.ПрОблПолн != null) {
                        // Each stored code ticks the first item whose trimmed code matches it;
                        // stored codes with no matching item are ignored.
                        foreach (string s in item.ПрОблПолн) {
                            foreach (ListViewItem listViewItem in PolnomochList.Items) {
                                if (listViewItem.Text.Trim().Equals(s)) {
                                    listViewItem.Checked = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            XmlNode certifierInnNode = docNode.SelectSingleNode("CertifierInn");
            // Items[0] is the placeholder added in OnLoad, used whenever CertifierInn is absent or
            // names no certifier now in the loaded list.
            certifierComboBox.SelectedItem = certifierComboBox.Items[0];
            if (certifierInnNode != null) {
                // Certifiers are matched by their code against the stored CertifierInn text.
                CourierAbonent ct = CollectionUtils.find(certifiers, c => c.code == certifierInnNode.InnerText);
                if (ct != null) certifierComboBox.SelectedItem = ct;
            }
            //подписант УП
            fizLicoComboBox.SelectedItem = fizLicoComboBox.Items[0] ;
            node = docNode.SelectSingleNode("ПодписантУП");
            if (node != null) {
                // The stored key is matched against each TextAndValueItem's value; the placeholder
                // string is skipped by the null check, and an unmatched key leaves the placeholder
                // selected.
                string podpInn = node.InnerText ;
                foreach (object ob in fizLicoComboBox.Items) {
                    TextAndValueItem tv = ob as TextAndValueItem ;
                    if ((tv != null) && (tv.value == podpInn)) {
                        fizLicoComboBox.SelectedItem = tv ;
                        break ;
                    }
                }
            }
        }

        protected override void OnLoad(EventArgs e) {
            // The drop-downs are filled before base.OnLoad runs, each starting with a placeholder
            // at index 0 that saveStateCustom and loadStateCustom treat as no choice.
            certifiers = AGenericDBRecord.getAll<CourierAbonent>("ABN_TYPE in (@param1) AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", "", "Удостоверитель");
            certifierComboBox.Items.Add("[Без удостоверителя]");
            foreach (CourierAbonent ct in certifiers)
                certifierComboBox.Items.Add(ct);
            fizLicoComboBox.Items.Add("[Руководитель Организации-УП]");
            List<CourierRefEntry> fizLicoEntries = Engine.Reference.getAllEntries("Физлица", "", "REF_VALUE");
            foreach (CourierRefEntry fizLicoEntry in fizLicoEntries) {
                // The shown text joins Value, Val2 and Val3 with spaces, and the entry's Key is
                // what gets saved as the signer.
                TextAndValueItem tavi = new TextAndValueItem(fizLicoEntry.Value + " " + fizLicoEntry.Val2 + " " + fizLicoEntry.Val3, fizLicoEntry.Key);
                fizLicoComboBox.Items.Add(tavi) ;                 
            }
            base.OnLoad(e);
        }

        private void innTb_TextChanged(object sender, EventArgs e) {
            // A 10-character INN selects organisation and a 12-character INN selects private
            // person; other lengths leave the choice as it is. Because MaxLength follows the
            // choice, typing alone cannot reach 12 characters while organisation is selected.
            if (innTb.Text.Length == 10) {
                ulRadioButton.Checked = true;
                return;
            } else if (innTb.Text.Length == 12) {
                flRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// Also fires when the private-person button is chosen, since both buttons share a group
        /// box and ticking one unticks the other. KPP is editable only for an organisation, and the
        /// INN limit becomes 10 or 12 characters.
        /// </summary>
        private void ulRadioButton_CheckedChanged(object sender, EventArgs e) {
            kppTB.Enabled = ulRadioButton.Checked;
            innTb.MaxLength = ulRadioButton.Checked ? 10 : 12;
        }

        private void resetButton_Click(object sender, EventArgs e) {
            // Only the three place-of-authority text boxes are cleared; the organisation or
            // private-person choice is kept.
            innTb.Text = "";
            kppTB.Text = "";
            okatoTB.Text = "";            
        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // The link on the main tab opens the warrant tab.
            tabControl1.SelectedTab = tabPageWarrant;
        }
    }
}
