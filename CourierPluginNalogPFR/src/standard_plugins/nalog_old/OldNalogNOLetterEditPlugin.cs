/*
 * Previews an incoming tax-office letter. The stored text file is read as Windows-1251,
 * XML-escaped, split into line elements at each CRLF, placed inside /Сообщение/Документ in the
 * document's XML, and rendered by the XSLT transformer.
 */
using System;
using System.Text;
using System.Xml;
using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogNOLetterEditPlugin : DefaultEditDocPlugin
    {
        protected override void init()
        {
            docType = "NALOG-IN";
            code = "ПИСЬМОИФНС";
        }
        
        public override void previewDocument()
        {
            // Any failure, such as a missing Документ node, ends the preview silently with no
            // message.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(document.getDocContentXML());
                //вставляем простой текст а то XslTransform не берет болл концы
                string s = System.Text.Encoding.GetEncoding(1251).GetString(engine.getFileStore().readFile(document.Id, document.filename, true));
                s = System.Security.SecurityElement.Escape(s);
                // For example, a\r\nb becomes <line>a</line><line>b</line>. Escaping first keeps <
                // and & in the text from breaking the markup.
                s = "<line>" + s.Replace("\r\n", "</line><line>") + "</line>";
                doc.SelectSingleNode("/Сообщение/Документ").InnerXml = s;
                XsltDocTransformer.transformDocument(doc.OuterXml, document, true);
            }
            catch { }            
        }
    }
}
