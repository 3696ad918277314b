/*
 * Gives the user a database console: it builds a tree of the connected database's tables and views
 * with their columns, lists ready SQL scripts found beside the application, and runs the editor
 * text. That text runs either as a query whose rows fill the grid or as a batch of modifying
 * commands whose progress goes to the colored log. Scripts reach the single text box from disk,
 * from the scripts menu or from the tree's context menu, and executeScript then picks the select
 * or update path. Both paths use the engine's connection and the timeout chosen in the dropdown,
 * while SQL Server info messages are written to the same log as long as the form is open.
 */
using MelveLin.GUI;
using MelveLin.util;
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Runtime;
using System.Windows.Forms;
using System.Text;
using MelveLin.engine;
using System.Globalization;

namespace MelveLin
{
    public partial class SQLUtilForm : Form
    {
        /// <summary>
        /// Query placed in the editor when the menu item whose Tag is "DBVERSION" is clicked; it
        /// reads the server version row from the REFERENCE table.
        /// </summary>
        public static String GetDBVersionSQL = "SELECT REF_VALUE FROM REFERENCE\r\n" +
            "WHERE REF_CATEGORY='SYSTEM' AND REF_KEY='SERVER_VERSION'";

        private GenericArmGUI gui = GenericArmGUI.getInstance();
        private GenericArmEngine engine;
        private int tableIcon;
        private int columnIcon;
        private DbDataAdapter adapter;
        private DataTable table;
        private String DBName="";
        /// <summary>
        /// Command timeout in seconds for both execution paths; 60 matches the initial "Таймаут 60
        /// сек" text of the dropdown button.
        /// </summary>
        private int Timeout=60;

        public SQLUtilForm(GenericArmEngine engine)
        {
            InitializeComponent();
            // In the designer no engine is passed, so setup stops before any engine or database
            // call.
            if (DesignMode) return;
            this.engine = engine;

            //загрузка иконок на элементы
            openSQLBtn.Image = GenericArmGUI.iconsCache.getIcon("fileopen.png", 16);
            saveSQLBtn.Image = GenericArmGUI.iconsCache.getIcon("filesave.png", 16);
            execSQLBtn.Image = GenericArmGUI.iconsCache.getIcon("1rightarrow.png", 16);
            ignoreErrorsBtn.Image = GenericArmGUI.iconsCache.getIcon("file_alert.png", 16);
            TimeoutDropdownBtn.Image= GenericArmGUI.iconsCache.getIcon("player_time.png", 16);
            utilBtn.Image = GenericArmGUI.iconsCache.getIcon("exec.png", 16);

            //индексы картинок
            tableIcon = gui.getSmallIconIndex("package.png");
            // These two indices are later the only way the tree handlers tell table/view nodes
            // from column nodes, so they must stay distinct from the folder and root icons.
            columnIcon = gui.getSmallIconIndex("fulltext.png");

            //загрузить готовые скрипты
            loadSQLScriptsMenu();

            //загрузить структуру БД
            loadDBStructure();

            // The image list is attached after loading, so the ImageIndex values set during
            // loading resolve against it.
            dbStructTree.ImageList = gui.getSmallIconImageList();

            //обработчик сообщений MS SQL Server
            if (engine.getDBConnection() is SqlConnection)
                ((engine.getDBConnection() as SqlConnection)).InfoMessage += onInfoMsg;

            // Substituted for the ${DBName} placeholder in every loaded script file.
            DBName = engine.getDBConnection().Database;

            // The timeout choice is shown only for multi-user adapters; otherwise Timeout stays at
            // 60.
            TimeoutDropdownBtn.Visible = engine.getDBAdapter().isMultiUser;


        }

