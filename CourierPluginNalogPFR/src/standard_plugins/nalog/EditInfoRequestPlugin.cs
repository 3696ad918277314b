/*
 * Edits information-service requests. Imported documents go to the generic XML editor in
 * Windows-1251; the rest reopen in the request form. After a confirmed edit, the receiver,
 * description, filename, stored file, header XML and headers are rebuilt from the form. update()
 * runs before the file is written under the new filename, and the headers are set last.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.standard_plugins.nalog;
using MelveLin.GUI;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.engine;
using System.IO;
using MelveLin.util;
using System.Runtime.CompilerServices;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class EditInfoRequestPlugin : EditNalogXmlDocPlugin
{
	/// <summary>
	/// TaxCode1 and TaxCode2 are set only after a successful form edit, from the form's tax code
	/// text and the selected agency.
	/// </summary>
	protected string TaxCode1;

        protected string TaxCode2;

        protected override void init()
        {
            docType = "ION-REQUEST";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>();
        }

	public override bool edit()
	{
	    CreateInfoRequestForm form = null;

	    XmlDocument xml = new XmlDocument();
	    string fileContent = document.getDocContentXML();
	    xml.LoadXml(fileContent);

	    // Only the first Документ element is used, both for the import guess and as the node the
	    // form edits.
	    XmlNodeList nodeList = xml.DocumentElement.GetElementsByTagName("Документ");
	    XmlNode node = nodeList[0];

	    // Documents that came from an import are edited as raw XML encoded in Windows-1251 instead
	    // of through the form.
	    if (guessIfDocWasImported(node))
	    {
		    return base.editDocument(Encoding.GetEncoding(1251));
	    }

	    string version = document.version;

	    form = new CreateInfoRequestForm();
	    form.editMode = true;
	    form.init(this.engine);

	    form.Document = document;
            bool edited = form.edit(node);

            if (!edited)
            {
                return false;
            }

	    // MAX picks a single abonent when several active, non-deleted rows share the selected
	    // code. No match yields null, and the edit then aborts with an exception before anything
	    // is saved.
	    int? abnId = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0 and ABN_DELETED=0", form.taxAgency.SelectedKey);

	    if (!abnId.HasValue) throw new Exception("Не удалось обнаружить НО с кодом " + form.taxAgency.SelectedKey);

	    document.receiverAbnId = abnId.Value;
	    document.description = form.Description;

	    document.lastEditedDate = DateTime.Now;
	    // Headers are regenerated from the old Документ node. The resulting xml is serialised
	    // further down and stored as the header content.
	    xml = document.generateXmlHeaders(node);
	    document.filename = CreateInfoRequestPlugin.generateFileName(form, document);
	    document.update();

	    form.Document = document;

	    string newXmlContent = form.generateXml();

	    TaxCode1 = form.TaxCodeEdit.Text;

	    TaxCode2 = form.taxAgency.getValue();

	    XmlDocument fileDoc = new XmlDocument();
	    fileDoc.LoadXml(newXmlContent);

	    // The form-generated XML is saved in Windows-1251 with its declaration, under the filename
	    // computed above.
	    MemoryStream ms = new MemoryStream();
	    XmlWriter writer = XmlWriter.Create(ms, new XmlWriterSettings { OmitXmlDeclaration = false, Encoding = Encoding.GetEncoding(1251) });

	    fileDoc.Save(writer);

	    engine.getFileStore().writeFile(document.Id, document.filename, ms.ToArray());

	    ms = new MemoryStream();
	    // The header XML is written as Windows-1251 bytes and read back as text, because
	    // updateDocContentXML takes a string.
	    XmlWriter sw = new XmlTextWriter(ms, Encoding.GetEncoding("Windows-1251"));
	    xml.WriteTo(sw);
	    sw.Flush();
	    ms.Position = 0;
	    StreamReader sr = new StreamReader(ms, Encoding.GetEncoding("Windows-1251"));
	    fileContent = sr.ReadToEnd();
	    document.updateDocContentXML(fileContent);


	    document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");


	    // These headers mirror the form fields. Both period dates use the dd.MM.yyyy format.
	    document.setHeader("ИНН", form.INNEdit.Text);

	    document.setHeader("НО", form.taxAgency.getValue());

	    document.setHeader("ВидУсл", ((form.requestType.SelectedItem as CreateInfoRequestForm.ListItem).value));

	    document.setHeader("ДатаНач", form.startDate.Value.ToString("dd.MM.yyyy"));
	    document.setHeader("ДатаКон", form.endDate.Value.ToString("dd.MM.yyyy"));

	    return true;
	}


}
}
