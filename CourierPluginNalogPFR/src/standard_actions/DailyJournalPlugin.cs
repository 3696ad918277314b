/*
 * Builds an HTML journal of history entries for the local organization's documents and opens it in
 * the browser. It uses the same range parameter, placeholder and output file as the diary view.
 * Each DOC_HISTORY row comes back joined to its document. Rows are grouped by month and day, and
 * consecutive rows of one document share one filebox. closeFileboxTag must run before any heading
 * or new box, because the box is left open while history lines are appended.
 */
using MelveLin.engine;
using System.Collections.Generic;
using MelveLin.GUI;
using Courier.NET.engine;
using System.Windows.Forms;
using System.IO;
using Courier.NET.DB;
using MelveLin.util;
using System;
using Courier.NET.standard_plugins;
using CourierPluginNalogPFR.standard_plugins;
using System.Text;
using MelveLin;

namespace CourierPluginNalogPFR.standard_actions {
    /// <summary>
    /// Отображает входящие/отправленные документы в виде простого журнала
    /// </summary>
	[Plugin]
	public class DailyJournalPlugin:IActionPlugin {

		public bool execute(GenericArmEngine engine, string parameter) {
			return execute(engine as CourierEngine, parameter);
		}

    	/// <summary>
    	/// Выполняет проход по документам за последний год и строит страницу с этим списком
    	/// </summary>
		public bool execute(CourierEngine engine, string parameter) {
			string[] parts=parameter.Split(' ');
			string fName = engine.getAbnTypeRelatedFileName(Application.StartupPath+"/html/dailyJournal.htm");
			StreamReader sr = new StreamReader(fName, System.Text.Encoding.GetEncoding(1251));
			StringBuilder htmlPage = new StringBuilder(sr.ReadToEnd());

            DateTime? from = null;
            DateTime? to = null;
            // Parsing matches the diary view: a blank parameter means the default view; otherwise
            // it holds one or two dd.MM.yyyy days.
            if (!string.IsNullOrEmpty(parameter.Trim())) {
                string[] pp=parameter.Split(" ".ToCharArray());
                from=DateTime.ParseExact(pp[0], "dd.MM.yyyy", GenericArmEngine.providerDMY);
                if (pp.Length > 1) {
                    to=DateTime.ParseExact(pp[1], "dd.MM.yyyy", GenericArmEngine.providerDMY);
                    to.Value.AddDays(1);
                }
            }
            fillDailyBlog(htmlPage, from, to);

			string htmlString=htmlPage.ToString();
			sr.Close();
			
			StreamWriter sw = new StreamWriter(Application.StartupPath+"/tmp/page.htm", false, System.Text.Encoding.GetEncoding(1251));
			sw.Write(htmlString);
			sw.Close();
			
			GenericArmGUI.getInstance().openUrl(Application.StartupPath+"/tmp/page.htm");
			
			return true;
		}

        protected string truncateInMiddle(string s, int maxLen, int tailLen) {
            if (s.Length < maxLen) return s;
            return s.Substring(0, maxLen - tailLen - 3) + "..." + s.Substring(s.Length - tailLen);
        }

