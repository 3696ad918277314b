/*
 * Builds a report XML document for a book document after the user picks a period, a report type
 * and a sort order in a dialog. generateReport turns the chosen period into a date range and
 * header date strings. getInvitations then loads outgoing and incoming invitation documents tied
 * to the book's file name and records every counterparty they name. Depending on the report type,
 * it either lists those invitations sorted by InvComparer, or parses the book and lists the
 * counterparties found there that no loaded invitation covers. The result is returned and also
 * saved as report.xml in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.util;
using CourierPluginSverka.documents;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;

namespace CourierPluginSverka.util {
  public class KnigaReportCreator {
    /// <summary>
    /// Fixed culture for dates and amounts written into the report, so their format does not depend
    /// on the machine's regional settings.
    /// </summary>
    CultureInfo ci = CultureInfo.GetCultureInfo("en-US");
    /// <summary>
    /// Header names for the counterparty's INN, KPP and name. They are read from invitation
    /// documents and also joined into the invitation query as field names, so they must be set
    /// before generateReport runs.
    /// </summary>
    public string innContragentHeader { get; set; }
    public string kppContragentHeader { get; set; }
    public string nameContragentHeader { get; set; }
    /// <summary>
    /// Parser used only by the counterparty-only report types; after parse it exposes
    /// contragentData keyed by "INN" or "INN_KPP".
    /// </summary>
    public KnigaSaxParser parser { get; set; }
    /// <summary>
    /// Counterparty ids ("INN" or "INN_KPP") of every invitation loaded by getInvitations, whether
    /// or not the invitation is kept. generateNegativeReport skips these ids. The set is never
    /// cleared, so ids from earlier calls on the same instance also count.
    /// </summary>
    private HashSet<string> contragents = new HashSet<string>();
    /// <summary>
    /// Lazily loaded INN codes of active counterparty abonents; null means not loaded yet.
    /// </summary>
    private HashSet<string> knownINN = null;
    private string startDateS = "";
    private string endDateS = "";
    /// <summary>
    /// Date range handed to the parser for the counterparty-only reports.
    /// </summary>
    DateTime from, to;

    public SverkaBookReportXmlDocument generateReport(CourierDocument book) {
      var doc = book.getDocumentXmlNode();
      using (var form = new KnigaReportParamsForm()) {
        form.setPeriods(book);
        var d = form.ShowDialog();
        // Cancelling the dialog produces no report and no file.
        if (d != DialogResult.OK) return null;
        var qsDate = form.QuaterStartDate.ToString("dd.MM.yyyy", ci);
        var qs = form.QuaterStartDate;
        // Period choices: 0 means everything from 2000-01-01 until now; 1 means from the start up
        // to the quarter end; 2 means the whole quarter; 3, 4 and 5 mean the first, second and
        // third month of the quarter. For example, if the quarter starts on 01.04, case 4 gives
        // 01.05 to 31.05, and case 2 gives 01.04 to 30.06.
        switch (form.periodComboBox.SelectedIndex) {
          case 0:
            startDateS = "";
            endDateS = "";
            from = new DateTime(2000, 1, 1);
            to = DateTime.Now;
            break;
          case 1:
            startDateS = "";
            to = qs.AddMonths(3).AddDays(-1);
            endDateS = to.ToString("dd.MM.yyyy");
            from = new DateTime(2000, 1, 1);
            break;
          case 2:
            startDateS = qsDate;
            from = qs;
            to = qs.AddMonths(3).AddDays(-1);
            endDateS = to.ToString("dd.MM.yyyy");
            break;
          case 3:
            from = qs;
            startDateS = qsDate;
            to = from.AddMonths(1).AddDays(-1);
            endDateS = to.ToString("dd.MM.yyyy");
            break;
          case 4:
            from = qs.AddMonths(1);
            startDateS = from.ToString("dd.MM.yyyy");
            to = from.AddMonths(1).AddDays(-1);
            endDateS = to.ToString("dd.MM.yyyy");
            break;
          case 5:
            from = qs.AddMonths(2);
            startDateS = from.ToString("dd.MM.yyyy");
            to = from.AddMonths(1).AddDays(-1);
            endDateS = to.ToString("dd.MM.yyyy");
            break;
        }
        // This call must come before generateNegativeReport, because it fills the contragents set
        // that report excludes.
        var invs = getInvitations(book, form);

        var xml = new SverkaBookReportXmlDocument();
        CourierPluginNalogPFR.standard_plugins.nalog534.Documents.AbonentInfo org = CourierEngine.Instance.LocalOrganization.getAbonentInfo();
        // The local organization is both sender and recipient of the report document.
        xml.Sender = xml.Recipient = org;

        var ic = xml.generateXml();
        var scNode = xml.getSverkaNode();
        XmlUtil.setAttrValue(scNode, "ИмяКниги", book.filename);
        XmlUtil.setAttrValue(scNode, "ТипОтчета", form.ReportTypeBox.Text);
        XmlUtil.setAttrValue(scNode, "Квартал", book.getXmlDocHeader(doc, "Квартал"));
        // Cases 0 and 1 leave the start empty, so the period attributes are written only for cases
        // 2 to 5.
        if (!string.IsNullOrEmpty(startDateS)) {
          XmlUtil.setAttrValue(scNode, "Начало", startDateS);
          XmlUtil.setAttrValue(scNode, "Конец", endDateS);
        }
        // Report types 4 and 5 list counterparties from the book instead of invitations; only type
        // 4 restricts them to known counterparty abonents.
        if (form.ReportTypeBox.SelectedIndex == 4) {
          generateNegativeReport(ic, book, form, invs, true);
        } else if (form.ReportTypeBox.SelectedIndex == 5) {
          generateNegativeReport(ic, book, form, invs, false);
        } else {
          var comp = new InvComparer();
          comp.SortTypeIndex = form.sortBox.SelectedIndex;
          invs.Sort(comp);

          foreach (var pInv in invs) {
            var docInv = pInv.getDocumentXmlNode();

            var pInvNode = (XmlElement)XmlUtil.AppendNode(scNode, "Приглашение", null);
            XmlUtil.setAttrValue(pInvNode, "ИмяФайла", pInv.filename);
            XmlUtil.setAttrValue(pInvNode, "Дата", pInv.createDate.Value.ToString("dd.MM.yyyy", ci));
            XmlUtil.setAttrValue(pInvNode, "Статус", pInv.extState);
            XmlUtil.setAttrValue(pInvNode, "ИНН", pInv.getXmlDocHeader(docInv, innContragentHeader));
            XmlUtil.setAttrValue(pInvNode, "КПП", pInv.getXmlDocHeader(docInv, kppContragentHeader));
            XmlUtil.setAttrValue(pInvNode, "НаимОрг", pInv.getXmlDocHeader(docInv, nameContragentHeader));
            XmlUtil.setAttrValue(pInvNode, "КодыОпераций", pInv.getDBField("КодыОпераций"));
            XmlUtil.setAttrValue(pInvNode, "СделокВсего", pInv.getDBField("СделокВсего"));
            XmlUtil.setAttrValue(pInvNode, "НДСВсего", pInv.getDBField("НДСВсего"));
            XmlUtil.setAttrValue(pInvNode, "СуммаВсего", pInv.getDBField("СуммаВсего"));
            XmlUtil.setAttrValue(pInvNode, "КодыОпераций", pInv.getDBField("КодыОпераций"));
            XmlUtil.setAttrValue(pInvNode, "Квартал", pInv.getDBField("Квартал"));
            XmlUtil.setAttrValue(pInvNode, "Начало", pInv.getDBField("Начало"));
            XmlUtil.setAttrValue(pInvNode, "Конец", pInv.getDBField("Конец"));
          }
        }
        // Saves a copy in code page 1251, replacing any report.xml left by an earlier run.
        System.IO.File.WriteAllBytes(GenericArmEngine.TempPath + "/report.xml", 
          XmlUtil.getXmlByteArray(ic, Encoding.GetEncoding(1251), false, " "));
        return xml;
      }
    }

    /// <summary>
    /// Returns the active counterparty abonent with the given INN, preferring an exact KPP match
    /// and otherwise falling back to one whose КПП property is nine zeros. For example, with
    /// records ordered by ABN_ID as A(КПП 000000000) and B(КПП 111111111), asking for 111111111
    /// returns B, and asking for any other KPP returns A.
    /// </summary>
    private CourierAbonent findRecipient(string inn, string kpp) {
      List<CourierAbonent> recs;
      CourierAbonent found=null, found2 = null;
      // Loading all INN codes once lets unknown INNs be rejected without a per-key database query.
      if (knownINN == null) {
        var query = "SELECT ABN_CODE FROM ABONENTS WHERE ABN_TYPE='СверкаКонтрагент' AND ABN_DELETED=0 AND ABN_BLOCKED=0";
        knownINN = new HashSet<string>();
        var res = DBHelper.executeQuery(query);
        foreach (var r in res) {
          var pinn = r["ABN_CODE"] as string;
          if (string.IsNullOrEmpty(pinn) || knownINN.Contains(pinn)) continue;
          knownINN.Add(pinn);
        }
      }
      if (!knownINN.Contains(inn)) return null;
      recs = AGenericDBRecord.getAll<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE='СверкаКонтрагент' AND ABN_DELETED=0 AND ABN_BLOCKED=0", "ABN_ID ASC", inn);
      foreach (var rec in recs) {
        var recKpp = rec.getExtProperty("КПП");
        if (recKpp == kpp) { found = rec;break; }
        // The fallback is not final: a later nine-zeros record replaces an earlier one, and any
        // exact match stops the loop.
        if (recKpp == "000000000") found2 = rec;
      }
      if (found == null && found2 != null) found = found2;
      return found;
    }

    private void generateNegativeReport(XmlDocument xml, CourierDocument book, KnigaReportParamsForm form, List<CourierDocument> invitations, bool knownCAOnly) {
      // Clears the INN cache so each report sees the current abonent list.
      knownINN = null;
      using (var s = book.getStream()) {
        // Fills parser.contragentData from the book for the chosen from/to range.
        parser.parse(s, null, null, from, to);
      }
      var root = xml.DocumentElement;
      var keys = parser.contragentData.Keys.ToList();
      // Sorting the keys gives the report a stable counterparty order.
      keys.Sort();
      foreach (var key in keys) {
        if (contragents.Contains(key)) continue;
        CourierAbonent recipient = null;
        // A key without an underscore yields an empty KPP.
        var kpt = key.Split("_".ToArray());
        var cinn = kpt[0];
        var ckpp = kpt.Length > 1 ? kpt[1] : "";
        if (knownCAOnly) {
          recipient = findRecipient(cinn, ckpp);
          if (recipient == null) continue;
        }

        var reqNode = (XmlElement)XmlUtil.AppendNode(root, "Контрагент", null);
        XmlUtil.setAttrValue(reqNode, "ИНН", cinn);
        // Counterparty nodes go under the document root, not under the report node used for
        // invitations.
        XmlUtil.setAttrValueIfNull(reqNode, "КПП", ckpp);
        var dg = parser.contragentData[key];
        XmlUtil.setAttrValue(reqNode, "СделокВсего", dg.Count.ToString() ?? "");
        // Amounts always carry two decimals with a point, for example 1234.5 becomes "1234.50".
        XmlUtil.setAttrValue(reqNode, "НДСВсего", dg.NDS.ToString("0.00", ci));
        XmlUtil.setAttrValue(reqNode, "СуммаВсего", dg.Sum.ToString("0.00", ci));
        dg.OperationCodes.Sort();
        XmlUtil.setAttrValue(reqNode, "КодыОпераций", TextUtils.getCommaSeparatedList(dg.OperationCodes, false, ","));
        if (recipient != null) {
          XmlUtil.setAttrValue(reqNode, "НаимОрг", recipient.Name);
        }
      }
    }

    /// <summary>
    /// Returns the outgoing and incoming invitations for this book's file name, newest first,
    /// filtered by period and status. As a side effect it records each invitation's counterparty id
    /// in contragents.
    /// </summary>
    private List<CourierDocument> getInvitations(CourierDocument book, KnigaReportParamsForm form) {
      var docBook = book.getDocumentXmlNode();
      var periodCondition = "";
      // With period 0 there is no date filter. A period with no start matches only invitations
      // whose Начало is empty and whose Конец equals the end. Otherwise both Начало and Конец must
      // match exactly.
      if (form.periodComboBox.SelectedIndex > 0)
        if (!string.IsNullOrEmpty(endDateS)) {
          if (string.IsNullOrEmpty(startDateS))
            periodCondition = " AND ([Начало]='' OR [Начало] IS NULL) AND [Конец]=@param4";
          else
            periodCondition = " AND [Начало]=@param3 AND [Конец]=@param4";
        } else {
          periodCondition = " AND NOT ([Начало]='' OR [Начало] IS NULL)";
        }

      // Report types 1 to 3 filter by external state. Types 0, 4 and 5 take every state.
      switch (form.ReportTypeBox.SelectedIndex) {
        case 1: periodCondition += " AND DOC_EXT_STATE='EOD_OK' "; break;
        case 2: periodCondition += " AND DOC_EXT_STATE='EOD_UU' "; break;
        case 3: periodCondition += " AND NOT DOC_EXT_STATE IN ('EOD_OK', 'EOD_UU') "; break;
      }
      var query = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND DT_TYPE='Сверка' AND DT_CODE='Приглашение' AND DOC_STATE<>'DELETED' ";
      query = GenericArmFolders.resolveVariables(query);
      string aadFields = "ИмяКниги,Начало,Конец,КодыОпераций,Квартал,СделокВсего,СуммаВсего,НДСВсего," + innContragentHeader + ","
        + kppContragentHeader + "," + nameContragentHeader;
      query = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(query, aadFields.Split(','));
      query = "SELECT * FROM(" + query + ") TT WHERE [ИмяКниги]=@param2 " + periodCondition + " order by DOC_ID DESC";
      // Parameters bind in order: @param1 is the local organization id, @param2 the book file
      // name, @param3 the start string and @param4 the end string.
      var invitations = CourierDocument.select<CourierDocument>(query, CourierEngine.Instance.LocalOrganization.Id, book.filename, startDateS, endDateS);

      // Incoming invitations are counted only once processed, while outgoing ones count unless
      // deleted.
      query = "SELECT * FROM ${V_IN_DOCS} WHERE DOC_RECIPIENT_ABN_ID=@param1 AND DT_TYPE='Сверка' AND DT_CODE='Приглашение' AND DOC_STATE='PROCESSED' ";
      query = GenericArmFolders.resolveVariables(query);
      query = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(query, aadFields.Split(','));
      query = "SELECT * FROM(" + query + ") TT WHERE [ИмяКниги]=@param2 " + periodCondition + " order by DOC_ID DESC";
      var invitations2 = CourierDocument.select<CourierDocument>(query, CourierEngine.Instance.LocalOrganization.Id, book.filename, startDateS, endDateS);
      invitations.AddRange(invitations2);
      // Newest first, so the deduplication below keeps the latest invitation for each key.
      invitations = invitations.OrderByDescending(p => p.Id).ToList();
      var invs = new List<CourierDocument>();
      var uniq = new Dictionary<string, HashSet<string>>();
      foreach (var inv in invitations) {
        var cinn = inv.getDBField(innContragentHeader);
        var ckpp = inv.getDBField(kppContragentHeader);
        var cid = cinn;
        if (!string.IsNullOrEmpty(ckpp)) cid += "_" + ckpp;
        if (form.OnlyLastCheckbox.Checked) {
          var startDate = inv.getDBField("Начало");
          var endDate = inv.getDBField("Конец");
          var codes = inv.getDBField("КодыОпераций");
          // Invitations count as duplicates when their start, end, INN, KPP and operation codes
          // all match.
          var interval = startDate + "-" + endDate + "-" + cinn + "-" + ckpp + "-" + codes;
          if (!uniq.ContainsKey(interval)) {
            invs.Add(inv);
            uniq.Add(interval, new HashSet<string>());
          }
        } else {
          invs.Add(inv);
        }

        // Every invitation is recorded here, including duplicates that were skipped above.
        if (!contragents.Contains(cid)) contragents.Add(cid);
      }
      return invs;
    }

    /// <summary>
    /// Orders invitations by the column chosen in the sort box. An index outside 0 to 5 treats all
    /// items as equal, so they keep no defined order.
    /// </summary>
    private class InvComparer : IComparer<CourierDocument> {
      public int SortTypeIndex { get; set; }

      public int Compare(CourierDocument x, CourierDocument y) {
        var res = 0;
        switch (SortTypeIndex) {
          case 0:
            res = x.getDBField("ABN_CODE").CompareTo(y.getDBField("ABN_CODE"));
            break;
          case 1:
            res = x.getDBField("ABN_NAME").CompareTo(y.getDBField("ABN_NAME"));
            break;
          case 2:
            res = x.createDate.Value.CompareTo(y.createDate.Value);
            break;
          case 3:
            res = parseDecimal(x.getDBField("СделокВсего")).CompareTo(parseDecimal(y.getDBField("СделокВсего")));
            break;
          case 4:
            res = parseDecimal(x.getDBField("СуммаВсего")).CompareTo(parseDecimal(y.getDBField("СуммаВсего")));
            break;
          case 5:
            res = parseDecimal(x.getDBField("НДСВсего")).CompareTo(parseDecimal(y.getDBField("НДСВсего")));
            break;
        }
        return res;
      }

      private CultureInfo ci = CultureInfo.GetCultureInfo("en-US");
      /// <summary>
      /// Empty text sorts as 0 and text that does not parse sorts as -1, below every empty value.
      /// Parsing uses en-US, so "12.50" reads as 12.5.
      /// </summary>
      private decimal parseDecimal(string s) {
        try {
          if (string.IsNullOrEmpty(s)) return decimal.Zero;
          return decimal.Parse(s, ci);
        } catch {
          return decimal.MinusOne;
        }
      }
    }

  }
}
