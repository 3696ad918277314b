/*
 * Turns the command parameter into a report and opens the result with the shell's default program.
 * execute dispatches on the parameter. An empty one selects the REPORTS folder. The three
 * CURRENTLIST forms export the current document list as HTML, CSV or Excel. An RDLC prefix
 * instantiates a report-form class by its type name. Anything else names a parameter-form class
 * whose XML data is transformed by an XSLT template from the reports folder. HTML and Excel output
 * goes to temporary files with GUID names. execute catches all exceptions, hides the progress form
 * and shows the error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using System.Diagnostics;
using System.IO;
using System.Xml;
using TcKs.MSOffice.Excel;

namespace MelveLin.engine {
    /// <summary>
    /// Плагин сервиса отчетов.
    /// Команда "Service ReportsPage <xml-файл-описания-отчета>?"
    /// </summary>
    [MelveLin.engine.Plugin]
    public class ReportsPagePlugin : IActionPlugin
    {
            private XmlDocument reportDescription = new XmlDocument();
            /// <summary>
            /// repdir is the prefix for every XSLT template path: the startup folder followed by
            /// /reports/.
            /// </summary>
            String repdir = System.Windows.Forms.Application.StartupPath + "/reports/";

            /// <summary>
            /// Точка входа плагина. Все действия запускаются с нее
            /// </summary>
            /// <param name="engine">Ссылка на Тонкого клиента</param>
            /// <param name="parameter">Параметр команды (в данном случае имя файла описания отчета)</param>
            /// <returns>true - завершен без ошибок</returns>
            public bool execute(GenericArmEngine engine, String parameter)
            {            
                try
                {
                    this.engine = engine;

                    //Загрузка описания отчета
                    GenericArmGUI appGUI = GenericArmGUI.getInstance();

                    // A null or empty parameter only opens the REPORTS folder and returns false,
                    // so no report is built.
                    if (string.IsNullOrEmpty(parameter))
                    {
                        appGUI.selectFolder("REPORTS");
                        return false;
                    }

                    // Only the final XSLT branch uses the trimmed text. The CURRENTLIST
                    // comparisons and the RDLC split work on the untrimmed parameter, so those
                    // keywords must match exactly, including case and spacing.
                    String par = parameter.Trim();

                    if (parameter.Equals("CURRENTLIST HTML"))
                    {
                        //Формирование html-отчета по текущему списку документов без xslt-шаблона
                        generateHTMLReportByListView();
                    }
                    else if (parameter.Equals("CURRENTLIST CSV"))
                    {
                        //Формирование CSV-отчета по текущему списку документов
                        generateCSVReportByListView();
                    }
                    else if (parameter.Equals("CURRENTLIST EXCEL"))
                    {
                        //Формирование Excel-отчета по текущему списку документов
                        generateExcelReportByListView();
                    }
                    else if (parameter.StartsWith("RDLC"))
                    {
                        //Генерация отчета по шаблону RDLC
                        String[] pars = parameter.Split(' ');
                        // Tokens are split on single spaces. Example: "RDLC Ns.SalesForm
                        // Sales.rdlc 10 20" gives the class Ns.SalesForm, the report name
                        // Sales.rdlc and the query parameters ["10","20"]. A bare "RDLC" returns
                        // false.
                        if (pars.Length < 2)
                        {
                            return false;
                        }

                        String repplugin = pars[1];
                        // par is reset so that a missing file-name token reaches showRDLCReport as
                        // null, and the form's own reportName is then left unchanged.
                        par = null;
                        if (pars.Length > 2)
                        {
                            par = pars[2];   //Имя файла отчета
                        }

                        String[] pars_to_rep = null;    //Параметры запроса
                        if (pars.Length > 3)
                        {
                            pars_to_rep = new String[pars.Length - 3];
                            Array.Copy(pars, 3, pars_to_rep, 0, pars_to_rep.Length);
                        }

                        showRDLCReport(repplugin, par, pars_to_rep);
                    }
                    else
                    {
                        //Стандартная генерация по xml-данным и xslt-шаблону
                       return generateReport(par);
                    }

                    // The CURRENTLIST and RDLC branches return true even when they stopped early
                    // with a warning or a cancelled save dialog.
                    return true;
                }
                catch (Exception ex)
                {

                    // Hiding the progress form here closes any progress window a branch left open
                    // before the error dialog appears.
                    GenericArmGUI.hideProgressForm();
                    GenericArmGUI.getInstance().showErrorMessage("Ошибка генерации отчета", ex);
                };
                return false;
            }

            private GenericArmEngine engine;
            private Dictionary<String, Object> parameters;

            private void showRDLCReport(string repplugin, string repname, string[] parameters)
            {
                // Type.GetType finds a plain type name only in the calling assembly and mscorlib;
                // classes elsewhere need an assembly-qualified name. A null result becomes an
                // exception that execute reports.
                Type T = Type.GetType(repplugin);
                if (T == null)
                {
                    throw new Exception("Не обнаружено класса-отчета с именем " + repplugin);
                };

                // The class needs a public parameterless constructor and must implement
                // IReportForm; otherwise CreateInstance or the cast throws.
                IReportForm repForm = (IReportForm)Activator.CreateInstance(T);
                if (!string.IsNullOrEmpty(repname))
                {
                    repForm.reportName = repname;
                }

                //Запуск
                repForm.showReport(parameters);
            }

            //Получение ячейки Excel по индексу
            private String getCellByIndex(int i, int j)
            {            
                // Maps a 1-based column and row to A1 notation. Example: (3, 5) gives 'A' + 2 =
                // 'C', so "C5". Only i from 1 to 26 maps to a letter from A to Z.
                return ((char)('A' + i - 1)).ToString() + j.ToString();
            }

            /// <summary>
            /// Формирование Excel-отчета по текущему списку документов
            /// </summary>
            private void generateExcelReportByListView()
            {
                GenericArmGUI.showProgressForm("Генерация отчета...", -1);

                GenericArmGUI appGUI = GenericArmGUI.getInstance();
                IGenericArmMainForm mainForm = GenericArmGUI.mainForm as IGenericArmMainForm;
                ListView docList = mainForm.getDocList();

                TcKs.MSOffice.Excel.Application excelApp = TcKs.MSOffice.Excel.Application.CreateApplication();
                Workbook workbook = excelApp.Workbooks.Add();
                // Excel's object model indexes worksheets from 1.
                Worksheet reportSheet = (Worksheet)workbook.Worksheets[1];

                //Первая строка
                Range mergeRange = reportSheet.GetRange(getCellByIndex(1, 1), getCellByIndex(10, 1));
                mergeRange.Merge(10);
                mergeRange.Value2 = mainForm.getCurrentDocListDescription();

                //Вторая строка
                Range textRange;

                // Row 2 holds the column headers, one per list column starting at column A.
                for  (int i = 0; i < docList.Columns.Count; i++)
                {
                    textRange = reportSheet.GetRange(getCellByIndex(i + 1, 2));                    
                    textRange.Value2 = docList.Columns[i].Text;
                    mergeRange.NumberFormat = "@";
                };

                GenericArmGUI.showProgressForm("Генерация отчета...", 0);

                //Основные строки
                int beginline = 3;
                int maxlines = docList.Items.Count;

                // Item i goes to row 3 + i and its subitem j to column j + 1, so the first item
                // fills row 3.
                for (int i = 0; i < docList.Items.Count; i++)
                {                    
                    ListViewItem item = docList.Items[i];

                    int num_col = item.SubItems.Count;
                    for (int j = 0; j < num_col; j++) 
                    {
                        textRange = reportSheet.GetRange(getCellByIndex(j + 1, beginline + i));
                        String val_col = item.SubItems[j].Text;
                        
                        // Setting the "@" text format before the value makes Excel keep the value
                        // as typed, for example leading zeros, instead of converting it to a
                        // number or a date.
                        textRange.NumberFormat = "@";
                        textRange.Value2 = val_col;
                    }

                    //Индикация процесса на каждой десятой строке
                    if (i % 10 == 0)
                    {
                        // The percentage uses integer division: row 50 of 200 gives 100 * 50 / 200
                        // = 25. An empty list passes -1 because no percentage can be computed.
                        GenericArmGUI.showProgressForm("Генерация отчета...", (maxlines > 0) ? (100 * i / maxlines) : -1);
                    }
                };

                //Сохранение файла и открытие его на просмотр
                String tmpFileName = GenericArmEngine.TempPath + Path.DirectorySeparatorChar + TextUtils.getGUIDNoDashes() + ".xlsx";

                // A GUID file name keeps each export from overwriting the previous one. Excel is
                // quit after saving, and the file is then opened through its .xlsx file
                // association.
                workbook.SaveAs(tmpFileName);
                excelApp.Quit();

                Process p = new Process();
                p.StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = tmpFileName
                };
                p.Start();

                GenericArmGUI.hideProgressForm();
            }

            /// <summary>
            /// Генерация отчета по классу плагина-описателя данных, плагину шаблона и плагину просмотра отчета
            /// </summary>
            /// <param name="repname">Имя класса-описателя отчета</param>
            private bool generateReport(String repname)
            {
                Type T = Type.GetType(repname);
                if (T == null)
                {
                    throw new Exception("Не обнаружено класса-отчета с именем " + repname);
                };

                // The named class needs a public parameterless constructor and must implement
                // IReportParamsForm2.
                IReportParamsForm2 repForm = (IReportParamsForm2)Activator.CreateInstance(T);

                // A false answer from the parameter form ends generation before any progress form
                // is shown, and execute then returns false.
                if (!repForm.showParamsForm())
                {
                    return false;
                }

                //Получение xml-файла данных
                GenericArmGUI.showProgressForm("Запрос к БД...", -1);
                byte[] xmlData = repForm.generateXmlData();

                //Сохранение xml-файла во временном каталоге
                GenericArmGUI.showProgressForm("Генерация отчета...", -1);
                String xmlTempFile = GenericArmEngine.TempPath + Path.DirectorySeparatorChar + 
                    TextUtils.getGUIDNoDashes() + ".xml";
                // A copy of the XML data is saved to a temp file; the transform below works on the
                // in-memory bytes.
                System.IO.File.WriteAllBytes(xmlTempFile, xmlData);

                //Генерация отчета через xslt-трансформацию
                String xslFile = repdir + repForm.getXsltFileName();
                // A missing template throws, and execute's catch then hides the progress form that
                // is still showing.
                if (!File.Exists(xslFile))
                {
                    throw new Exception("Не обнаружен xslt-шаблон " + xslFile);
                };

                byte[] xsltData = File.ReadAllBytes(xslFile);
                byte[] docData = XsltUtils.transform(xmlData, xsltData);

                //Сохраняем результат во временном файле и открываем его
                String htmlTempFile = GenericArmEngine.TempPath + Path.DirectorySeparatorChar +
                    TextUtils.getGUIDNoDashes() + ".html";
                System.IO.File.WriteAllBytes(htmlTempFile, docData);

                Process p = new Process();
                p.StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = htmlTempFile
                };
                p.Start();

                GenericArmGUI.hideProgressForm();

                return true;
            }

            /// <summary>
            /// Создает отчет по DocList без xslt-шаблона (простой)
            /// </summary>
            private void generateHTMLReportByListView()
            {
                // A null currentListView means no document-list folder is open. The method warns
                // and returns, and execute still returns true.
                if (GenericArmGUI.getInstance().currentListView == null)
                {
                    GenericArmGUI.getInstance().showWarningMessage("Для построения отчета, Вы должны находиться в папке со списком документов!");
                    return;
                };

                String repname = GenericArmGUI.getInstance().currentListView.name;
                String xslFile = repdir + repname + ".xslt";

                String htmlTempFile = GenericArmEngine.TempPath + Path.DirectorySeparatorChar +
                    TextUtils.getGUIDNoDashes() + ".html";

                GenericArmGUI.showProgressForm("Генерация отчета...", -1);

                //Поиск пути без имени (по без #номер#)
                if (!File.Exists(xslFile) && repname.IndexOf("#") > 0)
                {
                    xslFile = repdir + repname.Substring(0, repname.IndexOf("#")) + ".xslt";
                }

                if (!File.Exists(xslFile))
                {
                    //Создание простого отчета
                    GenericArmGUI.hideProgressForm();
                    byte[] data = generateSimpleHTMLReport();
                    System.IO.File.WriteAllBytes(htmlTempFile, data);
                }
                else
                {
                    byte[] xmlData = generateXmlReportFromDocList();

                    //Сохранение xml-файла во временном каталоге
                    String xmlTempFile = GenericArmEngine.TempPath + Path.DirectorySeparatorChar +
                        TextUtils.getGUIDNoDashes() + ".xml";
                    System.IO.File.WriteAllBytes(xmlTempFile, xmlData);

                    byte[] xsltData = File.ReadAllBytes(xslFile);
                    byte[] docData = XsltUtils.transform(xmlData, xsltData);

                    //Сохраняем результат во временном файле и открываем его
                    System.IO.File.WriteAllBytes(htmlTempFile, docData);
                };

                GenericArmGUI.hideProgressForm();

                Process p = new Process();
                p.StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = htmlTempFile
                };
                // Both branches end here, opening the .html file through its shell association.
                p.Start();
            }

            /// <summary>
            /// Создает простой html-отчет для презентации данных из ListView
            /// </summary>
            /// <returns></returns>
            private byte[] generateSimpleHTMLReport()
            {
                GenericArmGUI appGUI = GenericArmGUI.getInstance();
                IGenericArmMainForm mainForm = GenericArmGUI.mainForm as IGenericArmMainForm;
                ListView docList = mainForm.getDocList();

                // The template has three placeholders, replaced in the order HEADER, COLUMNS,
                // ITEMS. Its meta charset declares windows-1251 to match how the returned bytes
                // are encoded.
                String P = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">\r\n" +
                            "<html>\r\n" +
                            "\t<head>\r\n" +
                            "\t\t<title>Пустая страница</title>        \r\n" +
                            "        <meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\" />\r\n" +
                            "\t</head>\r\n" +
                            "\t<body>\r\n" +
                            "    <h2>%HEADER%</h2>\r\n" + 
                            "    <table style='border:1px solid gray;border-collapse:collapse;empty-cells:show;font-size: 12px;font-family: Arial;' rules=all celpadding=0 cellspacing=0>\r\n" +
                            "    <tr>\r\n" +
                            "    %COLUMNS%\r\n" + 
                            "    </tr>\r\n" +
                            "    %ITEMS%\r\n" + 
                            "    </table>\r\n" +
                            "    </body>\r\n" +
                            "</html>";

                //Шапка отчета
                P = P.Replace("%HEADER%", mainForm.getCurrentDocListDescription());

                StringBuilder sb = new StringBuilder();

                //Построение заголовка таблицы данных
                foreach (var colHeader in docList.Columns)
                {
                    sb.AppendLine("        <td style='text-align:center;'><b>" + ((ColumnHeader)colHeader).Text + "</b></td>");
                }

                P = P.Replace("%COLUMNS%", sb.ToString());
                // The builder is emptied so it can be reused for the data rows.
                sb.Length = 0;

                int i = 0;

                //Построение данных построчно
                foreach (ListViewItem lvi in docList.Items)
                {
                    sb.AppendLine("<tr>");

                    int n = lvi.SubItems.Count;                    
                    for (int j=0; j<n; j++)
                    {
                        String val = "";
                        try
                        {
                            // If reading a subitem fails, the error is shown, the cell is left
                            // empty and the row continues.
                            val = lvi.SubItems[j].Text;
                        }
                        catch (Exception e)
                        {
                            GenericArmGUI.getInstance().showErrorMessage("Ошибка получения данных", e);
                        }

                        String tdStyle = "";
                        // Columns[j] is indexed by subitem position, so an item must have no more
                        // subitems than the list has columns. A cell is written without a style
                        // unless the alignment is Center, Left or Right.
                        if (docList.Columns[j].TextAlign == HorizontalAlignment.Center)
                        {
                            tdStyle = " style='text-align:center;'";
                        }
                        else if (docList.Columns[j].TextAlign == HorizontalAlignment.Left)
                        {
                            tdStyle = " style='text-align:left;'";
                        }
                        else if (docList.Columns[j].TextAlign == HorizontalAlignment.Right)
                        {
                            tdStyle = " style='text-align:right;'";
                        }

                        sb.AppendLine("<td" + tdStyle + ">" + HTMLHelper.filterHTML(val) + "</td>");
                    }

                    //Индикация процесса на каждой десятой строке
                    if (i % 10 == 0)
                    {
                        GenericArmGUI.showProgressForm("Генерация отчета...", (docList.Items.Count > 0) ? (100 * i / docList.Items.Count) : -1);
                    }
                    i++;

                    sb.AppendLine("</tr>");
                }

                //Группа данных
                P = P.Replace("%ITEMS%", sb.ToString());

                // Code page 1251 matches the charset declared in the template's meta tag.
                return Encoding.GetEncoding(1251).GetBytes(P);
            }

            /// <summary>
            /// Создает xml-документ для отчетов из ListView
            /// Каждый документ задан отдельным тегом
            /// Атрибуты тега Row - заголовки столбцов
            /// </summary>
            /// <returns></returns>
            protected byte[] generateXmlReportFromDocList()
            {
                GenericArmGUI appGUI = GenericArmGUI.getInstance();
                IGenericArmMainForm mainForm = GenericArmGUI.mainForm as IGenericArmMainForm;
                ListView docList = mainForm.getDocList();

                //Генерация xml-данных
                XmlDocument xmlDoc = new XmlDocument();
                // The XSLT templates see a ReportData root whose Фильтр attribute holds the list
                // description, with one Row child per list item.
                XmlNode reportDataTag = xmlDoc.CreateElement("ReportData");
                XmlUtil.setAttrValue(reportDataTag, "Фильтр", mainForm.getCurrentDocListDescription());
                xmlDoc.AppendChild(reportDataTag);
                
                int n = docList.Items.Count;
                int i = 0;

                foreach (ListViewItem lvi in docList.Items)
                {
                    int numColumns = lvi.SubItems.Count;
                    XmlNode rowTag = XmlUtil.AppendNode(reportDataTag, "Row", null);
                    for (int j = 0; j < numColumns; j++)
                    {
                        String rowName = docList.Columns[j].Text;
                        // A column with an empty header is skipped because it would have no
                        // attribute name.
                        if (String.IsNullOrEmpty(rowName))
                        {
                            continue;
                        }

                        // Spaces in the header become underscores so it can serve as an attribute
                        // name: "Дата документа" becomes Дата_документа.
                        rowName = rowName.Replace(' ', '_');

                        String val = "";
                        try
                        {
                            val = lvi.SubItems[j].Text;
                        }
                        catch (Exception e)
                        {
                            GenericArmGUI.getInstance().showErrorMessage("Ошибка получения данных", e);
                        }

                        // An empty value writes no attribute at all, so the template sees a
                        // missing attribute rather than an empty one.
                        if (!String.IsNullOrEmpty(val))
                        {
                            XmlUtil.setAttrValue(rowTag, rowName, val);
                        }
                    }

                    //Индикация процесса на каждой десятой строке
                    if (i % 10 == 0)
                    {
                        GenericArmGUI.showProgressForm("Генерация отчета...", (n > 0) ? (100 * i / n) : -1);
                    }
                    i++;
                };

                // The document is serialized as code-page 1251 bytes, which are handed straight to
                // XsltUtils.transform.
                return XmlUtil.getXmlByteArray(xmlDoc, Encoding.GetEncoding(1251), false, " ");
            }

            /// <summary>
            /// Формирование CSV-отчета по текущему списку документов
            /// </summary>
            private void generateCSVReportByListView()
            {
                if (GenericArmGUI.getInstance().currentListView == null)
                {
                    GenericArmGUI.getInstance().showWarningMessage("Для построения отчета, Вы должны находиться в папке со списком документов!");
                    return;
                };

                GenericArmGUI appGUI = GenericArmGUI.getInstance();
                // An empty file name, as when the dialog is cancelled, returns without writing
                // anything.
                String fileName = GenericArmGUI.showSaveFileDlg("Сохранение отчета", "Файлы CSV|*.csv", "");
                if (String.IsNullOrEmpty(fileName))
                {
                    return;
                }

                IGenericArmMainForm mainForm = GenericArmGUI.mainForm as IGenericArmMainForm;
                ListView docList = mainForm.getDocList();

                StringBuilder sb = new StringBuilder();

                //Построение заголовка таблицы данных
                foreach (var colHeader in docList.Columns)
                {
                    // The semicolon is the field separator. Semicolons inside headers and values
                    // become spaces, and every field, the last one included, is followed by ';'.
                    // Example: the value "A;B" is written as "A B;".
                    sb.Append(((ColumnHeader)colHeader).Text.Replace(";", " ") + ";");
                }
                sb.AppendLine("");

                int i = 0;

                //Построение данных построчно
                foreach (ListViewItem lvi in docList.Items)
                {
                    int n = lvi.SubItems.Count;
                    for (int j = 0; j < n; j++)
                    {
                        String val = "";
                        try
                        {
                            val = lvi.SubItems[j].Text;
                        }
                        catch (Exception e)
                        {
                            GenericArmGUI.getInstance().showErrorMessage("Ошибка получения данных", e);
                        }

                        sb.Append(val.Replace(";", " ") + ";");
                    }

                    //Индикация процесса на каждой десятой строке
                    if (i % 10 == 0)
                    {
                        GenericArmGUI.showProgressForm("Генерация отчета...", (docList.Items.Count > 0) ? (100 * i / docList.Items.Count) : -1);
                    }
                    i++;

                    sb.AppendLine("");
                }

                // The file is written in code page 1251; the progress form is hidden only after
                // the write succeeds.
                System.IO.File.WriteAllText(fileName, sb.ToString(), Encoding.GetEncoding(1251));
                GenericArmGUI.hideProgressForm();
                appGUI.showMessage("Файл успешно сохранен!");
            }
      }
}
