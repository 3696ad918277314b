/*
 * Finds representative abonents whose warrant ends within a configurable number of days, or has
 * already ended, and reports them either as a status warning or as an HTML page. execute builds
 * the list once and passes it to addWarnings in QUICKWARN mode or to showWarnPage otherwise. The
 * WARN_DOVER warning is cleared whenever the list is empty, in either mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_actions
{
    /// <summary>
    /// Проверка сроков действия доверенностей представителей.
    /// </summary>
    [MelveLin.engine.Plugin]
    public class FNSCheckDoverTermsAction : IActionPluginExt
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            // Any parameter other than exactly "QUICKWARN", including null or empty, selects the
            // full HTML report.
            bool quickWarning = "QUICKWARN".Equals(parameter);
            CourierAbonent local = CourierEngine.Instance.LocalOrganization;
            // Only abonents of type "ПредстЛицо" that are neither deleted nor blocked are checked,
            // ordered by code and then name, which is also the row order of the report.
            List<CourierAbonent> abs = AGenericDBRecord.getAll<CourierAbonent>("ABN_TYPE=@param1 AND ABN_DELETED=0 AND ABN_BLOCKED=0",
                "ABN_CODE, ABN_NAME",
                new object[] { "ПредстЛицо" });

            List<CourierAbonent> warnlica = new List<CourierAbonent>();
            CultureInfo ci = CultureInfo.GetCultureInfo("ru-RU");
            // The threshold is today plus Dover/WarnDoverDays (14 if unset); with 14, a warrant
            // ending exactly 14 days from today is reported and one ending 15 days out is not.
            DateTime warnAfter = DateTime.Today.AddDays(engine.getIntSetting("Dover", "WarnDoverDays", 14));
            // WarrantToDate
            foreach (CourierAbonent abn in abs)
            {
                try
                {
                    XmlDocument extInfoXml = abn.getExtInfoXml();
                    // Abonents without extended info or without a WarrantToDate are skipped
                    // without any message.
                    if (extInfoXml == null)
                    {
                        continue;
                    }
                    string WarrantToDate = abn.getExtProperty("WarrantToDate");
                    if (String.IsNullOrEmpty(WarrantToDate))
                    {
                        continue;
                    }
                    // истекают или истекли
                    if (DateTime.ParseExact(WarrantToDate, "dd.MM.yyyy", ci).CompareTo(warnAfter) <= 0)
                        warnlica.Add(abn);
                }
                catch (Exception ex)
                {
                    // A date not in dd.MM.yyyy form, or any other error for one abonent, is only
                    // logged and that abonent is left out, so one bad record does not stop the
                    // check.
                    RennefenLogger.warn("Ошибка разбора доп. информации по абоненту " + abn.code + " " + abn.Name + ": " + ex.Message);
                }
            }
            // When warrants are found, the full-report mode leaves any existing warning as it is.
            if (warnlica.Count == 0)
                CourierGUI.Instance.clearGenericWarning("WARN_DOVER");
            if (quickWarning)
                addWarnings(warnlica);
            else
                showWarnPage(warnlica);
            return true;
        }

        private void addWarnings(List<CourierAbonent> warnlica)
        {
            // Uses the same WARN_DOVER key that execute clears when the list is empty.
            if (warnlica.Count > 0)
                CourierGUI.Instance.addGenericWarning("WARN_DOVER", "Срок действия некоторых доверенностей заканчивается или уже закончился. Чтобы узнать подробности, {нажмите здесь|#cc_action_CHECK_DOVER_TERMS}.");            
        }

        private void showWarnPage(List<CourierAbonent> warnlica)
        {
            if (warnlica.Count > 0)
            {
                CultureInfo ci = CultureInfo.GetCultureInfo("ru-RU");
                CourierEngine eng = CourierEngine.Instance;
                string pagePath = System.Windows.Forms.Application.StartupPath + "/html/expiringwarrants.htm";
                string page = "";
                // The template is read from html/expiringwarrants.htm next to the executable in
                // Windows-1251, the same encoding used to write the result.
                using (StreamReader reader = new StreamReader(pagePath, Encoding.GetEncoding(1251)))
                {
                    page = reader.ReadToEnd();
                }

                DateTime today = DateTime.Today;
                StringBuilder tab = new StringBuilder();
                foreach (CourierAbonent ab in warnlica)
                {
                    string color = "black";
                    string wtd = ab.getExtProperty("WarrantToDate");
                    // Red marks warrants whose end date is today or earlier; warrants still
                    // running stay black.
                    if (DateTime.ParseExact(wtd, "dd.MM.yyyy", ci).CompareTo(today) <= 0)
                        color = "red";
                    // Text values are HTML-escaped, and the link target carries the abonent Id.
                    tab.AppendLine(String.Format(
         "<tr>\r\n<td style='text-align:center' class='tableCell'>{0}</td>\r\n<td style='text-align:center' class='tableCell'>{1}</td>\r\n<td class='tableCell'><a href='#cc_edit_abonent_{2}'>{3}</a></td>\r\n<td style='text-align:center' class='tableCell'>{4}</td>\r\n<td style='text-align:center;color:{5}' class='tableCell'>{6}</td>\r\n</tr>",
                        HTMLHelper.filterHTML(ab.code),
                        HTMLHelper.filterHTML(ab.getExtProperty("КПП")),
                        ab.Id,
                        HTMLHelper.filterHTML(ab.Name),
                        HTMLHelper.filterHTML(ab.getExtProperty("WarrantNum")),
                        color,
                        HTMLHelper.filterHTML(ab.getExtProperty("WarrantFromDate") + " - " + wtd)));
                }
                page = page.Replace("###expiring_warrants###", tab.ToString());

                // The page is written to page.htm in the temp folder, replacing any earlier one,
                // and then opened in the GUI.
                StreamWriter pagewriter = new StreamWriter(GenericArmEngine.TempPath + "/page.htm", false, Encoding.GetEncoding(1251));
                pagewriter.Write(page);
                pagewriter.Close();

                ((GenericArmGUI)eng.getGUI()).openUrl(GenericArmEngine.TempPath + "/page.htm");
            }
            else
            {
                // Reached only in full-report mode; quick mode stays silent when nothing is found.
                CourierGUI.Instance.showMessage("Доверенностей, чей срок действия заканчивается или уже закончился, не обнаружено!");
            }
        }

        public bool isAvailableInCurrentMode()
        {
            return true;
        }
 

    }
}
