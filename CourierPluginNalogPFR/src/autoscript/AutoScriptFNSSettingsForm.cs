/*
 * Extends the shared exchange settings dialog with a KPP field, a signer list and an Opis-creation
 * option with its folder. The constructor fills KPP from the local organization and the signer
 * list from reference data. The two handlers keep the Opis folder box and the inherited target
 * list in step with the user's choices.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System;
using System.Linq;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.autoscript
{
    public partial class AutoScriptFNSSettingsForm : AutoScriptAllExchangeSettingsForm
    {                     

        public AutoScriptFNSSettingsForm()
        {
            InitializeComponent();
            CourierEngine ce = CourierEngine.Instance;
            CourierAbonent org = ce.LocalOrganization;
            string curUserFIO = CourierAbonentNP.getDirectorFIO(org);
            KPPEdit.Text = org.getExtProperty("КПП");
            signerComboBox.Items.Clear();
            signerComboBox.Items.Add(curUserFIO + " (руководитель текущей организации)");
            signerComboBox.SelectedIndex = 0;

            // Item 0 is the director's entry and stays selected. People from the reference follow,
            // sorted by Value, then Val2, then Val3, each shown as the trimmed joined text with
            // the entry key as its value.
            var refl = from r in ce.Reference.getAllEntries("Физлица") orderby r.Value, r.Val2, r.Val3 select r;
            foreach (var r in refl)
            {
                signerComboBox.Items.Add(new TextAndValueItem((r.Value + " " + r.Val2 + " " + r.Val3).Trim(), r.Key));
            }
        }

        private void SelectTrebDirBtn_Click(object sender, EventArgs e)
        {
            // Browsing starts from the import folder, but only an OK result is written, and it
            // goes into the read-only Opis folder box; cancelling leaves that box unchanged.
            using (FolderBrowserDialog fb = new FolderBrowserDialog() { Description = "Укажите корневой каталог ответов на требования", SelectedPath = ImportFolderEdit.Text, ShowNewFolderButton = true })
            {
                if (fb.ShowDialog() != DialogResult.OK) return;
                OpisFolderEdit.Text = fb.SelectedPath;
            }
        }

        private void CreateOpisBox_CheckedChanged(object sender, EventArgs e)
        {
            // While Opis creation is on, the target list is locked to its first entry. Unchecking
            // only unlocks it and keeps that selection.
            TargetAbonentsBox.Enabled = !CreateOpisBox.Checked;
            if (CreateOpisBox.Checked) TargetAbonentsBox.SelectedIndex = 0;
        }

        
    }
}
