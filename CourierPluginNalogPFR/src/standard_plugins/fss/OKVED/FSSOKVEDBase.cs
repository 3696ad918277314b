/*
 * Base class for SOAP clients of the okvedconfirm service. It declares the "ns1" prefix both on
 * the root of the generated envelope and in the namespace manager used for queries, so built and
 * parsed messages use the same prefix. It also supplies the systemInfo block with the product
 * name, product version and spec version "1.2".
 */
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    public abstract class FSSOKVEDBase : FSSSOAPBase
    {
        public FSSOKVEDBase()
        {
        }

        public FSSOKVEDBase(string soap)
            : base(soap)
        {
        }

        protected override void generateSOAPTemplateExtra(XmlNode body, string methodName)
        {
            XmlDocument doc = body.OwnerDocument;
            XmlElement root = doc.DocumentElement;
            // The prefix is set on the document root, not on the body, so it is in scope for the
            // whole envelope.
            root.SetAttribute("xmlns:ns1", "http://ws.fss.ru/services/okvedconfirm");
        }

        protected override void addExtraNamespaces(System.Xml.XmlNamespaceManager ns)
        {
            ns.AddNamespace("ns1", "http://ws.fss.ru/services/okvedconfirm");
        }

        /// <summary>
        /// Static, so callers can build the block without a client instance.
        /// </summary>
        public static FSSOkved.systemInfo generateSystemInfo()
        {
            return new FSSOkved.systemInfo { 
                    software = GenericArmEngine.ProductName,
                    softwareVersion = GenericArmEngine.ProductVersion,
                    specVersion = "1.2"
            };
        }
    }
}