        /// <summary>
        /// Fills the designer's Tables and Views folders (Nodes[0].Nodes[0] and Nodes[1]) from
        /// INFORMATION_SCHEMA.TABLES, then adds each object's columns by reading one row from it.
        /// </summary>
        private void loadDBStructure()
        {
            GenericArmGUI.showProgressForm("Получение структуры БД...", -1);
            try
            {
                List<Dictionary<String, object>> lst = DBHelper.executeQuery(
                    "SELECT * FROM INFORMATION_SCHEMA.TABLES ORDER BY TABLE_NAME");
                int lstc = 0;
                foreach (var elm in lst)
                {
                    String table = elm["TABLE_NAME"].ToString();
                    lstc++;
                    // Progress is integer percent of objects processed; with 4 objects the third
                    // gives 100*3/4 = 75.
                    GenericArmGUI.showProgressForm("Получение структуры таблицы " + table, 100*lstc/lst.Count);
                    String tableType = elm["TABLE_TYPE"].ToString();
                    TreeNode node = null;
                    // A TABLE_TYPE such as "BASE TABLE" contains "TABLE" and goes under Tables;
                    // "VIEW" goes under Views; any other type gets no node.
                    if (tableType.Contains("TABLE"))
                        node = dbStructTree.Nodes[0].Nodes[0].Nodes.Add(table);
                    else if (tableType.Contains("VIEW"))
                        node = dbStructTree.Nodes[0].Nodes[1].Nodes.Add(table);
                    if (node != null)
                    {
                        // Views get the table icon too, so the double-click and context menu treat
                        // them like tables.
                        node.ImageIndex = tableIcon;
                        node.SelectedImageIndex = tableIcon;
                        try
                        {
                            // Column names come from the keys of the first returned row, so an
                            // empty table or view shows no columns.
                            var data = DBHelper.executeQuery("SELECT TOP(1) * FROM " + table);
                            if ((data != null) && (data.Count > 0))
                            {
                                var summ = data[0];
                                foreach (KeyValuePair<String, object> sb in summ)
                                {
                                    TreeNode cNode = node.Nodes.Add(sb.Key);
                                    cNode.ImageIndex = columnIcon;
                                    cNode.SelectedImageIndex = columnIcon;
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
                    

                //Корневая нода

                dbStructTree.Nodes[0].Expand();
                dbStructTree.Nodes[0].Nodes[0].Expand();
                dbStructTree.Nodes[0].Nodes[1].Expand();
                dbStructTree.Nodes[0].ImageIndex = gui.getSmallIconIndex("database.png");
                dbStructTree.Nodes[0].SelectedImageIndex = dbStructTree.Nodes[0].ImageIndex;
                dbStructTree.Nodes[0].Nodes[0].ImageIndex = gui.getSmallIconIndex("folder_blue.png");
                dbStructTree.Nodes[0].Nodes[1].ImageIndex = gui.getSmallIconIndex("folder_yellow.png");
                dbStructTree.Nodes[0].Nodes[0].SelectedImageIndex = gui.getSmallIconIndex("folder_blue.png");
                dbStructTree.Nodes[0].Nodes[1].SelectedImageIndex = gui.getSmallIconIndex("folder_yellow.png"); ;            
                      
                    

                
            }
            catch(Exception)
            {

            }
            // Runs after both success and the swallowed outer failure, so the progress window is
            // always closed.
            GenericArmGUI.hideProgressForm();
        }


        private void loadSQLScriptsMenu()
        {
            // Provider name that selects a provider-specific subfolder of the sql folder.
            String dbssDir = this.engine.dbProv;
            char separator = Path.DirectorySeparatorChar;
            String scriptsDir = Application.StartupPath + separator + "sql";
            // Builds the scripts menu: after the built-in version item, a separator and the common
            // sql folder scripts, then a separator and the scripts of the provider's subfolder.
            utilBtn.DropDownItems.Add(new ToolStripSeparator());
            SetMenuItem(scriptsDir);
            utilBtn.DropDownItems.Add(new ToolStripSeparator());
            SetMenuItem(scriptsDir + separator + dbssDir);
        }



        /// <summary>
        /// Writes each SQL Server info message to the log and the logger; DoEvents lets the log
        /// repaint while a long command is still running.
        /// </summary>
        protected void onInfoMsg(object sender, SqlInfoMessageEventArgs e)
        {
            addLogText(e.Source + ": " + e.Message, Color.Blue);
            MelveLin.util.RennefenLogger.warn(e.Source + ": " + e.Message);
            foreach (SqlError er in e.Errors)
            {
                addLogText(er.Source + ": код " + er.Number + " стр." + er.LineNumber + ":"
                    + er.Message + "(" + er.Procedure + ")", Color.Maroon);
                MelveLin.util.RennefenLogger.warn(e.Source + ": " + e.Message);
            }
            Application.DoEvents();
        
        }
         

        private void SetMenuItem(String path)
        {
            // A missing folder adds nothing, leaving only the separator for that section.
            if (!Directory.Exists(path))
                return;
            // Only files directly in the folder are scanned; subfolders are ignored.
            foreach (String element in Directory.GetFiles(path))
            {
                FileInfo file = new FileInfo(element);                                                
                // The extension check ignores case, so "A.SQL" is listed as "A" as well.
                if(file.Extension.ToLower().Equals(".sql"))
                {
                    ToolStripItem item = new ToolStripMenuItem(
                        file.Name.Substring(0, file.Name.Length - 4));
                    // Full path in Tag is what utilScriptItem_Click reads back to load the file.
                    item.Tag = element;
                    item.Click += utilScriptItem_Click;
                    utilBtn.DropDownItems.Add(item);
                }
            }
        }


        //добавить сообщение в лог
        protected void addLogText(String msg, Color color)
        {
            // Appends the line, then selects exactly the appended span to color it: with 10
            // characters already present and msg "abc", characters 10 to 14 (including the line
            // break) are colored.
            int len = logBox.TextLength;
            String newStr = msg + "\r\n";
            logBox.AppendText(newStr);
            logBox.SelectionStart = len;
            logBox.SelectionLength = newStr.Length;
            logBox.SelectionColor = color;
            
        }

        private void openSQLBtn_Click(object sender, EventArgs e)
        {
            String fName = GenericArmGUI.showOpenFileDlg("Выберите файл SQL-скрипта", "SQL-файлы|*.sql");
            if (String.IsNullOrEmpty(fName)) return;
            try
            {
                //загрузка файла SQL-скрипта
                sqlScriptBox.Text = File.ReadAllText(fName, Encoding.GetEncoding(1251));
                // Replaces every ${DBName} placeholder with the current database name.
                sqlScriptBox.Text = sqlScriptBox.Text.Replace("${DBName}", DBName);
            }
            catch (Exception ex)
            {
                gui.showErrorMessage("Ошибка чтения файла!", ex);
            }
        }

        private void saveSQLBtn_Click(object sender, EventArgs e)
        {
            String fName = GenericArmGUI.showSaveFileDlg("Выберите файл SQL-скрипта", "SQL-файлы|*.sql", "script.sql");
            if (String.IsNullOrEmpty(fName)) return;
            try
            {
                File.WriteAllText(fName, sqlScriptBox.Text, Encoding.GetEncoding(1251));
                gui.showMessage("Файл успешно сохранен!");
            }
            catch (Exception ex)
            {
                gui.showErrorMessage("Ошибка сохранения файла!", ex);
            }
        }

        private void ignoreErrorsBtn_CheckedChanged(object sender, EventArgs e)
        {
            warnLabel2.Visible = ignoreErrorsBtn.Checked;
        }

        /// <summary>
        /// Shared click handler for the built-in version item and every file item; Tag holds either
        /// the "DBVERSION" marker or a script path.
        /// </summary>
        private void utilScriptItem_Click(object sender, EventArgs e)
        {
            //загрузить готовый скрипт
            String fName = (String)(sender as ToolStripMenuItem).Tag;

            //если раздел СЕРВЕР, то сразу же выбираем версию БД
            //иначе загружаем SQL-скрипт
            if (fName == "DBVERSION")
                sqlScriptBox.Text = GetDBVersionSQL;
            else
            {
                sqlScriptBox.Text = File.ReadAllText(fName, Encoding.GetEncoding(1251));
                sqlScriptBox.Text = sqlScriptBox.Text.Replace("${DBName}", DBName);
            }
        }

        private void execSQLBtn_Click(object sender, EventArgs e)
        {
            String sql = sqlScriptBox.Text.Trim();
            // Case-insensitive prefix test on the trimmed text: "select * from t" goes to the
            // query path, while "WITH ..." or "UPDATE ..." goes to the modification path; the
            // split button's menu items force either path.
            executeScript(sql, sql.ToUpper().StartsWith("SELECT"));
        }

        /// <summary>
        /// Locks the editor and run button for the duration; execution is synchronous, but DoEvents
        /// in onInfoMsg can process clicks meanwhile, so disabling the button prevents a second run
        /// starting inside the first.
        /// </summary>
        private void executeScript(String sql, bool isSelect)
        {
            execSQLBtn.Enabled = false;
            sqlScriptBox.ReadOnly = true;
            sqlScriptBox.BackColor = Color.Gainsboro;
            // Clearing the log on each run means the log only shows the latest execution.
            logBox.Text = "";
            dbGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            dbGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.ColumnHeader;

            if (isSelect)
            {
                dbGrid.Enabled = true;
                runSelectScript(sql);
            }
            else
            {
                dbGrid.Enabled = false;
                runUpdateScript(sql);
            }

            execSQLBtn.Enabled = true;
            sqlScriptBox.ReadOnly = false;
            sqlScriptBox.BackColor = Color.White;
        }

        /// <summary>
        /// Splits the script into commands and runs them one by one with ExecuteNonQuery on the
        /// engine's connection.
        /// </summary>
        private void runUpdateScript(String sql)
        {
            tabControl1.SelectedIndex = 0;
            try
            {
                DbConnection con = engine.getDBConnection();                
                DbCommand command = con.CreateCommand();
                try
                {
                    // Setting the timeout may throw on some providers; the failure is ignored and
                    // the provider's default remains.
                    command.CommandTimeout = this.Timeout;
                }catch(Exception) { }

                addLogText("=======Исполнение скрипта=======", Color.Green);
                MelveLin.util.RennefenLogger.info("=======Исполнение скрипта=======");

                List<String> commands = new List<string>();



                String partCommand = "";

                    // Splitting on both CR and LF with empty entries removed makes line endings
                    // irrelevant and drops blank lines.
                    foreach (String line in sql.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        String commandText = line.Trim();

                        // A line ending in ";" closes the current command together with that line;
                        // so "UPDATE t" then "SET a=1;" becomes one command "UPDATE t\r\n\r\nSET
                        // a=1;".
                        if (commandText.EndsWith(";"))
                        {
                            commands.Add(partCommand + "\r\n" + commandText);
                            partCommand = "";
                        }
                        else if (commandText.ToUpper() == "GO")
                        {
                            if (partCommand != "")
                            {
                                commands.Add(partCommand);
                            }
                            partCommand = "";
                        }
                        else
                        {
                            partCommand = partCommand + commandText + "\r\n";
                        }

                    }

                    // Text left after the last ";" or GO is run as a final command.
                    if (partCommand != "")
                    {
                        commands.Add(partCommand);
                    }

                    foreach (String commandTextA in commands)
                    {
                        command.CommandText = commandTextA;
                        logBox.Text = logBox.Text + commandTextA + "\r\n";
                        MelveLin.util.RennefenLogger.info(commandTextA);                        
                        // An exception from any command ends this loop, so later commands are not
                        // run.
                        command.ExecuteNonQuery();
                        
                    }

                    addLogText("Успешно", Color.Green);
                    MelveLin.util.RennefenLogger.info("Успешно");                
            }
            catch (Exception ex)
            {
                addLogText("ОШИБКА: " + ex.Message, Color.Red);
                MelveLin.util.RennefenLogger.error(ex.Message);
                // With the ignore-errors toggle on, the failure is only logged and no message box
                // is shown.
                if (!ignoreErrorsBtn.Checked)
                {
                    MelveLin.util.RennefenLogger.warn("Исполнение скрипта прекращено из-за ошибки!");
                    gui.showMessage("Исполнение скрипта прекращено из-за ошибки!");
                }
                
            }
        }

        /// <summary>
        /// Runs the whole text as one query through the adapter and binds the filled table to the
        /// grid.
        /// </summary>
        private void runSelectScript(String sql)
        {
            try
            {
                DbConnection con = engine.getDBConnection();
                dbGrid.AutoGenerateColumns = true;
                MelveLin.util.RennefenLogger.info(sql);
                // The results tab is shown first; on failure the log tab is selected instead.
                tabControl1.SelectedIndex = 1;
                DbCommand command = engine.getDBAdapter().createCommand(con, sql);
                adapter = engine.getDBAdapter().getDbDataAdapter();

                adapter.SelectCommand = command;

                try
                {
                    command.CommandTimeout = this.Timeout;
                }
                catch (Exception) { }


                table = new DataTable();
                // A fresh table each run keeps columns from a previous query out of the grid; the
                // invariant locale keeps data formatting independent of the user's culture.
                table.Locale = CultureInfo.InvariantCulture;
                adapter.Fill(table);
                dbGrid.DataSource = table;
                dbGrid.Enabled = true;  
                
                
                             

                
            }
            catch (Exception ex)
            {
                logBox.Text = logBox.Text + "ОШИБКА: " + ex.Message + "\r\n";
                MelveLin.util.RennefenLogger.error(ex.Message);
                tabControl1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Detaches the info-message handler so the engine's connection no longer calls into the
        /// closed form.
        /// </summary>
        private void SQLUtilForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (engine.getDBConnection() is SqlConnection)
                (engine.getDBConnection() as SqlConnection).InfoMessage -= onInfoMsg;
        }

        private void dbStructTree_DoubleClick(object sender, EventArgs e)
        {
            //двойной клик - вставка текущего
            //элемента базы данных в скрипт
            TreeNode node = dbStructTree.SelectedNode;
            if (node == null) return;
            // Only table, view or column nodes insert their name at the caret; the root and folder
            // nodes carry other icons and are ignored.
            if ((node.ImageIndex == tableIcon) ||
                (node.ImageIndex == columnIcon))
                sqlScriptBox.SelectedText = node.Text;
        }

        /// <summary>
        /// Both generate items start disabled and are enabled only for a selected table or view
        /// node, which keeps the click handlers below from seeing a null selection.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SELECTToolStripMenuItem.Enabled = false;
            SELECTTOP100ToolStripMenuItem.Enabled = false;
            TreeNode node = dbStructTree.SelectedNode;
            if (node == null) return;
            SELECTToolStripMenuItem.Enabled = node.ImageIndex == tableIcon;
            SELECTTOP100ToolStripMenuItem.Enabled = node.ImageIndex == tableIcon;
        }

        private void SELECTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            sqlScriptBox.Text = "SELECT * FROM " + dbStructTree.SelectedNode.Text;
        }

        private void dbGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handling this event keeps the grid from showing its default error dialog for values
            // it cannot display.
            e.Cancel = true;
        }

        private void dbGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {                        
        }

        private void SELECTTOP100ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            sqlScriptBox.Text = "SELECT TOP(100) * FROM " + dbStructTree.SelectedNode.Text;
        }

        private void исполнитьКакSELECTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            String sql = sqlScriptBox.Text.Trim();
            executeScript(sql, true);
        }

        private void исполнитьКакЗапросНаМодификациюToolStripMenuItem_Click(object sender, EventArgs e)
        {
            String sql = sqlScriptBox.Text.Trim();
            executeScript(sql, false);
        }

        /// <summary>
        /// Shared by all four timeout items; each Tag holds the seconds as text, e.g. "300" sets
        /// Timeout to 300 and the caption to "Таймаут 300 сек".
        /// </summary>
        private void секундToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //таймаут запросов к БД
            ToolStripDropDownItem item = sender as ToolStripDropDownItem;
            this.Timeout = Int32.Parse(item.Tag.ToString());
            TimeoutDropdownBtn.Text = "Таймаут " + this.Timeout.ToString() + " сек";
        
        }

      

    }
}
