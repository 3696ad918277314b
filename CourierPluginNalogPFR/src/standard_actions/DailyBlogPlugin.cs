/*
 * Builds an HTML diary of the local organization's documents and opens it in the browser. execute
 * reads an optional date range from its parameter and loads a template. fillDailyBlog then fills
 * the template's ###doclist### placeholder with entries grouped by month, day, direction and
 * correspondent. addPeriodLinks and addAttachmentsInfo write navigation and attachment lists into
 * the same buffer. Links use #cc_ anchors that trigger further actions, including this one with a
 * new range.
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
    /// Отображает входящие/отправленные документы в виде ежедневника и открывает в браузере
    /// Аргументы: значения папки, которые содержаться в файле dailyblog/visibleSystemNames.cfg
    /// </summary>
	[Plugin]
	public class DailyBlogPlugin:IActionPlugin {

		public bool execute(GenericArmEngine engine, string parameter) {
			return execute(engine as CourierEngine, parameter);
		}

    	/// <summary>
    	/// Выполняет проход по документам за последний год и строит страницу с этим списком
    	/// </summary>
		public bool execute(CourierEngine engine, string parameter) {
			string[] parts=parameter.Split(' ');

			// The template path goes through getAbnTypeRelatedFileName, so the file read may
			// differ per abonent type. It is read as Windows-1251, and the page is written back in
			// that encoding.
			string fName = engine.getAbnTypeRelatedFileName(Application.StartupPath+"/html/daily.htm");
			StreamReader sr = new StreamReader(fName, System.Text.Encoding.GetEncoding(1251));
			StringBuilder htmlPage = new StringBuilder(sr.ReadToEnd());
			
            DateTime? from = null;
            DateTime? to = null;
            // A blank parameter selects the default view. Otherwise the first token is the start
            // day and an optional second token is the end day, both dd.MM.yyyy; ParseExact throws
            // on any other format.
            if (!string.IsNullOrEmpty(parameter.Trim())) {
                string[] pp=parameter.Split(" ".ToCharArray());
                from=DateTime.ParseExact(pp[0], "dd.MM.yyyy", GenericArmEngine.providerDMY);
                if (pp.Length > 1) {
                    to=DateTime.ParseExact(pp[1], "dd.MM.yyyy", GenericArmEngine.providerDMY);
                    to.Value.AddDays(1);
                }
            }
            // Rendering failures are caught inside fillDailyBlog, so the page below is still
            // written and opened.
            fillDailyBlog(htmlPage, from, to);

			string htmlString=htmlPage.ToString();
			sr.Close();
			
			StreamWriter sw = new StreamWriter(Application.StartupPath+"/tmp/page.htm", false, System.Text.Encoding.GetEncoding(1251));
			sw.Write(htmlString);
			sw.Close();
			
			//launching standard browser to view generate HTML-file			
			GenericArmGUI.getInstance().openUrl(Application.StartupPath+"/tmp/page.htm");
			
			return true;
		}

        /// <summary>
        /// Shortens a long string by cutting out its middle. Strings shorter than maxLen come back
        /// unchanged. Otherwise the result keeps maxLen-tailLen-3 leading characters, then "...",
        /// then tailLen trailing ones, totalling maxLen. For example, a 120-character name with
        /// maxLen 80 and tailLen 10 becomes its first 67 characters, "..." and its last 10. maxLen
        /// must be at least tailLen+3.
        /// </summary>
        protected string truncateInMiddle(string s, int maxLen, int tailLen) {
            if (s.Length < maxLen) return s;
            return s.Substring(0, maxLen - tailLen - 3) + "..." + s.Substring(s.Length - tailLen);
        }

        /// <summary>
        /// Queries the documents, walks them in query order and appends HTML to a second buffer,
        /// which finally replaces ###doclist### in sb. Any exception is shown to the user and
        /// leaves sb unchanged.
        /// </summary>
        protected void fillDailyBlog(StringBuilder sb, DateTime? from, DateTime? to) {
            GenericArmGUI ui = GenericArmGUI.getInstance();
            try {
                StringBuilder sb1 = new StringBuilder();

                // Without a range, the query takes the first 100 rows from the last 365 days. A
                // start day is inclusive and an end day is exclusive, and both are compared from
                // midnight.
                string top = (!from.HasValue && !to.HasValue) ? "TOP(100)" : "";
                string where = (!from.HasValue && !to.HasValue) ? " AND DOC_TRANSFER_DATE>(getDate()-365) " : "";
                if (from.HasValue) where += " AND DOC_TRANSFER_DATE>=(CONVERT(DATETIME, '" + from.Value.ToString("yyyy-MM-dd")+" 00:00:00', 102)) ";
                if (to.HasValue) where += " AND DOC_TRANSFER_DATE<(CONVERT(DATETIME, '" + to.Value.ToString("yyyy-MM-dd") + " 00:00:00', 102)) ";

                // Only documents where the local organization is sender or recipient are selected,
                // so the other side of each row is its correspondent.
                int myId = CourierEngine.Instance.LocalOrganization.Id;
                string abns=" AND (DOC_SENDER_ABN_ID="+myId+" OR DOC_RECIPIENT_ABN_ID="+myId+") ";

                // The ordering drives the grouping below: newest day first, then direction, then
                // the sum of sender and recipient ids. Because one side is the local id, that sum
                // effectively sorts by correspondent, which keeps each correspondent's documents
                // together.
                List<CourierDocument> docs = CourierDocument.select<CourierDocument>(
                    "(SELECT " + top + " DOC.*, DT.*, \r\n" +
                    "                    ABNR.ABN_NAME AS ABN_NAME_R, ABNR.ABN_CODE AS ABN_CODE_R,\r\n" +
                    "                    ABNS.ABN_NAME AS ABN_NAME_S, ABNS.ABN_CODE AS ABN_CODE_S\r\n" +
                    "                    FROM (DOCS AS DOC LEFT OUTER JOIN\r\n" +
                    "                    DOC_TYPES AS DT ON DOC.DOC_TYPE_ID = DT.DT_ID) LEFT OUTER JOIN\r\n" +
                    "                    ABONENTS AS ABNR ON DOC.DOC_RECIPIENT_ABN_ID = ABNR.ABN_ID\r\n" +
                    "                    LEFT OUTER JOIN\r\n" +
                    "                    ABONENTS AS ABNS ON DOC.DOC_SENDER_ABN_ID = ABNS.ABN_ID\r\n" +
                    "                    WHERE DOC_PURGED=0 AND DOC_SERVICE_MSG=0 " + where + abns + ") \r\n" +
                    "                    ORDER BY DATEPART(year, DOC_TRANSFER_DATE) DESC, \r\n" +
                    "                    DATEPART(dayofyear, DOC_TRANSFER_DATE) DESC, \r\n" +
                    "                    DOC_INCOMING, (DOC_RECIPIENT_ABN_ID+DOC_SENDER_ABN_ID)");

                // Sentinel for the last day seen. It lies 100 days ahead, so the first document's
                // date differs from it and opens a day heading.
                DateTime monthFlag = DateTime.Now.AddDays(100);
                // Direction of the current run within a day. Null forces a folder icon before the
                // next document.
                bool? dayDir = null;
                
                VerboseDocStatePlugin plugin = new VerboseDocStatePlugin();
                plugin.init();
                
                VerboseExtDocStatePlugin vextPlg=new VerboseExtDocStatePlugin();
                vextPlg.init();

                int? prevOppositeAbnId = null;
                addPeriodLinks(sb1, from);
                // dayCollector gathers the day-index links for the current month, and dayOffset
                // marks where they go: right after that month's heading. Days arrive newest first
                // and each link is prepended, so days 15, 10 and 3 give an index reading 03 10 15.
                string dayCollector="";
                int dayOffset=0;
                bool begining = true;
                string backLink="<div class=small style=\"width=100%;text-align:right\"><a href=\"#toc\">(к оглавлению)</a></div>";
                foreach (CourierDocument doc in docs) {
                    DateTime date = (DateTime)doc.transferDate;

                    if (date.Month != monthFlag.Month) {
                        //newly started month
                        sb1.AppendLine("<br/><div class=\"dailyblog_month\">" + date.ToString("MMMM yyyy") + "</div>");
                        // The finished month's index must be inserted before dayOffset moves to
                        // the end of the new heading. A zero offset means no month has been opened
                        // yet.
                        if(dayCollector!="" && dayOffset>0) sb1.Insert(dayOffset, dayCollector);
                        dayOffset=sb1.Length;
                        dayCollector="";
                    }

                    // A new day closes the previous day with a back link and writes an anchor
                    // named dd_MM for the index links to target. It also resets direction and
                    // correspondent, so their headings repeat under the new day.
                    if (date.Date != monthFlag.Date) {
                        //newly started day
                        if (!begining) sb1.AppendLine(backLink);
                        sb1.AppendLine("<br/><a id=\"" + date.ToString("dd_MM") + "\"/><div class=\"main14green dailyblog_day\">" + date.ToString("dd MMMM") + "</div>");
                        dayCollector = "<a class=small href=\"#" + date.ToString("dd_MM") + "\">" + date.ToString("dd") + "</a>&nbsp;" + dayCollector;
                        monthFlag = date;
                        dayDir = null;
                        prevOppositeAbnId = null;
                        begining = false;
                    }

                    // A change of direction writes a folder icon whose link asks the host to open
                    // the Incoming or Sent folder, filtered to this single day. The correspondent
                    // is reset so that its heading follows.
                    if (!dayDir.HasValue || dayDir.Value != doc.isIncoming) {
                        string dt = date.ToString("dd.MM.yyyy");
                        string range = dt + " " + dt;
                        string kindIcon = doc.isIncoming ? "folder_inbox.png" : "folder_outbox.png";
                        string kindName = doc.isIncoming ? "Входящие" : "Отправленные";
                        string kind = doc.isIncoming ? "INCOMING" : "SENT";
                        sb1.AppendLine("<div class=small><a style=\"vertical-align:middle;\" href=\"#cc_select_folder_" + kind + " PERIOD " + range + " INIT\" title=\"Щелкните по иконке для перехода в папку [" + kindName + "] с фильтром за "+dt+"\"><img src='../images/24x24/" + kindIcon + "' border=0/></a></div>");
                        dayDir = doc.isIncoming;
                        prevOppositeAbnId = null;
                    }

                    // prevOppositeAbnId holds the correspondent's abonent id, so
                    // the heading is repeated only when the counterpart changes.
                    int oppositeAbnId = doc.isIncoming?doc.senderAbnId:doc.receiverAbnId;
                    if (!prevOppositeAbnId.HasValue || prevOppositeAbnId.Value != oppositeAbnId) {
                        string fromTo = doc.isIncoming ? "Получено из " : "Отправлено в ";
                        string oppositeAbnName = doc.isIncoming ? doc.dbFields["ABN_NAME_S"].ToString() : doc.dbFields["ABN_NAME_R"].ToString();
                        sb1.AppendLine("<div class=boldlink12>" + fromTo + truncateInMiddle(MelveLin.util.HTMLHelper.filterHTML(oppositeAbnName), 80, 30) + "</div>");
                        prevOppositeAbnId = oppositeAbnId;
                    }

                    // Each document sits in a three-by-three table. The corner and edge cells draw
                    // the filebox frame, and the middle cell holds the content.
                    sb1.AppendLine("<table cellpadding=\"0\" cellspacing=\"0\">");
                    sb1.AppendLine("<tr><td><img src=\"../images/filebox_tl.png\"/></td>");
                    sb1.AppendLine("<td style=\"background-image: url('../images/filebox_top.png'); background-repeat: repeat-x; background-position: bottom; width: 99%\"></td>");
                    sb1.AppendLine("<td><img src=\"../images/filebox_tr.png\" /></td></tr>");
                    sb1.AppendLine("<tr><td style=\"background-image: url('../images/filebox_left.png'); background-repeat: repeat-y\"></td>");
                    sb1.AppendLine("<td style=\"background-color: White; background-image: url('../images/filebox_bg.png'); background-repeat: repeat-x; background-position: top\">");

                    string filename = HTMLHelper.filterHTML(doc.filename);
                    string description = HTMLHelper.filterHTML(doc.description);
                    string lbl = "<a href=\"#cc_view_attachment_0_" + doc.Id + "\" title=\"" + filename + "\">" + truncateInMiddle(filename, 80, 10) + "</a>";
                    // File names ending in .zip are shown as grey text instead of a viewer link.
                    if (filename.ToLower().EndsWith(".zip")) lbl = "<span style=\"color:gray\" title=\"Файл " + filename + " нельзя просмотреть, скорее всего по причине ошибки при приеме!\">" + truncateInMiddle(filename, 80, 10) + "</span>";
                    // The description is truncated to 100 characters, keeping its last 30, and
                    // carries the full text as a tooltip. Unread documents get the bold link
                    // style.
                    sb1.AppendLine("<div class=title title=\"" + description + "\">" + truncateInMiddle(description, 100, 30) + "</div>" +
                        "<div class="+(doc.isUnread()?"boldlink12":"text12")+">" + lbl + "</div>");

                    //show states
                    string state = (doc.state + doc.extState).ToUpper();
                    // The status text turns red when the state or the extended state contains
                    // ERROR or REJECTED, in any letter case.
                    bool showAsRed = state.Contains("ERROR") || state.Contains("REJECTED");
                    sb1.AppendLine("<div class=small " + (showAsRed ? "style='color:red'" : "") + ">Статус: " + plugin.formatLine(null, doc) + " " + vextPlg.formatLine(null, doc) + "</div>");

                    if (doc.hasAttachments) {
                        addAttachmentsInfo(sb1, doc);
                    }

                    sb1.AppendLine("</td><td style=\"background-image: url('../images/filebox_right.png'); background-repeat: repeat-y\"></td></tr>");
                    sb1.AppendLine("<tr><td><img src=\"../images/filebox_bl.png\" /></td><td style=\"background-image: url('../images/filebox_bottom.png'); background-repeat: repeat-x;\"></td>");
                    sb1.AppendLine("<td><img src=\"../images/filebox_br.png\" /></td></tr></table>");
                    sb1.AppendLine("<br/>");
                }

                // After the loop, the last day gets its back link and the last month gets its day
                // index, as a month change does inside the loop.
                if (!begining) sb1.AppendLine(backLink);
                if(dayCollector!="" && dayOffset>0) sb1.Insert(dayOffset, dayCollector);
                sb.Replace("###doclist###", sb1.ToString());
            } catch (Exception ex) {
                // On failure the placeholder stays in the template, and execute still writes and
                // opens the page.
                ui.showErrorMessage("Ошибка генерации страницы", ex);
            }

        }

        /// <summary>
        /// Writes a "last 100" entry, which is plain text when that view is already shown. Then it
        /// writes month links from six months before to six after the chosen start, or the current
        /// time, stopping at the first future month. The default view therefore gets seven links,
        /// ending with the current month.
        /// </summary>
        private void addPeriodLinks(StringBuilder sb1, DateTime? from) {
            if(!from.HasValue) sb1.AppendLine("<span class=small>Последние 100</span>&nbsp;");
            else sb1.AppendLine("<a class=small href=\"#cc_action_DAILY_BLOG\">Последние 100</a>&nbsp;");
            bool isDefault=!from.HasValue;
            if(isDefault) from=DateTime.Now;
            for (int i = -6; i <= 6;i++) { 
                DateTime okdt = from.Value;
                DateTime dt = okdt.AddMonths(i);
                if (dt.CompareTo(DateTime.Now) > 0) break;
                bool selected = !isDefault && dt.ToString("MM.yy").Equals(from.Value.ToString("MM.yy"));
                // For month M of year Y, the range is 01.M.Y 01.(M+1).Y, which execute reads back
                // as an inclusive start and an exclusive end.
                string range = "01." + dt.ToString("MM.yyyy") + " 01." + dt.AddMonths(1).ToString("MM.yyyy");
                if (selected)
                    sb1.AppendLine("<span class=small>" + dt.ToString("MMM yy") + "</span>");
                else
                    sb1.AppendLine("<a class=small href=\"#cc_action_DAILY_BLOG " + range + "\">" + dt.ToString("MMM yy") + "</a>");
            }
            sb1.AppendLine("<br/><br/><br/>");
        }

        /// <summary>
        /// Lists a document's attachments except those typed описание, each linking with the
        /// attachment id and the document id. The header and box opener are inserted at the length
        /// recorded before the loop, and only when at least one attachment was written.
        /// </summary>
        private void addAttachmentsInfo(StringBuilder sb1, CourierDocument doc) {
            int currLen=sb1.Length;
            List<CourierAttachment> atts=doc.getAttachments();
            int cnt=0;
            foreach (CourierAttachment att in atts) {
                if (att.attDocType == "описание") continue;
                string fileName=HTMLHelper.filterHTML(att.FileName);
                sb1.AppendLine("<div class=small>&nbsp;&nbsp;<img src='../images/16x16/attach.png'/>" + "<a href=\"#cc_view_attachment_" + att.Id + "_" + doc.Id + "\" title=\"" + fileName + "\">" + truncateInMiddle(fileName, 80, 10) + "</a></div>");
                cnt++;
            }
            if (cnt > 0) {
                sb1.Insert(currLen, "<div class=small><b>У документа имеются вложения:</b></div>\r\n" +
                    "<div class=dailyblog_attbox>");
                sb1.AppendLine("</div>");
            }
        }

    }
}
