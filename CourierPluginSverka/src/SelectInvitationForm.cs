/*
 * Lists reconciliation invitations for one quarter so the user can pick the ones whose extracts
 * this book will be checked against. It shows outgoing invitations sent by the local organization
 * that are not deleted, plus incoming ones whose external state is not ACCEPTED, REJECTED or
 * empty. The caller must set Quater and the three header-name fields before calling
 * refreshBooksList, because they feed both the queries and the per-row field reads. The two result
 * sets are merged newest first, and repeats of the same period and counterparty are greyed or
 * hidden. Toggling the checkbox rebuilds the list, and OK closes the form only when at least one
 * row is checked.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.engine;
using System.Drawing;
using Courier.NET.GUI;
using MelveLin;

namespace CourierPluginSverka
{
    public class SelectInvitationForm : SelectListItemForm
    {
        public string Quater;
        public string innContragentHeader;
        public string kppContragentHeader;
        public string nameContragentHeader;
        private CheckBox excludeOldExtractsBox;
        /// <summary>
        /// A fixed culture keeps the "dd.MM.yyyy" parsing and the display format independent of the
        /// machine's regional settings.
        /// </summary>
        private CultureInfo nfi = CultureInfo.GetCultureInfo("en-US");       
        private System.ComponentModel.IContainer components = null;
        
        public SelectInvitationForm()
        {
            InitializeComponent();
        }

        public void refreshBooksList()
        {
            list.Items.Clear();

            // получим список из таблицы файлов
            string strSql = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND DT_TYPE='Сверка' AND DT_CODE='Приглашение' AND DOC_STATE<>'DELETED'";
            strSql = GenericArmFolders.resolveVariables(strSql);
            // Both queries join this same header list, which makes [Квартал] and the counterparty
            // columns readable by name in the outer query and through getDBField.
            String controlheaders = "ИмяКниги," + "Начало,Конец,Квартал,КодыОпераций,"+innContragentHeader+","+kppContragentHeader+","+nameContragentHeader;
           
            strSql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(strSql, controlheaders.Split(new char[] { ',' }));
            // Wrapping the query as a subquery lets the WHERE refer to the joined header column
            // [Квартал].
            strSql = "SELECT * FROM(" + strSql + ") TT WHERE [Квартал]=@param2 order by DOC_ID DESC";
            List<CourierDocument> files = AGenericDBRecord.select<CourierDocument>(strSql, CourierEngine.Instance.LocalOrganization.Id, Quater);
           
            // пополним входящими приглашениями
            strSql = "SELECT * FROM ${V_IN_DOCS} WHERE DOC_RECIPIENT_ABN_ID=@param1 AND DT_TYPE='Сверка' AND DT_CODE='Приглашение' AND NOT DOC_EXT_STATE IN ('ACCEPTED', 'REJECTED', '')";
            strSql = GenericArmFolders.resolveVariables(strSql);
            strSql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(strSql, controlheaders.Split(new char[] { ',' }));
            strSql = "SELECT * FROM(" + strSql + ") TT WHERE [Квартал]=@param2 order by DOC_ID DESC";
            List<CourierDocument> updateFiles = AGenericDBRecord.select<CourierDocument>(strSql, CourierEngine.Instance.LocalOrganization.Id, Quater);

            files.AddRange(updateFiles);
            // After this sort the first document seen for a key has the highest Id. For example,
            // if outgoing Id 15 and incoming Id 12 share a period and INN/KPP, 15 is shown
            // normally and 12 is greyed or skipped.
            files = files.OrderByDescending((p) => p.Id).ToList();

            this.fillColumns(new string[] { "Дата", "Имя файла", "ИНН", 
                "КПП","Наименование", "Начало", "Конец", "Коды Оп.", "Имя Книги"});

            this.Text = "Выберите приглашения, с выписками из которых Вы хотите сверить данную книгу";
            this.Width = 600;

            var inns = new HashSet<String>();
            list.Columns[0].Width = 100;
            list.Columns[1].Width = 200;
            list.Columns[2].Width = list.Columns[3].Width = list.Columns[4].Width = list.Columns[5].Width = 50;

            list.BeginUpdate();
            foreach (CourierDocument cd in files)
            {
                String begin = cd.getDBField("Начало");
                String end = cd.getDBField("Конец");

                String inn = cd.getDBField(innContragentHeader);
                String kpp = cd.getDBField(kppContragentHeader);

                // A row counts as a repeat only when begin, end, INN and KPP all match an earlier
                // row.
                String key = begin + "_" + end + "_" + inn + "_" + kpp;
                Boolean isnew = !inns.Contains(key);
                if (isnew) inns.Add(key);

                try
                {
                    if (!isnew && excludeOldExtractsBox.Checked)
                    { // Если элемент не новый, то пропустим его
                        continue;
                    }

                    // If createDate is null, or a period string is not in "dd.MM.yyyy" form, an
                    // exception goes to the catch. The user then sees an error, and that document
                    // is left out instead of aborting the whole list.
                    ListViewItem listItem = new ListViewItem(cd.createDate.Value.ToString("dd.MM.yyyy HH:mm:ss", nfi));
                    listItem.SubItems.AddRange(new String[] { cd.filename, inn, kpp, cd.getDBField(nameContragentHeader), 
                        begin, end, cd.getDBField("КодыОпераций"), cd.getDBField("ИмяКниги")});
                    // SubItems[0] is the item text, so indexes 5 and 6 are the Начало and Конец
                    // columns. Their Tags hold parsed dates, or null for an empty string.
                    listItem.SubItems[0].Tag = cd.createDate.Value;
                    listItem.SubItems[5].Tag = String.IsNullOrEmpty(begin) ? null : (DateTime?)DateTime.ParseExact(begin, "dd.MM.yyyy", nfi);
                    listItem.SubItems[6].Tag = String.IsNullOrEmpty(end) ? null : (DateTime?)DateTime.ParseExact(end, "dd.MM.yyyy", nfi);
                    // This makes the grey ForeColor apply to every column of the row, not just the
                    // first.
                    listItem.UseItemStyleForSubItems = true;
                    if (!isnew) listItem.ForeColor = Color.Gray;
                    
                    listItem.Tag = cd;
                    list.Items.Add(listItem);
                }
                catch (Exception ex)
                {
                    CourierGUI.Instance.showErrorMessage("Ошибка добавления приглашения " + cd.filename + " (будет пропущено)", ex);
                }
            }
            list.EndUpdate();

            // Later refreshes skip this block because currSortByN is no longer -1.
            if (currSortByN == -1) //этот участок выполняется 1 р., для отображ. списка отсорт. по дате, сам. новые с начала
            {
                currSortByN = 0; currSortAsc = true;
                base.onDocListColumnClick(0);
            }
        }

        private void excludeOldExtractsBox_CheckedChanged(object sender, EventArgs e)
        {
            // Clears and re-queries everything, so any checks the user made on rows are lost.
            this.refreshBooksList();
        }

        protected override void onOkButtonClick()
        {
            // When nothing is checked, DialogResult stays unset and the form remains open.
            if (list.CheckedItems.Count == 0)
                GenericArmGUI.getInstance().showWarningMessage("Пожалуйста, выберите один из элементов списка!");
            else
                this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adjusts controls inherited from the base form and adds the filter checkbox to
        /// searchPanel. SetChildIndex 0 brings the checkbox to the front of the panel's z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.excludeOldExtractsBox = new CheckBox();
            this.panel1.SuspendLayout();
            this.searchPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.Location = new Point(0, 54);
            this.list.Size = new Size(639, 165);
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = Color.FromArgb(0, 0, 1);
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // okButton
            // 
            this.okButton.ForeColor = Color.FromArgb(0, 0, 1);
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // DeselectAllBtn
            // 
            this.DeselectAllBtn.ForeColor = Color.FromArgb(0, 0, 1);
            this.DeselectAllBtn.UseCompatibleTextRendering = true;
            // 
            // SelectAllBtn
            // 
            this.SelectAllBtn.ForeColor = Color.FromArgb(0, 0, 1);
            this.SelectAllBtn.UseCompatibleTextRendering = true;
            // 
            // viewButton
            // 
            this.viewButton.ForeColor = Color.FromArgb(0, 0, 1);
            this.viewButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Black;
            // 
            // searchPanel
            // 
            this.searchPanel.Controls.Add(this.excludeOldExtractsBox);
            this.searchPanel.Size = new Size(639, 54);
            this.searchPanel.Controls.SetChildIndex(this.excludeOldExtractsBox, 0);
            // 
            // excludeOldExtractsBox
            // 
            this.excludeOldExtractsBox.AutoSize = true;
            this.excludeOldExtractsBox.Location = new Point(60, 31);
            this.excludeOldExtractsBox.Name = "excludeOldExtractsBox";
            this.excludeOldExtractsBox.Size = new Size(298, 17);
            this.excludeOldExtractsBox.TabIndex = 4;
            this.excludeOldExtractsBox.Text = "Не показывать неактуальные приглашения/выписки";
            this.excludeOldExtractsBox.UseVisualStyleBackColor = true;
            this.excludeOldExtractsBox.CheckedChanged += new EventHandler(this.excludeOldExtractsBox_CheckedChanged);
            // 
            // SelectInvitationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(639, 262);
            this.Name = "SelectInvitationForm";
            this.Text = "SelectInvitationForm";
            this.panel1.ResumeLayout(false);
            this.searchPanel.ResumeLayout(false);
            this.searchPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
