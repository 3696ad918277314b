/*
 * A Windows Forms form for a 5.02 information-service request, built on CreateInfoRequest5Form.
 * The constructor sets the document type, code and version. It builds its own controls only when
 * plugins are not still loading. init2 adds the PDF answer format and request code 5 to the
 * inherited lists. The OKTMO button fills grid rows that ION502Generator.FillIONDocument later
 * reads when generateXml turns the form into an XML string.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using CourierPluginNalogPFR.standard_plugins.nalog534.ION;
using MelveLin.util;

namespace CourierPluginNalogPFR
{
    [Courier.NET.engine.CourierDocForm]
    public class CreateInfoRequest502Form : CreateInfoRequest5Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button addOKTMOcouple;

        /// <summary>
        /// If the early return is taken, InitializeComponent never runs, so addOKTMOcouple stays
        /// null and the requestType handler is not attached.
        /// </summary>
        public CreateInfoRequest502Form()
        {
            this.DocType = "ION-REQUEST5";
            this.DocCode = knd;
            this.DocVersion = "5.02";

            //если плагины еще грузятся, то дальнейшая настройка может вызвать ошибку...
            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
                return;
            else
                InitializeComponent();
        }


        protected override void init2()
        {
            // DocVersion is assigned again before base.init2 runs, so anything the base reads
            // during setup sees "5.02".
            this.DocVersion = "5.02";
            base.init2 ();      //самый тупой случай автовызова, когда база вызывает метод, который переопределяется плагином
            // Column 3 holds the OKTMO value that addOKTMOcouple_Click writes and AddKbkOkatoNode
            // reads as Cells[3].
            this.grid.Columns [3].Visible = true;

            this.responseType.Items.Add("PDF");

            this.requestType.Items.Add("Запрос по справке об исполнении обязательств|5");
        }

        public override string generateXml()
        {
            XmlDocument xmlDoc = ION502Generator.FillIONDocument(this);

            // This must follow FillIONDocument, which assigns the static npAbn to the local
            // organization or to the abonent picked in npComboBox.
            payerAbn = CourierPluginNalogPFR.standard_plugins.nalog534.ION.ION501Generator.npAbn;

            return XmlUtil.serializeToXmlString(xmlDoc);
        }

        private void requestType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string requestTypeValue = (this.requestType.SelectedItem as TextAndValueItem).value;
            // Codes 2 and 4 are the only request kinds whose XML gets СвНалог entries from the
            // grid, so row adding is enabled just for them.
            if (requestTypeValue == "2" || requestTypeValue == "4")
            {
                this.addOKTMOcouple.Enabled = true;
            }
            else
            {
                this.addOKTMOcouple.Enabled = false;
            }

            // There is no else branch, so choosing another code afterwards does not hide startDate
            // here.
            if (requestTypeValue == "5")
            {
                this.startDate.Enabled = this.startDate.Visible = true;
            }
        }

        private void addOKTMOcouple_Click(object sender, EventArgs e)
        {
            using (Courier.NET.ReferenceForm f = new Courier.NET.ReferenceForm())
            {
                f.CategoryName = "OKTMO";
                Courier.NET.DB.CourierRefEntry oktmoEntry = f.showSelectSingleDialog();

                // Cancelling the OKTMO choice adds no rows; the KBK dialog is not shown.
                if (oktmoEntry == null)
                    return;

                using (Courier.NET.ReferenceForm f2 = new Courier.NET.ReferenceForm())
                {
                    f2.CategoryName = "KBK";
                    List<Courier.NET.DB.CourierRefEntry> kbkEntries = f2.showSelectMiltipleDialog();

                    if (kbkEntries.Count == 0)
                        return;

                    foreach (Courier.NET.DB.CourierRefEntry entry in kbkEntries)
                    {
                        // Each chosen KBK becomes one row with the same OKTMO and a blank OKATO.
                        // For example, one OKTMO and three KBK entries give three rows, and each
                        // row later yields an ОКТМО element but no ОКАТО element.
                        int rowIndex = this.grid.Rows.Add(
                            entry.Key, //КБК
                            entry.Value, //Наименование налога *
                            string.Empty, //ОКАТО *
                            oktmoEntry.Key, //ОКТМО *
                            oktmoEntry.Value //Название *
                            );
                        this.grid.Rows[rowIndex].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(entry.Key);
                    }
                }
            }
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
        /// Designer layout that places the new button beside addPairButton on panel1 and wires the
        /// requestType and button handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.addOKTMOcouple = new System.Windows.Forms.Button();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Location = new System.Drawing.Point(0, 138);
            // 
            // requestType
            // 
            this.requestType.SelectedIndexChanged += new System.EventHandler(this.requestType_SelectedIndexChanged);
            // 
            // addPairButton
            // 
            this.addPairButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            this.addPairButton.Location = new System.Drawing.Point(3, 12);
            this.addPairButton.Size = new System.Drawing.Size(176, 23);
            this.addPairButton.UseCompatibleTextRendering = true;
            // 
            // removePairButton
            // 
            this.removePairButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            this.removePairButton.Location = new System.Drawing.Point(3, 39);
            this.removePairButton.Size = new System.Drawing.Size(358, 23);
            this.removePairButton.Text = "Удалить ОКАТО (ОКТМО) - КБК";
            this.removePairButton.UseCompatibleTextRendering = true;
            // 
            // mode0000CheckBox
            // 
            this.mode0000CheckBox.ForeColor = System.Drawing.Color.FloralWhite;
            this.mode0000CheckBox.Location = new System.Drawing.Point(396, 17);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.Controls.Add(this.addOKTMOcouple);
            this.panel1.Location = new System.Drawing.Point(0, 348);
            this.panel1.Controls.SetChildIndex(this.removePairButton, 0);
            this.panel1.Controls.SetChildIndex(this.addPairButton, 0);
            this.panel1.Controls.SetChildIndex(this.mode0000CheckBox, 0);
            this.panel1.Controls.SetChildIndex(this.addOKTMOcouple, 0);
            // 
            // addOKTMOcouple
            // 
            this.addOKTMOcouple.Location = new System.Drawing.Point(185, 12);
            this.addOKTMOcouple.Name = "addOKTMOcouple";
            this.addOKTMOcouple.Size = new System.Drawing.Size(176, 23);
            this.addOKTMOcouple.TabIndex = 9;
            this.addOKTMOcouple.Text = "Добавить пару ОКТМО-КБК";
            this.addOKTMOcouple.UseVisualStyleBackColor = true;
            this.addOKTMOcouple.Click += new System.EventHandler(this.addOKTMOcouple_Click);
            // 
            // CreateInfoRequest502Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(748, 422);
            this.Description = "Запрос на ИОН 5.02";
            this.Name = "CreateInfoRequest502Form";
            this.Text = "Запрос на информационное обслуживание v 5.02";
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
