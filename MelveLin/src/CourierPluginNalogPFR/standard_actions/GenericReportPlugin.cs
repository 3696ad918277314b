/*
 * Runs a named report whose definition is two files in the application's reports folder: an XML
 * description holding the SQL, and an XSLT template. A form supplied by a subclass collects
 * parameter values. The SQL then runs with those values and each result row becomes an XML
 * element. The XML is transformed to HTML, saved in the temporary folder and opened in the
 * system's associated viewer. The engine and parameters fields are set inside execute before
 * fillXmlResultSet reads them, so that method depends on execute having run first.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.IO;
using System.Diagnostics;

using System.Xml;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_actions;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_actions
{
    public abstract class GenericReportPlugin : IActionPlugin
    {
        /// <summary>
        /// Set at the start of each execute call and later read by fillXmlResultSet to reach the
        /// database.
        /// </summary>
        GenericArmEngine engine = null; 
        /// <summary>
        /// Values from the parameters form; each key is bound to the SQL command as a parameter
        /// name.
        /// </summary>
        Dictionary<string, object> parameters;

        /// <summary>
        /// A single document reused across calls; Load replaces its previous contents.
        /// </summary>
        XmlDocument reportDescription = new XmlDocument();

        public bool execute(GenericArmEngine engine, string parameter)
        {
            this.engine = engine;
            
            // ссылка на графический интерфейс
            GenericArmGUI gui = GenericArmGUI.getInstance();

            // если нет параметра - запрашиваем
            if (string.IsNullOrEmpty(parameter))
            {
                // With no report name, the user is sent to the REPORTS folder and nothing is
                // generated.
                gui.selectFolder("REPORTS");
                return false;
            }

            // проверка наличия необходимых ресурсов
            string reportsPath = Application.StartupPath + "/reports/";
            // For example, " sales " becomes reports/sales.xml and reports/sales.xslt.
            string reportName = parameter.Trim();
            if (!(File.Exists(reportsPath + reportName + ".xml")
                && File.Exists(reportsPath + reportName + ".xslt")))
            {
                gui.showErrorMessage("Не обнаружен шаблон или описание отчета " + reportName);
                return false;
            }

            // загружаем xml template
            reportDescription.Load(reportsPath + reportName + ".xml");
            // A wrong root element throws instead of returning false, and this happens before the
            // try block.
            if (!reportDescription.DocumentElement.Name.Equals("ReportDesc"))
            {
                throw new Exception("Корневой тэг описания отчета должен быть <ReportDesc>!");
            }
            
            // отображаем форму параметров отчета для заполнения
            IReportParamsForm paramsForm = createReportParamsForm();

            XmlDocument xmlData = new XmlDocument();
            // Query rows are appended under this root as Row elements.
            XmlNode resultRootElement = xmlData.CreateElement("ReportData");
            xmlData.AppendChild(resultRootElement);

            // A false result stops the report before any database query runs.
            if (!paramsForm.getParameters(reportDescription, resultRootElement))
                return false;
            parameters = paramsForm.Parameters;

            GenericArmGUI.showProgressForm("Запрос к БД...", -1);

            try
            {
                fillXmlResultSet(reportDescription, xmlData);

                // The data is serialized in code page 1251 and saved under a GUID-named .xml file,
                // so runs never overwrite each other.
                byte[] xmlByteArr = XmlUtil.getXmlByteArray(
                    xmlData,                        
                    Encoding.GetEncoding(1251), 
                    false, " ");

                string tempFileName = GenericArmEngine.TempPath 
                    + System.IO.Path.DirectorySeparatorChar + TextUtils.getGUIDNoDashes() + ".xml";
                File.WriteAllBytes(tempFileName, xmlByteArr);

                GenericArmGUI.showProgressForm("Генерация отчета...", -1);

                // формируем отчет по шаблону
                byte[] arXsltData = File.ReadAllBytes(reportsPath + reportName + ".xslt");

                // The data is serialized again for the transform, and the HTML bytes are written
                // to their own GUID-named file.
                byte[] html = XsltUtils.transform(
                    XmlUtil.getXmlByteArray(
                    xmlData, 
                    Encoding.GetEncoding(1251), false, " "), 
                    arXsltData);

                string resultFileName = GenericArmEngine.TempPath
                    + System.IO.Path.DirectorySeparatorChar + TextUtils.getGUIDNoDashes() + ".html";
                File.WriteAllBytes(resultFileName, html);

                // запускаем связанное приложение для просмотра файла отчета
                Process proc = new Process();
                // UseShellExecute lets the operating system pick the program registered for .html
                // files.
                proc.StartInfo = new ProcessStartInfo {
                    UseShellExecute = true,
                    FileName = resultFileName
                };
                proc.Start();
            }
            catch (Exception ex)
            {
                // Failures in the query, the transform, file writing or the launch all end here,
                // with a message and a false result.
                GenericArmGUI.getInstance().showErrorMessage(
                    "Ошибка генерации отчета!", ex);
                return false;
            }
            GenericArmGUI.hideProgressForm();
            return true;
        }

        protected void fillXmlResultSet(XmlDocument reportDescription, XmlDocument xmlResult)
        {
            // Only the first SQL element is used, and a description with no SQL element fails
            // here.
            string sql = reportDescription.GetElementsByTagName("SQL")[0].InnerText;

            generateXmlDataReport(engine, sql, parameters, xmlResult);
        }

        /// <summary>
        /// Static, so it can be called without a plugin instance; xmlResult must already have a
        /// root element.
        /// </summary>
        public static void generateXmlDataReport(GenericArmEngine engine, string sql
            , Dictionary<string, object> parameters, XmlDocument xmlResult)
        {
            DbCommand scrollCommand = DBHelper.createCommand(sql, engine.getDBConnection());
            foreach (string paramName in parameters.Keys)
                engine.dbAdapter.addParameter(scrollCommand, paramName, parameters[paramName]);

            // выполнение запроса
            DbDataReader reader = scrollCommand.ExecuteReader();

            try
            {
                while (reader.Read())
                {
                    // For example, a row with ID=5 and NAME=NULL gives <Row ID="5" NAME=""/>,
                    // because DBNull converts to an empty string.
                    XmlNode rowElem = XmlUtil.AppendNode(xmlResult.DocumentElement, "Row", null);
                    int fCount = reader.FieldCount;

                    for (int i = 0; i < fCount; i++)
                    {
                        string colName = reader.GetName(i);
                        string propValObj = "";
                        try
                        {
                            // If one cell fails, an error is shown and the empty string is kept,
                            // so the row still gets that attribute.
                            propValObj = reader.GetValue(i).ToString();
                        }
                        catch (Exception e)
                        {
                            GenericArmGUI.getInstance().showErrorMessage(
                                "Ошибка получения данных", e);

                        }
                        XmlUtil.setAttrValue(rowElem, colName, propValObj);
                    }
                }
            }
            catch (Exception e)
            {
                // A read failure shows a message but leaves the rows already appended, and the
                // method returns normally.
                GenericArmGUI.getInstance().showErrorMessage(
                                "Ошибка получения данных", e);
            }

            reader.Close();
        }

        /// <summary>
        /// Возвращает форму запроса параметров отчета, 
        /// должна быть переопределена в наследнике
        /// </summary>
        /// <returns></returns>
        protected abstract IReportParamsForm createReportParamsForm();
    }
}
