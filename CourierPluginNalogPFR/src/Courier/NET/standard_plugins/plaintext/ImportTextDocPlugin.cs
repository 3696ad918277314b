/*
 * Sets up the import of a plain text file as a TEXT document on top of the office document import
 * base: encoding, name mask, prefix and suffix. Any content is accepted, and the XML keeps the
 * original file name and the form text.
 */
using System;
using System.Text;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;
using MelveLin;
using MelveLin.GUI;
using Courier.NET.standard_plugins.nalog;

namespace Courier.NET.standard_plugins.plaintext
{
    public class ImportTextDocPlugin : ImportNalogOfficeDocPlugin
    {
		protected override void init()
        {
			docType = "TEXT";
			encoding = Encoding.GetEncoding(1251);
			isEditingGeneratedFileNameAllowed = true;
			// Example of a matching name: T1234567890_123456789_12341234_24_00000001.doc, where
			// the first part is either 12 digits or 10 digits, underscore, 9 digits.
			filemask = "^T(\\d{12}|\\d{10}_\\d{9})_\\d{8}_\\d{2}_\\d{8}\\.doc$";
			SUFFIX = ".doc";
			PREFIX = "T";
            isTesterApplicable = false;
		}
		protected override XmlDocument generateXmlContent()
		{
			XmlDocument MsgXML = document.generateXmlHeaders();
			XmlNode docNode = document.getDocumentXmlNode(MsgXML);
			MelveLin.util.XmlUtil.setAttrValue(docNode, "ИсходноеИмяФайла", originalFileName);
			
			XmlNode mcNode = MsgXML.CreateElement("Содержимое");
			mcNode.AppendChild(MsgXML.CreateTextNode(cdf.MsgTextBox.Text.Trim()));
			docNode.AppendChild(mcNode);
			return MsgXML;
		}
	    public override string getFileDialogFilter()
		{
			return "Текстовые файлы|*.txt";
		}
		
		/// <summary>
		/// Content is not checked, so any file is accepted.
		/// </summary>
		protected override bool parseFile(string filename, byte[] content)
		{
                return true;
        } 

		protected override string getFormTitle()
		{
			return "Импорт простого текстового файла";
		}
    }
}
