using System;
using System.Collections.Generic;
using Courier.NET.engine;
using MelveLin.engine;
using Courier.NET.DB;
using System.Xml;
using System.Windows.Forms;
using MelveLin.pfr;
using System.IO;
using MelveLin.transport;
using MelveLin.GUI;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.edo;

namespace Courier.NET.standard_plugins.pfr
{
    /// <summary>
    /// Плагин обработки сведений в ПФР
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrSvedEditPlugin:DefaultEditDocPlugin
    {

        public override void view()
        {
            string xslName = null;
            bool amendXmlDoc = false;
            byte[] contentToView = null;
            // Attachments of kind "сведенияПриложение" are left out, so a document with one main
            // file and any number of such attachments still counts as having exactly one
            // attachment.
            List<CourierAttachment> attachList = document.getAttachments().FindAll(delegate(CourierAttachment p) { return p.attDocType != "сведенияПриложение"; });
            if (attachList.Count == 1)
                this.viewAttachment(attachList[0], "");            
            else
            {
                // Codes "сведения", "1" and "2" share the description template, and only they get
                // the organisation registration number added by amendXmlContent.
                if (document.Code == "сведения" || document.Code == "1" || document.Code == "2")
                {
                    xslName = "opisSved.xsl";
                    amendXmlDoc = true;
                }
                else if (document.Code == "протокол")
                    xslName = "protocol.xsl";
                else if (document.Code == "протоколКвитанция")
                {
                    // For "протоколКвитанция" the content shown is the related document's file,
                    // not this document's own file. relatedDocId must hold a value, and if that
                    // document cannot be loaded, view returns without showing anything.
                    xslName = "protocolAnswer.xsl";
                    CourierDocument mainFile = new CourierDocument();
                    if (!mainFile.getById(document.relatedDocId.Value))
                        return;
                    contentToView = mainFile.getFile();
                }
                else if (document.Code == "подтверждениеПолучения")
                    xslName = "AnswerDoc.xsl";
                else if (document.Code == "транспортнаяКвитанция")
                    xslName = "sos_transportreceipt.xsl";

                // For every code except "протоколКвитанция", the document's own file is shown.
                if (contentToView == null)
                    contentToView = document.getFile();

                if (amendXmlDoc)
                    contentToView = amendXmlContent(contentToView);


                // A code with no template here, such as an unlisted one, goes to base.view().
                if (!string.IsNullOrEmpty(xslName))
                {                
                    // Templates are read from the forms folder under the startup path. A missing
                    // file makes ReadAllBytes throw out of view().
                    byte[] xslBytes = File.ReadAllBytes(Application.StartupPath + "/forms/" + xslName);

                    contentToView = MelveLin.util.XmlUtil.removeXmlNamespace(contentToView);

                    GenericArmGUI.getInstance().showWithSaxon(document, contentToView, xslBytes, false);                
                }
                else
                    base.view();
            }
        }


        /// <summary>
        /// Возвращает имя XSLT-шаблона для преобразования файла, или NULL, если шаблон подходящий не найден
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public string getPfrDocXsltTemplateName(PFRFileParser parser)
        {
            // Tries four keys in turn and stops at the first non-empty value. With docType T, root
            // R, form F, year 2014 and version V, the keys are "T_R_F_2014_V", "T_R_F", "F_2014"
            // and "F". Empty parts are left out together with their underscore. The first two keys
            // need docType, and the last two need docForm.
            RennefenLogger.info("ищем шаблон по pfrDocXsltTemplates");
            string result = null;

            // The map is static and loaded only once per process, so edits to
            // PfrDocXsltTemplates.txt take effect only after a restart.
            if (pfrDocXsltTemplates == null)
            {
                pfrDocXsltTemplates = MelveLin.util.SimplePropertiesReader.readProperties(Application.StartupPath + "/ref/PfrDocXsltTemplates.txt");
            }

            if (!string.IsNullOrEmpty(parser.docType))
            {
                string key = parser.docType;
                if (!string.IsNullOrEmpty(parser.docRootNode)) key += "_" + parser.docRootNode;
                if (!string.IsNullOrEmpty(parser.docForm)) key += "_" + parser.docForm;
                if (!string.IsNullOrEmpty(parser.reportingYear)) key += "_" + parser.reportingYear;
                if (!string.IsNullOrEmpty(parser.formatVersion)) key += "_" + parser.formatVersion;
                // If the lookup throws, as a dictionary indexer does for a missing key, the
                // exception is logged and result stays null, so the next key is tried.
                try
                {
                    RennefenLogger.info("1. ищем в справочнике по ключу " + key);
                    result = pfrDocXsltTemplates[key];
                }
                catch {
                    RennefenLogger.info("не найдено");
                }

                // An empty template value counts as not found, just like a missing key.
                if (string.IsNullOrEmpty(result))
                {
                    key = parser.docType;
                    if (!string.IsNullOrEmpty(parser.docRootNode)) key += "_" + parser.docRootNode;
                    if (!string.IsNullOrEmpty(parser.docForm)) key += "_" + parser.docForm;
                    try
                    {
                        RennefenLogger.info("2. ищем в справочнике по ключу " + key);
                        result = pfrDocXsltTemplates[key];
                    }
                    catch
                    {
                        RennefenLogger.info("не найдено");
                    }
                }
            }

            // Also runs when docType is empty, so a file that only has a form can still find a
            // template.
            if (string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(parser.docForm))
            {
                string key = parser.docForm;
                if (!string.IsNullOrEmpty(parser.reportingYear)) key += "_" + parser.reportingYear;
                try
                {
                    RennefenLogger.info("3. ищем в справочнике по ключу " + key);
                    result = pfrDocXsltTemplates[key];
                }
                catch
                {
                    RennefenLogger.info("не найдено");
                }

                if (string.IsNullOrEmpty(result))
                {
                    key = parser.docForm;
                    try
                    {
                        RennefenLogger.info("4. ищем в справочнике по ключу " + key);
                        result = pfrDocXsltTemplates[key];
                    }
                    catch
                    {
                        RennefenLogger.info("не найдено");
                    }
                }
            }
            
            // Returns null when none of the four keys gives a value. Callers then fall back to the
            // base viewer or show a warning.
            RennefenLogger.info("найденный шаблон: " + (result==null?"NULL":result));
            return result;
        }

        
        /// <summary>
        /// Дополнить XML-представление документа данными, необходимыми для включения в xsl-шаблон
        /// </summary>
        /// <returns></returns>
        protected override XmlDocument getPreviewDocXMLContent()
        {
            XmlDocument rez=base.getPreviewDocXMLContent();

            try
            {
                // Receipts and protocols get ДатаПолучения from createDate, and their ДатаОтправки
                // comes from the first датаВремяПолучения element. For example,
                // "2014-03-05T10:20:30" becomes "05.03.2014 10:20:30".
                if (document.Code == "протокол" || document.Code == "подтверждениеПолучения")
                {
                    if (document.createDate != null)
                        XmlUtil.setAttrValue(rez.GetElementsByTagName("Инфо")[0], "ДатаПолучения", document.createDate.Value.ToString("dd.MM.yyyy HH:mm:ss"));

                    string s = rez.GetElementsByTagName("датаВремяПолучения")[0].InnerText;
                    s = DateTime.Parse(s).ToString("dd.MM.yyyy HH:mm:ss");
                    XmlUtil.setAttrValue(rez.GetElementsByTagName("Инфо")[0], "ДатаОтправки", s);
                }
                else
                {
                    // Every other code stores the creation date and the transfer date. Each one is
                    // written only when it has a value.
                    if (document.createDate != null)
                        XmlUtil.setAttrValue(rez.GetElementsByTagName("Инфо")[0], "ДатаСоздания", document.createDate.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                    if (document.transferDate != null)
                        XmlUtil.setAttrValue(rez.GetElementsByTagName("Инфо")[0], "ДатаОтправки", document.transferDate.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                }


                // An empty version falls back to the document code before it is turned into
                // readable text.
                string vers = document.version;
                if (string.IsNullOrEmpty(vers)) 
                    vers = document.Code;

                XmlUtil.setAttrValue(rez.GetElementsByTagName("Инфо")[0], "ТипДок", verboseType(vers));
                XmlUtil.setAttrValue(rez.GetElementsByTagName("Инфо")[0], "СтатусОбработки", VerbosePfrDocStatePlugin.verboseState(document));

                string extState = document.extState;
                if (!string.IsNullOrEmpty(extState))
                    XmlUtil.setAttrValue(rez.GetElementsByTagName("Инфо")[0], "ДопСтатусОбработки", VerbosePfrExtDocStatePlugin.verboseExtState(document));

                return rez;
            }
            catch
            {
                return rez;
            }

        }


        /// <summary>
        /// В XML-представление прав. документа добавить тег с регистрационным номером организации
        /// </summary>
        protected virtual byte[] amendXmlContent(byte[] bb)
        {
            // Appends a регистрационныйНомерОрганизации element with the sender code as the last
            // child of the root. The result is saved in windows-1251 through saveIn1251.
            XmlDocument doc = new XmlDocument();
            doc.Load(new MemoryStream(bb));

            XmlUtil.AppendNode(doc.DocumentElement, "регистрационныйНомерОрганизации", document.sender.code);

            bb=XmlUtil.saveIn1251(doc);

            return bb;
        }


        /// <summary>
        /// Parses the attachment with its own file name and logs the parser fields next to the
        /// chosen template.
        /// </summary>
        protected string getXslName(CourierAttachment attachment, byte[] bb)
        {
            PFRFileParser parser = new PFRFileParser(attachment.FileName, bb);
            string xslName = getPfrDocXsltTemplateName(parser);
            RennefenLogger.info(
                "Открываем на просмотр вложение " + attachment.FileName + " " + attachment.attDocType +
                ". Данные парсера: типДок=" + parser.docType + " форма=" + parser.docForm +
                " корневой элемент=" + parser.docRootNode + " год=" + parser.reportingYear +
                " версия формата=" + parser.formatVersion +
                ". Шаблон: " + xslName);
            return xslName;
        }

        /// <summary>
        /// Same as the attachment overload, but it uses the document's own file name and logs its
        /// version in place of the attachment kind.
        /// </summary>
        protected string getXslName(byte[] bb)
        {
            PFRFileParser parser = new PFRFileParser(document.filename, bb);
            string xslName = getPfrDocXsltTemplateName(parser);
            RennefenLogger.info(
                "Открываем на просмотр вложение " + document.filename + " " + document.version +
                ". Данные парсера: типДок=" + parser.docType + " форма=" + parser.docForm +
                " корневой элемент=" + parser.docRootNode + " год=" + parser.reportingYear +
                " версия формата=" + parser.formatVersion +
                ". Шаблон: " + xslName);
            return xslName;
        }

        public override void viewAttachment(CourierAttachment attachment, string parameter)
        {
            // The progress form is shown before any work starts. The finally block hides it
            // whether the view succeeds or throws.
            GenericArmGUI.showProgressForm("XSLT-преобразование...", -1);
            try
            {
                string fName = attachment.FileName.ToLower();

                // The name is lower-cased first, so "PFR_x.XML" also matches. Other files go
                // straight to the base viewer.
                if ((fName.StartsWith("pfr") || fName.StartsWith("пфр")) && fName.EndsWith(".xml"))
                {
                    byte[] attContent = attachment.getFile();

                    String xslName = getXslName(attachment, attContent);
                    // A PFR file with no template entry is still shown, through the base viewer.
                    if (string.IsNullOrEmpty(xslName))
                    {
                        base.viewAttachment(attachment, parameter);
                    }
                    else
                    {
                        byte[] xsl = File.ReadAllBytes(Application.StartupPath + "/forms/" + xslName);
                        attContent = PFRFileParser.removePFRNamespace(attContent);
                        GenericArmGUI.getInstance().showWithSaxon(document, attContent, xsl, false);
                    }
                }
                else
                    base.viewAttachment(attachment, parameter);            
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, and the only cleanup is the finally block.
                throw;
            }
            finally
            {
                GenericArmGUI.hideProgressForm();
            }
        }


        protected bool initialized = false;
        protected override void init()
        {
            // The guard is per instance, so each plugin object runs this setup at most once.
            if (initialized) 
                return;
            initialized = true;

            // docTypes is static while initialized is per instance, so any later instance repeats
            // these Add calls. Dictionary.Add throws on an existing key, the empty catch swallows
            // that, and the map filled first stays in place.
            try
            {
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
            {
            }

            // Set outside the try block, so docType is assigned even when the Add calls throw.
            docType = "СведенияПФР";
        }

        protected static Dictionary<string, string> docTypes = new Dictionary<string, string>();

        protected static Dictionary<string, string> pfrDocXsltTemplates = null;

        /// <summary>
        /// Maps a code to its readable type: "ДСВ-3" gives "реестрДСВ", and an unknown "X" is
        /// returned as "X". A null value makes TryGetValue throw, and the catch then returns null.
        /// </summary>
        public static string verboseType(string val)
        {
            try 
            {
                string rez = "";
                if (!docTypes.TryGetValue(val, out rez))
                    rez = val;
                return rez;
            }
            catch 
            {
                return val;
            }                        
        }
        
    }
}
