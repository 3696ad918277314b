/*
 * Previews an error-notification document. It reshapes the stored XML so that the error
 * description becomes one element per text line, then passes the result to the XSLT transformer.
 */
using System;
using System.Xml;

using MelveLin.util;
using MelveLin.GUI;

using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;


namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
    /// Плагин просмотра отбивки об ошибке
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrErrorEditPlugin : DefaultEditDocPlugin
    {
        /// <summary>
        /// Binds the plugin to the same document type string that the exchange plugin uses.
        /// </summary>
        protected override void init()
        {
            docType = "ОшибкаОбработкиПакета";
        }

        /// <summary>
        /// Any failure while parsing, reshaping or transforming ends the preview without a message.
        /// </summary>
        public override void previewDocument()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(document.getDocContentXML());
                XmlNode description = doc.SelectSingleNode("/Сообщение/Документ/ошибка/описание");
                string desc = description.InnerXml;
                // InnerXml keeps escaped markup as it is. For example, "a\r\nb" becomes
                // <ошибка><описание><line>a</line><line>b</line></описание></ошибка>.
                desc = "<ошибка><описание><line>" + desc.Replace("\r\n", "</line><line>") + "</line></описание></ошибка>";
                XmlDocument descDoc = new XmlDocument();
                descDoc.LoadXml(desc);
                // The original ошибка node is removed and the rebuilt one is appended under
                // Документ.
                doc.SelectSingleNode("/Сообщение/Документ").RemoveChild(doc.SelectSingleNode("/Сообщение/Документ/ошибка"));
                doc.SelectSingleNode("/Сообщение/Документ").AppendChild(doc.ImportNode(descDoc.DocumentElement, true));
                Courier.NET.GUI.XsltDocTransformer.transformDocument(doc.OuterXml, document, true);
            }
            catch
            {
            }
        }
    }
}
