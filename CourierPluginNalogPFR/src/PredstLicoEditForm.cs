/*
 * Edits a represented-person counterparty together with its warrant: number and validity dates,
 * certifier, principal, checked powers, the place where powers are exercised (INN, KPP, OKATO) and
 * the signing individual. The constructor builds the controls and fills the powers list from a
 * reference. OnLoad fills the certifier, principal and individual combo boxes, each with a
 * placeholder string at index 0. loadStateCustom depends on those placeholders and on the
 * certifiers and doveritels lists, so it only works once OnLoad has run. saveStateCustom writes an
 * ArrayOfСвПолн element and the certifier, principal and signer nodes into the document node, and
 * loadStateCustom reads the same nodes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using CourierNETLib.DB;
using MelveLin.engine;
using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using MelveLin.GUI;
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR
{
    public partial class PredstLicoEditForm : Courier.NET.TaxpayerEditForm
    {
        /// <summary>
        /// While plugins are loading, the constructor returns before InitializeComponent, so none
        /// of the form's controls exist on such an instance.
        /// </summary>
        public PredstLicoEditForm()
        {
            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;

            // инициализируем компоненты на форме
            InitializeComponent();

            // заполняем список полномочий из справочника
            fillPolnomochList();

            // страхуемся от дурака - если кто-то присоединил эту закладку к другой вкладке
            tabControl1.TabPages.Remove(tabPageExtra);
            // Removing and re-adding tabPageExtra moves it to the end of the tab order, wherever
            // it was before.
            tabControl1.TabPages.Add(tabPageExtra);

            RoutesList.Enabled = RoutesList.Visible = false;
            AddWarrantToOwnNBO.Visible = AddWarrantLabel.Visible = false;
        }

        /// <summary>
        /// Each power becomes a row with the reference Key (the power code) in column 0 and its
        /// name in column 1. The row's Text is therefore the code that validation, saving, loading
        /// and setExtInfoRequiredFields compare against. Rows are sorted by Key as strings, so "05"
        /// comes before "10".
        /// </summary>
        protected void fillPolnomochList()
        {

            var refEntries = this.Engine.Reference.getAllEntries("PredstLicoRights").OrderBy(p => p.Key);
            foreach (CourierRefEntry entry in refEntries)
            {
                PolnomochList.Items.Add(new ListViewItem(new string[] { entry.Key, entry.Value }));
            }
        }

        /**
        * Инициализация плагина редактирования контрагента.
        */

        public override void init(CourierEngine engine)
        {
            base.init(engine);
            // This runs after base.init and replaces the pattern assigned in InitializeComponent.
            // It accepts nine characters: two digits that are not both zero, two digits, two
            // digits or capital letters, and three digits, for example "780501001"; it also
            // accepts the all-zero form.
            KPPEditBox.CheckPattern = "(^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$|000000000)";
        }

        // Проверить правильность введенных данных
        protected override bool validateForm()
        {
            // The email and identifier boxes are hidden and disabled on this form, so they are
            // blanked before any checks run.
            emailTextBox.Text = "";
            identifierTextBox.Text = "";

            if (DesignMode) return true;

            try
            {
                // The base checks run first. Each warrant check after that stops at the first
                // failure and shows its own message.
                if (base.validateForm())
                {
                    if (string.IsNullOrEmpty(doveritNum.Text))
                    {
                        showErrorMessage("Не заполнен номер доверенности!");
                        return false;
                    }


                    // At least one power must be checked.
                    bool found = false;
                    string err;
                    foreach (ListViewItem l in PolnomochList.Items)
                    {
                        if (l.Checked)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        showErrorMessage("Не выбраны полномочия!"); ;
                        return false;
                    }

                    if (!AbnExtInfo.check(out err))
                        return false;

                    // OKATO is optional, but when it is filled in it must be exactly 11 digits; a
                    // 10-digit value fails.
                    if (okatoTB.Text != "")
                    {
                        if (!Regex.IsMatch(okatoTB.Text, "^[0-9]{11}$"))
                        {
                            showErrorMessage("Ошибка проверки ОКАТО: код должен состоять из 11-ти чисел."); ;
                            return false;
                        }
                    }

                    // For a legal entity, a non-empty INN must be 10 characters long and pass
                    // checkINN, where an empty result means valid; KPP is then checked as well.
                    // When INN is empty, KPP is not checked at all.
                    if (ulRadioButton.Checked)
                    {
                        if (innTb.Text != "")
                        {
                            if (innTb.Text.Length != 10)
                            {
                                showErrorMessage("Ошибка проверки ИНН: неверная длина реквизита");
                                return false;
                            }

                            string checkinnResult = TaxHelper.checkINN(innTb.Text);
                            if (checkinnResult != "")
                            {
                                showErrorMessage("Ошибка проверки ИНН: " + checkinnResult);
                                return false;
                            }

                            string c = TaxHelper.checkKPP(kppTB.Text, false);

                            if (c != "")
                            {
                                showErrorMessage("Ошибка проверки КПП: " + c);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // For an individual, a non-empty INN must be 12 characters long, and no
                        // KPP is checked.
                        if (innTb.Text != "")
                        {
                            if (innTb.Text.Length != 12)
                            {
                                showErrorMessage("Ошибка проверки ИНН: неверная длина реквизита");
                                return false;
                            }

                            string checkinnResult = TaxHelper.checkINN(innTb.Text);
                            if (checkinnResult != "")
                            {
                                showErrorMessage("Ошибка проверки ИНН: " + checkinnResult);
                                return false;
                            }
                        }
                    }

                    // The end date is compared only when its checkbox is ticked, and it must be
                    // strictly later than the start date. Equal dates fail, and because full
                    // DateTime values are compared, the time of day counts too.
                    if (courierDatePicker2.Checked && courierDatePicker1.Value.CompareTo(courierDatePicker2.Value) >= 0)
                    {
                        showErrorMessage("Дата окончания срока действия доверенности должна быть больше даты начала");
                        return false;
                    }

                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception during checking is shown to the user, and the form is treated as
                // invalid.
                Engine.getGUI().showErrorMessage("Ошибка проверки формы", ex);
                return false;
            }
        }

        /// <summary>
        /// Disables the contact, classification, bank and chief-accountant fields on the
        /// organization sub-form and clears the OGRN requirement. A 12-character code makes the
        /// identity-document fields required. Any checked power with code 05, 06, 07 or 99 makes
        /// OGRN required again.
        /// </summary>
        protected override OrganizationEditForm setExtInfoRequiredFields()
        {
            base.setExtInfoRequiredFields();
            OrganizationEditForm orgForm = AbnExtInfo.subEditForm as OrganizationEditForm;

            orgForm.PhoneNumberEdit.Enabled = orgForm.EmailEdit.Enabled = orgForm.OkvedEdit.Enabled =
                orgForm.OKPOEdit.Enabled = orgForm.BankInfoGroupBox.Enabled = orgForm.GlavBuhGroupBox.Enabled = false;
            orgForm.OGRNEdit.Required = false;

            bool fl = codeTextBox.Text.Length == 12;

            if (fl)
            {
                var docType = orgForm.passportType;
                var docNum = orgForm.passportNumEdit;
                var docDate = orgForm.passportDate;
                var fmsEdit = orgForm.fmsEdit;

                docType.Required = docNum.Required =
                    docDate.Required = fmsEdit.Required = true;
            }
            // и далее в зависимости от полномочий
            foreach (ListViewItem item in PolnomochList.CheckedItems)
            {
                // item.Text holds the power code taken from column 0 of the reference.
                var kod = item.Text;
                switch (kod)
                {
                    case "05":
                    case "06":
                    case "07":
                    case "99":
                        orgForm.OGRNEdit.Required = true;
                        break;
                }
            }

            return orgForm;
        }

        private void showErrorMessage(string message)
        {
            MessageBox.Show(message, "",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /**
         * Сохранение состояния формы для формирования документа.
         */
        public override void saveStateCustom(XmlNode docNode)
        {
            // Exactly one СвПолн is built from the place-of-powers fields and the checked power
            // codes.
            List<СвПолн> spLst = new List<СвПолн>();
            СвПолн sp=new СвПолн();

            // An empty OKATO is stored as null rather than as an empty string.
            if (okatoTB.Text != "")
                sp.ОКАТО = okatoTB.Text;
            else
                sp.ОКАТО=null;

            List<string> polnomochList = new List<string>();
            foreach (ListViewItem l in PolnomochList.Items)
            {
                if (l.Checked)
                    polnomochList.Add(l.Text.Trim());
            }

            sp.ПрОблПолн = polnomochList.ToArray();

            // ОргФЛ is set only when an INN is entered. A legal entity stores an object holding
            // INN and KPP, and an individual stores the INN string directly. loadStateCustom tells
            // the two cases apart by whether Item is a string.
            if (innTb.Text != "")
            {
                if (ulRadioButton.Checked)
                {
                    sp.ОргФЛ = new СвПолнОргФЛ();
                    СвПолнОргФЛОрг el = new СвПолнОргФЛОрг();
                    el.ИННЮЛ = innTb.Text;
                    el.КПП = kppTB.Text;

                    sp.ОргФЛ.Item = el;
                }
                else
                {
                    if (innTb.Text != "")
                    {
                        sp.ОргФЛ = new СвПолнОргФЛ();
                        sp.ОргФЛ.Item = innTb.Text;
                    }
                }
            }

            spLst.Add(sp);

            // а теперь вне зависимости от того, было что-либо или нет, удаляем и сериализуем заново
            XmlSerializer ser = new XmlSerializer(typeof(List<СвПолн>));
            StringWriter stringWriter = new StringWriter();
            // The XML declaration is left out so that the string can be assigned as a fragment's
            // InnerXml.
            XmlWriter writer = XmlWriter.Create(stringWriter,
                                            new XmlWriterSettings { OmitXmlDeclaration = true });
            ser.Serialize(writer, spLst);

            //Получаем соотв. элемент в шаблоне и заменяем его во фрагменте
            var node = docNode.SelectSingleNode("ArrayOfСвПолн");
            if (node != null) docNode.RemoveChild(node);

            XmlDocumentFragment nodes = docNode.OwnerDocument.CreateDocumentFragment();
            nodes.InnerXml = stringWriter.ToString();
            docNode.AppendChild(nodes);

            // The placeholder string at index 0 is not a CourierAbonent, so nothing is written
            // when no certifier is chosen. Both code and Id are written, and loading prefers Id.
            if (certifierComboBox.SelectedItem != null && certifierComboBox.SelectedItem is CourierAbonent)
            {
                XmlUtil.AppendNode(docNode, "CertifierInn", (certifierComboBox.SelectedItem as CourierAbonent).code);
                XmlUtil.AppendNode(docNode, "CertifierAbnId", (certifierComboBox.SelectedItem as CourierAbonent).Id + "");
            }

            if (doveritelComboBox.SelectedItem != null && doveritelComboBox.SelectedItem is CourierAbonent)
            {
                XmlUtil.AppendNode(docNode, "DoveritelInn", (doveritelComboBox.SelectedItem as CourierAbonent).code);
                XmlUtil.AppendNode(docNode, "DoveritelAbnId", (doveritelComboBox.SelectedItem as CourierAbonent).Id + "");
            }

            // Index 0 is the placeholder for the organization's head, so no ПодписантУП node is
            // written for it. The stored value is the reference Key of the individual.
            if (fizLicoComboBox.SelectedIndex > 0)
            {
                XmlUtil.AppendNode(docNode, "ПодписантУП", (fizLicoComboBox.SelectedItem as TextAndValueItem).value);
            }
        }

        /**
         * Восстановление состояния формы по шаблону документа.
         */
        public override void loadStateCustom(XmlNode docNode)
        {

            // Only the first СвПолн in the stored list is used.
            XmlNode spLst = docNode.SelectSingleNode("ArrayOfСвПолн");

            if (spLst != null)
            { 
                XmlSerializer ser = new XmlSerializer(typeof(List<СвПолн>));

                StringReader sReader = new StringReader(spLst.OuterXml);
                List<СвПолн> spTemp = (List<СвПолн>) (ser.Deserialize(sReader));
                if (spTemp.Count>0)
                {
                    СвПолн sp = spTemp[0];
                    if (sp.ОргФЛ != null)
                    {
                        // A string Item means an individual's INN; anything else is taken as the
                        // legal-entity object.
                        if (sp.ОргФЛ.Item is string)
                        {
                            flRadioButton.Checked = true;
                            innTb.Text = sp.ОргФЛ.Item.ToString();
                        }
                        else
                        {
                            ulRadioButton.Checked = true;
                            var item = (СвПолнОргФЛОрг)sp.ОргФЛ.Item;
                            innTb.Text = item.ИННЮЛ;
                            kppTB.Text = item.КПП;

                        }
                    }
                    // A null OKATO leaves the text box empty.
                    okatoTB.Text = sp.ОКАТО;
                    // Stored codes are matched against the trimmed row text, and the first
                    // matching row is checked. Rows that are already checked are not cleared.
                    if (sp.ПрОблПолн != null)
                        foreach (string cd in sp.ПрОблПолн)
                        {
                            foreach (ListViewItem lvi in PolnomochList.Items)
                            {
                                if (lvi.Text.Trim().Equals(cd))
                                {
                                    lvi.Checked = true;
                                    break;
                                }
                            }
                        }
                }

            }

            XmlNode certifierInnNode = docNode.SelectSingleNode("CertifierInn");
            XmlNode certifierAbnIdNode = docNode.SelectSingleNode("CertifierAbnId");
            // The selection defaults to the placeholder. The Id node is looked up when present,
            // and code is used for nodes saved without an Id. If nothing matches, the placeholder
            // stays selected.
            certifierComboBox.SelectedItem = certifierComboBox.Items[0];
            if (certifierInnNode != null)
            {
                CourierAbonentUdostoveritel aud = certifierAbnIdNode == null ?
                    certifiers.Find(c => c.code == certifierInnNode.InnerText) :
                    certifiers.Find(c => c.Id + "" == certifierAbnIdNode.InnerText);

                if (aud != null)
                    certifierComboBox.SelectedItem = aud;
            }

            XmlNode doveritelInnNode = docNode.SelectSingleNode("DoveritelInn");
            XmlNode doveritelAbnIdNode = docNode.SelectSingleNode("DoveritelAbnId");
            // The principal follows the same rules as the certifier: placeholder by default, Id
            // lookup first, code as the fallback.
            doveritelComboBox.SelectedItem = doveritelComboBox.Items[0];
            if (doveritelInnNode != null)
            {
                CourierAbonentDoveritel aud = doveritelAbnIdNode == null ?
                    doveritels.Find(c => c.code == doveritelInnNode.InnerText) :
                    doveritels.Find(c => c.Id + "" == doveritelAbnIdNode.InnerText);

                if (aud != null)
                    doveritelComboBox.SelectedItem = aud;
            }

            // The signer is matched by reference Key. An unknown value leaves the
            // head-of-organization placeholder selected.
            fizLicoComboBox.SelectedItem = fizLicoComboBox.Items[0];
            XmlNode fizLico = docNode.SelectSingleNode("ПодписантУП");
            if (fizLico != null)
            {
                string val = fizLico.InnerText;
                foreach (object o in fizLicoComboBox.Items)
                {
                    TextAndValueItem tavi = o as TextAndValueItem;
                    if (tavi == null)
                        continue;
                    if (tavi.value == val)
                    {
                        fizLicoComboBox.SelectedItem = tavi;
                        break;
                    }
                }
            }
        }

        protected override void OnLoad(EventArgs e)
		{
            // Only certifier-type abonents that are neither deleted nor blocked are listed. The
            // placeholder is added before them so that it stays at index 0.
            certifiers = CourierAbonentUdostoveritel.getAll<CourierAbonentUdostoveritel>("ABN_TYPE in (@param1) AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", "ABN_CODE", "Удостоверитель");
            certifierComboBox.Items.Add("[Без удостоверителя]");

            foreach (var ccc in certifiers)
            {
                certifierComboBox.Items.Add(ccc);
            }

            doveritels = CourierAbonentDoveritel.getAll<CourierAbonentDoveritel>("ABN_TYPE in (@param1) AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", "ABN_CODE", "Доверитель");
            doveritelComboBox.Items.Add("[Без доверителя]");

            foreach (var ddd in doveritels)
            {
                doveritelComboBox.Items.Add(ddd);
            }

            fizLicoComboBox.Items.Add("[Руководитель Организации-УП]");

            List<CourierRefEntry> refEntries = Engine.Reference.getAllEntries("Физлица", "", "REF_VALUE");
            foreach (CourierRefEntry entry in refEntries)
            {
                // The display text joins Value, Val2 and Val3 with spaces, and the reference Key
                // is kept as the item's value.
                TextAndValueItem el = new TextAndValueItem(entry.Value + " " + entry.Val2 + " " + entry.Val3, entry.Key);
                fizLicoComboBox.Items.Add(el);
            }

            // base.OnLoad runs after all three combo boxes are filled, so their lists are complete
            // by the time it executes.
            base.OnLoad(e);
        }

        private void innTb_TextChanged(object sender, EventArgs e)
        {
            // The INN length sets the entity kind: 10 characters select legal entity and 12 select
            // individual, while other lengths leave the choice unchanged. Twelve characters can
            // only be typed once individual is selected, because the legal-entity choice limits
            // input to 10.
            if (innTb.Text.Length == 10)
                ulRadioButton.Checked = true;
            else if (innTb.Text.Length == 12)
                flRadioButton.Checked = true;
        }

        private void ulRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // This runs on both check and uncheck, so KPP is disabled whenever individual is
            // chosen. MaxLength limits only new input and does not shorten text already entered.
            kppTB.Enabled = ulRadioButton.Checked;
            innTb.MaxLength = ulRadioButton.Checked ? 10 : 12;
        }

        private void resetButton_Click(object sender, EventArgs e)
        {
            // Only the place-of-powers fields are cleared; the entity-kind choice stays as it was.
            innTb.Text = "";
            kppTB.Text = "";
            okatoTB.Text = "";
        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.tabControl1.SelectedTab = this.tabPageWarrant;
        }

        protected override void updateAbonentSettings()
        {
            base.updateAbonentSettings();
        
            // After the base settings are updated, the warrant warning is cleared and a quick
            // warrant-term check is started.
            CourierGUI.Instance.clearGenericWarning("WARN_DOVER");
            CourierEngine.Instance.performAction("CHECK_DOVER_TERMS QUICKWARN");
        }

        protected override string checkKPP(string inn, string kpp)
        {
            // A 10-character INN with an all-zero KPP is accepted without further checks. In every
            // other case the check flag is true when the INN is longer than 10; for example,
            // "7805123456" with "000000000" returns "", which means valid.
            if (inn.Length == 10 && kpp == "000000000")
                return "";
            string result = TaxHelper.checkKPP(kpp, (inn.Length > 10));
            return result;
        }
    }
}
