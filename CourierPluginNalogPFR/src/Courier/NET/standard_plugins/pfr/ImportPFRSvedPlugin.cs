/*
 * Imports a batch of fund XML files as one "сведения" document whose main content is a generated
 * inventory listing each file. parseInputFiles parses every file with PFRFileParser, records
 * attachment types, type counts and preview rows, and checks completeness. generateDescriptor then
 * builds the inventory, giving each file a new GUID in attGUIDs for the base class to attach with.
 * After the base import succeeds, import reloads the stored content XML and appends one element
 * per preview row, linked to the stored attachment ids in ATT_ID order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.GUI;
using MelveLin.pfr;

namespace Courier.NET.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class ImportPFRSvedPlugin : ImportPFRDocPlugin
    {
        /// <summary>
        /// Like attTypes, except that пачкаАДВ files created after 2009 are recorded as пачкаАДВ10;
        /// feeds the type counts and firstAttType1.
        /// </summary>
        protected Dictionary<string, string> attTypes1 = new Dictionary<string, string>();
        protected List<PFRFileParser> parsedPFRFiles = new List<PFRFileParser> ();
        /// <summary>
        /// One row per parsed file for the document view; attId is filled only after attachments
        /// are stored.
        /// </summary>
        public class PfrFilePreviewInfo
        {
            public string type;
            public string docform;
            public string desc;
            public string otchPeriod;
            public string corrNumber;            
            public XmlNode node;
            public string filename;
            public string attId;
        }

        /// <summary>
        /// Count of files per attTypes1 type, passed to checkAttTypes when the completeness box is
        /// ticked.
        /// </summary>
        private Dictionary<string, int> types = new Dictionary<string, int>();
        private string firstAttType1 = "";
        private List<PfrFilePreviewInfo> previewInfoList = new List<PfrFilePreviewInfo>();

        protected override void init()
        {
            docType = "СведенияПФР";
            code = "сведения";
            AvailableRecipientType = "ПФР";
        }

        public override string getFileDialogFilter()
        {
            // Matches names like PFR-*-<local code>-*.xml.
            return "Файлы СФР|PFR-*-" + getPFRCode() + "-*.xml;";
        }

        /// <summary>
        /// Parses each input file into attachment types, counts and preview rows, creates a
        /// placeholder document if none exists, and validates the batch's completeness.
        /// </summary>
        protected override void parseInputFiles(string[] attnames) {
            previewInfoList.Clear();
            string firstType = null;
            string period = "";
            // Subclasses may reorder the batch; this order sets preview row order and which file
            // counts as first.
            rearrangeDocsInBatch(ref attnames);
            List<CourierAttachment> atts = new List<CourierAttachment>();
            description = "";

            foreach (string filepath in attnames)
            {
                PFRFileParser f = new PFRFileParser(filepath);
                // Description and period come from the first file that supplies a non-empty value.
                if (string.IsNullOrEmpty(description)) description = f.Description;
                if (string.IsNullOrEmpty(period)) period = f.ReadableReportPeriod;
                parsedPFRFiles.Add(f);
                string attType = PFRFileParser.getAttDocType(f.docType, f.docForm);
                atts.Add(new CourierAttachment()
                {
                    FileName = filepath,
                    attDocType = attType
                });

                // имя файла должно быть строго уникальным
                if (attTypes.ContainsKey(filepath))
                {
                    throw new RegularExceptionWithMessage("Имя файла " + filepath + " встречается более одного раза.\r\nНаиболее вероятная причина - импорт по списку в описи, где присутствуют дубли.", "WARN");
                }
                attTypes.Add(filepath, attType);


                // Example: a пачкаАДВ file with reportCreateYear 2010 is counted as пачкаАДВ10,
                // while attTypes keeps пачкаАДВ.
                if (attType.Equals("пачкаАДВ") && f.reportCreateYear > 2009) attType = "пачкаАДВ10";

                attTypes1.Add(filepath, attType);

                if (types.ContainsKey(attType)) types[attType]++;
                else types[attType] = 1;
                if (firstType == null) firstType = f.docType;
                previewInfoList.Add(new PfrFilePreviewInfo()
                {
                    node = f.getNodeForPreview(),
                    type = f.docType, 
                    desc = f.Description,
                    docform = f.docForm,
                    otchPeriod = f.ReadableReportPeriod,
                    corrNumber = f.corrNumber,
                    filename = Path.GetFileName (filepath)
                });
            }

            // A DRAFT placeholder addressed to the local organization, so a check plugin can be
            // looked up for it and generateDescriptor can read signDate.
            if (document == null)
            {
                document = new CourierDocument(this.engine.getDBConnection(), this.engine);
                document.init(docType, code, version,
                                 internalName, "", this.engine.LocalOrganization.Id, this.engine.LocalOrganization.Id, "DRAFT");
            }
            checkAttComplect(atts);
            // Uses the first path after rearranging; an empty batch throws here.
            firstAttType1 = attTypes1[attnames[0]];
        }

        /// <summary>
        /// Runs the completeness check only when the document's check plugin is a PfrCheckPlugin,
        /// and throws with its message if the check fails.
        /// </summary>
        protected virtual void checkAttComplect(List<CourierAttachment> atts)
        {
            var checkPlugin = engine.PluginsManager.getCheckDocPlugin(document);
            if (checkPlugin is PfrCheckPlugin)
            {
                string message;
                bool isok = (checkPlugin as PfrCheckPlugin).checkAttComplect(atts, out message);
                if (!isok)
                    throw new RegularExceptionWithMessage("Ошибка в комплектности: " + message, "WARN");
            }
        }

        /// <summary>
        /// Called by the base import only when the completeness box is ticked.
        /// </summary>
        protected override void checkDocComplectExt() {            
            checkAttTypes(types, firstAttType1);                  
        }

        protected virtual void rearrangeDocsInBatch(ref string[] attnames)
        {            
        }

        protected override void checkAttTypes(Dictionary<string, int> types, string first)
        {
        }

        public override bool import(string filename)
        {
            // Everything below runs only after the base import has stored the document and its
            // attachments.
            bool ok = base.import(filename);

            if (!ok) return ok;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(document.getDocContentXML());

            XmlNode descr = document.getDocumentXmlNode(doc);
            // Attachments are ordered by ATT_ID so row i matches the i-th attached file.
            List<CourierAttachment> atts = CourierAttachment.getAll<CourierAttachment>("ATT_DOC_ID=@param1", "ATT_ID", document.Id);
            
            if (isPFREDOMode)
            {
                // In PFREDO mode the first file is not attached, so a blank entry at index 0 keeps
                // the attachments aligned with preview rows.
                atts.Insert(0, new CourierAttachment());
            }
            int rowCounter = 0;
            // атрибуты по файлам, отобрадаемые с главной формы просмотра документа
            foreach (PfrFilePreviewInfo p in previewInfoList)
            {
                this.importedAttachments.Add(p.filename);
                p.attId = atts[rowCounter].Id.ToString();
                XmlDocument nd = new XmlDocument();
                // Values are escaped before they are inserted into the XML text.
                nd.LoadXml(string.Format("<файл тип=\"{0}\" имя=\"{1}\" attId=\"{2}\" форма=\"{3}\" описание=\"{4}\" период=\"{5}\">{6}</файл>", SecurityElement.Escape(p.type), SecurityElement.Escape(p.filename), p.attId, SecurityElement.Escape(p.docform), SecurityElement.Escape(p.desc), SecurityElement.Escape(p.otchPeriod), ""));
                descr.AppendChild(doc.ImportNode(nd.DocumentElement, true));
                rowCounter++;

            }
            document.updateDocContentXML(doc);
            return ok;
        }

        public override bool isAvailableForAbonent(CourierAbonent abn, out string errorMessage)
        {
            errorMessage = "";
            return abn.type.Equals("Страхователь");
        }

        /// <summary>
        /// Builds the inventory XML: send time (signDate if set, otherwise now), sender code, and
        /// one пачка per file with a new GUID and the bare file name.
        /// </summary>
        protected override XmlDocument generateDescriptor(string[] attnames)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("описаниеСведений");
            xml.AppendChild(root);

            XmlElement dt = xml.CreateElement("датаВремяОтправки");
            root.AppendChild(dt);
            dt.InnerText = document.signDate == null ? string.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now) : string.Format("{0:yyyy-MM-ddTHH:mm:ss}", document.signDate);
            
            XmlElement code = xml.CreateElement("регистрационныйНомерОрганизации");
            code.InnerText = senderFPRCode;
            root.AppendChild(code);

            XmlElement desc = xml.CreateElement("описаниеПачек");
            root.AppendChild(desc);

            foreach (string att in attnames)
            {
                XmlElement pachka = xml.CreateElement("пачка");
                desc.AppendChild(pachka);

                XmlElement attGUId = xml.CreateElement("идентификаторДокумента");
                pachka.AppendChild(attGUId);
                string g = TextUtils.getGUIDNoDashes();
                attGUId.InnerText = g;
                // Each path gets its GUID here, so attGUIDs must not already hold it; the base
                // attachDocFiles reads these values.
                attGUIDs.Add(att, g);

                string filen = Path.GetFileName(att);
                XmlElement fname = xml.CreateElement("имяФайла");
                pachka.AppendChild(fname);
                fname.InnerText = filen;
            }
            return xml;
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin filter = new PFRParsingFilterPlugin();
            return filter.GetType();
        }

        protected override string generateInternalFileName(string filename)
        {
            return isPFREDOMode ? Path.GetFileName(filename) : "opissved.xml";
        }

        protected override XmlDocument generateXmlContent()
        {
            // Adds reporting year and quarter from the first file enumerated in attTypes only; the
            // loop stops after one file and adds nothing when attTypes is empty.
            XmlDocument xml = base.generateXmlContent();

            XmlNode descr = this.document.getDocumentXmlNode(xml);

            foreach (string filepath in attTypes.Keys)
            {
                PFRFileParser f = new PFRFileParser(filepath);
                XmlUtil.setAttrValue(descr, "ГодОтч", f.reportingYear);
                XmlUtil.setAttrValue(descr, "ПериодОтч", f.reportingQuarter);
                break;
            }

            return xml;
        }

        /// <summary>
        /// Builds a subject line from firstDocType followed by the attachment types in attTypes,
        /// each added once and preceded by its count when it occurs more than once.
        /// </summary>
        protected override string generateDescription(string firstDocType)
        {
            string ret = firstDocType;
            Dictionary<string, int> typeEntries=new Dictionary<string,int>();
            HashSet<string> strSet = new HashSet<string>(); 
            int sum =1;

            // Counts every value in attTypes (not attTypes1), so пачкаАДВ10 never appears in the
            // subject.
            foreach (string duffer in attTypes.Values)
            {
                strSet.Add(duffer.ToString());
                    if (strSet.Contains(duffer.ToString()))
                    {
                        if (typeEntries.Keys.Contains(duffer.ToString()))
                        {
                            int tempvalue1 = typeEntries[(duffer.ToString())];
                            typeEntries[(duffer.ToString())] = tempvalue1 + 1;
                        }
                        else
                        {
                            typeEntries.Add(duffer.ToString(), sum);
                        }
                    }
            }
            
            // Example: first type "X" and values пачкаАДВ, пачкаАДВ, опись give "X 2 пачкаАДВ
            // опись".
            foreach (string value in typeEntries.Keys)
            {
                if (typeEntries[value] == 1)
                ret += " " + value;
                else
                ret += " " + typeEntries[value].ToString() + " " + value;
            }

            return ret;
        }
    }
}
