/*
 * Builds and checks the request document for form ION-REQUEST5 (code 1166101, version 5.01), which
 * asks a tax agency for one of four account services. The constructor and init2 fill defaults, and
 * init then syncs the whole-organisation ("0000") checkbox through performKppUsing. Choosing a
 * service in requestType shows only the fields that service uses. Choosing a payer in npComboBox
 * sets the shared payerAbn and IsSenderUL, which drive the KPP field. edit restores the saved
 * content, shows the dialog modally and saves on OK. customCheck gates OK, updateDescription
 * labels the queue entry, and generateXml hands the form to ION501Generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.Interface;
using System.IO;
using System.IO.Compression;
using CourierPluginNalogPFR.standard_plugins.nalog534.ION;

namespace CourierPluginNalogPFR  {
	[CourierDocForm]
	public partial class CreateInfoRequest5Form : CourierDocumentBaseForm {
        public const String knd = "1166101";
        public ToolStripButton FIASBtn;
		public CreateInfoRequest5Form() {
		    DocType = "ION-REQUEST5";
            DocCode = knd;
            DocVersion = "5.01";
  		    // While plugins are still loading, the form is only created for its type data: the
  		    // controls are never built, so no other member may touch them.
  		    if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress) return;
			InitializeComponent();
			// under Mono the label of the whole-organisation box is wider and covers OK
			okButton.BringToFront();
            // Any failure in init2 is swallowed so the form can still open with the designer
            // defaults.
            try {
                init2();
            } catch {
            }
		}
        public Courier.NET.DB.CourierAbonent payerAbn = null;
        /// <summary>
        /// Filled from the local organisation's director; customCheck refreshes it after that
        /// organisation's details are edited.
        /// </summary>
        protected string currentOrgDirectorFIO = "";  //директор текущей организации

        /// <summary>
        /// Fills the default values. It runs only outside the designer, because it reads the
        /// engine's local organisation and settings.
        /// </summary>
        protected virtual void init2() {
            try {
                setFormsStateDir();
            } catch {
            }
            if (!DesignMode) {
                currentOrgDirectorFIO = CourierAbonentNP.getDirectorFIO(Courier.NET.engine.CourierEngine.Instance.LocalOrganization);
                // In one-window mode the agency picker lists every agency. Otherwise it is limited
                // to active agencies and, when the domain check is on, to those whose e-mail ends
                // with the local organisation's domain.
                if (Courier.NET.engine.CourierEngine.isOneWindowMode()) taxAgency.SelectCriteria = "";
                else {
                    string myRegion = Engine.LocalOrganization.email;
                    // Keeps the text from the @ onward, with the @ included. If there is no @, or
                    // it is the first character, the whole address is used as the suffix.
                    if (myRegion.IndexOf("@") > 0) myRegion = myRegion.Substring(myRegion.IndexOf("@"));
                    // Single quotes are doubled because the value is pasted into an SQL string
                    // literal below.
                    myRegion = myRegion.Replace("'", "''");
                    taxAgency.SelectCriteria = "REF_KEY IN (SELECT ABN_CODE FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 " + (DefaultCreateDocPlugin.isCheckRcptByDomainNeeded() ? "AND ABN_EMAIL LIKE '%" + myRegion + "'" : "") + ")"; //только БОЛЬШЕ по домену организации, а не только по почтовому ящику
                }

    

                // For an organisation that is not an account representative, the payer list query
                // is replaced with one that filters on a different ABN_TYPE.
                if (!CourierAbonentNP.isAccRepresantative(Engine.LocalOrganization))
                    npComboBox.SQLQuery = "SELECT * FROM ABONENTS WHERE ABN_TYPE='...'";

                NonReqHintLabel.BackColor = CourierTextBox.NOT_REQUIRED_BGCOLOR;

                // Selecting item 0 fires npComboBox_SelectedIndexChanged, so payerAbn and
                // IsSenderUL are set to the local organisation. Only after that is the placeholder
                // text replaced.
                npComboBox.SelectedIndex = 0;
                npComboBox.Items[0] = Engine.LocalOrganization.code + " " + Engine.LocalOrganization.Name + " (текущая организация)";
                signerComboBox.Items[0] = currentOrgDirectorFIO + " (руководитель текущей организации)";
                signerComboBox.SelectedIndex = 0;

                requestType.SelectedIndex = 0;
                responseType.SelectedIndex = 0;
                year.Text = DateTime.Now.Year.ToString()??"";
                // The default period runs from 14 days ago to today.
                startDate.Value = DateTime.Now.AddDays(-14);
                endDate.Value = DateTime.Now;

                // This is a toggle button. While it is checked, addPairButton_Click picks the
                // OKATO from the online FIAS lookup instead of the reference list. It is shown
                // only when the GUI/FIASUrl setting is non-empty.
                FIASBtn = new ToolStripButton("ФИАС");
                FIASBtn.CheckOnClick = true;
                FIASBtn.ImageScaling = ToolStripItemImageScaling.None;
                FIASBtn.Image = MelveLin.GUI.GenericArmGUI.iconsCache.getIcon("browser.png", 32);
                FIASBtn.ToolTipText = "Выбирать ОКАТО и ОКТМО в онлайн-справочнике ФИАС";
                FIASBtn.TextImageRelation = TextImageRelation.ImageAboveText;
                toolBar.Items.Add(FIASBtn);
                FIASBtn.Visible = !String.IsNullOrEmpty(Courier.NET.engine.CourierEngine.Instance.getSetting("GUI", "FIASUrl"));
            }
        }

		public override void init(CourierEngine engine) {
			base.init(engine);
            // The "0000" mode is available only in one-window mode. Outside it the box is greyed
            // and unchecked. The handler is then called directly so the agency, response and KPP
            // controls match the box even when Checked did not change.
            mode0000CheckBox.Enabled = Courier.NET.engine.CourierEngine.isOneWindowMode();
            if (!mode0000CheckBox.Enabled) mode0000Label.ForeColor = Color.Gray;
            if (!mode0000CheckBox.Enabled) mode0000CheckBox.Checked = false;
            courierCheckBox1_CheckedChanged(mode0000CheckBox,null);
		}

        /// <summary>
        /// Has a side effect: a disabled box is forced to unchecked before the answer is read, so
        /// "0000" mode never survives the box being disabled.
        /// </summary>
        protected bool isMode0000() {
            if (!mode0000CheckBox.Enabled) mode0000CheckBox.Checked = false;
            return mode0000CheckBox.Enabled && mode0000CheckBox.Checked;
        }

		#region Обработка параметров формы
		/// <summary>
		/// Сформировать Description для документа queue_list
		/// </summary>
		protected void updateDescription() {
			try {
				Description = serviceNames[requestType.SelectedIndex];
				if (startDate.Visible && endDate.Visible) {
					Description += " с " + startDate.dateToInnerFormat(startDate.Value) + " по " + endDate.dateToInnerFormat(endDate.Value);
				} else {
					if (startDate.Visible) Description += " на " + startDate.dateToInnerFormat(startDate.Value);
					if (endDate.Visible) Description += " на " + endDate.dateToInnerFormat(endDate.Value);
				}
				if (year.Visible) Description += " за " + year.Text + "г";
			} catch { }
		}
		#endregion

        /// <summary>
        /// This list is indexed by requestType.SelectedIndex, so its order must follow the
        /// designer's service list.
        /// </summary>
        protected string[] serviceNames = new string[] {
           "Запрос по справке о состоянии расчетов",
            "Запрос по выписке операций по расчетам с бюджетом", 
            "Запрос по перечню налоговых деклараций", 
            "Запрос по акту совместной сверки", 
            "Запрос по справке об исполнении обязанности" 
        };

		#region Методы обработки обменных документов
		public virtual string generateXml() {
            // The generator reads the field values straight from this form. The payer it resolved
            // is then copied back into payerAbn.
            XmlDocument res = ION501Generator.FillIONDocument(this);
            payerAbn=ION501Generator.npAbn;
            return MelveLin.util.XmlUtil.serializeToXmlString(res);
		}
        #endregion


        
        /// <summary>
        /// Applies the field layout for the service that is already selected, including one loaded
        /// by edit before the form was shown.
        /// </summary>
        private void CreateInfoRequest5Form_Shown(object sender, EventArgs e) {
           if (DesignMode || Courier.NET.engine.CourierEngine.Instance == null) return;
            CourierAbonent abn=Engine.LocalOrganization;
            requestType_SelectedIndexChanged(requestType,null);
        }

        protected void requestType_SelectedIndexChanged(object sender, EventArgs e) {
            // Every optional parameter is hidden first. Each branch below then shows only the ones
            // its service uses.
            requestParam5.Visible = false;
            requestParam2.Visible = false;
            requestParam3.Visible = false;
            label4.Visible = false;
            // The selected item's value is compared with "1" to "4", matching the suffixes after
            // the bar in the designer's service items.
            String knd = (requestType.SelectedItem as MelveLin.util.TextAndValueItem).value;
            // Only services "2" and "4" take KBK/OKATO pairs. For the others the grid is hidden
            // and the pair buttons are disabled.
            bool b = knd=="2" || knd=="4";
            grid.Visible = b;
            addPairButton.Enabled = b;
            removePairButton.Enabled = b;

            if (knd == "1" || knd=="4") {
                label17.Visible = year.Enabled = year.Visible = false;
                label18.Text = "     На дату:";
                label18.Visible = startDate.Enabled = startDate.Visible = true;
                label19.Visible = endDate.Enabled = endDate.Visible = false;
            }
            else if (knd == "2") {
                label17.Visible = year.Enabled = year.Visible = true;
                label18.Visible = startDate.Enabled = startDate.Visible = false;
                label19.Visible = endDate.Enabled = endDate.Visible = false;
                requestParam2.Visible = true;
            }
            else if (knd == "3") {
                label17.Visible = year.Enabled = year.Visible = false;
                label18.Text = "За период с:";
                label18.Visible = startDate.Enabled = startDate.Visible = true;
                label19.Visible = endDate.Enabled = endDate.Visible = true;
                requestParam3.Visible = true;
                label4.Visible = true;
            }
            // Required follows Visible, so a hidden parameter combo is never demanded during
            // validation.
            requestParam2.Required = requestParam2.Visible;
            requestParam3.Required = requestParam3.Visible;
        }

        /// <summary>
        /// Asks for one OKATO and then one or more KBK codes. Cancelling either step, or choosing
        /// no KBK, leaves the grid unchanged.
        /// </summary>
        private void addPairButton_Click(object sender, EventArgs e) {
            CourierRefEntry okato;
            if (FIASBtn.Checked) {
                using (FIASOnlineForm form = new FIASOnlineForm()) {
                    okato = form.getOKATO();
                }
            } else {
                using (ReferenceForm form = new ReferenceForm()) {
                    form.CategoryName = "OKATO";
                    okato = form.showSelectSingleDialog();
                }
            }
            if (okato == null) return;
            using (ReferenceForm form = new ReferenceForm()) {
                form.CategoryName = "KBK";
                List<CourierRefEntry> kbkList = form.showSelectMiltipleDialog();
                if (kbkList == null || kbkList.Count==0) return;
                fillGrid(okato, kbkList);
            }
		}


        /// <summary>
        /// Adds one row per KBK, all with the same OKATO. The cells are KBK code, KBK text, OKATO
        /// code, an empty value for the hidden OKTMO column, and OKATO text. So three KBK codes
        /// give three rows. Each row is coloured by its KBK code.
        /// </summary>
        public virtual void fillGrid(CourierRefEntry okato, List<CourierRefEntry> kbkList) {
		    foreach (CourierRefEntry kbk in kbkList) {
		        int row = grid.Rows.Add(new Object[] {kbk.Key, kbk.Value, okato.Key, string.Empty, okato.Value});
		        grid.Rows[row].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(kbk.Key);
		    }
		}

      
        public override bool edit(XmlNode node) {
            // An empty node with RememberLastContent set means a new document. In that case the
            // last saved content is loaded from the file named docType_Code_version in
            // formsStateDir. If that fails, the form keeps its defaults.
            if (RememberLastContent && node.ChildNodes.Count == 0) {
                try {
                    string path = Document.docType + "_" + Document.Code + "_" + Document.version;
                    node.RemoveAll();
                    node.InnerXml = File.ReadAllText(Path.Combine(formsStateDir, path));
                    loadFromXML(node);
                } catch { }
            } else loadFromXML(node);
            // Row colours are not part of the XML, so they are recomputed from the KBK code in the
            // first cell after loading.
            if (grid.Rows.Count > 0) {
                for (int r = 0; r < grid.Rows.Count; r++) {
                    grid.Rows[r].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(grid.Rows[r].Cells[0].Value.ToString());
                }
            }
	
		    // Modal dialog. The node is rewritten only when the dialog closes with OK, and the
		    // result tells the caller whether it changed.
		    ShowDialog();
			if (DialogResult==DialogResult.OK) {
				saveToXML(node);
				return true;
			} else {
                return false;
			}
		}

		private void removePairButton_Click(object sender, EventArgs e) {
			foreach (DataGridViewRow row in grid.SelectedRows)
				grid.Rows.Remove(row);
		}

        private void npComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            npChangePressed(sender);
        }

		/// <summary>
		/// Index 0 is the local organisation. Any other item is looked up by the ABN_ID in its
		/// value. A 10-character code sets IsSenderUL; for other items that code is the first
		/// space-separated word of the item text.
		/// </summary>
		protected virtual void npChangePressed(object sender) {
			CourierDBListComboBox box = sender as CourierDBListComboBox;
			if (box == null) return;
			if (box.SelectedIndex==0)  {
				payerAbn = Courier.NET.engine.CourierEngine.Instance.LocalOrganization;
				IsSenderUL = (payerAbn.code.Length == 10);
			}
			else {
				MelveLin.util.TextAndValueItem abnInfo = box.SelectedItem as MelveLin.util.TextAndValueItem;
				String[] codeAndName = abnInfo.text.Split(new String[] {" "}, StringSplitOptions.RemoveEmptyEntries);		      
				payerAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", new Object[] {abnInfo.value});
				IsSenderUL = (codeAndName[0].Length == 10);
			}
		    // KPP can be edited only when IsSenderUL is true and "0000" mode is off.
		    bool nI = (IsSenderUL && !isMode0000() && requestType.SelectedIndex != 4);
		    kppTextBox.Enabled = nI;
			// While the form is loading, the saved KPP is kept rather than replaced by the payer's
			// stored КПП property.
			if (!IsFormLoading) kppTextBox.Text = payerAbn.getExtProperty("КПП");
		}
        public bool IsSenderUL { get; set; }

        protected override void onOKPressed() {
			updateDescription();
		}

		/// <summary>
		/// The checks run in order, and the first one that fails shows its message and blocks OK.
		/// </summary>
		protected override bool customCheck() {
		    if (String.IsNullOrEmpty(responseType.Text)) {
                MelveLin.GUI.GenericArmGUI.getInstance().showErrorMessage("Не выбран тип ответа!");
                return false;
		    }
            // Service "4" needs at least one KBK/OKATO row.
            if ((grid.RowCount < 1) && (((requestType.SelectedItem as MelveLin.util.TextAndValueItem).value).Equals("4")) && (DocVersion == "5.01")) {
                MelveLin.GUI.GenericArmGUI.getInstance().showErrorMessage("Не заполнен обязательный список КБК/ОКАТО!");
                return false;
            }
		    // Both dates are enabled only for service "3". The end date may not come before the
		    // start, and both must fall in one calendar year.
		    if (startDate.Enabled && endDate.Enabled && startDate.Value > endDate.Value) {
		        MelveLin.GUI.GenericArmGUI.getInstance().showErrorMessage("Дата окончания периода не может быть меньше даты начала!");
                return false;
		    }

            if (startDate.Enabled && endDate.Enabled && startDate.Value.Year != endDate.Value.Year) {
                MelveLin.GUI.GenericArmGUI.getInstance().showErrorMessage("Даты начала и окончания периода должны быть в рамках одного календарного года!");
                return false;
            }

            // Outside one-window mode and "0000" mode, the chosen agency code must exist as an
            // active agency. When the domain check is on, its e-mail must also end in the local
            // domain, through @param2 = "%" plus the domain suffix.
            if (!Courier.NET.engine.CourierEngine.isOneWindowMode() && !isMode0000() && requestType.SelectedIndex!=4) {
                string myRegion = Courier.NET.engine.CourierEngine.Instance.LocalOrganization.email;
                if (myRegion.IndexOf("@") > 0) myRegion = myRegion.Substring(myRegion.IndexOf("@"));
                string domainCondition = " AND ABN_EMAIL LIKE @param2 "; 
                if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded()) domainCondition = "";
                //только отчетная организация - проверяем, есть ли в принципе НО с этим кодом
                List<Dictionary<string, Object>> dict = MelveLin.util.DBHelper.executeQuery("SELECT ABN_ID FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 " +
                    "AND ABN_CODE=@param1 " + domainCondition, 
                    new Object[] { taxAgency.getValue(), "%" + myRegion});
                if (dict.Count == 0) {
                    MelveLin.GUI.GenericArmGUI.getInstance().showErrorMessage("Не обнаружен НО с кодом " + taxAgency.getValue() + " - возможно, он расположен в другом регионе или не существует!");
                    return false;
                }
            }

		    // In "0000" mode only XML answers are accepted, which performKppUsing also selects.
		    if (isMode0000() && !responseType.getValue().Equals("XML")) {
		        MelveLin.GUI.GenericArmGUI.getInstance().showErrorMessage("Для запроса в целом по организации (код НО 0000) поддерживается только формат ответов XML.\r\n"+
                    "Пожалуйста, выберите этот формат или же сформируйте отдельные запросы к разным НО.");
                return false;
		    }

		    // A KPP that does not start with the agency code only triggers a warning. The user can
		    // accept it and carry on.
		    if (requestType.SelectedIndex != 4 && !isMode0000() && kppTextBox.Visible && !String.IsNullOrEmpty(kppTextBox.getValue()) && !kppTextBox.getValue().StartsWith(taxAgency.getValue()) && kppTextBox.Enabled) {
                if (!MelveLin.GUI.GenericArmGUI.getInstance().showWarningDlg("КПП НП "+kppTextBox.getValue()+" не начинается с кода выбранного НО "+taxAgency.getValue()+"\r\n"+
                    "Иногда это допустимо (например, при объединении инспекций), но обычно является ошибкой.\r\nИгнорировать предупреждение?")) return false;
            }


		    CourierAbonent npAbn = Courier.NET.engine.CourierEngine.Instance.LocalOrganization;
            if (npComboBox.SelectedIndex > 0) {
                int abnId = int.Parse((npComboBox.SelectedItem as MelveLin.util.TextAndValueItem).value);
                npAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", new Object[] { abnId });
            }
            // An empty region code in the payer's extra details leads to an offer to edit them.
            // Either way OK is blocked, so the user has to press it again after the edit.
            if (String.IsNullOrEmpty(npAbn.getExtProperty("ExtInfo/Address/RegionCode"))) {
                		    if (MelveLin.GUI.GenericArmGUI.getInstance().showWarningDlg("Предположительно, не заполнены Дополнительные Сведения для выбранного НП.\r\n" +
                    "Открыть форму настройки прямо сейчас?")) {
            			ICourierAbnBaseForm wnd =Courier.NET.engine.CourierEngine.Instance.PluginsManager.getAbonentEditFormPlugin(npAbn);
                        wnd.init(Courier.NET.engine.CourierEngine.Instance);
                        try {
                            (wnd as dynamic).ExtOrgInfoShow = true;
                        } catch { }
                        wnd.edit(npAbn);
                        npAbn.refresh();
                        // If the local organisation was edited, the engine, the main caption and
                        // the signer text are refreshed with the new data.
                        if (npComboBox.SelectedIndex == 0) {
                            Courier.NET.engine.CourierEngine.Instance.setLocalOrganization(npAbn);
                            Courier.NET.GUI.CourierGUI.Instance.updateMainFormCaption();
                            currentOrgDirectorFIO = CourierAbonentNP.getDirectorFIO(npAbn);
                            signerComboBox.Items[0] = currentOrgDirectorFIO + " (руководитель текущей организации)";
                        }
                    }
                    return false;
            } else return true;
		}

        /// <summary>
        /// The agency code the request is addressed to, replaced by "0000" in whole-organisation
        /// mode.
        /// </summary>
        public string getTargetTaxcode() {
            return isMode0000() ? "0000" : taxAgency.getValue();
        }

        public void performKppUsing() {
            bool zz = isMode0000();
            // In "0000" mode, agency and response format are locked. The agency pattern is cleared
            // so an empty agency passes, and the first response item, XML, is selected.
            responseType.Enabled=taxAgency.Enabled = !isMode0000();
            if (zz) {
                taxAgency.CheckPattern = "";
                responseType.SelectedIndex = 0;
            }
            else {
                taxAgency.CheckPattern = @"\d{4}";
            }
            kppTextBox.Enabled = isKppEnable();
        }

        /// <summary>
        /// Repeats the payer lookup from npChangePressed, so payerAbn and IsSenderUL are current
        /// before the KPP state is decided.
        /// </summary>
        protected bool isKppEnable() {
            if (npComboBox!=null) {
                if (npComboBox.SelectedIndex == 0) {
                    payerAbn = Courier.NET.engine.CourierEngine.Instance.LocalOrganization;
                    IsSenderUL = (payerAbn.code.Length == 10);
                }
                else {
                    MelveLin.util.TextAndValueItem abnInfo = npComboBox.SelectedItem as MelveLin.util.TextAndValueItem;
                    String[] codeAndName = abnInfo.text.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    payerAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", new Object[] { abnInfo.value });
                    IsSenderUL = (codeAndName[0].Length == 10);
                }
            }
            return responseType.SelectedIndex != 4 && !isMode0000() && IsSenderUL;
        }

        private void courierCheckBox1_CheckedChanged(object sender, EventArgs e) {
            performKppUsing();
        }

        private void kppTextBox_DropDown(object sender, EventArgs e) {
            // The list is cleared on every opening and rebuilt from the payer's stored routes, so
            // values are never duplicated.
            kppTextBox.Items.Clear();
            if (payerAbn == null||payerAbn.getExtInfoXml()==null) return;
            XmlDocument xd = payerAbn.getExtInfoXml();
            XmlNodeList xnl = xd.SelectNodes("/extInfo/МаршрутыПредставления/Row");
            foreach (XmlNode xnode in xnl) {
                try {
                    // The KPP is taken from the second child of each route row. Empty values are
                    // skipped, and rows without that child are ignored.
                    String kpp = xnode.ChildNodes[1].InnerText??"";
                    if (String.IsNullOrEmpty(kpp)) {continue; }
                    kppTextBox.Items.Add(kpp);
                } catch { } //в случае, если ХЗ, что за структура - "глушим" и не показываем
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Opens the same help page that HelpPageURL names.
            Courier.NET.engine.CourierEngine.Instance.performAction("HELP ONLINE help_no5.htm");
        }
    }
}
