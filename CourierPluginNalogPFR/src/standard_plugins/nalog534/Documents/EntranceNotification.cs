/*
 * A document type whose parseDocNode reads nothing from the body.
 */
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents
{
    public class EntranceNotification : Document534Base
    {
        protected override void parseDocNode(XmlNode docNode)
        {
            
        }
    }
}
