/*
 * Parses the body of an acceptance receipt into public fields. The receipt details go through
 * GenericNotificationInfo, and the sender and taxpayer each go through AbonentInfo. The receiving
 * and confirming tax-authority codes and names are read directly as attributes.
 */
using MelveLin.util;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents
{
    public class AcceptQuittanceDoc : Document534Base
    {
        public GenericNotificationInfo quittanceInfo;
        public AbonentInfo sender;
        public AbonentInfo taxpayer;
        public string taxCodeRcp;
        public string taxAgNameRcp;
        public string taxCodeConfirmer;
        public string taxAgNameConfirmer;

        protected override void parseDocNode(XmlNode docNode)
        {
            XmlNode quitNode = docNode.SelectSingleNode("СвКвит");
            quittanceInfo = new GenericNotificationInfo();
            quittanceInfo.parse(quitNode);

            // Only the first child under СвОтпр is parsed. If СвОтпр is absent, SelectSingleNode
            // gives null and this line throws, so the element is required.
            XmlNode senderNode = docNode.SelectSingleNode("СвОтпр").ChildNodes[0];
            sender = new AbonentInfo();
            sender.parse(senderNode);

            XmlNode taxpayerNode = docNode.SelectSingleNode("СвНП").ChildNodes[0];
            taxpayer = new AbonentInfo();
            taxpayer.parse(taxpayerNode);

            // The recipient authority's code and name come from the СвНалОргПост child. The
            // confirming authority's code and name sit as attributes on the document node itself.
            XmlNode taxRcpNode = docNode.SelectSingleNode("СвНалОргПост");
            taxCodeRcp = XmlUtil.getAttrValue(taxRcpNode, "КодНО");
            taxAgNameRcp = XmlUtil.getAttrValue(taxRcpNode, "НаимНО");
            taxCodeConfirmer = XmlUtil.getAttrValue(docNode, "КодНОПодт");
            taxAgNameConfirmer = XmlUtil.getAttrValue(docNode, "НаимНОПодт");
        }
    }
}
