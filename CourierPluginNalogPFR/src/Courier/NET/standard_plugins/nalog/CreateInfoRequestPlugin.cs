/*
 * Creates a request for information service addressed to a tax authority. createDoc builds a draft
 * document and lets the user fill CreateInfoRequestForm. It then stores the generated request XML,
 * the envelope headers and the search headers, and runs the check plugin registered for the
 * document. The description, file name, receiver, request XML and headers all come from the form,
 * so edit must succeed before anything is inserted. Cancelling returns null; a failed check only
 * shows a warning and still returns the new Id.
 */
using System;
using System.IO;
using System.Text;
using Courier.NET.DB;
using Courier.NET.engine;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.engine;

namespace Courier.NET.standard_plugins.nalog 
{
    [CourierDocPlugin()]
    public class CreateInfoRequestPlugin : DefaultCreateDocPlugin
    {
        protected string TaxCode1;

        protected string TaxCode2;

        protected bool ion5version = false;

        protected override void init()
        {
            docType = "ION-REQUEST";
            checkRecipientEmailDomain = true;
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            AvailableRecipientType = "НО";
            CreateInfoRequestForm icreate = null;
    
            // The version argument is replaced here. With ion5version set, it comes from the
            // ion/useVersion setting, which defaults to 5.01; otherwise it is 1.01.
            version = ion5version ? CourierEngine.Instance.getSetting("ion", "useVersion", "5.01") : "1.01";
            icreate = new CreateInfoRequestForm();
            icreate.init(engine);

            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(doctype, code, version, "tmp", "Запрос на информационное обслуживание", engine.LocalOrganization.Id, engine.LocalOrganization.Id, "DRAFT");
            document.GUID = TextUtils.getGUIDNoDashes();

            XmlDocument new_headers = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(new_headers);

            XmlUtil.setAttrValue(docNode, "Источник", "CREATED");

            if (docToClone != null)
            {
                copyDocNodeFromClone(docToClone, docNode);
            }
            
            icreate.Document = document;
            // edit returns false when the user abandons the form. Nothing has been inserted yet,
            // so clearing document and returning null is enough.
            if (!icreate.edit(docNode))
            {
                document = null;
                return null;
            }
            document.description = icreate.Description;
            document.filename = generateFileName(icreate, document);

            // если у нас режим ОО, принудительно изменяем код НО
            string NOcode = icreate.taxAgency.SelectedKey;
            if (CourierEngine.isOneWindowMode()) NOcode = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");
            // The receiver is the highest ABN_ID among abonents with this code that are neither
            // blocked nor deleted. No match gives null, which raises an exception.
            int? NOid = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0 and ABN_DELETED=0", NOcode);
            if (NOid == null) throw new Exception("Не удалось обнаружить НО с кодом " + icreate.taxAgency.SelectedKey);
            document.receiverAbnId = (int)NOid;
            // The document is inserted before the request file is written to the file store under
            // document.Id.
            document.insert();
            string respString = icreate.generateXml();
            TaxCode1 = icreate.TaxCodeEdit.Text;
            TaxCode2 = icreate.taxAgency.getValue();
            XmlDocument respDoc = new XmlDocument();
            respDoc.LoadXml(respString);
            engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.saveIn1251(respDoc));
            new_headers = document.generateXmlHeaders(docNode);
            // имя файла заново заполнится в generateXmlHeaders потому что xml совпадает
            new_headers.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;
            // The headers are serialized in Windows-1251 into memory and read back with the same
            // encoding, giving the string passed to insertDocContentXML.
            MemoryStream staticStream = new MemoryStream();
            XmlWriter staticXmlWriter = new XmlTextWriter(staticStream, Encoding.GetEncoding("Windows-1251"));
            new_headers.WriteTo(staticXmlWriter);
            staticXmlWriter.Flush();
            staticStream.Position = 0;

            StreamReader staticReader = new StreamReader(staticStream, Encoding.GetEncoding("Windows-1251"));
            string xmlContent = staticReader.ReadToEnd();
            document.insertDocContentXML(xmlContent);
            document.setHeader("ИНН", icreate.INNEdit.Text);
            document.setHeader("НО", icreate.taxAgency.getValue());
            document.setHeader("ВидУсл", (icreate.requestType.SelectedItem as CreateInfoRequestForm.ListItem).value);
            document.setHeader("ДатаНач", icreate.startDate.Value.ToString("dd.MM.yyyy"));
            document.setHeader("ДатаКон", icreate.endDate.Value.ToString("dd.MM.yyyy"));
            ICheckDocPlugin check = engine.PluginsManager.getCheckDocPlugin(document);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            // A failed check does not undo creation. The state is not set to CHECKED, and each
            // error is listed with its line and column in a warning.
            if (check.check()) document.updateDocState("CHECKED");
            else
            {
                StringBuilder errorList = new StringBuilder();
                foreach (com.rennefen.mns.formatchecker.intf.IMNSFormatError err in check.getErrorList())
                {
                    errorList.AppendLine("Ошибка в стр." + err.getErrorLine() + ", поз." + err.getErrorCol() + ": " + err.getErrorDesc());
                }
                GenericArmGUI.getInstance().showWarningMessage("Форматно-логический контроль обнаружил ошибки в сгенерированном файле запроса:\r\n" +
                    errorList.ToString() + "\r\nРекомендуется отредактировать запрос (кнопка \"Правка\") для устранения проблем.");
            }
            return document.Id;
        }

        /// <summary>
        /// Builds NP_NO_&lt;tax code&gt;_&lt;own code&gt;_&lt;ddMMyyyy&gt;_&lt;GUID&gt;.xml. A
        /// 10-character own code gets the form's KPP appended: code 1234567890 with KPP 123456789
        /// gives 1234567890123456789. A code of any other length is used alone. The dashed GUID
        /// keeps names distinct within one day.
        /// </summary>
        public static string generateFileName(CreateInfoRequestForm form, CourierDocument document)
        {
            CourierAbonent me = CourierEngine.Instance.LocalOrganization;
            string MeCode = me.code + (me.code.Length == 10 ? form.KPPEdit.Text : "");
            return "NP_NO_" + form.getTaxCode() + "_" + MeCode + "_" + DateTime.Now.ToString("ddMMyyyy") + "_" + Guid.NewGuid().ToString() + ".xml";
        }
    }
}
