/*
 * Collects the parameters of an information-service request (type "ION-REQUEST5", version 5.05)
 * and turns them into XML through IONRequest505. The constructor sets the document identity, then
 * init2 fills engine-dependent defaults. edit loads saved or remembered XML into the controls,
 * recolours the KBK rows, shows the dialog modally and writes the controls back to the node only
 * on OK. generateXml reads the controls through fillGeneratorData. payerAbn and IsSenderUL are
 * shared state: npChangePressed and isKppEnable set them, and the KPP drop-down reads payerAbn to
 * offer that payer's KPP values.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using System.Windows.Forms;
using Courier.NET.VisualComponents;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin;
using Courier.NET;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION;
using System.IO;
using MelveLin.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR
{
    [CourierDocFormAttribute]
    public partial class CreateInfoRequest505Form : CourierDocumentBaseForm
    {
        /// <summary>
        /// The identity fields are set before the early return, so a form created while plugins are
        /// still loading has its type, code and version but no controls. Exceptions from init2 are
        /// swallowed, so a failed default fill still leaves the form open.
        /// </summary>
        public CreateInfoRequest505Form()
        {
            DocType = "ION-REQUEST5";
            DocCode = knd;
            DocVersion = "5.05";
            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
                return; //генеративные классы - не грузим
            InitializeComponent();
            try
            {
                init2();
            }
            catch
            { }
        }

        /// <summary>
        /// Does nothing beyond the state directory in design mode. Otherwise it fills the service
        /// list, the tax-office filter, the first payer and signer items, the response format, and
        /// a default period from 14 days ago to now. It is virtual so derived forms can replace the
        /// defaults.
        /// </summary>
        protected virtual void init2()
        {
            try
            {
                setFormsStateDir();
            }
            catch { }

            if (!DesignMode)
            {
                fillServicesBox();

                currentOrgDirectorFIO = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);

                if (CourierEngine.isOneWindowMode())
                    taxAgency.SelectCriteria = "";
                else
                {
                    string orgDomain = Engine.LocalOrganization.email;
                    // Keeps the part from "@" onward, so "name@domain" becomes "@domain". If there
                    // is no "@", or it is the first character, the whole string is kept.
                    if (orgDomain.IndexOf("@") > 0) orgDomain = orgDomain.Substring(orgDomain.IndexOf("@"));

                    // Limits the tax-office picker to abonents of type 'НО' that are neither
                    // deleted nor blocked. When the domain check is on, it also requires that
                    // their email ends with the organisation's domain. Single quotes are doubled
                    // because the domain is embedded directly in the SQL literal.
                    taxAgency.SelectCriteria = "REF_KEY IN (SELECT ABN_CODE FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 "
                        + (DefaultCreateDocPlugin.isCheckRcptByDomainNeeded() ? "AND ABN_EMAIL LIKE '%" + orgDomain.Replace("'", "''") + "'" : "") 
                        + ")";
                }

                if (!CourierAbonentNP.isAccRepresantative(Engine.LocalOrganization))
                {
                    npComboBox.SQLQuery = "SELECT * FROM ABONENTS WHERE ABN_TYPE='...'";
                }

                NonReqHintLabel.BackColor = CourierTextBox.NOT_REQUIRED_BGCOLOR;

                // Index 0 is the designer's placeholder item. Its text is rewritten, so index 0
                // means "current organisation" and "its director" everywhere else, including
                // fillGeneratorData, npChangePressed and isKppEnable. Selecting it raises
                // npComboBox_SelectedIndexChanged, which sets payerAbn and the KPP state.
                npComboBox.SelectedIndex = 0;
                npComboBox.Items[0] = Engine.LocalOrganization.code + " " + Engine.LocalOrganization.Name + " (текущая организация)";
                signerComboBox.Items[0] = currentOrgDirectorFIO + " (руководитель текущей организации)";
                signerComboBox.SelectedIndex = 0;
                responseType.SelectedIndex = 0;

                startDate.Value = DateTime.Now.AddDays(-14); //по умолчанию - 14 дней
                endDate.Value = DateTime.Now;
            }
        }

        protected virtual void fillServicesBox()
        {
            requestType.Items.Clear();
            // Adds five services with codes 3 to 7, each as "name|code", so list index 0 holds
            // code 3 and index 4 holds code 7. The requestType.SelectedIndex != 4 checks therefore
            // refer to service 7.
            for (int i = 3; i < 8; i++)
            {
                string key = i.ToString();
                requestType.Items.Add(IONRequest505.getServiceName(key) + "|" + key);
            }
        }

        /// <summary>
        /// Инициализация документа. Вызывается при регистрации внешнего вида документа в документе CourierClasses.xml. 
        /// Здесь нельзя обращаться к элементам формы.
        /// </summary>
        /// <param name="engine">Движок Курьера</param>
        public override void init(CourierEngine engine)
        {
            base.init(engine);
        }

        /// <summary>
        /// Returns false, so the "0000" branches never run: getTargetTaxcode returning "0000", and
        /// performKppUsing disabling the tax office and response format.
        /// </summary>
        protected bool isMode0000()
        {
            return false;
        }

        /// <summary>
        /// Description is set to the service name first. If date formatting throws, it keeps just
        /// that name. The " с … по …" part is added only when the period applies, meaning the dates
        /// are required or the start picker is checked.
        /// </summary>
        protected void updateDescription()
        {
            try
            {
                string serviceString = (requestType.SelectedItem as TextAndValueItem)?.text ?? "";
                Description = serviceString;
                if (startDate.Required || startDate.Checked)
                {
                    Description += " с " + startDate.dateToInnerFormat(startDate.Value) + " по " + endDate.dateToInnerFormat(endDate.Value);
                }
            }
            catch
            {
            }
        }

        #region Генератор

        /// <summary>
        /// Builds the request from the current control values, asks it for an XmlDocument, and
        /// returns that document serialized as a string.
        /// </summary>
        public virtual string generateXml()
        {
            IONRequest505 doc = fillGeneratorData(this);
            XmlDocument xdoc = doc.generateXml();
            return XmlUtil.serializeToXmlString(xdoc);
        }

        /// <summary>
        /// It is static and takes the form as a parameter, so it reads only the controls passed in.
        /// AddPeriod uses the same rule as updateDescription: the dates are included when the
        /// service requires them or the start picker is checked.
        /// </summary>
        public static IONRequest505 fillGeneratorData(CreateInfoRequest505Form frm)
        {
            IONRequest505 doc = new IONRequest505();

            doc.idFile = Path.GetFileNameWithoutExtension(frm.Document.filename);
            doc.StartDate = frm.startDate.Value;
            doc.EndDate = frm.endDate.Value;
            doc.AddPeriod = frm.startDate.Required || frm.startDate.Checked;
            doc.PrKBK = frm.KBKCheckBox.Checked;
            doc.KPP = frm.kppTextBox.getValue();
            doc.RequestServiceCode = frm.requestType.getValue();
            doc.AnswerFormat = frm.responseType.getValue();


            CourierAbonent npAbn = CourierEngine.Instance.LocalOrganization;
            // Index 0 keeps the local organisation. Any other item's value is an ABN_ID (the
            // combo's KeyField), parsed as an int and loaded from the database.
            if (frm.npComboBox.SelectedIndex > 0)
            {
                int abnID = int.Parse((frm.npComboBox.SelectedItem as TextAndValueItem).value);
                npAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", abnID);
            }

            CourierAbonent senderAbn = CourierEngine.Instance.LocalOrganization;

            // Если адресат - НО, то подписант должен быть с усиленной УКЭП,
            // если ситуация отличается - нужны дополнительные полномочия у текущей организации в лице ведущей (ДРН)
            bool isAddOwnWarrantNeeded = CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, "", "1");
            // signType becomes 2 when the payer is another abonent or when an own warrant is
            // needed. Otherwise it is 1.
            bool strongSgnerFlag = (frm.npComboBox.SelectedIndex > 0) | isAddOwnWarrantNeeded;

            string signerKey = "";
            string signerPost = "";
            string signerInn = "000000000000";
            // Index 0 signs with the director's full name. Otherwise the "Физлица" reference entry
            // is looked up by the item value, and its three name parts are trimmed and joined:
            // "A", "B ", "" gives "A B". If the entry is not found, signerKey stays empty.
            if (frm.signerComboBox.SelectedIndex == 0)
            {
                signerKey = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
            }
            else
            {
                CourierRefEntry signerEntry = CourierEngine.Instance.Reference.get((frm.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
                if (signerEntry != null) signerKey = (signerEntry.Value.Trim() + " " + signerEntry.Val2.Trim() + " " + signerEntry.Val3.Trim()).Trim();
            }

            doc.signerInfo = new AbonentInfo(signerKey, signerInn, "");
            doc.signerInfo.signerExtraInfo = new AbonentInfo.SignerExtraInfo();
            doc.signerInfo.signerExtraInfo.position = signerPost;
            doc.signerInfo.signerExtraInfo.signType = strongSgnerFlag ? 2 : 1;

            // The sender is the local organisation in every case. Only the payer changes with the
            // payer selection.
            doc.senderInfo = senderAbn.getAbonentInfo();
            doc.payerInfo = npAbn.getAbonentInfo();

            
            doc.TaxCode = frm.taxAgency.getValue();

            // A disabled grid contributes no KBK. Rows with an empty first cell are skipped.
            if (frm.KBKList.Enabled)
            {
                foreach (DataGridViewRow row in frm.KBKList.Rows)
                {
                    if (!row.IsNewRow)
                    {
                        string KBK = row.Cells[0].Value?.ToString();
                        if (!string.IsNullOrEmpty(KBK)) doc.KBKList.Add(KBK);
                    }
                }
            }

            return doc;
        }

        #endregion

        /// <summary>
        /// Runs after edit has loaded its values and just before the dialog appears. Re-applying
        /// the service rule makes the date Required flags match the restored service.
        /// </summary>
        private void CreateInfoRequest5Form_Shown(object sender, EventArgs e)
        {
            if (DesignMode || CourierEngine.Instance == null) return;
            requestType_SelectedIndexChanged(requestType, null);
        }

        /// <summary>
        /// Services 3, 4 and 6 need both dates. Any other code, including 0 when nothing is
        /// selected, makes both optional. When the dates are optional, customCheck requires that
        /// both pickers are checked or neither is.
        /// </summary>
        protected void requestType_SelectedIndexChanged(object sender, EventArgs e)
        {
            int service = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");

            CourierDatePicker sDate = startDate;
            CourierDatePicker eDate = endDate;
            switch (service)
            {
                case 3:
                case 4:
                case 6:
                    endDate.Required = true;
                    sDate.Required = true;
                    break;
                default:
                    eDate.Required = false;
                    sDate.Required = false;
                    break;
            }
        }


        /// <summary>
        /// Opens the KBK reference in multi-select mode. A null or empty selection leaves the grid
        /// unchanged. KBKs that are already listed are added again, because fillGrid does not
        /// filter duplicates.
        /// </summary>
        private void addPairButton_Click(object sender, EventArgs e)
        {
            using (ReferenceForm form = new ReferenceForm())
            {
                form.CategoryName = "KBK";
                var kbkList = form.showSelectMiltipleDialog(null);
                if (kbkList == null) return;
                if (kbkList.Count == 0) return;
                fillGrid(kbkList);
            }
        }

        /// <summary>
        /// Each entry becomes a row of key and description, and the row is tinted by the colour
        /// ReferenceKBKPlugin gives for that key.
        /// </summary>
        public virtual void fillGrid(List<CourierRefEntry> kbkList)
        {
            foreach (CourierRefEntry entry in kbkList)
            {
                int ind = this.KBKList.Rows.Add(entry.Key, entry.Value);
                this.KBKList.Rows[ind].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(entry.Key);
            }
        }

        /// <summary>
        /// If the node is empty and remembering is on, the node is replaced with the last saved
        /// state file, named docType_Code_version, from formsStateDir. Any failure there, such as a
        /// missing file, leaves the init2 defaults in place. Returns true only when the dialog
        /// closes with OK and the controls have been saved into the node.
        /// </summary>
        public override bool edit(XmlNode node)
        {
            if (RememberLastContent && node.ChildNodes.Count == 0)
            {
                try
                {
                    string lastfilename = Document.docType + "_" + Document.Code + "_" + Document.version;
                    // Clears the node before InnerXml replaces its content with the remembered
                    // state.
                    node.RemoveAll();
                    node.InnerXml = File.ReadAllText(Path.Combine(formsStateDir, lastfilename));
                    loadFromXML(node);
                }
                catch
                {
                }
            }
            else
                loadFromXML(node);

            // Rows loaded from XML carry no colour, so each row is tinted from its KBK in the
            // first cell, as fillGrid does.
            if (this.KBKList.Rows.Count > 0)
            {
                for (int i = 0; i < this.KBKList.Rows.Count; i++)
                {
                    this.KBKList.Rows[i].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(this.KBKList.Rows[i].Cells[0].Value.ToString());
                }
            }


            ShowDialog();
            if (this.DialogResult == DialogResult.OK)
            {
                saveToXML(node);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Removes every selected row. With no selection, nothing changes.
        /// </summary>
        private void removePairButton_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.KBKList.SelectedRows)
                this.KBKList.Rows.Remove(row);
        }

        private void npComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            npChangePressed(sender);
        }

        /// <summary>
        /// Updates payerAbn and IsSenderUL from the chosen payer. For items other than the first,
        /// the code is the first space-separated token of the item text, which follows "${ABN_CODE}
        /// ${ABN_NAME}". A 10-character code gives true; a 12-character code gives false. KPP is
        /// enabled only for such payers and when service 7 is not selected. During form loading the
        /// KPP text is not overwritten, so a restored value survives.
        /// </summary>
        protected virtual void npChangePressed(object sender)
        {
            CourierDBListComboBox npcombo = sender as CourierDBListComboBox;
            if (npcombo == null) return;

            if (npcombo.SelectedIndex == 0)
            {
                payerAbn = CourierEngine.Instance.LocalOrganization;
                IsSenderUL = payerAbn.code.Length == 10;
            }
            else
            {
                TextAndValueItem item = npcombo.SelectedItem as TextAndValueItem;
                string[] parts = item.text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                payerAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", item.value);
                IsSenderUL = parts[0].Length == 10;
            }

            bool enableKpp = IsSenderUL && !isMode0000() && (this.requestType.SelectedIndex != 4);
            this.kppTextBox.Enabled = enableKpp;

            if (!IsFormLoading)
                this.kppTextBox.Text = payerAbn.getExtProperty("КПП");
        }

        /// <summary>
        /// Refreshes Description from the final service and period when OK is pressed.
        /// </summary>
        protected override void onOKPressed()
        {
            updateDescription();
        }

        #region Проверки

        /// <summary>
        /// Stops at the first failed rule, shows its message and returns false. The rules, in
        /// order: a response format must be chosen; optional dates must be set together or not at
        /// all; the start must not be after the end; service 4 needs at least one KBK or the
        /// all-KBK box; and both dates must fall in one calendar year, so December 20 to January 5
        /// of the next year is rejected.
        /// </summary>
        protected override bool customCheck()
        {
            int service = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");

            if (string.IsNullOrEmpty(responseType.Text))
            {
                GenericArmGUI.getInstance().showErrorMessage("Не выбран тип ответа!");
                return false;
            }

            if (!startDate.Required && !(startDate.Checked == endDate.Checked))
            {
                GenericArmGUI.getInstance().showErrorMessage("Вы должны указать начало и конец периода или вообще не указывать период.");
                return false;
            }

            if (startDate.Enabled && endDate.Enabled && startDate.Value > endDate.Value)
            {
                GenericArmGUI.getInstance().showErrorMessage("Дата окончания периода не может быть меньше даты начала!");
                return false;
            }

            if (service == 4 && this.KBKList.Rows.Count == 0 && !this.KBKCheckBox.Checked)
            {
                GenericArmGUI.getInstance().showErrorMessage("Должен быть добавлен КБК либо выбран \"Запрос по всем КБК\"!");
                return false;
            }

            if (!string.IsNullOrEmpty(responseType.Text))
            {
                if (startDate.Enabled && endDate.Enabled)
                {
                    if (!(startDate.Value.Year == endDate.Value.Year)) 
                    {
                        GenericArmGUI.getInstance().showErrorMessage("Даты начала и окончания периода должны быть в рамках одного календарного года!");
                        return false;
                    }
                }
            }

            //проверка наличия у интегратора отчитывающегося с таким КПП
            if (!CourierEngine.isOneWindowMode() && !isMode0000() && (requestType.SelectedIndex != 4))
            {
                // Requires an unblocked, non-deleted tax office with the entered code. When the
                // domain check is on, its email must also end with the organisation's domain,
                // because @param2 is "%" plus "@domain". When the domain check is off, the second
                // parameter is still passed, but the query does not use it.
                string orgDomain = CourierEngine.Instance.LocalOrganization.email;
                if (orgDomain.IndexOf("@") > 0) orgDomain = orgDomain.Substring(orgDomain.IndexOf("@"));

                string pattern = " AND ABN_EMAIL LIKE @param2 ";
                if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded()) pattern = "";
                var sdptIONdepIntegrator = DBHelper.executeQuery("SELECT ABN_ID FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 " +
                    "AND ABN_CODE=@param1 " +
                    pattern,
                    taxAgency.getValue(), "%" + orgDomain);

                if (sdptIONdepIntegrator.Count == 0)
                {
                    GenericArmGUI.getInstance().showErrorMessage("Не обнаружен НО с кодом " + taxAgency.getValue() + " - возможно, он расположен в другом регионе или не существует!");
                    return false;
                }
            }

            // This is only a warning and the user can accept it. For example, tax office 7701 with
            // a KPP starting 7702 asks for confirmation. It is skipped for an empty KPP, a
            // disabled KPP field or service 7.
            if ((requestType.SelectedIndex != 4) && !isMode0000())
                if (kppTextBox.Visible && (!string.IsNullOrEmpty(kppTextBox.getValue())))
                    if ((!kppTextBox.getValue().StartsWith(taxAgency.getValue())) && this.kppTextBox.Enabled)
                    {
                        if (!GenericArmGUI.getInstance().showWarningDlg("КПП НП " + kppTextBox.getValue() + " не начинается с кода выбранного НО "
                             + taxAgency.getValue() + "\r\nИногда это допустимо (например, при объединении инспекций), но обычно является ошибкой.\r\n"
                             + "Игнорировать предупреждение?"))
                            return false;
                    }

            return true;
        }

        /// <summary>
        /// Returns the tax-office code typed in the form, or "0000" when isMode0000 is true.
        /// </summary>
        public string getTargetTaxcode()
        {
            return isMode0000() ? "0000" : taxAgency.getValue();
        }

        /// <summary>
        /// Enables or disables the tax office and response format together. It resets the
        /// tax-office pattern to four digits outside "0000" mode, then recomputes whether KPP is
        /// editable.
        /// </summary>
        public void performKppUsing()
        {
            bool ismode0000 = isMode0000();

            responseType.Enabled =
                    taxAgency.Enabled = ! ismode0000;

            if (ismode0000)
            {
                taxAgency.CheckPattern = ""; //резетим
                this.responseType.SelectedIndex = 0;
            }
            else
                taxAgency.CheckPattern = "\\d{4}";

            this.kppTextBox.Enabled = isKppEnable();
        }

        /// <summary>
        /// Recomputes payerAbn and IsSenderUL the same way npChangePressed does. The result also
        /// requires that responseType.SelectedIndex is not 4.
        /// </summary>
        protected bool isKppEnable()
        {
            if (npComboBox != null)
            {
                if (npComboBox.SelectedIndex == 0)
                {
                    payerAbn = CourierEngine.Instance.LocalOrganization;
                    IsSenderUL = payerAbn.code.Length == 10;
                }
                else
                {
                    TextAndValueItem item = npComboBox.SelectedItem as TextAndValueItem;
                    string[] parts = item.text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    payerAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", item.value);
                    IsSenderUL = parts[0].Length == 10;
                }



            }

            return (this.responseType.SelectedIndex != 4) && !isMode0000() && IsSenderUL;
        }
        #endregion


        #region Подсказка (по образцу CourierTextComboBox1)

        private void courierCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            performKppUsing();
        }

        /// <summary>
        /// Rebuilds the list each time it opens, from the payer's extInfo rows, using the text of
        /// each row's second child element. Nothing is offered when there is no payer or no
        /// extInfo. Empty values are skipped, and rows with fewer than two children throw and are
        /// skipped by the catch. Duplicate KPPs are listed once for each occurrence.
        /// </summary>
        private void kppTextBox_DropDown(object sender, EventArgs e)
        {
            kppTextBox.Items.Clear();
            if (payerAbn == null || payerAbn.getExtInfoXml() == null) return;

            XmlDocument extInfoXml = payerAbn.getExtInfoXml();

            XmlNodeList rows = extInfoXml.SelectNodes("/extInfo/МаршрутыПредставления/Row");

            foreach (XmlNode row in rows)
            {
                try {
                    string kpp = row.ChildNodes[1].InnerText ?? ""; 

                    if (string.IsNullOrEmpty(kpp))
                    {
                        continue;
                    }
                    kppTextBox.Items.Add(kpp);
                } catch { }
            }
        }

        #endregion

        /// <summary>
        /// Asks the engine to open the online help page, the same page named in HelpPageURL.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CourierEngine.Instance.performAction(@"HELP ONLINE help_no5.htm");
        }
    }
}
