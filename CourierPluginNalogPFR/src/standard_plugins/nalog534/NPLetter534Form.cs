/*
 * Message form variant that gives every attached file the type "приложение", whatever the file
 * name; InitializeComponent only adjusts control sizes.
 */
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.standard_plugins.pfr;
namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class NPLetter534Form : EditPfrMsgForm
    {
        public NPLetter534Form()
            : base()
        {
        }

        protected override string getAttDocType(string attFile)
        {
            return "приложение";
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SubjectBox
            // 
            this.SubjectBox.Size = new System.Drawing.Size(328, 20);
            // 
            // MsgTextBox
            // 
            this.MsgTextBox.Size = new System.Drawing.Size(488, 117);
            this.MsgTextBox.TabIndex = 0;
            // 
            // RcptBox
            // 
            this.RcptBox.Size = new System.Drawing.Size(328, 21);
            // 
            // categoryComboBox
            // 
            this.categoryComboBox.Size = new System.Drawing.Size(328, 21);
            // 
            // NPLetter534Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(494, 452);
            this.Name = "NPLetter534Form";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