        protected void fillDailyBlog(StringBuilder sb, DateTime? from, DateTime? to) {
            GenericArmGUI ui = GenericArmGUI.getInstance();
            try {
                StringBuilder sb1 = new StringBuilder();

                // In the default view, topOrder sorts the inner query by DH_DATE descending, so
                // TOP(100) keeps the 100 newest history entries of the last 365 days.
                string top = (!from.HasValue && !to.HasValue) ? "TOP(100)" : "";
                string topOrder = (top != "") ? " ORDER BY DH_DATE DESC " : "";
                string where = (!from.HasValue && !to.HasValue) ? " AND DH_DATE>(getDate()-365) " : "";
                if (from.HasValue) where += " AND DH_DATE>=(CONVERT(DATETIME, '" + from.Value.ToString("yyyy-MM-dd")+" 00:00:00', 102)) ";
                if (to.HasValue) where += " AND DH_DATE<(CONVERT(DATETIME, '" + to.Value.ToString("yyyy-MM-dd") + " 00:00:00', 102)) ";

                int myId = CourierEngine.Instance.LocalOrganization.Id;
                string abns=" AND (DOC_SENDER_ABN_ID="+myId+" OR DOC_RECIPIENT_ABN_ID="+myId+") ";

                // Rows are ordered by day, newest first, then by file name, then by entry time
                // ascending. This keeps one document's entries within a day adjacent and in time
                // order.
                List<CourierDocument> docs = CourierDocument.select<CourierDocument>(
                    "(SELECT " + top + " DOC.*, DT.*, DH.*\r\n" +
                    "                    FROM DOC_HISTORY AS DH\r\n" +
                    "                    LEFT OUTER JOIN DOCS AS DOC ON DOC_ID=DH_DOC_ID\r\n" +
                    "                    LEFT OUTER JOIN\r\n" +
                    "                    DOC_TYPES AS DT ON DOC.DOC_TYPE_ID = DT.DT_ID\r\n" +
                    "                    WHERE DOC_PURGED=0 AND DOC_SERVICE_MSG=0 " + where + abns + topOrder + ") \r\n" +
                    "                    ORDER BY DATEPART(year, DH_DATE) DESC, \r\n" +
                    "                    DATEPART(dayofyear, DH_DATE) DESC, \r\n" +
                    "                    DOC_FILENAME,\r\n" +
                    "                    DH_DATE");

                // Sentinel 100 days ahead, so the first row's date differs from it and opens a day
                // heading.
                DateTime monthFlag = DateTime.Now.AddDays(100);

                VerboseDocStatePlugin plugin = new VerboseDocStatePlugin();
                plugin.init();

                VerboseExtDocStatePlugin vextPlg = new VerboseExtDocStatePlugin();
                vextPlg.init();

                // prevDocId is the document whose filebox is currently open, or null when no box
                // is open.
                int? prevDocId = null;
                addPeriodLinks(sb1, from);
                // The day index works as in the diary view: each day's link is prepended, and the
                // month's links are inserted after its heading, giving ascending days.
                string dayCollector = "";
                int dayOffset = 0;
                bool begining = true;
                string backLink = "<div class=small style=\"width=100%;text-align:right\"><a href=\"#toc\">(к оглавлению)</a></div>";
                foreach (CourierDocument doc in docs) {
                    // Grouping uses the history entry's DH_DATE, not the document's transfer date.
                    DateTime date = (DateTime)doc.dbFields["DH_DATE"];

                    if (date.Month != monthFlag.Month) {
                        //newly started month
                        closeFileboxTag(sb1, ref prevDocId);
                        sb1.AppendLine("<br/><div class=\"dailyblog_month\">" + date.ToString("MMMM yyyy") + "</div>");
                        // The finished month's index is inserted before dayOffset moves to the end
                        // of the new heading.
                        if (dayCollector != "" && dayOffset > 0) sb1.Insert(dayOffset, dayCollector);
                        dayOffset = sb1.Length;
                        dayCollector = "";
                        prevDocId = null;
                    }

                    if (date.Date != monthFlag.Date) {
                        //newly started day
                        closeFileboxTag(sb1, ref prevDocId);
                        if (!begining) sb1.AppendLine(backLink);
                        sb1.AppendLine("<br/><a id=\"" + date.ToString("dd_MM") + "\"/><div class=\"main14green dailyblog_day\">" + date.ToString("dd MMMM") + "</div>");
                        dayCollector = "<a class=small href=\"#" + date.ToString("dd_MM") + "\">" + date.ToString("dd") + "</a>&nbsp;" + dayCollector;
                        monthFlag = date;
                        prevDocId = null;
                        begining = false;
                    }

                    // A new box opens only when the document differs from the open one, so a
                    // document's several entries on one day share one frame. Box content matches
                    // the diary view but always uses the plain text style.
                    if (!prevDocId.HasValue || prevDocId.Value != doc.Id) {
                        closeFileboxTag(sb1, ref prevDocId);
                        sb1.AppendLine("<table cellpadding=\"0\" cellspacing=\"0\">");
                        sb1.AppendLine("<tr><td><img src=\"../images/filebox_tl.png\"/></td>");
                        sb1.AppendLine("<td style=\"background-image: url('../images/filebox_top.png'); background-repeat: repeat-x; background-position: bottom; width: 99%\"></td>");
                        sb1.AppendLine("<td><img src=\"../images/filebox_tr.png\" /></td></tr>");
                        sb1.AppendLine("<tr><td style=\"background-image: url('../images/filebox_left.png'); background-repeat: repeat-y\"></td>");
                        sb1.AppendLine("<td style=\"background-color: White; background-image: url('../images/filebox_bg.png'); background-repeat: repeat-x; background-position: top\">");

                        string filename = HTMLHelper.filterHTML(doc.filename);
                        string description = HTMLHelper.filterHTML(doc.description);
                        string lbl = "<a href=\"#cc_view_attachment_0_" + doc.Id + "\" title=\"" + filename + "\">" + truncateInMiddle(filename, 80, 10) + "</a>";
                        if (filename.ToLower().EndsWith(".zip")) lbl = "<span style=\"color:gray\" title=\"Файл " + filename + " нельзя просмотреть, скорее всего по причине ошибки при приеме!\">" + truncateInMiddle(filename, 80, 10) + "</span>";
                        sb1.AppendLine("<div class=title title=\"" + description + "\">" + truncateInMiddle(description, 100, 30) + "</div>" +
                            "<div class=text12>" + lbl + "</div>");
                        prevDocId = doc.Id;
                    }

                    // Entry colour follows DH_ALERT_LEVEL: brown for WARN, red for ERROR, default
                    // otherwise.
                    string hintMsg = "";
                    if (doc.dbFields["DH_ALERT_LEVEL"].Equals("WARN")) hintMsg = "style=\"color:brown\"";
                    else if (doc.dbFields["DH_ALERT_LEVEL"].Equals("ERROR")) hintMsg = "style=\"color:red\"";

                    // The icon comes from the action icon table keyed by DH_TYPE. Any exception
                    // during the lookup leaves greenled.
                    string iconImg = "greenled";
                    try {
                        iconImg = GenericArmEngine.ActionList.actionIcons[doc.dbFields["DH_TYPE"].ToString()];
                    }catch { /*NOP*/ }
                    // Concatenating with an empty string turns a null or DBNull comment into text.
                    // The full comment goes into the tooltip and a truncated one into the line.
                    string comment = doc.dbFields["DH_COMMENT"] + "";
                    sb1.AppendLine("<p class=small " + hintMsg + " title=\"" + HTMLHelper.filterHTML(comment) + "\">" + "<img src=\"../images/16x16/" + iconImg + "\"/>" + HTMLHelper.filterHTML(truncateInMiddle(comment, 100, 30)) + "</p>");

                }
                // Closes the box left open by the last row; the call does nothing when no box is
                // open.
                closeFileboxTag(sb1, ref prevDocId);

                if (!begining) sb1.AppendLine(backLink);
                if (dayCollector != "" && dayOffset > 0) sb1.Insert(dayOffset, dayCollector);
                // If an exception occurs above, it is shown to the user and the placeholder stays
                // unreplaced; execute still writes and opens the page.
                sb.Replace("###doclist###", sb1.ToString());
            } catch (Exception ex) {
                ui.showErrorMessage("Ошибка генерации страницы", ex);
            }

        }

