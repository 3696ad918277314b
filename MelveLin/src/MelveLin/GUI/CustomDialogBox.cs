/*
 * Shows modal message boxes in place of MessageBox: the static and instance helpers choose a
 * caption, an icon and a button set, then pass them to the showBox overload that takes an Image
 * and a button list. That overload checks a shared store of remembered answers, fills the hint
 * panel, resizes the form to fit the message, adds one toolbar button per CustomButtonInfo and
 * runs ShowDialog. Clicking a button or pressing a key ends the dialog by setting DialogResult,
 * and a key counts only if some button offers that result. If the "never ask" checkbox was ticked,
 * the answer is saved under the caller's key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelveLin.util;

namespace MelveLin.GUI
{
    /// <summary>
    /// Замена встроенного класса для показа сообщений
    /// </summary>
    public partial class CustomDialogBox : Form
    {
        /// <summary>
        /// Passed by callers who want the "do not ask again" checkbox: Text becomes the checkbox
        /// caption and Key indexes NeverAskAgainStore.
        /// </summary>
        public struct NeverAskAgainInfo
        {
            public string Text;
            public string Key;
        }

        /// <summary>
        /// Static, so an answer remembered under a key is returned by every later dialog that uses
        /// the same key, until the process ends.
        /// </summary>
        public static Dictionary<string, DialogResult> NeverAskAgainStore = new Dictionary<string, DialogResult>();

        /// <summary>
        /// These preset lists are shared by every dialog that uses them; changing one changes it
        /// for all later boxes.
        /// </summary>
        public static List<CustomButtonInfo> OKOnly = new List<CustomButtonInfo>() {
            new CustomButtonInfo() { icon = GenericArmGUI.OKBtnImg,         Result=DialogResult.OK,     Text="  OK  ",    Hotkey = "Enter" }
        };

        public static List<CustomButtonInfo> OKCancel = new List<CustomButtonInfo>() {
            new CustomButtonInfo() { icon = GenericArmGUI.OKBtnImg,         Result = DialogResult.OK,       Text = "  OK  ", Hotkey = "Enter"},
            new CustomButtonInfo() { icon = GenericArmGUI.CancelBtnImg,     Result = DialogResult.Cancel,   Text = "Отмена", Hotkey = "Esc" }
        };
        public static List<CustomButtonInfo> RetryCancel = new List<CustomButtonInfo>() {
            new CustomButtonInfo() { icon = GenericArmGUI.RetryBtnImg,      Result=DialogResult.Retry,      Text="Повторить",       Hotkey="R"},
            new CustomButtonInfo() { icon = GenericArmGUI.CancelBtnImg,     Result=DialogResult.Cancel,     Text="Отмена",          Hotkey="Esc" }
        };
        public static List<CustomButtonInfo> AbortRetryIgnore = new List<CustomButtonInfo>() {
            new CustomButtonInfo() { icon = GenericArmGUI.CancelBtnImg,     Result=DialogResult.Abort,         Text="Отмена",          Hotkey="Esc" },
            new CustomButtonInfo() { icon = GenericArmGUI.RetryBtnImg,      Result=DialogResult.Retry,         Text="Повторить",       Hotkey="R"},
            new CustomButtonInfo() { icon = GenericArmGUI.IgnoreBtnImg,     Result=DialogResult.Ignore,        Text="Игнорировать",    Hotkey="I"}
        };
        public static List<CustomButtonInfo> YesNo = new List<CustomButtonInfo>() {
            new CustomButtonInfo {icon=GenericArmGUI.OKBtnImg,              Result=DialogResult.Yes,        Text="  Да  ", Hotkey="Y"},
            new CustomButtonInfo {icon=GenericArmGUI.NOBtnImg,              Result=DialogResult.No,         Text="  Нет  ", Hotkey="N"}
        };
        public static List<CustomButtonInfo> YesNoCancel = new List<CustomButtonInfo>() {
            new CustomButtonInfo() { icon = GenericArmGUI.OKBtnImg,         Result = DialogResult.Yes,      Text = "  Да  ",  Hotkey = "Y" },
            new CustomButtonInfo() { icon = GenericArmGUI.NOBtnImg,         Result = DialogResult.No,       Text = "  Нет  ", Hotkey = "N" },
            new CustomButtonInfo() { icon = GenericArmGUI.CancelBtnImg,     Result = DialogResult.Cancel,   Text = "Отмена  ",        Hotkey = "Esc" }
        };

        /// <summary>
        /// Hotkey is only shown in the button tooltip; the keys that actually work are fixed in
        /// CustomDialogBox_KeyUp.
        /// </summary>
        public struct CustomButtonInfo
        {
            public string Text;
            public Image icon;
            public DialogResult Result;
            public string Hotkey;
        }
        /// <summary>
        /// Caption, the untruncated message and any hint, built in showBox and copied to the
        /// clipboard by copyBtn_Click.
        /// </summary>
        private string fullMessage;

        /// <summary>
        /// Results offered by the current buttons; setDialogResultByKey ignores any key whose
        /// result is missing here.
        /// </summary>
        private HashSet<DialogResult> availableResults = new HashSet<DialogResult>();
        /// <summary>
        /// Hint page name that FAQLabel_LinkClicked appends to the help base address.
        /// </summary>
        private string faqURL;

        public CustomDialogBox()
        {
            InitializeComponent();
            // If the lamp icon or palette setup throws, the error is swallowed and the dialog
            // opens without them.
            try
            {
                lampBox.Image = GenericArmGUI.iconsCache.getIcon("ktip.png", 32); ;
                CustomColorPalette.fixColorPalette(this);
            }
            catch
            {
            }
        }

        public static DialogResult showInfoBox(string message, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox cd = new CustomDialogBox())
                return cd.showBox(SystemIcons.Question,
                                           "Сообщение",
                                           message,
                                           CustomDialogBox.OKOnly, neverAskAgain
                                       );
        }

        public static DialogResult showConfirmBox(string message, MessageBoxButtons buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox cd = new CustomDialogBox())
                return cd.showBox(SystemIcons.Question,
                                           "Подтверждение",
                                           message,
                                           buttons, neverAskAgain
                                       );
        }

        public static DialogResult showConfirmBox(string message, List<CustomButtonInfo> buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox cd = new CustomDialogBox())
                return cd.showBox(SystemIcons.Question,
                                           "Подтверждение",
                                           message,
                                           buttons, neverAskAgain
                                       );
        }


        /// <summary>
        /// Instance methods that still create and dispose their own dialog, so the instance they
        /// are called on is not shown by these wrappers.
        /// </summary>
        public DialogResult showWarningBox(string message, MessageBoxButtons buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox cd = new CustomDialogBox())
                return cd.showBox(SystemIcons.Warning, "Предупреждение",
                                    message,
                                 buttons,
                                neverAskAgain);
        }

        public DialogResult showWarningBox(string message, List<CustomButtonInfo> buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox cd = new CustomDialogBox())
                return cd.showBox(SystemIcons.Warning,
                                             "Предупреждение",
                                             message,
                                             buttons, neverAskAgain
                                         );
        }

        public DialogResult showErrorBox(string message, MessageBoxButtons buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox cd = new CustomDialogBox())
                return showBox(SystemIcons.Error,
                                   "Ошибка",
                                   message,
                                   buttons, neverAskAgain);
        }

        public DialogResult showErrorBox(string message, List<CustomButtonInfo> buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox cd = new CustomDialogBox())
                return showBox(SystemIcons.Error, "Ошибка",
                                                  message,
                                                  buttons, neverAskAgain);
        }


        /// <summary>
        /// Shared Click handler for the generated result buttons; the result comes from the Tag set
        /// in showBox.
        /// </summary>
        void onBtnClick(object sender, EventArgs e)
        {
            ToolStripButton btn = sender as ToolStripButton;
            if (btn == null)
                return;

            // Setting DialogResult before Close makes ShowDialog in showBox return this value.
            DialogResult = (DialogResult)btn.Tag;
            Close();
        }

        public DialogResult showBox(Icon icon, string caption, string message, MessageBoxButtons buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            return showBox(icon, caption, message, RangeBtnsDescription(buttons), neverAskAgain);
        }

        /// <summary>
        /// Static entry point taking MessageBoxIcon: the icon enum is turned into a cached image
        /// and the button enum into a preset list before the main overload runs.
        /// </summary>
        public static DialogResult showBox(MessageBoxIcon icon, string caption, string message, MessageBoxButtons buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            using (CustomDialogBox dialog = new CustomDialogBox())
            {
                return dialog.showBox(RangeIconDescription(icon),
                              caption, message,
                              RangeBtnsDescription(buttons), neverAskAgain
                              );
            }
        }

        /// <summary>
        /// Maps a MessageBoxIcon to a 32-pixel image from the icon cache; if the cache throws, it
        /// falls back to the matching system icon turned into a bitmap.
        /// </summary>
        static Image RangeIconDescription(MessageBoxIcon icon)
        {
            try
            {
                var cache = GenericArmGUI.iconsCache;
                switch (icon)
                {
                    case MessageBoxIcon.Asterisk:
                        return cache.getIcon("info.png", 32);
                    case MessageBoxIcon.Question:
                        return cache.getIcon("confirm.png", 32);
                    case MessageBoxIcon.Exclamation:
                        return cache.getIcon("messagebox_warning.png", 32);
                    case MessageBoxIcon.Hand:
                        return cache.getIcon("stop.png", 32);
                    default:
                        return cache.getIcon("flag.png", 32);
                }
            }
            catch
            {
                Icon result = null;
                switch (icon)
                {
                    case MessageBoxIcon.Asterisk:
                        result = SystemIcons.Information;
                        break;
                    case MessageBoxIcon.Question:
                        result = SystemIcons.Question;
                        break;
                    case MessageBoxIcon.Exclamation:
                        result = SystemIcons.Warning;
                        break;
                    case MessageBoxIcon.Hand:
                        result = SystemIcons.Error;
                        break;
                }
                return Bitmap.FromHicon(result.Handle);
            }

        }

        /// <summary>
        /// Turns a MessageBoxButtons value into one of the shared preset lists.
        /// </summary>
        static List<CustomButtonInfo> RangeBtnsDescription(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    return CustomDialogBox.AbortRetryIgnore;
                case MessageBoxButtons.OK:
                    return CustomDialogBox.OKOnly;
                case MessageBoxButtons.OKCancel:
                    return CustomDialogBox.OKCancel;
                case MessageBoxButtons.RetryCancel:
                    return CustomDialogBox.RetryCancel;
                case MessageBoxButtons.YesNo:
                    return CustomDialogBox.YesNo;
                case MessageBoxButtons.YesNoCancel:
                    return CustomDialogBox.YesNoCancel;
                // Any value not listed above gets the OK and Cancel buttons.
                default:
                    return CustomDialogBox.OKCancel;
            }
        }

        public DialogResult showBox(Icon icon, string caption, string message, List<CustomButtonInfo> buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            // The bitmap is disposed only after the inner showBox returns, which happens after the
            // dialog has closed.
            using (Bitmap img = Bitmap.FromHicon(icon.Handle))
                return showBox(img, caption, message, buttons, neverAskAgain);
        }


        public DialogResult showBox(Image icon, string caption, string message, List<CustomButtonInfo> buttons, NeverAskAgainInfo? neverAskAgain = null)
        {
            // With a key whose answer is already stored, the dialog is never shown and the stored
            // answer is returned at once.
            if (neverAskAgain != null)
            {
                var never_ask = neverAskAgain.Value;
                DialogResult ans;
                if (NeverAskAgainStore.TryGetValue(never_ask.Key, out ans))
                {
                    RennefenLogger.info("Вернули ранее запомненное значение ответа " + ans + " по флажку: " + never_ask.Text + " ключ " + never_ask.Key);
                    return ans;
                }
                else
                {
                    // The checkbox stays hidden unless a NeverAskAgainInfo is passed and no answer
                    // is stored yet.
                    NeverAskCheckBox.Text = never_ask.Text;
                    NeverAskCheckBox.Visible = true;
                }
            }

            GenericArmGUI.hideProgressAndSplash();
            string hint_text = "", hint_url = "";

            // Built from the untruncated message, so the clipboard copy keeps the full text even
            // after the cut below.
            fullMessage = caption + "\r\n" + message;

            // The hint is looked up from the full message; a null result hides the hint panel and
            // shrinks the form below.
            var hint = util.ErrorHintsHelper.getHint(message);
            if (hint != null)
            {
                hint_text = hint.Value.Text;
                hint_url = hint.Value.HelpUrl;
                fullMessage = fullMessage + "\r\nПодсказка: " + hint_text + (string.IsNullOrEmpty(hint_url) ? "" : ("\r\nURL онлайн-помощи: " + hint_url));
            }

            this.Text = caption;

            // Messages over 1000 characters are cut for display, for example a 1500-character
            // message shows its first 900 characters followed by the note.
            if (message.Length > 1000)
            {
                message = message.Substring(0, 900) + "...\r\n" + "(Сообщение слишком длинное и было усечено, полный текст Вы можете найти в логе)";
            }

            this.MessageLabel.Text = message;
            this.IconBox.Image = icon;
            this.hintPanel.Visible = hint != null;
            this.hintLabel.Text = hint_text;
            this.FAQLabel.Visible = !String.IsNullOrEmpty(hint_url);
            faqURL = hint_url;

            // Without a hint, the form loses the hint panel's designer height of 91 pixels, so the
            // form does not keep an empty gap.
            if (hint == null)
                this.Height -= hintPanel.Height;

            try
            {
                // With the designer sizes the label is 437 wide, so text is measured word-wrapped
                // into 432 pixels with unlimited height.
                int width = MessageLabel.Width - 5;
                var s = TextRenderer.MeasureText(message, MessageLabel.Font, new Size(width, Int32.MaxValue), TextFormatFlags.WordBreak);
                // The form is widened when wrapped text is taller than twice the label height (64
                // pixels) or still wider than the measuring width.
                if (s.Height > 2 * MessageLabel.Height || s.Width > width)
                {
                    // Text much wider than the form sets the width to the text plus 10; otherwise
                    // the form grows by 200 pixels.
                    if (s.Width > this.Width + 200)
                    {
                        this.Width = s.Width + 10;
                    }
                    else
                    {
                        this.Width += 200;
                    }
                    // The label is anchored left and right, so it widened with the form and the
                    // text is measured again at the new width.
                    s = TextRenderer.MeasureText(message, MessageLabel.Font, new Size(MessageLabel.Width - 5, Int32.MaxValue), TextFormatFlags.WordBreak);
                }

                // Example: measured height 80 against a label of 32 is more than 37, so the form
                // grows by 80 - 32 + 10 = 58 and the label becomes 80 tall.
                if (s.Height > (MessageLabel.Height + 5))
                {
                    this.Height += s.Height - MessageLabel.Height + 10;
                    MessageLabel.Height = s.Height;
                }
            }
            catch
            {
            }


            // Cleared on each call so that keys only match the buttons of this showing.
            availableResults.Clear();
            try
            {
                Form activeForm = null;
                // If no open form is both visible and enabled, the dialog is centered on the
                // screen instead of on a parent.
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Visible && f.Enabled)
                    {
                        activeForm = f;
                        break;
                    }
                }
                if (activeForm == null)
                    StartPosition = FormStartPosition.CenterScreen;
            }
            catch
            {
            }
            foreach (CustomButtonInfo bi in buttons)
            {
                // Each button gets onBtnClick as its handler, a fixed height of 30 and a width of
                // at least 100 pixels.
                ToolStripButton b = new ToolStripButton(bi.Text, bi.icon, onBtnClick);
                b.Alignment = ToolStripItemAlignment.Right;
                b.AutoSize = false;
                b.Height = 30;
                b.TextImageRelation = TextImageRelation.ImageBeforeText;
                if (b.Width < 100)
                    b.Width = 100;
                b.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                // The result is stored in Tag for onBtnClick to read back.
                b.Tag = bi.Result;
                if (!String.IsNullOrEmpty(bi.Hotkey))
                {
                    b.ToolTipText = "Горячая клавиша: " + bi.Hotkey;
                }
                availableResults.Add(bi.Result);
                // Inserting at index 0 puts each new button ahead of the earlier ones in the Items
                // collection, so the copy button stays last.
                toolStrip1.Items.Insert(0, b);
            }

            // The main form becomes the owner only if it is visible, enabled and not being
            // disposed; if checking it throws, no owner is used.
            Form parentForm = null;
            try
            {
                Form mainForm = GenericArmGUI.mainForm;
                if (mainForm != null && mainForm.Visible && mainForm.Enabled && !mainForm.Disposing)
                    parentForm = mainForm;
            }
            catch
            {
            }

            // Closing the window without a button returns Cancel, and that value can also be
            // remembered below.
            var result = parentForm != null ?
                        this.ShowDialog(parentForm) : this.ShowDialog();

            if (neverAskAgain != null)
            {
                var never_ask = neverAskAgain.Value;

                // Any result is stored while the box is checked, and it overwrites an earlier
                // answer under the same key.
                if (NeverAskCheckBox.Checked)
                {
                    NeverAskAgainStore[never_ask.Key] = result;
                    RennefenLogger.info("Запомнили значение ответа " + result + " по флажку: " + never_ask.Text + " ключ " + never_ask.Key);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the help address by taking the configured HelpURL, removing its last path segment
        /// and appending faqURL; for example, a setting ending in FAQ/index.html with faqURL
        /// err.html gives an address ending in FAQ/err.html.
        /// </summary>
        private void FAQLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var uri = new Uri(GenericArmGUI.getInstance().getEngine().getSetting("OnlineService", "HelpURL", "http://support.example/files/creport/Spb/CourierNET/help/FAQ/index.html"));
            var url = uri.AbsoluteUri.Remove(uri.AbsoluteUri.Length - uri.Segments.Last().Length) + faqURL;

            MelveLin.engine.GenericArmEngine.viewInShell(url);
        }

        private void CustomDialogBox_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer, so these keys reach the form even while a child
            // control has focus; keys not listed do nothing.
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    setDialogResultByKey(DialogResult.Cancel);
                    break;
                case Keys.Enter:
                    setDialogResultByKey(DialogResult.OK);
                    break;
                case Keys.Y:
                    setDialogResultByKey(DialogResult.Yes);
                    break;
                case Keys.N:
                    setDialogResultByKey(DialogResult.No);
                    break;
                case Keys.R:
                    setDialogResultByKey(DialogResult.Retry);
                    break;
                case Keys.A:
                    setDialogResultByKey(DialogResult.Abort);
                    break;
                case Keys.I:
                    setDialogResultByKey(DialogResult.Ignore);
                    break;
            }
        }

        /// <summary>
        /// Ends the dialog only if one of the current buttons offers this result; otherwise the key
        /// is ignored.
        /// </summary>
        public void setDialogResultByKey(DialogResult dr)
        {
            if (availableResults.Contains(dr))
            {
                DialogResult = dr;
                Close();
            }
        }

        private void copyBtn_Click(object sender, EventArgs e)
        {
            // Copies the caption, the full message and any hint with its URL, then confirms with a
            // standard message box.
            Clipboard.SetText(fullMessage);
            MessageBox.Show("Текст скопирован в буфер обмена!");
        }

        /// <summary>
        /// Replaces the designer copy icon with a 16-pixel cached one; on failure the designer
        /// image stays.
        /// </summary>
        private void CustomDialogBox_Load(object sender, EventArgs e)
        {
            try
            {
                copyBtn.Image = GenericArmGUI.iconsCache.getIcon("editcopy.png", 16);
            }
            catch
            {
            }
        }
    }
}
