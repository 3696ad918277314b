/*
 * Previews an incoming protocol by passing the document's stored XML content to the XSLT
 * transformer.
 */
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogNOProtocolEditPlugin : DefaultEditDocPlugin
    {
        protected override void init()
        {
            docType = "NALOG-IN";
            code = "ПРОТОКОЛ";
        }
        
        public override void previewDocument()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(document.getDocContentXML());
                XsltDocTransformer.transformDocument(doc.OuterXml, document, true);
            }
            catch(Exception e)
            {
                // On failure, the error text is written to preview.htm in the temp folder,
                // replacing any earlier preview there.
                File.WriteAllText(GenericArmEngine.TempPath + "/preview.htm", "ОШИБКА ПРЕДПРОСМОТРА: " + e.Message);
            }
        }
    }
}
