/*
 * Base abonent model. Built from XML, it takes the element's local name as its type and reads two
 * child tags. generateXml appends an element of that type under the parent and adds those children
 * in the UT2 namespace; overrides call it first and extend the returned node.
 */
using System.Xml;
using MelveLin.util;

namespace MelveLin.transport.pfredo
{
    public class PFREDOAbonent
    {
        public const string REGNOMER_TAG = "РегНомер";
        public const string ORGNAME_TAG = "НаименованиеКраткое";

        public string RegNum;
        public string Name;
        public string AbnType;

        public PFREDOAbonent()
        {
        }

        public PFREDOAbonent(XmlNode abnNode)
        {
            // Keeping the local name lets generateXml recreate an element with the same name it
            // was read from.
            AbnType = abnNode.LocalName;
            RegNum = PFREDOContainer.getTagTextSafe(abnNode, REGNOMER_TAG);
            Name = PFREDOContainer.getTagTextSafe(abnNode, ORGNAME_TAG);
        }

        public virtual XmlNode generateXml(XmlNode parent)
        {
            var node = XmlUtil.AppendNode(parent, AbnType, null);
            XmlUtil.AppendNodeWithNamespace(node, REGNOMER_TAG, PFREDOConsts.UT2_NS, RegNum);
            XmlUtil.AppendNodeWithNamespace(node, ORGNAME_TAG, PFREDOConsts.UT2_NS, Name);

            return node;
        }
    }
}
