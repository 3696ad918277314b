/*
 * Extends the base XML filter form with a toolbar for saving and reloading the form's control
 * values as named templates. Saving asks for a description, strips characters that are not allowed
 * in file names, and writes the controls' state as XML to "<description>_<form Name>.xml" in a
 * per-organization folder. The drop-down menu is rebuilt from the files with that suffix each time
 * the filter dialog is shown and after each save. Choosing a menu item reads the file into a fresh
 * element and restores the controls from it. The form also offers helpers for a view title and for
 * editing a Windows-1251 HTML file in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class DefaultViewXMLFilterForm2 : Courier.NET.VisualComponents.DefaultViewXMLFilterForm
    {
        private ToolStripButton toolStripButton1;
        /// <summary>
        /// Protected, unlike the other toolbar fields; InitializeComponent places it on the base
        /// form's panel3.
        /// </summary>
        protected ToolStrip toolStrip1;
        private ToolStripDropDownButton loadTemplButt;
        private IContainer components = null;

        public DefaultViewXMLFilterForm2() {
            InitializeComponent();
        }

        public string getViewTitle(CourierDocument document) {
            return "Просмотр документа " + document.filename + " " + document.description;
        }

        /// <summary>
        /// Reads the file at path html as Windows-1251 and lets act edit the whole text in a
        /// StringBuilder. It then overwrites the same file with the result in the same encoding.
        /// </summary>
        public void replaceStubsInHtml(string html, Action<StringBuilder> act) {
            string content = File.ReadAllText(html, Encoding.GetEncoding(1251));
            var res = new StringBuilder(content);
            act(res);
            File.WriteAllText(html, res.ToString(), Encoding.GetEncoding(1251));
        }

        public override Boolean showFilterForm() {
            // Rebuilds the template menu first, so the menu matches the files currently in the
            // state folder before the dialog opens.
            loadTemplatesItems();
            return base.showFilterForm();
        }

        private void toolStripButton1_Click(object sender, EventArgs e) {
            string ss = GenericArmGUI.getSimpleTextInputFromUser("Введите краткое описание шаблона", "");
            if (string.IsNullOrEmpty(ss)) {
                return;
            }

            // Removes the characters : / \ * ? " < > | so the description can be part of a file
            // name; for example "итоги 1/2" becomes "итоги 12".
            ss = ss.Replace(":", "").Replace("/", "").Replace("\\", "").Replace("*", "").Replace("?", "")
                .Replace("\"", "").Replace("<", "").Replace(">", "").Replace("|", "").Trim();
            var f = ss + "_" + Name + ".xml";
            // An existing template with the same file name is overwritten only after the user
            // confirms.
            if (File.Exists(Path.Combine(getFormStateDir(), f))) {
                if (
                    !CourierGUI.Instance.showWarningDlg("Шаблон с таким именем уже существует. Записать поверх?")) {
                    return;
                }
            }

            saveState(f);
            loadTemplatesItems();
            GenericArmGUI.getInstance().showMessage("Шаблон успешно сохранен!");
        }

        private void loadTemplatesItems() {
            loadTemplButt.DropDownItems.Clear();
            string[] files = Directory.GetFiles(getFormStateDir(), "*_" + Name + ".xml");
            List<string> list = new List<string>(files);
            list.Sort();
            foreach (string file in list) {
                string nn = Path.GetFileNameWithoutExtension(file);
                // Cuts off the "_" plus form Name suffix: for a form named F, the file
                // "Январь_F.xml" gives the menu text "Январь".
                nn = nn.Substring(0, nn.Length - Name.Length - 1);
                ToolStripItem tsi = new ToolStripMenuItem("Загрузить \"" + nn + "\"");
                tsi.Enabled = true;
                // Tag holds the full path returned by Directory.GetFiles; loadTempl still combines
                // it with the state folder, and Path.Combine leaves an absolute second path
                // unchanged.
                tsi.Tag = file;
                tsi.Click += item_Click;
                loadTemplButt.DropDownItems.Add(tsi);
            }
        }

        private void item_Click(object sender, EventArgs e) {
            var tsi = sender as ToolStripMenuItem;
            string s = tsi.Tag as string;
            loadTempl(s);
        }

        private void loadTempl(string s) {
            var node = getNodeStubToSaveState();
            // The file holds only the inner XML of the root element, as saveState writes it, so it
            // is placed inside a new "Документ" root before the controls are restored.
            node.InnerXml = File.ReadAllText(Path.Combine(getFormStateDir(), s));
            restoreStateFromXmlNode(node);
        }

        /// <summary>
        /// Virtual, so derived forms can override how controls are restored from the loaded node.
        /// </summary>
        public virtual void restoreStateFromXmlNode(XmlNode docNode) {
            VisualComponentUtils.restoreControlsState(this, docNode);
        }

        private void saveState(string fileName) {
            string dir = getFormStateDir();
            var node = getNodeStubToSaveState();
            VisualComponentUtils.saveControlsState(this, node);
            // Only InnerXml is written, so the file has no root wrapper of its own; loadTempl
            // depends on this.
            File.WriteAllText(Path.Combine(dir, fileName), node.InnerXml);
        }

        private XmlNode getNodeStubToSaveState() {
            var xd = new XmlDocument();
            var rootNode = xd.CreateElement("Документ");
            xd.AppendChild(rootNode);
            return rootNode;
        }

        /// <summary>
        /// Builds &lt;app data&gt;/FormsState/&lt;local organization Id&gt; and creates the folder
        /// if needed, so templates are kept apart per organization.
        /// </summary>
        private string getFormStateDir() {
            bool oneDir = true;
            string path = Path.Combine(CourierEngine.Instance.getAppDataPath(), "FormsState");
            if (oneDir) {
                path = Path.Combine(path, CourierEngine.Instance.LocalOrganization.Id.ToString());
            }

            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        private void loadTemplButt_Click(object sender, EventArgs e) {
            // Clicking the button itself only warns when no templates exist; loading happens
            // through the menu items.
            if (loadTemplButt.DropDownItems.Count == 0) {
                CourierGUI.Instance.showWarningMessage("В выпадающем меню должны находиться сохраненные шаблоны, но в данный момент список пуст!");
                return;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DefaultViewXMLFilterForm2));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.loadTemplButt = new System.Windows.Forms.ToolStripDropDownButton();
            this.panel3.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.toolStrip1);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.loadTemplButt});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(662, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(135, 22);
            this.toolStripButton1.Text = "Сохранить шаблон...";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // loadTemplButt
            // 
            this.loadTemplButt.Image = ((System.Drawing.Image)(resources.GetObject("loadTemplButt.Image")));
            this.loadTemplButt.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.loadTemplButt.Name = "loadTemplButt";
            this.loadTemplButt.Size = new System.Drawing.Size(88, 22);
            this.loadTemplButt.Text = "Загрузить";
            this.loadTemplButt.Click += new System.EventHandler(this.loadTemplButt_Click);
            // 
            // DefaultViewXMLFilterForm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(662, 229);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefaultViewXMLFilterForm2";
            this.Text = "Условия base";
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
