/*
 * Edit and view plugin for "СведенияПФР" documents that renders PFR XML as readable forms through
 * XSLT. view picks a stylesheet from the forms folder by document code, or hands a package with a
 * single non-note attachment to viewAttachment. viewAttachment parses the file with PFRFileParser
 * and gets a template from getPfrDocXsltTemplateName, which tries progressively less specific keys
 * in a static map loaded once from ref/PfrDocXsltTemplates.txt. Templates starting with "pfredo"
 * open in an embedded browser; the rest go through showWithSaxon, optionally with signature
 * stamps. getPreviewDocXMLContent fills the preview's Инфо element with dates, a readable type and
 * processing states.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Courier.NET.DB;
using MelveLin.GUI;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.engine;
using System.Xml;
using MelveLin.network;
using MelveLin.transport;
using MelveLin.pfr;
using WindowsFormsAero.TaskDialog;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.standard_plugins;

namespace Courier.NET.standard_plugins.pfr.sved
{
  [CourierDocPlugin]
  public class PfrSvedEditPlugin : DefaultEditDocPlugin
  {
    /// <summary>
    /// Set on this instance's first init call so later calls return at once. docTypes is static, so
    /// only the first instance fills it and later ones just hit duplicate keys.
    /// </summary>
    protected bool initialized = false;
    /// <summary>
    /// Maps codes to readable package names for the static verboseType; shared by all instances and
    /// empty until some instance has run init.
    /// </summary>
    protected static Dictionary<string, string> docTypes = new Dictionary<string, string>();

    ///это словарь с именам XSLT - файлов для шаблонов пересланных в пфр файлов, каждый разработчик добавляет туда пачки свои шаблоны
    protected static Dictionary<string, string> pfrDocXsltTemplates = null;


    public override void view()
    {
      string xslName = null;
      bool addSigData = false;
      byte[] bb = null;

      // Attachments of type сведенияПриложение are left out when deciding whether the package is a
      // single document.
      List<CourierAttachment> l = document.getAttachments().FindAll(p => p.attDocType != "сведенияПриложение");
      if (l.Count == 1)
        viewAttachment(l[0], ""); // по идее, у пакета вложений может быть только 1 схлопнутый документ, да и то если он не прошел д-ФЛК
      else
      {

        // Each branch fixes a stylesheet name; a code not listed leaves xslName null, so the
        // document falls through to base.view below.
        if (document.Code == "сведения" || document.Code == "1" || document.Code == "2")
        {
          xslName = "opisSved.xsl";
          addSigData = true;
        }
        else if (document.Code == "протокол")
          xslName = "protocol.xsl";
        else if (document.Code == "протоколКвитанция")
        {
          xslName = "protocolAnswer.xsl";
          // A receipt is rendered with protocolAnswer.xsl applied to the file of the document
          // named by relatedDocId; if that document cannot be loaded, nothing is shown.
          var origDoc = new CourierDocument();
          if (!origDoc.getById(document.relatedDocId.Value))
            return;
          bb = origDoc.getFile();
        }
        else if (document.Code == "подтверждениеПолучения")
          xslName = "AnswerDoc.xsl";
        else if (document.Code == "транспортнаяКвитанция")
          xslName = "sos_transportreceipt.xsl";

        // bb is still null here for every code except протоколКвитанция, so the document's own
        // file is used.
        if (bb == null)
          bb = document.getFile();

        // Only the description codes set addSigData, which adds the sender's registration number
        // to the XML before the transform.
        if (addSigData)
          bb = amendXmlContent(bb);

        if (!string.IsNullOrEmpty(xslName))
        {
          // Stylesheets are read from the forms folder under the executable's startup path, and
          // namespaces are stripped from the XML before it is rendered.
          var xsl = File.ReadAllBytes(Application.StartupPath + "/forms/" + xslName);
          bb = XmlUtil.removeXmlNamespace(bb);
          GenericArmGUI.getInstance().showWithSaxon(document, bb, xsl, false);
        }
        else
          base.view();
      }
    }

    /// <summary>
    /// Decides by file name whether signature info may be added to a print form. Names not ending
    /// in .XML are rejected first. Both the name and the comma-separated prefixes from
    /// PFRParams/AddSignInfoToPrintFormPrefixes are upper-cased, and the prefixes are not trimmed.
    /// For example, setting "adv,szv" with file "pfr_szv_01.xml" gives "PFR_SZV_01.XML", which
    /// contains "_SZV_", so the result is true.
    /// </summary>
    public override bool isAddingSignaturesInfoToXmlAvailable(string attName)
    {
      string fileName = attName.ToUpper();
      if (!fileName.EndsWith(".XML"))
        return false;

      var prefixes = CourierEngine.Instance.getSetting("PFRParams", "AddSignInfoToPrintFormPrefixes").ToUpper();
      string[] sa = prefixes.Split(new char[] { ',' });
      foreach (string s in sa)
        if (fileName.Contains("_" + s + "_"))
          return true;

      return false;
    }


    /// <summary>
    /// Finds a stylesheet name for a parsed PFR file by trying keys from most to least specific,
    /// stopping at the first non-empty value. Empty parser fields are dropped from a key along with
    /// their underscore. With docType T, root R, form F, year Y and version V, the keys tried are
    /// T_R_F_Y_V, T_R_F_V, T_R_F, then F_Y and F. The first three need a docType and the last two a
    /// form. Returns null when nothing matches.
    /// </summary>
    public string getPfrDocXsltTemplateName(PFRFileParser parser)
    {
      RennefenLogger.info("ищем шаблон по pfrDocXsltTemplates");
      string xslName = null;
      // The map is static, so the file is read on the first call from any instance and reused
      // afterwards.
      if (pfrDocXsltTemplates == null)//инициализация по требованию
      {
        pfrDocXsltTemplates = SimplePropertiesReader.readProperties(Application.StartupPath + "/ref/PfrDocXsltTemplates.txt");
      }


      if (!String.IsNullOrEmpty(parser.docType))
      {
        string searchKey = parser.docType;

        // 1. пробуем искать по наибольшей специализации ключа - тип_рутовыйЭлемент_форма_годы_формат
        if (!String.IsNullOrEmpty(parser.docRootNode))
          searchKey += "_" + parser.docRootNode;
        if (!String.IsNullOrEmpty(parser.docForm))
          searchKey += "_" + parser.docForm;
        if (!String.IsNullOrEmpty(parser.reportingYear))
          searchKey += "_" + parser.reportingYear;

        if (!String.IsNullOrEmpty(parser.formatVersion))
          searchKey += "_" + parser.formatVersion;
        try
        {
          RennefenLogger.info("1. ищем в справочнике по ключу " + searchKey);
          // A missing key makes the indexer throw KeyNotFoundException; the catch only logs it,
          // leaving xslName null for the next step.
          xslName = pfrDocXsltTemplates[searchKey];
        }
        catch
        {
          RennefenLogger.info("не найдено");
        }

        // 2. убираем годы
        if (String.IsNullOrEmpty(xslName))
        {
          searchKey = parser.docType;
          if (!String.IsNullOrEmpty(parser.docRootNode))
            searchKey += "_" + parser.docRootNode;
          if (!String.IsNullOrEmpty(parser.docForm))
            searchKey += "_" + parser.docForm;
          if (!String.IsNullOrEmpty(parser.formatVersion))
            searchKey += "_" + parser.formatVersion;
          try
          {
            RennefenLogger.info("2. ищем в справочнике по ключу " + searchKey);
            xslName = pfrDocXsltTemplates[searchKey];
          }
          catch
          {
            RennefenLogger.info("не найдено");
          }
        }

        // 3. убираем формат
        if (String.IsNullOrEmpty(xslName))
        {
          searchKey = parser.docType;
          if (!String.IsNullOrEmpty(parser.docRootNode))
            searchKey += "_" + parser.docRootNode;
          if (!String.IsNullOrEmpty(parser.docForm))
            searchKey += "_" + parser.docForm;
          try
          {
            RennefenLogger.info("3. ищем в справочнике по ключу " + searchKey);
            xslName = pfrDocXsltTemplates[searchKey];
          }
          catch
          {
            RennefenLogger.info("не найдено");
          }
        }
      }

      // 4. если еще не нашли, ищем по form
      if (String.IsNullOrEmpty(xslName) && !String.IsNullOrEmpty(parser.docForm))
      {
        var searchKey = parser.docForm;
        if (!String.IsNullOrEmpty(parser.reportingYear))
          searchKey += "_" + parser.reportingYear;

        try
        {
          RennefenLogger.info("4. ищем в справочнике по ключу " + searchKey);
          xslName = pfrDocXsltTemplates[searchKey];
        }
        catch
        {
          RennefenLogger.info("не найдено");
        }

        // 5. убираем годы
        if (String.IsNullOrEmpty(xslName))
        {
          searchKey = parser.docForm;
          try
          {
            RennefenLogger.info("5. ищем в справочнике по ключу " + searchKey);
            xslName = pfrDocXsltTemplates[searchKey];
          }
          catch
          {
            RennefenLogger.info("не найдено");
          }
        }
      }

      // NULL is logged in place of a missing name; callers treat a null or empty result as no
      // template.
      RennefenLogger.info("найденный шаблон: " + (xslName == null ? "NULL" : xslName));
      return xslName;
    }

    /// <summary>
    /// Adds display attributes to the first Инфо element of the base preview XML. Protocols and
    /// receipt confirmations show their creation date as ДатаПолучения and take ДатаОтправки from
    /// the датаВремяПолучения element. Other documents show their creation and transfer dates. Any
    /// exception, such as a missing element or an unparsable date, returns the XML with whatever
    /// attributes were set so far.
    /// </summary>
    protected override XmlDocument getPreviewDocXMLContent()
    {
      var res = base.getPreviewDocXMLContent();
      try
      {
        //Даты
        if (document.Code == "протокол" || document.Code == "подтверждениеПолучения")//протокол
        {
          if (document.createDate != null)
            XmlUtil.setAttrValue(res.GetElementsByTagName("Инфо")[0], "ДатаПолучения", ((DateTime)document.createDate).ToString("dd.MM.yyyy HH:mm:ss"));

          string transferDate = res.GetElementsByTagName("датаВремяПолучения")[0].InnerText;
          transferDate = DateTime.Parse(transferDate).ToString("dd.MM.yyyy HH:mm:ss");
          XmlUtil.setAttrValue(res.GetElementsByTagName("Инфо")[0], "ДатаОтправки", transferDate);

        }
        else
        {
          if (document.createDate != null)
            XmlUtil.setAttrValue(res.GetElementsByTagName("Инфо")[0], "ДатаСоздания", ((DateTime)document.createDate).ToString("dd.MM.yyyy HH:mm:ss"));

          if (document.transferDate != null)
            XmlUtil.setAttrValue(res.GetElementsByTagName("Инфо")[0], "ДатаОтправки", ((DateTime)document.transferDate).ToString("dd.MM.yyyy HH:mm:ss"));
        }

        //Тип документа
        string docCode = document.version;
        // The readable type is looked up by version, or by Code when version is empty; unknown
        // values pass through verboseType unchanged.
        if (string.IsNullOrEmpty(docCode))
          docCode = document.Code;
        XmlUtil.setAttrValue(res.GetElementsByTagName("Инфо")[0], "ТипДок", PfrSvedEditPlugin.verboseType(docCode));

        //Статус обработки
        string st = document.state;
        var estateVal = document.extState;
        XmlUtil.setAttrValue(res.GetElementsByTagName("Инфо")[0], "СтатусОбработки", VerbosePfrDocStatePlugin.verboseState(document));
        // ДопСтатусОбработки is written only when the document has an extended state.
        if (!String.IsNullOrEmpty(estateVal))
          XmlUtil.setAttrValue(res.GetElementsByTagName("Инфо")[0], "ДопСтатусОбработки", VerbosePfrExtDocStatePlugin.verboseExtState(document));

        return res;
      }
      catch
      {
        return res;
      }
    }

    //дополнительные действия перед просмотром, теги. используем для пачки и для основного документа
    protected virtual byte[] amendXmlContent(byte[] bb)
    {
      var doc = new XmlDocument();
      doc.Load(new MemoryStream(bb));
      // Appends регистрационныйНомерОрганизации with the sender's code as the last child of the
      // root element, then re-serialises the document in code page 1251.
      XmlUtil.AppendNode(doc.DocumentElement, "регистрационныйНомерОрганизации", document.sender.code);
      bb = XmlUtil.saveIn1251(doc);
      return bb;
    }


    //XslName - Побирается для вложения документа по набору инициализированных атрибутов объекта вложения
    protected string getXslName(CourierAttachment attachment, byte[] bb)
    {
      // Parses the attachment's own name and content; the overload below does the same lookup with
      // the document's file name and logs its version instead.
      PFRFileParser parser = new PFRFileParser(attachment.FileName, bb);
      string xslName = getPfrDocXsltTemplateName(parser);
      RennefenLogger.info("Открываем на просмотр вложение " + attachment.FileName + " " + attachment.attDocType + ". Данные парсера: типДок="+parser.docType+" форма="+parser.docForm+" корневой элемент="+parser.docRootNode+" год="+parser.reportingYear+" версия формата="+parser.formatVersion+". Шаблон: "+xslName);
      return xslName;
    }
    //Побирается по набору атрибутов текущего объекта
    protected string getXslName(byte[] bb)
    {
      PFRFileParser parser = new PFRFileParser(document.filename, bb);
      string xslName = getPfrDocXsltTemplateName(parser);
      RennefenLogger.info("Открываем на просмотр вложение " + document.filename + " " + document.version + ". Данные парсера: типДок=" + parser.docType + " форма=" + parser.docForm + " корневой элемент=" + parser.docRootNode + " год=" + parser.reportingYear + " версия формата=" + parser.formatVersion + ". Шаблон: " + xslName);
      return xslName;
    }

    //вызывается при DblClick на вложении (отдельном файле) в окне просмотра сведения
    public override void viewAttachment(CourierAttachment attachment, String parameter)
    {
      // The progress form is shown before any work and hidden in finally, so it closes on success,
      // on the base-viewer paths and on a rethrown exception.
      GenericArmGUI.showProgressForm("XSLT-преобразование...", -1);
      try
      {
        string lcName = attachment.FileName.ToLower();
        // Only files named pfr*.xml or пфр*.xml, in any letter case, go through template lookup;
        // everything else uses the base viewer.
        if ((lcName.StartsWith("pfr") || lcName.StartsWith("пфр")) && lcName.EndsWith(".xml"))//некоторые пакеты arm - чего только не было
        {
          var bb = attachment.getFile();

          string sigDataHtml = "";
          // The confirmation is asked only when the document already has signatures, because &&
          // stops at a zero count.
          if (document.getSignatures(false, false).Count > 0 &&  //если есть подспись по описанию пачки
              CourierGUI.Instance.showConfirmDlgYesNo("Добавить штампы с ЭП под документом?"))
          {
            // The receipt is a PROCESSED document linked by DOC_ORIG_REL_DOC_ID to the same
            // original document, with a file name starting with подтверждениеПолучения. It is
            // passed with the document to build stamp HTML from SignDataTemplate.htm.
            var receipt = CourierDocument.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_FILENAME LIKE @param2 AND DOC_STATE='PROCESSED'", document.relatedOriginalDocId, "подтверждениеПолучения%");
            sigDataHtml = CourierPluginNalogPFR.Utils.SignatureDataHtmlGenerator.generateHtmlForSignatureData(document, "SignDataTemplate.htm", receipt);
          }
          RennefenLogger.infoDevMode(sigDataHtml);

          string xslName = getXslName(attachment, bb);

          if (string.IsNullOrEmpty(xslName))
          {
            base.viewAttachment(attachment, parameter);
          }
          else
            if (xslName.StartsWith("pfredo"))//просмотр того что не умеет saxon - редокс
            {
              // Template names starting with pfredo go to the embedded browser instead of
              // showWithSaxon.
              showXsltWithBrowser(bb, xslName);
            }
            else//просмотр saxon
            {
              // The stylesheet is read from forms by its template name, and whether that name ends
              // in .saxon is passed as a flag. The stamp HTML is passed last and stays empty when
              // stamps were declined.
              var xsl = File.ReadAllBytes(Application.StartupPath + "/forms/" + xslName);
              bb = PFRFileParser.removePFRNamespace(bb);
              GenericArmGUI.getInstance().showWithSaxon(attachment.FileName, bb, xsl, xslName.ToLower().EndsWith(".saxon"),
                true, false, "", sigDataHtml);
            }
        }
        else
          base.viewAttachment(attachment, parameter);
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        GenericArmGUI.hideProgressForm();
      }
    }

    /// <summary>
    /// On repeated calls for the same instance the method returns before touching docTypes or
    /// setting docType again.
    /// </summary>
    protected override void init()
    {
      if (initialized)//костыль - для быстродействия при многочисленных открытиях сведений - иначе время открытия увеличивается с каждым открытием
        return;
      initialized = true;
      try
      {
        // A second instance repeats these Add calls on the static map. The first duplicate throws
        // ArgumentException, the empty catch swallows it, and the entries from the first run stay
        // in place.
        docTypes.Add("ИСЗЛ1997", "пачкаАДВ");
        docTypes.Add("ИСЗЛ2001", "пачкаАДВ");
        docTypes.Add("ИСЗЛ2002", "пачкаАДВ");
        docTypes.Add("ДСВ-1", "пачкаДСВ");
        docTypes.Add("ДСВ-3", "реестрДСВ");
        docTypes.Add("РСВ", "пачкаРСВ");
        docTypes.Add("ИСЗЛ2010", "пачкаСВВ");
        docTypes.Add("ИСЗЛПенсия", "пачкаСВВ");
      }
      catch
      { }

      docType = "СведенияПФР";
    }

    /// <summary>
    /// Shows a document through the embedded browser. The XML is loaded without resolving external
    /// resources and given an xml-stylesheet instruction. It is then written as UTF-8 into
    /// forms/pfredo under the document's file name, shown in a modal dialog and deleted once the
    /// dialog closes.
    /// </summary>
    protected virtual void showXsltWithBrowser(byte[] bb, string xslName)
    {
      var doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(new MemoryStream(bb));

      // The href is relative to forms/pfredo, so "../" plus the name points into forms; for
      // example, xslName pfredo_x.xsl resolves to forms/pfredo_x.xsl.
      var o = doc.CreateProcessingInstruction("xml-stylesheet", "type='text/xsl' href='../" + xslName + "'");
      doc.InsertBefore(o, doc.DocumentElement);
      bb = XmlUtil.getXmlByteArray(doc, Encoding.UTF8, false, " ");

      string path = Application.StartupPath + "/forms/pfredo/" + document.filename;
      File.WriteAllBytes(path, bb);

      using (var f = new ViewDocForm())
      {
        f.IsFormToBeClosedIfViewInBrowser = false;
        f.Text = "Просмотр документа " + document.description;
        // The progress form is hidden before the modal dialog opens; viewAttachment's finally
        // hides it again afterwards.
        GenericArmGUI.hideProgressForm();
        GenericArmGUI.navigate(f.WebBrowser, "file://" + path);

        f.ShowDialog();
      }

      File.Delete(path);
    }

    /// <summary>
    /// Returns the readable name for a code from docTypes, for example "ДСВ-1" gives "пачкаДСВ", or
    /// the input itself when the code is unknown. A null input makes TryGetValue throw, and the
    /// catch then returns null.
    /// </summary>
    public static string verboseType(string val)
    {
      try
      {
        string res = "";
        if (!docTypes.TryGetValue(val, out res))
          res = val;
        return res;
      }
      catch
      {
        return val;
      }
    }
  }
}
