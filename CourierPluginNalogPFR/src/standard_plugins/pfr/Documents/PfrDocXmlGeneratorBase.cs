/*
 * Base generator that builds the transport XML for pension-fund documents from an edit form.
 * generateXMLForTransport creates an empty XmlDocument and passes it to generateXmlInternal, which
 * is empty here, so subclasses must fill the document. addPFRNamespaces registers the two standard
 * prefixes and then calls addExtraNamespaces for any others a subclass needs.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.GUI;
using MelveLin.util;
using System.Xml;
using Courier.NET.Utils;
using Courier.NET.standard_plugins.pfr.sved;

namespace CourierPluginNalogPFR.standard_plugins.pfr.Documents
{
    public class PfrDocXmlGeneratorBase : BasicFormatXMLGenerator
    {
        protected CourierDocumentBaseForm form;
        public PfrDocXmlGeneratorBase(CourierDocumentBaseForm form) : base()
        {
            this.form = form;
        }

        public override XmlDocument generateXMLForTransport()
        {
            XmlDocument xmlForParsing = new XmlDocument();
            this.generateXmlInternal(xmlForParsing);
            return xmlForParsing;
        }

        protected virtual void generateXmlInternal(XmlDocument xml)
        {
        }

        protected virtual void addPFRNamespaces(XmlNode root)
        {
            XmlUtil.addNameSpace(root, "АФ5", "http://пф.рф/АФ/2018-12-07");
            XmlUtil.addNameSpace(root, "УТ2", "http://пф.рф/УТ/2017-08-21");
            this.addExtraNamespaces(root);
        }

        protected virtual void addExtraNamespaces(XmlNode root)
        {

        }
    }
}
