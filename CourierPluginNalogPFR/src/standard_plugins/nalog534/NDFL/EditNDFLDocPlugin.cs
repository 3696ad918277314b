/*
 * Shows a document with code 08_04 in a print preview. The attached protocol text is decoded and
 * inserted into the base preview XML. An XSLT transformation then renders that XML to an HTML
 * page, which opens in a browser dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Courier.NET.engine;
using Courier.NET.DB;
using System.Windows.Forms;
using MelveLin.GUI;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.util;
using System.Xml;
using Courier.NET;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL {
	[CourierDocPlugin]
	public class EditNDFLDocPlugin : EditDocPlugin534Base {
		
        protected override void init() {
			base.init();
			code = "08_04";
		}
		
		protected override string getExtension() {
			return getExtension(document.filename);
		}
		
		public override void view() {
            using(ViewDocForm viewForm = new ViewDocForm()) {
                viewForm.Text = "Просмотр документа " + document.filename + " " + document.description;
                XmlDocument xmlContent = getPreviewDocXMLContent();
                // The transformation writes tmp/view.htm under the startup folder, and the browser
                // then opens that page. On failure only a message box is shown; details go to the
                // log.
                if(XsltDocTransformer.transformDocument(xmlContent.InnerXml, document, false)) {
                    GenericArmGUI.navigate(viewForm.WebBrowser, "file://" + Application.StartupPath + "/tmp/view.htm");
                    viewForm.ShowDialog();
                } else {
                    MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                }
            }
		}
		
		protected override XmlDocument getPreviewDocXMLContent() {
		    // Placeholder text that is kept when the file is missing or cannot be read.
		    string protocolTxt = "Протокол не найден, не обработан до стадии расшифровки или нет прав доступа!";
		    try {
                byte[] attContent = document.getFile();
                // The attachment is decoded as code page 1251; a null result keeps the
                // placeholder.
                if (attContent != null)
                    protocolTxt = Encoding.GetEncoding(1251).GetString(attContent);
            } catch (Exception e) {
                RennefenLogger.warn("Ошибка при попытке просмотреть протокол на 2НДФЛ: " + e.Message);
		    }
		    
            XmlDocument docXml = base.getPreviewDocXMLContent();
            try {
                XmlNode docNode = docXml.SelectSingleNode("Сообщение/Документ");
                XmlNode attNode = docXml.CreateNode(XmlNodeType.Element, "ТекстПротокола", null);
                // Setting InnerXml parses the text as XML markup. Text that is not a valid
                // fragment throws, and so does a missing Сообщение/Документ node. In either case
                // the catch returns the base preview without the protocol.
                attNode.InnerXml = protocolTxt;
                docNode.AppendChild(attNode);
                return docXml;
            } catch(Exception ex) {
                RennefenLogger.error("Ошибка генерации предпросмотра", ex);
                return docXml;
            }
		}

        public override List<string> getPluginAliasTypes() {
            // No alias types are registered for this plugin.
            return new List<string>();
        }
	}
}
