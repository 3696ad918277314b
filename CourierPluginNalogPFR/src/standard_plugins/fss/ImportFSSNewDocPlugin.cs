/*
 * Adds an optional XSD check to FSS document import. parseAndCheck first runs the customCheck
 * hook, then validates the loaded content against xsdSchema when one is set. It shows the result
 * on the form's FLK label in green or red, and on failure it also shows a warning listing each
 * error.
 */
using System;
using System.Text;
using MelveLin.util;
using MelveLin.engine;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.GUI;
using System.Windows.Forms;
using Courier.NET.DB;
using System.Drawing;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    public class ImportFSSNewDocPlugin : ImportFssDocPlugin
    {
        protected string xsdSchema = "";

        protected override bool parseAndCheck(string filename)
        {
            // A false customCheck stops before the label is touched; the default hook always
            // passes.
            if (!customCheck(filename))
                return false;
            // An empty xsdSchema skips validation and leaves errors null, which the next line
            // counts as passed.
            var errors = (String.IsNullOrEmpty(xsdSchema))? null: checkByXsdSchema(filename, content, xsdSchema); 
            docChecked = (errors == null || errors.Count == 0);
            cdf.flkResultLabel.Text = 
                (docChecked? "Документ прошел встроенный ФЛК (ошибки не обнаружены)" : 
                "Документ не прошел встроенный ФЛК (обнаружены ошибки)");
            cdf.flkResultLabel.ForeColor = (docChecked ? Color.Green : Color.Red);
            if (!docChecked)
            {
                StringBuilder sb = new StringBuilder();
                // Reached only when errors is non-null and non-empty, because only that makes
                // docChecked false.
                foreach (string s in errors)
                {
                    sb.AppendLine(s);
                }
                ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Документ не прошел проверку по схеме:\r\n" + sb.ToString());
            }
            noFLKMode = false;
            cdf.flkResultLabel.Visible = true;
            // Returns true even on failed validation; the outcome is kept in docChecked and on the
            // label.
            return true;
        }

        protected virtual bool customCheck(string filename)
        {
            return true;
        }
    }
}
