/*
 * Shows the entries of RennefenLogger.logBuilder in a list, filtered by three level toggles and a
 * case-insensitive text filter, and also hosts a repeating automation task. refresh clears and
 * rebuilds the list, while catchUp appends only the entries after the last row shown. timer1 calls
 * catchUp every 3 seconds while the auto-update toggle is on. AutoScriptTimer runs the delegate
 * given to setAutoScriptTimer, with a first run in Shown. The running, cancelled and active states
 * are shared with AutoScripterSettings, and FormClosing uses them to decide whether the form may
 * close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MelveLin.util;

namespace MelveLin.GUI
{
    /// <summary>
    /// Окно монитора-отображения в реальном представлении лога текущей работы приложения.
    /// </summary>
    public partial class LogMonitorForm : Form
    {
        private DateTime lastCatchUpTime = DateTime.Now;
        /// <summary>
        /// These are indexes into the list's small image list, one per level. They stay 0 if the
        /// icon lookup in the constructor throws.
        /// </summary>
        private int infoIcon;
        private int warnIcon;
        private int errorIcon;

        private GenericArmGUI gui;

        /// <summary>
        /// The delegate is run once in Shown and then by AutoScriptTimer_Tick. While it is null,
        /// neither place runs anything.
        /// </summary>
        private Action TimerTask;

        /// <summary>
        /// Последнее открытое окно монитора лога (метка автоскрипта обновляется в нем)
        /// </summary>
        public static LogMonitorForm Instance { get; private set; }

        /// <summary>
        /// Конструктор окна монитора лога.
        /// </summary>
        public LogMonitorForm()
            : base()
        {
            // Instance is assigned before InitializeComponent, so every new form replaces the
            // earlier one, even if it is never shown.
            Instance = this;
            InitializeComponent();
            if (!DesignMode)
            {
                // The empty catch means a failed icon or image-list lookup leaves the images unset
                // instead of stopping the form from opening.
                try
                {
                    gui = GenericArmGUI.getInstance();

                    button1.Image = GenericArmGUI.iconsCache.getIcon("cancel.png", 16);
                    ShowErrorBox.Image = GenericArmGUI.iconsCache.getIcon("no.png", 16);
                    ShowWarningBox.Image = GenericArmGUI.iconsCache.getIcon("messagebox_warning.png", 16);
                    ShowInfoBox.Image = GenericArmGUI.iconsCache.getIcon("info.png", 16);
                    AutoUpdateBox.Image = GenericArmGUI.iconsCache.getIcon("history.png", 16);
                    RefreshBtn.Image = GenericArmGUI.iconsCache.getIcon("reload.png", 16);

                    logList.SmallImageList = gui.getSmallIconImageList();
                    infoIcon = gui.getSmallIconIndex("info.png");
                    warnIcon = gui.getSmallIconIndex("messagebox_warning.png");
                    errorIcon = gui.getSmallIconIndex("no.png");
                }
                catch { }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        public void refresh()
        {
            lastCatchUpTime = DateTime.Now;
            lock (logList)
            {
                // Polling stops while the list is cleared and refilled, so a tick cannot append
                // rows halfway through. Afterwards it is turned back on only if the auto-update
                // toggle is both checked and enabled.
                timer1.Enabled = false;
                logList.BeginUpdate();
                logList.Items.Clear();
                fillLogList(0);
                logList.EndUpdate();
            }
            timer1.Enabled = AutoUpdateBox.Checked && AutoUpdateBox.Enabled;
        }

        private void fillLogList(int start)
        {
            // The filter is trimmed and lower-cased once here, and isFilterTextFound lower-cases
            // each entry's Text. For example, "err" matches "Connection ERROR". Only Text is
            // searched, not the time or the level.
            string filterText = FilterBox.Text.Trim().ToLower();
            bool useFilter = !string.IsNullOrEmpty(filterText);
            for (int i = start; i < RennefenLogger.logBuilder.Count; i++)
            {
                RennefenLogger.LogEntry entry = RennefenLogger.logBuilder[i];
                if (useFilter && !isFilterTextFound(filterText, entry.Text))
                {
                    continue;
                }

                string level = entry.AlertLevel;
                // Only the four listed levels can be shown. An entry with any other AlertLevel, or
                // with its toggle off, falls out of the switch and is skipped. ERROR and FATAL
                // share the error toggle, icon and red colour.
                switch (level)
                {
                    case "ERROR":
                    case "FATAL":
                        if (ShowErrorBox.Checked)
                        {
                            addLogItem(entry, errorIcon, Color.Red);
                            continue;
                        }
                        break;
                    case "WARN":
                        if (ShowWarningBox.Checked)
                        {
                            addLogItem(entry, warnIcon, Color.Blue);
                            continue;
                        }
                        break;
                    case "INFO":
                        if (ShowInfoBox.Checked)
                        {
                            addLogItem(entry, infoIcon, Color.Black);
                            continue;
                        }
                        break;
                }
            }
        }

        private bool isFilterTextFound(string filterText, string text)
        {
            return text.ToLower().Contains(filterText);
        }

        private void addLogItem(RennefenLogger.LogEntry entry, int icon, Color color)
        {
            // The list shows the time day first, while the clipboard copy writes it year first.
            ListViewItem item = new ListViewItem(entry.Time.ToString("dd.MM.yyyy HH:mm:ss"));
            item.SubItems.Add(entry.AlertLevel);
            item.SubItems.Add(entry.Text);
            item.ForeColor = color;
            item.UseItemStyleForSubItems = true;
            item.ToolTipText = entry.Text;
            item.ImageIndex = icon;
            // Tag keeps the entry itself. catchUp and the copy command read it back with a cast,
            // so every row must come from this method.
            item.Tag = entry;
            logList.Items.Add(item);
        }

        public void catchUp()
        {
            timer1.Enabled = false;
            lock (logList)
            {
                // This is the index in logBuilder where appending starts. For example, if the last
                // row matches logBuilder[41], start becomes 42 and only newer entries are added.
                int start = 0;
                if (logList.Items.Count > 0)
                {
                    // Поиск самого последнего сообщения (строки таблицы) в общем массиве лога
                    RennefenLogger.LogEntry lastEntryLog = (RennefenLogger.LogEntry)logList.Items[logList.Items.Count - 1].Tag;
                    // The backward scan finds the newest entry with the same Time and Text as the
                    // last row. If none matches, start stays 0 and the whole log is appended below
                    // the rows already shown.
                    for (int i = RennefenLogger.logBuilder.Count - 1; i >= 0; i--)
                    {
                        RennefenLogger.LogEntry entryLog = RennefenLogger.logBuilder[i];
                        if (entryLog.Time == lastEntryLog.Time && entryLog.Text == lastEntryLog.Text)
                        {
                            // найдено последнее проказанное в таблице сообщение, с него начнется продолжение в менее давнем логе
                            start = i + 1;
                            break;
                        }
                    }
                }
                fillLogList(start);
            }
            timer1.Enabled = AutoUpdateBox.Checked && AutoUpdateBox.Enabled;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            catchUp();
            refreshAutoScriptLabel();
        }

        private bool isTimerScriptIsActiveNow = false;
        public void refreshAutoScriptLabel()
        {
            AutoScriptLabel.Visible = AutoScripterSettings.IsAutoScriptRunning;
            this.button1.Text = AutoScripterSettings.isAutoScripterOperationShouldBreak() ? "Остановить" : "Закрыть";

            // The label is red once cancelled, green while TimerTask is running, and blue between
            // runs.
            string statusActiveness = isTimerScriptIsActiveNow ? "(АКТИВЕН)" : "(пауза)";
            this.AutoScriptLabel.Text = AutoScripterSettings.IsAutoScripterCancelled ? "Скрипт автоматизации остановлен (заканчивает работу...)" : "Скрипт автоматизации запущен " + statusActiveness;
            this.AutoScriptLabel.ForeColor = AutoScripterSettings.IsAutoScripterCancelled ? Color.Red : isTimerScriptIsActiveNow ? Color.Green : Color.Blue;
        }

        private void RefreshBtn_Click(object sender, EventArgs e)
        {
            refresh();
        }

        private void AutoUpdateBox_CheckedChanged(object sender, EventArgs e)
        {
            timer1.Enabled = AutoUpdateBox.Checked && AutoUpdateBox.Enabled;
        }

        /// <summary>
        /// Установить интервал и тело метода-таймера запуска автоматического скрипта.
        /// </summary>
        /// <param name="interval">
        /// Повторения автоматическиого запуска, милисекунды.
        /// Например: 5 * 60 * 1000  -  каждые 5 минут.
        /// </param>
        public void setAutoScriptTimer(int interval, Action timerTask)
        {
            // This only stores the interval and the task. The timer is started in Shown, so this
            // must be called before the form is shown for the task to run.
            this.AutoScriptTimer.Interval = interval;
            this.TimerTask = timerTask;
        }

        /// <summary>
        /// Метод-таймер запуска автоматического скрипта
        /// </summary>
        private void AutoScriptTimer_Tick(object sender, EventArgs e)
        {
            // Once cancelled, the timer stops for good and the running flag is cleared without
            // calling the task.
            if (AutoScripterSettings.IsAutoScripterCancelled)
            {
                this.AutoScriptTimer.Enabled = false;
                AutoScripterSettings.IsAutoScriptRunning = false;
                return;
            }

            if (TimerTask != null)
            {
                // The timer is off during the task, so no tick can start a second run before this
                // one returns. The flag lets the label and FormClosing see that a run is in
                // progress.
                this.AutoScriptTimer.Enabled = false;
                isTimerScriptIsActiveNow = true;
                try
                {
                    TimerTask();
                }
                finally
                {
                    // The flag is cleared even if the task throws. In that case the exception
                    // propagates and the timer stays disabled.
                    isTimerScriptIsActiveNow = false;
                }

                if (AutoScripterSettings.IsAutoScripterCancelled)
                {
                    AutoScripterSettings.IsAutoScriptRunning = false;
                }
                
                // The timer is rescheduled only while still running and not cancelled, so the next
                // run starts one Interval after this one ends.
                this.AutoScriptTimer.Enabled = !AutoScripterSettings.IsAutoScripterCancelled && AutoScripterSettings.IsAutoScriptRunning;
            }
        }

        private void LogMonitorForm_Shown(object sender, EventArgs e)
        {
            // The first run happens right away, before the list is filled. Later runs follow one
            // Interval apart.
            if (TimerTask != null)
            {
                TimerTask();
                this.AutoScriptTimer.Enabled = true;
            }
            refresh();
        }

        private void LogMonitorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Answering Yes sets the cancel flag and stops the timer. Answering No cancels the
            // close.
            if (AutoScripterSettings.IsAutoScriptRunning)
            {
                if (MessageBox.Show(Form.ActiveForm, "Запущен скрипт автоматизации. Закрытие формы приведет к его остановке (после отработки текущего действия).\r\nЗакрыть окно?",
                    "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    AutoScripterSettings.IsAutoScripterCancelled = true;
                    this.AutoScriptTimer.Enabled = false;
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }
            // Even after Yes, the form stays open while a run is in progress. The cancel flag
            // already set makes that run stop the automation, and the user can close the form
            // again afterwards.
            if (this.isTimerScriptIsActiveNow)
            {
                e.Cancel = true;
                MessageBox.Show(Form.ActiveForm, "Дождитесь окончания текущего исполнения скрипта автоматизации (его исполнение прервется по окончании ближайшей операции, как только это будет возможно).",
                    "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Both flags are reset only when the close really goes ahead, so a later automation
            // run starts with them cleared.
            AutoScripterSettings.IsAutoScriptRunning = false;
            AutoScripterSettings.IsAutoScripterCancelled = false;
        }

        private void LogListMenu_Opening(object sender, CancelEventArgs e)
        {
            // The menu does not open with no row selected, so the copy command always has at least
            // one line to copy.
            e.Cancel = this.logList.SelectedItems.Count == 0;
        }

        private void копироватьВБуферToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ListViewItem lvi in this.logList.SelectedItems)
            {
                RennefenLogger.LogEntry entryLog = (RennefenLogger.LogEntry)lvi.Tag; 
                // Each selected row becomes one line shaped as "[yyyy-MM-dd HH:mm:ss][LEVEL]text",
                // with no space before the text.
                string textClip = "[" + entryLog.Time.ToString("yyyy-MM-dd HH:mm:ss") + "][" + entryLog.AlertLevel +"]" + entryLog.Text;
                sb.AppendLine(textClip);
            }
            Clipboard.SetText(sb.ToString());
            MessageBox.Show(Form.ActiveForm, "Выбранные строки лога скопированы в буфер обмена", "Информация");
        }
    }
}