        /// <summary>
        /// Writes the closing rows of the filebox table only when docId is set, then clears docId
        /// through the ref parameter, so repeated calls add nothing.
        /// </summary>
        private void closeFileboxTag(StringBuilder sb1, ref int? docId) {
            if (docId.HasValue) {
                docId = null;
                sb1.AppendLine("</td><td style=\"background-image: url('../images/filebox_right.png'); background-repeat: repeat-y\"></td></tr>");
                sb1.AppendLine("<tr><td><img src=\"../images/filebox_bl.png\" /></td><td style=\"background-image: url('../images/filebox_bottom.png'); background-repeat: repeat-x;\"></td>");
                sb1.AppendLine("<td><img src=\"../images/filebox_br.png\" /></td></tr></table>");
                sb1.AppendLine("<br/>");
            }
        }
        /// <summary>
        /// Period links as in the diary view, but targeting DAILY_JOURNAL. Future months are
        /// skipped with continue, and since every later month is also in the future, the default
        /// view again shows seven months ending with the current one.
        /// </summary>
        private void addPeriodLinks(StringBuilder sb1, DateTime? from) {
            if (!from.HasValue) sb1.AppendLine("<span class=small>Последние 100</span>&nbsp;");
            else sb1.AppendLine("<a class=small href=\"#cc_action_DAILY_JOURNAL\">Последние 100</a>&nbsp;");
            bool isDefault = !from.HasValue;
            if (isDefault) from = DateTime.Now;
            for (int i = -6; i <= 6; i++) {
                DateTime okdt = from.Value;
                DateTime dt = okdt.AddMonths(i);
                if (dt.CompareTo(DateTime.Now)>0) continue;
                bool selected = !isDefault && dt.ToString("MM.yy").Equals(from.Value.ToString("MM.yy"));
                // For month M of year Y, the range is 01.M.Y 01.(M+1).Y, which execute reads back
                // as an inclusive start and an exclusive end.
                string range = "01." + dt.ToString("MM.yyyy") + " 01." + dt.AddMonths(1).ToString("MM.yyyy");
                if (selected) 
                    sb1.AppendLine("<span class=small>" + dt.ToString("MMM yy") + "</span>");
                else
                    sb1.AppendLine("<a class=small href=\"#cc_action_DAILY_JOURNAL " + range + "\">" + dt.ToString("MMM yy") + "</a>");
            }
            sb1.AppendLine("<br/><br/><br/>");
        }

    }
}
