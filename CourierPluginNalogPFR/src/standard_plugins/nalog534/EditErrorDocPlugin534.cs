/*
 * Preview plugin for error documents: when the preview XML has no error element, it adds the error
 * text and code taken from the document headers.
 */
using System;
using System.Xml;
using MelveLin.mns;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534 {
	public class EditErrorDocPlugin534 : EditDocPlugin534Base {
		protected override void init() {
			docType = "NALOG534IN";
			code = "07_01";
		}

		protected override XmlDocument getPreviewDocXMLContent() {
			XmlDocument xml = base.getPreviewDocXMLContent();
			XmlNodeList nodelist = xml.GetElementsByTagName("ошибка");
			// Any existing "ошибка" element means the preview already carries the error, so
			// nothing is added twice.
			if (nodelist != null && nodelist.Count > 0) return xml;

			try {
				XmlNode docnode = document.getDocumentXmlNode(xml);
				XmlUtil.AppendNode(docnode, "ошибка", document.getHeader("ошибка"));
				XmlUtil.AppendNode(docnode, "кодОшибки", document.getHeader("кодОшибки"));
			} catch (Exception ex) {
				RennefenLogger.warn("Ошибка добавления текста/кода ошибки в предпросмотр: " + ex.Message);
			}

			return xml;
		}
	}
}
