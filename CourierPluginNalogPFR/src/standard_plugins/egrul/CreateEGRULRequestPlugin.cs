/*
 * Creates an outgoing EGRUL request. The recipient is found from the local organization's EGRN_SOS
 * property, and the user fills in the form. The document is then inserted with a derived
 * description, file name and GUID. The signable JE bytes are written to the file store and the
 * header XML is stored as Windows-1251. The document becomes CHECKED when no check plugin is found
 * or the check passes. Subclasses change only init and createEGRNForm.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.util;
using CourierPluginNalogPFR.standard_actions;

namespace CourierPluginNalogPFR.standard_plugins.egrul
{
    [CourierDocPlugin]
    public class CreateEGRULRequestPlugin : DefaultCreateDocPlugin
    {
        protected override void init()
        {
            docType = "EGRUL";
            code = "REQUEST";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            AvailableRecipientType = "ЕГРН";

            // An empty property stops creation. The recipient must be a ЕГРН abonent with that
            // code that is neither blocked nor deleted.
            var recipientId = engine.LocalOrganization.getExtProperty("EGRN_SOS");
            if (recipientId == "")
                throw new Exception("В настройках НП не задан идентификатор оператора услуги ЕГРН");

            //1. Находим, кому отправить
            var recipient = CourierAbonent.get<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE='ЕГРН' AND ABN_BLOCKED=0 and ABN_DELETED=0", recipientId);
            if (recipient == null)
                throw new Exception("Не обнаружено ни одного абонента-получателя с типом ЕГРН и указанным идентификатором (скорее всего, не заполнен в справочнике контрагентов).");

            //2. Получаем контрол для редактирования документа                                    
            CourierDocumentBaseForm form = createEGRNForm();
            //Сбрасыватьс версию документа ЕГРН нельзя, ибо формат Energo_NS-003 единственный. Поэтому всегда 1.0
            version = "1.0";
            form.init(engine);

            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(doctype, code, version, "tmp", form.Description,
                    engine.LocalOrganization.Id, recipient.Id, "DRAFT");
            var xmldoc = document.generateXmlHeaders();

            var docNode = document.getDocumentXmlNode(xmldoc);


            if (docToClone != null)
            {
                // When cloning, the old document's fields are copied into the new node before the
                // form opens, so the user edits a prefilled copy.
                copyDocNodeFromClone(docToClone, docNode);
            }

            form.Document=document;
            // Cancelling returns null before anything is inserted.
            if (!form.edit(docNode))
                    return null;

            document.description = generateDescription(form, document, docNode);
            document.filename = generateFileName(document);
            document.receiverAbnId = recipient.Id;

            // Takes the text after the first "№": "Запрос №123" gives "123". Without "№", IndexOf
            // returns -1, so the whole description is used.
            document.GUID = form.Description.Substring(form.Description.IndexOf("№")+1);

            xmldoc = document.generateXmlHeaders(docNode);
            // Insertion comes before the file store write, because writeFile needs the document
            // Id.
            document.insert();

            var xml = new XmlDocument();
            // The JE XML is built from the form controls, using the first generateJEXml overload,
            // not from stored fields. The resulting bytes are saved under the document's file
            // name.
            xml.LoadXml(CourierJEUtil.generateJEXml(form, recipient));
            var body3 = CourierJEUtil.generateJESignableData(xml);
            engine.getFileStore().writeFile(document.Id, document.filename, body3);

            // The file name is set in the header only after generateXmlHeaders has rebuilt the
            // XML.
            xmldoc.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;

            //13. Все закончено
            MemoryStream myStream = new MemoryStream();
            // The header XML is written in Windows-1251 and read back with the same encoding, so
            // the stored string round-trips through that encoding.
            XmlWriter xtw = new XmlTextWriter(myStream, Encoding.GetEncoding("Windows-1251"));
            xmldoc.WriteTo(xtw);
            xtw.Flush();
            myStream.Position = 0;
            StreamReader sr = new StreamReader(myStream, Encoding.GetEncoding("Windows-1251"));
            string xmlBody = sr.ReadToEnd();
            document.insertDocContentXML(xmlBody);

            ICheckDocPlugin checkPlugin = engine.PluginsManager.getCheckDocPlugin(document);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            // A missing check plugin counts as passing.
            if (checkPlugin == null || checkPlugin.check()) document.updateDocState("CHECKED");
            return document.Id;
        }

        /// <summary>
        /// Collects identifiers and a name, or failing those an address, behind " по". For example,
        /// OGRN "123" with FULLNAME "X" gives form.Description + " по ОГРН:123 X". CITY "A", an
        /// empty SETTLEMENT, STREET "B" and NUMBER "5" give " по A B 5".
        /// </summary>
        public static string generateDescription(CourierDocumentBaseForm form, CourierDocument document, XmlNode docnode)
        {
            string desc = "";
            string ogrn = document.getXmlDocHeader(docnode, "OGRN");
            if(ogrn!="")
                desc += " ОГРН:"+ogrn;
            string inn = document.getXmlDocHeader(docnode, "INN");
            if (inn != "")
                desc += " ИНН:" + inn;
            string innfl = document.getXmlDocHeader(docnode, "INNPERSON");
            if (innfl != "")
                desc += " ИННФЛ:" + innfl;
            // полное наименование НП
            var np = getReadableNPName(document, docnode);
            if (np != "")
                desc += " " + np;

            if(desc=="")
                desc = (
                    document.getXmlDocHeader(docnode, "CITY") +" "+
                    document.getXmlDocHeader(docnode, "SETTLEMENT") + " " +
                    document.getXmlDocHeader(docnode, "STREET") + " " +
                    document.getXmlDocHeader(docnode, "NUMBER")).Replace("  "," ").Trim();
            if(desc!="")
                desc = " по"+desc;
            return form.Description + desc;
        }

        public static void addExtraHeaders(CourierDocument doc)
        {
            XmlNode docnode = doc.getDocumentXmlNode();
            // полное наименование НП
            var np = getReadableNPName(doc, docnode);
            doc.setHeader("НаимНП", np);
        }

        private static string getReadableNPName(CourierDocument doc, XmlNode docnode)
        {
            // Tries FULLNAME, then SHORTNAME, then ORGNAME, and finally the person's last, first
            // and patronymic names joined. It returns an empty string when all of these are empty.
            string npName = doc.getXmlDocHeader(docnode, "FULLNAME").Trim();
            if (npName == "")
                npName = doc.getXmlDocHeader(docnode, "SHORTNAME").Trim();
            if (npName == "")
                npName = doc.getXmlDocHeader(docnode, "ORGNAME").Trim();
            if (npName == "")
                npName = (doc.getXmlDocHeader(docnode, "LASTNAME") +" "+
                    doc.getXmlDocHeader(docnode, "FIRSTNAME") + " " + 
                    doc.getXmlDocHeader(docnode, "PATRONYMIC")).Trim();
            return npName;
        }

        protected virtual CourierDocumentBaseForm createEGRNForm()
        {
            return new EGRULQueryForm();
        }

        public virtual string generateFileName(CourierDocument document)
        {
            string OGRN = FNSEGRNExchangeAction.getAbonentEGRNId(CourierEngine.Instance.LocalOrganization);
            // For example, "EGRUL_<id>_13022015_<guid>.xml". docType comes from the plugin
            // instance, so the EGRIP subclass gets an "EGRIP_" prefix.
            return docType + "_" + OGRN + "_" +
                            DateTime.Now.ToString("ddMMyyyy") + "_" + TextUtils.getGUIDNoDashes() + ".xml";
        }

 
    }
}
