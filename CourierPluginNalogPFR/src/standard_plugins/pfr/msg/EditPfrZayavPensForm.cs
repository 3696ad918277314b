/*
 * Form for a pension application message with scanned attachments, which keeps its subject built
 * from form fields.
 */
using System;
using System.Windows.Forms;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public partial class EditPfrZayavPensForm : EditPfrMsgMaketForm
    {
        public EditPfrZayavPensForm()
        {
            // While plugins are loading, no controls are created and category, size limit and file
            // filter keep their inherited values.
            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;
            InitializeComponent();
            category = "ЗаявлениеНП";

            ATT_SIZE_LIMIT_MB = 10;

            filenameFilter = "Сканы документов|*.jpg;*.jpeg;*.djvu;*.pdf";

        }

        protected override void updateSubjectField()
        {
            try
            {
                String guid = packageGuid;
                if (Document != null)
                    guid = Document.GUID;
                // The SNILS part is the first 11 characters only when the text is longer than 12;
                // e.g. "ABCDEFGHIJKLM" gives "ABCDEFGHIJK", and 12 or fewer characters give an
                // empty part.
                string snils = snilsField.Text.Length > 12 ? snilsField.Text.Substring(0, 11) : "";
                SubjectBox.Text = "Заявление_о_назначении_пенсии_" + UPFRCodeEdit.textBox.Text + "_" + regNumberStrahovatel + "_" + snils + "_" + guid;
                // Exceptions are swallowed, so a failing reference lookup leaves the subject
                // already updated but the label unchanged.
                UPFRNameLabel.Text = CourierEngine.Instance.Reference.getColValueByCode(UPFRCodeEdit.ReferenceCategory, UPFRCodeEdit.getValue(), "Наименование");
            }
            catch (Exception)
            {
            }
        }
    }
}
