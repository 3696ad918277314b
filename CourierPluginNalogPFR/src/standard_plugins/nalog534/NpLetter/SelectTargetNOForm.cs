/*
 * Dialog for choosing tax-office recipients. Each row is one office, with its code as the item
 * text and its name in the second column. Rows come from the AGENCIES reference through a
 * multi-select dialog, or from .norcptlist files in RcptLists under the startup folder; a loaded
 * file can replace or extend the list, and the list can be saved back to such a file. Every change
 * re-sorts the rows by code and enables OK only while the list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Courier.NET.VisualComponents;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using System.IO;
using Courier.NET.GUI;
using Courier.NET;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    /// <summary>
    /// Форма выбора получателя для ППВ
    /// </summary>
    public partial class SelectTargetNOForm : SimpleOKCancelForm
    {
        public SelectTargetNOForm()
        {
            InitializeComponent();
            // In design mode InitializeComponent still runs, but icon loading and the sorter are
            // skipped.
            if (DesignMode)
                return;

            // Рисуем иконки
            initGUI();
        }
        #region Функции отрисовки полей ввода/счетов
        /// <summary>
        /// Вбить иконки
        /// </summary>
        protected virtual void initGUI()
        {
            // Icon and toolbar failures are swallowed, so the form still opens with the resource
            // images from InitializeComponent. The sorter below sits outside the try, so it is set
            // even if loading fails.
            try
            {
                // Добавляем кнопки
                AddBtn.Image = GenericArmGUI.iconsCache.getIcon("edit_add.png", 16);
                DeleteBtn.Image = GenericArmGUI.iconsCache.getIcon("edit_remove.png", 16);

                SaveRcptBtn.Image = GenericArmGUI.iconsCache.getIcon("filesave.png", 16);
                LoadRcptBtn.Image = GenericArmGUI.iconsCache.getIcon("fileopen.png", 16);

                toolStrip1.BackgroundImage = GenericArmGUI.ToolbarGradientImage;

                GenericArmGUI.setFormIconAsMainform(this);
            }
            catch (Exception)
            { }

            // Sorts by column 0, the office code, ascending. The handlers call Sort() after each
            // change.
            RecipientsListView.ListViewItemSorter = new DefaultListItemComparer()
            {
                SortColumnIndex = 0,
                SortAscending = true
            };
        }

        #endregion
       
        private void rennefenListView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Delete stays disabled until at least one row is highlighted.
            DeleteBtn.Enabled = RecipientsListView.SelectedItems.Count > 0;
        }

        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            if (CourierGUI.Instance.showWarningDlg("Удалить выбранных получателей из списка?"))
            {
                // Iterates backwards so a removal does not shift indexes still to be visited.
                // Example: with 3 rows and rows 0 and 2 selected, row 2 is removed first and row 0
                // keeps its index.
                for (int i = RecipientsListView.Items.Count - 1; i >= 0; i--)
                {
                    var item = RecipientsListView.Items[i];
                    if (item.Selected)
                        item.Remove();
                }
            }

            // Runs even when the warning is declined.
            OKBtn.Enabled = RecipientsListView.Items.Count > 0;
        }

        private void AddBtn_Click(object sender, EventArgs e)
        {
            using (ReferenceForm rf = new ReferenceForm())
            {
                rf.Engine = CourierEngine.Instance;
                rf.CategoryName = "AGENCIES";

                // Current codes are passed so the reference dialog can preselect them. The query
                // is lazy, but the HashSet materializes it before the list is cleared.
                var selected = RecipientsListView.Items.Cast<ListViewItem>().Select(item => item.Text);
                
                var result = rf.showSelectMiltipleDialog(new HashSet<string>(selected));
                // A null result or any non-OK close leaves the list unchanged.
                if (result != null && rf.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // The result replaces the whole list rather than merging, so afterwards the
                    // list holds exactly the returned entries.
                    RecipientsListView.Items.Clear();

                    // Переводим в список элементов
                    foreach (CourierRefEntry entry in result)
                    {
                        ListViewItem item = new ListViewItem()
                        {
                            Text = entry.Key
                        };

                        item.SubItems.Add(entry.Value);
                        RecipientsListView.Items.Add(item);
                    }
                }
            }

            RecipientsListView.Sort();
            OKBtn.Enabled = RecipientsListView.Items.Count > 0;
        }

        /// <summary>
        /// Вернёт выбранных получателей списком
        /// </summary>
        /// <returns></returns>
        public List<string> getSelectedRecipients()
        {
            // Returns the codes of all rows in their current sorted order, not only the
            // highlighted ones.
            return RecipientsListView.Items.Cast<ListViewItem>().Select(item => item.Text).ToList();
        }

        /// <summary>
        /// Сохранить список получателей
        /// </summary>
        private void SaveRcptBtn_Click(object sender, EventArgs e)
        {
            // Проверим, есть ли папка для файлов
            string path = Application.StartupPath + "/RcptLists";
            // The folder is created if absent so the dialog can open in it.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // Откроем диалог для указания файла получателей
            using (SaveFileDialog sfd = new SaveFileDialog()
            {
                InitialDirectory = path,
                RestoreDirectory = true,
                OverwritePrompt = true,
                Filter = "Файлы списков НО-получателей|*.norcptlist"
            })
            {
                if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                // Добавим получателей в текст
                StringBuilder sb = new StringBuilder();

                foreach (ListViewItem item in RecipientsListView.Items)
                {
                    // Each line is code, tab, name. SubItems[1] is the name column added when rows
                    // are created.
                    sb.AppendLine(item.Text + "\t" + item.SubItems[1].Text);
                }

                // Written in code page 1251, the same encoding LoadRecipients reads with.
                File.WriteAllText(sfd.FileName, sb.ToString(), Encoding.GetEncoding(1251));
                CourierGUI.Instance.showMessage("Список рассылки сохранен!");
            }
        }

        /// <summary>
        /// Загрузить список получателей
        /// </summary>
        private void LoadRcptBtn_Click(object sender, EventArgs e)
        {
            LoadRecipients(false);
        }

        private void LoadRecipients(bool addToExisting)
        {
            // Проверим, есть ли папка для файлов
            string path = Application.StartupPath + "/RcptLists";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // Откроем диалог для указания файла получателей
            using (OpenFileDialog ofd = new OpenFileDialog()
            {
                InitialDirectory = path,
                RestoreDirectory = true,
                CheckFileExists = true,
                Filter = "Файлы списков НО-получателей|*.norcptlist"
            })
            {
                if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                // Разбираем файл их получателей
                var lines = File.ReadAllLines(ofd.FileName, Encoding.GetEncoding(1251));
                // The list is cleared only after a file has been chosen, so cancelling keeps the
                // current rows.
                if (!addToExisting)
                    RecipientsListView.Items.Clear();
                foreach (var code in lines)
                {
                    if (String.IsNullOrEmpty(code)) continue;

                    // For lines longer than four characters, only the text before the first tab is
                    // kept, so both saved "code\tname" lines and bare codes load. Example:
                    // "7701\tName" gives "7701", while "77015" has no tab, stays "77015" and is
                    // rejected below.
                    var it_code = code.Length > 4 ? code.Split('\t') [0] : code;

                    // Only four-character codes pass. Others produce a warning and are skipped, so
                    // one bad line does not stop the load.
                    if (it_code.Length != 4)
                    {
                        CourierGUI.Instance.showWarningMessage("Код НО " + it_code + " имеет неверную длину и будет пропущен!");
                        continue;
                    }

                    // Ищем НО в справочнике и добавляем (если есть)
                    var nfo = CourierEngine.Instance.Reference.get(it_code, "AGENCIES");
                    if (nfo == null)
                    {
                        CourierGUI.Instance.showWarningMessage("Код НО " + it_code + " отсутствует в справочнике (возможно, НО расформирован или реорганизован) и будет пропущен!");
                        continue;
                    }
                    // Codes already in the list are skipped, which matters when appending or when
                    // a file repeats a code.
                    var exis = RecipientsListView.Items.Cast<ListViewItem>().Where(it => it.Text == it_code).Select(it => it.Text);

                    if (exis.Count() > 0)
                        continue;

                    ListViewItem item = new ListViewItem()
                    {
                        Text = nfo.Key
                    };
                    item.SubItems.Add(nfo.Value);
                    RecipientsListView.Items.Add(item);
                }
            }

            // Reached only after a file was read, because a cancelled dialog returns earlier.
            RecipientsListView.Sort();
            OKBtn.Enabled = RecipientsListView.Items.Count > 0;
        }

        private void добавитьКИмеющимсяToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Appends the file's offices to the current rows instead of replacing them.
            LoadRecipients(true);
        }
    }
}
