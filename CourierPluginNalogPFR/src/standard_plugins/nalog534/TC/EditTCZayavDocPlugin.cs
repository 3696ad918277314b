/*
 * Views and edits stored TCZAYAV534 documents. view reads the stored file and opens it in the MNS
 * viewer. edit loads the saved content XML and uses the raw editor for documents that look
 * imported or when no form loads; otherwise it lets the form change the Документ node. After the
 * form edit, it regenerates the headers, rewrites the stored file in windows-1251 and records
 * history. It then deletes one existing warrant attachment and adds a new warrant when required.
 * addWarrantIfNeeded decides this from the stored ИНННП, КПП and Подписант headers.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Xml;
using System.Windows.Forms;


using Courier.NET.engine;
using Courier.NET.VisualComponents;

using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;


using MelveLin.mns;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    [CourierDocPlugin]
    public class EditTCZayavDocPlugin : EditFNSDocPlugin
    {
        protected override void init()
        {
            docType = "TCZAYAV534";
        }
        public override List<string> getPluginAliasTypes()
        {
            return new List<string>();
        }

        public override void view()
        {
            // A null read is turned into an exception so that both failure paths show one error
            // message and the viewer is never opened.
            ICourierFilestore files = CourierEngine.Instance.getFileStore();
            byte[] content = null;
            try
            {
                content = files.readFile(document.Id, document.filename, false);
                if (content == null)
                    throw new Exception("Не удалось прочесть файл из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
            }
            catch (Exception e)
            {
                GenericArmGUI.getInstance().showErrorMessage("Ошибка открытия файла", e);
                return;
            }

            MNSFileViewerUtil.viewXMLMNSFile(document.filename, content, true, "");
        }
        
        public override bool edit()
        {
            CourierExtDocForm form = null;
            XmlDocument documentXML = new XmlDocument();
            string xmlContent = document.getDocContentXML();
            documentXML.LoadXml(xmlContent);
            // Only the first Документ element is passed to the form.
            XmlNodeList documentXMLList = documentXML.DocumentElement.GetElementsByTagName("Документ");
            XmlNode xdocumentNode = documentXMLList[0];

            // Documents guessed to be imported are edited as raw windows-1251 text rather than
            // through a form; the same fallback applies when no form loads for the type, code and
            // version.
            if (guessIfDocWasImported(xdocumentNode))
                return editDocument(Encoding.GetEncoding(1251));

            form = loadDocEditForm( document.docType, document.Code, document.version );

            if (form == null)
                return editDocument(Encoding.GetEncoding(1251));
            
            form.docPlugin = this;
            form.init( engine );
            form.Document = document;            

            // A cancelled or failed form edit returns false before anything is written, so the
            // stored document is not modified.
            if (!form.edit(xdocumentNode))
                return false;

            // The transport XML is built from the form before the headers are regenerated. It is
            // the content written to the filestore further down.
            XmlDocument tmpXml = generateXMLForTransport(form);
            // The order matches creation: TaxCode2 is the agency and TaxCode1 is the
            // organisation's КодНО in one-window mode.
            string TaxCode2 = form.taxAgency.getValue();
            string TaxCode1 = TaxCode2;
            if (CourierEngine.isOneWindowMode())
                TaxCode1 = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");
              
            // Recipient, description and edit time are set on the object and persisted together by
            // document.update below.
            document.receiverAbnId = getRecipientId(form);
            document.description = form.generateDescription();
            document.lastEditedDate = DateTime.Now;

            // generateXmlHeaders yields a fresh document, and updateXMLHeaders returns the node
            // inside it, which replaces the earlier xdocumentNode.
            documentXML = document.generateXmlHeaders(xdocumentNode);

            documentXML.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;

            xdocumentNode = updateXMLHeaders(form, documentXML);

            document.update();
            form.Document = document; 
            
            engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.getXmlByteArray(tmpXml, Encoding.GetEncoding(1251), false, " "));

            document.updateDocContentXML(documentXML);
            // Keeps the current state but stamps DOC_LAST_EDITED_DATE.
            document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");            
            
            document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");

            

            // The first доверенность attachment is removed so that a warrant added below replaces
            // it rather than sitting beside it.
            List<CourierAttachment> atts = document.getAttachments("доверенность");
            if (atts.Count > 0)
                atts[0].delete();

              addWarrantIfNeeded(TaxCode1, TaxCode2);

            return true;
        }

        /// <summary>
        /// Reads the ИНННП and КПП headers from the database by document Id; a missing header
        /// becomes an empty string. It also reads the Подписант header, and if the import plugin
        /// says a warrant is needed, it adds one for the returned signer.
        /// </summary>
        public void addWarrantIfNeeded(string TaxCode1, string TaxCode2)
        {
            ImportTCZayavPlugin534 importPlugin = new ImportTCZayavPlugin534();
            importPlugin.setDocument(document);

            CourierDocHeaders headerINN = CourierDocHeaders.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='ИНННП'", document.Id);
            CourierDocHeaders headerKPP = CourierDocHeaders.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME='КПП'", document.Id);
            string inn = headerINN == null ? "" : headerINN.headerValue;
            string kpp = headerKPP == null ? "" : headerKPP.headerValue;
            CourierAbonent signer = null;

            string podpTag = document.getHeader("Подписант");  // лицо, подписавшее документ, не обязательно является абонентом
            if (importPlugin.checkForWarrantNeeded(inn, kpp, podpTag, out signer, true))
            {
                // The signer comes from the out parameter of the check above and is used only when
                // that check returned true.
                importPlugin.addWarrantDocument(signer, TaxCode1, TaxCode2);
            }
        }

    }

}
