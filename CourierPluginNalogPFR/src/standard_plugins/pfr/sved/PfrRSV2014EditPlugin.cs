/*
 * Renders a document's attached reports for viewing. view selects the XML attachments and
 * transforms each through an XSL template from the application's forms folder into HTML. It can
 * insert electronic-signature stamps at the start of each page's body, then glues the pages into
 * one file shown in a viewer. init sets the version and code after the base setup.
 */
using System.Collections.Generic;
using Courier.NET.DB;
using MelveLin.engine;
using Courier.NET.standard_plugins.pfr.sved;
using System.IO;
using System.Text;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.GUI;
using System.Windows.Forms;
using System;
using CourierPluginNalogPFR.Utils;
using Courier.NET.engine;
using MelveLin.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr.sved
{
	/// <summary>
	/// Summary description for PfrRSV2014EditPlugin.
	/// </summary>	
	public class PfrRsv2014EditPlugin : PfrSvedEditPlugin
	{
		#region IGenericArmDocumentPlugin Members

		public override void view()
		{
			List<CourierAttachment> atts = document.getAttachments();
			List<String> htmlFiles = new List<string>();
            ICourierFilestore filestore = CourierEngine.Instance.getFileStore();

			foreach (CourierAttachment att in atts)
			{
				string fileName = att.FileName.ToLower();
				
				// Only XML files whose lowercase name starts with pfr or пфр are rendered, plus
				// opissved.xml in any letter case; every other attachment is skipped.
				bool existsReceipt = fileName.StartsWith("pfr") || fileName.StartsWith("пфр");

				bool xmlFile = fileName.EndsWith(".xml");
				if (!(existsReceipt && xmlFile || fileName.Equals("opissved.xml", StringComparison.InvariantCultureIgnoreCase)))
					continue;

				byte[] attFile = att.getFile();
				
				// The inherited getXslName chooses the template. A null, empty or whitespace
				// result means there is no template, so the user is warned and the attachment is
				// skipped.
				string fileXslName = getXslName(att, attFile);

                if (string.IsNullOrWhiteSpace(fileXslName))
                {
                    GenericArmGUI.getInstance().showWarningMessage("Для документа " + att.FileName + " не обнаружен шаблон просмотра и он не может быть визуализирован!");
                    continue;
                }

                string signatureHtml = "";
                // The question is asked once for each rendered attachment, and only when the
                // document has signatures. The confirmation looked up is a PROCESSED document
                // linked to the same original whose file name starts with подтверждениеПолучения.
                if (document.getSignatures(false, false).Count > 0)
                    if (CourierGUI.Instance.showConfirmDlgYesNo("Добавить штампы с ЭП под документом?"))
                    {
                        CourierDocument confDoc = CourierDocument.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_FILENAME LIKE @param2 AND DOC_STATE='PROCESSED'",
                            new object[] { document.relatedOriginalDocId, "подтверждениеПолучения%" });
                        signatureHtml = SignatureDataHtmlGenerator.generateHtmlForSignatureData(document, "SignDataTemplate.htm", confDoc);
                    }

                string tmpXmlFilePath = att.getFileToTmp();
                // The temp copy is rewritten with the PFR namespace removed before the XSL
                // transform reads it.
                File.WriteAllBytes(tmpXmlFilePath, PFRFileParser.removePFRNamespace(File.ReadAllBytes(tmpXmlFilePath)));
                byte[] xslTemplate = File.ReadAllBytes(Application.StartupPath + "/forms/" + fileXslName);
                string htmlFile = GenericArmGUI.getInstance().createHtmlFile(tmpXmlFilePath, null, xslTemplate, false, false, "");
                if (!string.IsNullOrWhiteSpace(htmlFile))
                {
                    if (!string.IsNullOrEmpty(signatureHtml))
                        appendHtmlToFileBody(htmlFile, signatureHtml, Encoding.GetEncoding(1251));
                    htmlFiles.Add(htmlFile);
                }
            }
			// The first HTML page is the base for the combined output pfr_destin.html in the temp
			// path, which is deleted first if it already exists. The other pages are then appended
			// in their original order.
			if (htmlFiles.Count > 0)
			{
                string destinationFullPath = Path.Combine(GenericArmEngine.TempPath, "pfr_destin.html");
                if (File.Exists(destinationFullPath))
                    File.Delete(destinationFullPath);
                ParReader pr = new ParReader(htmlFiles[0], destinationFullPath);
				htmlFiles.RemoveAt(0);
				pr.Glue(htmlFiles.ToArray());
				pr.view("Просмотр документа " + document.filename + " " + document.description);
			}
		}

        /// <summary>
        /// Inserts the markup just after the closing &gt; of the first "&lt;body" tag, or of
        /// "&lt;BODY" if that is absent. If neither is found, the file is left unchanged. The text
        /// is read and written in the given encoding, Windows-1251 in view.
        /// </summary>
        private void appendHtmlToFileBody(string htmlFileName, string appendHtmlToBody, Encoding enc)
        {
            string strdata = File.ReadAllText(htmlFileName, enc);

            int ind = strdata.IndexOf("<body");
            if (ind < 0)
                ind = strdata.IndexOf("<BODY");
            if (ind < 0)
                return;

            // The search starts past the five-character tag name and finds the end of the opening
            // tag, so attributes such as <body class=x> stay intact.
            int i = strdata.IndexOf(">", ind + "<BODY".Length);
            i++;
            strdata = strdata.Insert(i, appendHtmlToBody);
            File.WriteAllText(htmlFileName, strdata, enc);
        }
		#endregion

        protected override void init()
        {
            base.init();
            version = "РСВ_2014";
			code = "сведения";
        }
	}
}
