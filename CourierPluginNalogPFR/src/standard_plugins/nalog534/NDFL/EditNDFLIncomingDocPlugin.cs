/*
 * Views incoming 2-NDFL protocol documents of code 08_04. The base preview XML gets the protocol
 * file's text embedded under Сообщение/Документ. That XML is run through the XSLT printable-form
 * transformer into a temporary view.htm, which is shown in a modal browser form.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.GUI;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	[Courier.NET.engine.CourierDocPlugin()]
	public class EditNDFLIncomingDocPlugin : EditDocPlugin534Base
	{	
		protected override void init() {
			base.init();
			code = "08_04";
		}

		protected override string getExtension() {
			return getExtension(document.filename);
		}

		/// <summary>
		/// Returns an empty string in place of signature data for the HTML view.
		/// </summary>
		protected override string askAndAppendSignDataToHtml()
		{
			return "";
		}
		
		/// <summary>
		/// If the transform fails, the user is told and the method returns without showing the
		/// form. The using block disposes the form either way.
		/// </summary>
		public override void view() {
			using(Courier.NET.ViewDocForm view = new Courier.NET.ViewDocForm())
            {
                view.Filename = document.filename;
                view.Text = "Просмотр документа " + document.filename + " " + document.description;
				XmlDocument xml = getPreviewDocXMLContent();
                if (!Courier.NET.GUI.XsltDocTransformer.transformDocument(xml.InnerXml, document, false))
                {
                    MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                    return;
                }

                GenericArmGUI.navigate(view.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
                view.ShowDialog();            
            }
		}	
		
		/// <summary>
		/// When the file is missing, unreadable or null, the placeholder message stays. Read errors
		/// are only logged as warnings.
		/// </summary>
		protected override XmlDocument getPreviewDocXMLContent() {
			// добавления печатной версии протокола в предпросмотр
			string xmlMsg = "Протокол не найден, не обработан до стадии расшифровки или нет прав доступа!";
			try {
				byte[] msg = document.getFile();
				if (msg != null) {
					xmlMsg = System.Text.Encoding.GetEncoding(1251).GetString(msg);
				}
			} catch (Exception e) {
				RennefenLogger.warn("Ошибка при попытке просмотреть протокол на 2НДФЛ: " + e.Message);
			}

			XmlDocument xml = base.getPreviewDocXMLContent();
			try {
				// If the base preview has no Сообщение/Документ node, SelectSingleNode yields null
				// and the append throws. The caught error then leaves the base XML returned
				// without the protocol text.
				XmlNode doc = xml.SelectSingleNode("Сообщение/Документ");
				XmlNode dataNode = xml.CreateNode(XmlNodeType.Element, "ТекстПротокола", null);
				dataNode.InnerXml = xmlMsg;	// чтобы не проэкранировались угловые скобки, пишем напрямую
				doc.AppendChild(dataNode);
				return xml;
			} catch (Exception ex) {
				RennefenLogger.error("Ошибка генерации предпросмотра", ex);
				return xml;
			}
		}

	    /// <summary>
	    /// Returns an empty list, so no extra alias types are reported for this plugin.
	    /// </summary>
	    public override System.Collections.Generic.List<string> getPluginAliasTypes(){
            return new System.Collections.Generic.List<string>();
	    }
    }
}
