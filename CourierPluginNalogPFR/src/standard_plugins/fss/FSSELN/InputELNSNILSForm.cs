/*
 * Modal dialog that asks for an ELN number and an insured person's SNILS before ELN data are
 * requested from the service. Both text boxes are public, so the caller reads their values after
 * the dialog closes with OK. The OK and Cancel buttons close the dialog through their
 * DialogResult, and no validation happens here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    /// <summary>
    /// Ввод номера ЭЛН и СНИЛС застрахованного для запроса ЭЛН с сервиса СФР
    /// </summary>
    public class InputELNSNILSForm : Form
    {
        public CourierTextBox ELNNumEdit;
        public CourierTextBox SNILSEdit;
        private Button okBtn;
        private Button cancelBtn;

        public InputELNSNILSForm()
        {
            Text = "Получение ЭЛН с сервиса СФР";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(380, 120);

            Controls.Add(new Label() { Text = "Номер ЭЛН:", Location = new Point(12, 15), AutoSize = true });
            // MaxLength caps input at 12 characters for the number and 14 for SNILS. The tag names
            // are the same ones FSSELNEditForm gives its number and SNILS fields.
            ELNNumEdit = new CourierTextBox() { Location = new Point(150, 12), Width = 215, MaxLength = 12, XmlTagName = "LN_CODE", Description = "Номер ЭЛН" };
            Controls.Add(ELNNumEdit);
            Controls.Add(new Label() { Text = "СНИЛС:", Location = new Point(12, 45), AutoSize = true });
            SNILSEdit = new CourierTextBox() { Location = new Point(150, 42), Width = 215, MaxLength = 14, XmlTagName = "SNILS", Description = "СНИЛС" };
            Controls.Add(SNILSEdit);

            okBtn = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(204, 82), Width = 75 };
            cancelBtn = new Button() { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(290, 82), Width = 75 };
            Controls.Add(okBtn);
            Controls.Add(cancelBtn);
            // These settings make Enter and Esc close the dialog with the matching result.
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
        }
    }
}
