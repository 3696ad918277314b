/*
 * Edits and views UT229 documents. view and viewAttachment first call getPluginIfKO; for registry
 * files they hand the call to another plugin, and otherwise they show the stored XML in the XML
 * viewer. edit loads the stored XML and uses the generic editor for imported documents or when no
 * form exists. Otherwise it runs the form, regenerates the headers, writes the transport XML in
 * windows-1251 to the file store, saves the content XML and replaces the warrant attachment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using System.Net.Mime;
using MelveLin.util;
using System.Xml;
using MelveLin.GUI;
using System.Windows.Forms;
using MelveLin.mns;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    [CourierDocPlugin]
    public class EditUT229Plugin534:EditFNSDocPlugin
    {

        override protected void init()
        {
            //базовые параметры
            docType = "UT229";
        }


        public override List<string> getPluginAliasTypes()
        {
            //нет алиасов
            return new List<string>();
        }

        /// <summary>
        /// Returns a plugin only for upper-cased names starting with KO_RR, other than KO_RROBNL_.
        /// That plugin is the edit plugin registered for the same doc type with code РЕЕСТР,
        /// already given this document. Example: KO_RRTDNDS_... gets the registry plugin, while
        /// KO_RROBNL_... and UT_... get null, so the caller handles them itself.
        /// </summary>
        private IEditDocPlugin getPluginIfKO()
        {
            //для реестров открываем в определенном плагине
            if (document.filename.ToUpper().StartsWith("KO_RR"))
            {
                if (document.filename.ToUpper().StartsWith("KO_RROBNL_"))
                    return null;
                else{
                    IEditDocPlugin plugin = getReestrEditPlugin();
                    return plugin;
                }
            }
            else return null;
        }

        

        public override void view() {
            IEditDocPlugin plugin = getPluginIfKO();
            if(plugin!=null)
            {
                plugin.view();
                return;
            }
            ICourierFilestore fs = CourierEngine.Instance.getFileStore();
            Byte[] fileContent = null;
            try{
                // If reading the file fails, an error message is shown and view returns without
                // opening the viewer.
                fileContent = fs.readFile(document.Id, document.filename, true);
            }catch (Exception e) {                 
                GenericArmGUI.getInstance().showErrorMessage("Ошибка открытия файла",e);
                return;
            }
            // The HTML returned here is passed to the XML viewer as its details text.
            string detailsHtml = askAndAppendSignDataToHtml();
            MNSFileViewerUtil.viewXMLMNSFile(document.filename, fileContent, true, detailsHtml);
        }

        private IEditDocPlugin getReestrEditPlugin()
        {
            IEditDocPlugin plugin = engine.PluginsManager.getEditDocPlugin(document.docType, "РЕЕСТР", "");
            plugin.setDocument(document);
            return plugin;
        }

        public override void viewAttachment(CourierAttachment attachment, string parameter)
        {
            //для реестров открываем в определенном плагине
            IEditDocPlugin plugin = getPluginIfKO();
            if (plugin != null)
            {
                plugin.viewAttachment(attachment, parameter);
                return;
            }

            // Names ending in .XML in any case open in the XML viewer with content from
            // getAttContentWithExtraInfo; all others go to the base handling.
            string upFn = attachment.FileName.ToUpper();
            if (upFn.EndsWith(".XML"))
            {
                MNSFileViewerUtil.viewXMLMNSFile(attachment.FileName, getAttContentWithExtraInfo(attachment), true, "");
            }
            else base.viewAttachment(attachment, parameter);
        }

        override protected void addWarrantIfNeeded(string TaxCode2, string TaxCode1) {
            ImportUT229Plugin534 importer = new ImportUT229Plugin534();
            // The shared helper receives TaxCode1 before TaxCode2 and gets an ImportUT229Plugin534
            // instance to work with.
            CreateFNSDocPlugin.addWarrantIfNeed(document, true, TaxCode1, TaxCode2, importer);
        }


        /// <summary>
        /// Left empty, so edit makes no attachment changes through this hook; it removes the
        /// warrant itself.
        /// </summary>
        override protected void updateAttachments(CourierExtDocForm form)
        {
            //do nothing
        }

        override public bool edit()
        {
            CourierExtDocForm form = null;
            XmlDocument doc = new XmlDocument();

            string xml = document.getDocContentXML();
            doc.LoadXml(xml);
            // Only the first Документ element under the root is passed on and edited.
            XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName("Документ");
            XmlNode docNode = nodes[0];

            // Documents judged to be imported skip the form and open in the base editor with
            // windows-1251 encoding.
            if (guessIfDocWasImported(docNode)) return base.editDocument(Encoding.GetEncoding(1251));


            form = loadDocEditForm(document.docType, document.Code, document.version);         
            // When no form is registered for this type, code and version, the base editor is used
            // as well.
            if (form == null) return base.editDocument(Encoding.GetEncoding(1251));

            form.docPlugin = this;
            form.init(this.engine);
            form.Document = document;

            this.beforeEdit(form);            
            // If the form does not accept the edit, nothing is saved and edit returns false.
            if (!form.edit(docNode)) return false;
            this.afterEdit(form, docNode);

            //генерируем xml для транспорта
            XmlDocument tmpDoc = this.generateXMLForTransport(form);

            // Both codes come from the form's tax agency, except in one-window mode, where
            // TaxCode1 is the local organization's КодНО property.
            string TaxCode2 = form.taxAgency.getValue();
            string TaxCode1 = TaxCode2;
            if (this.isOneWindowMode()) TaxCode1 = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");
            document.receiverAbnId = getRecipientId(form);
            document.description = form.generateDescription();            
            document.lastEditedDate = DateTime.Now;


            // generateXmlHeaders builds a new document around the edited node, and its
            // Сообщение/Инфо ИмяФайла attribute is then set to the current filename.
            doc = document.generateXmlHeaders(docNode);
            //то что filename генерится в плагине здесь устанавливаем (пока параметры не ставим)
            doc.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;

            docNode = this.updateXMLHeaders(form, doc);
            // The receiver, description and edit date set above are persisted before the file is
            // written and the content XML is stored.
            document.update();
                   
            form.Document = document;
            engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.getXmlByteArray(tmpDoc,Encoding.GetEncoding(1251),false," "));
            document.updateDocContentXML(doc);

            document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");
            document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");
            //если сохранение прошло ок, то удаляем доверенность
            List<CourierAttachment> warrants = document.getAttachments("доверенность");
            // Only the first доверенность attachment is deleted; addWarrantIfNeeded then runs with
            // the two tax codes.
            if (warrants.Count > 0) warrants[0].delete();

            updateAttachments(form);

            addWarrantIfNeeded(TaxCode2, TaxCode1);
            return true;        
        }

    }
}
