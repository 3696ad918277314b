/*
 * Edits and shows Rosstat respondent letters. edit opens the letter dialog with the current
 * recipient preselected; on OK it saves the recipient, subject, last-edited date and a history
 * entry. view renders the preview XML through an XSLT transform and shows the temp view.htm page
 * in a browser form.
 */
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class RSEditLetterPlugin : DefaultEditDocPlugin {
       
        public override bool edit() {
            using (EditRSLetterForm cdf = new EditRSLetterForm()) {
                cdf.MsgTextBox.ReadOnly = false;
                cdf.MsgTextBox.BackColor = System.Drawing.Color.White;
                cdf.categoryComboBox.Enabled = false;
                cdf.Document = document;
                this.targetAbonentFilterExtraCondition = "ABN_TYPE='Росстат'";
                List<CourierAbonent> rcpts = fillRecipientsList(cdf.RcptBox);
                // Preselects the entry whose Id equals the stored receiver; if none matches, the
                // box keeps its default selection.
                for (int i = 0; i < rcpts.Count; i++) {
                    if (document.receiverAbnId == rcpts[i].Id) {
                        cdf.RcptBox.SelectedIndex = i; break;
                    }
                }
                cdf.ShowDialog();
                
                // Only OK saves changes. The state is kept, but DOC_LAST_EDITED_DATE is stamped
                // before the history entry and the final update.
                if (cdf.DialogResult == DialogResult.OK) {
                    this.document.receiverAbnId = rcpts[cdf.RcptBox.SelectedIndex].Id;
                    this.document.description = cdf.SubjectBox.Text;
					this.document.updateDocStateWithDate(this.document.state, "DOC_LAST_EDITED_DATE");
					this.document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");
                    this.document.update();
                    return true;
                }
				return false;
			}

        }

        public override List<CourierAbonent> getAvailableRecipients() {
            // Returns only the row of the document's current recipient.
            return CourierAbonent.getAll<CourierAbonent>("ABN_ID=@param1", "ABN_ID", document.recipient.Id);
        }

        public override void view() {
            using (ViewDocForm viewDoc = new ViewDocForm()) {
                viewDoc.Text = "Просмотр документа " + document.filename + " " + document.description;
                viewDoc.Filename = document.filename;
                XmlDocument docXml = getPreviewDocXMLContent();
                
                // If the transform fails, a message is shown and the form never opens.
                if (!XsltDocTransformer.transformDocument(docXml.InnerXml, document, false)) {
                    MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                    return;
                }
                GenericArmGUI.navigate(viewDoc.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
                viewDoc.ShowDialog();
            }
        }

        /// <summary>
        /// Only delegates to the base implementation.
        /// </summary>
        protected override XmlDocument getPreviewDocXMLContent() {
            return base.getPreviewDocXMLContent();
        }

        protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "письмоРеспондент";
            code = "письмо";
        }
    }
}
