/*
 * Abonent subtype that adds Inn and Kpp to the base number and name, reading them from an abonent
 * element and writing them after the base children.
 */
using System.Xml;
using MelveLin.util;

namespace MelveLin.transport.pfredo
{
    public class PFREDOAbnStrahovatel : PFREDOAbonent
    {
        public const string INN_TAG = "ИНН";
        public const string KPP_TAG = "КПП";

        public string Inn;
        public string Kpp;

        public PFREDOAbnStrahovatel() : base()
        {
            AbnType = PFREDOConsts.ABN_TYPE_STRAHOVATEL;
        }

        /// <summary>
        /// The base constructor runs first and sets the type, number and name, so this one only
        /// reads the two extra tags.
        /// </summary>
        public PFREDOAbnStrahovatel(XmlNode abnNode) : base(abnNode)
        {
            Inn = PFREDOContainer.getTagTextSafe(abnNode, INN_TAG);
            Kpp = PFREDOContainer.getTagTextSafe(abnNode, KPP_TAG);
        }

        public override XmlNode generateXml(XmlNode parent)
        {
            var node = base.generateXml(parent);
            
            XmlUtil.AppendNodeWithNamespace(node, INN_TAG, PFREDOConsts.UT2_NS, Inn);
            // Kpp is optional: a null or empty value writes no element, while Inn is appended
            // every time.
            if (!string.IsNullOrEmpty(Kpp))
            {
                XmlUtil.AppendNodeWithNamespace(node, KPP_TAG, PFREDOConsts.UT2_NS, Kpp);
            }

            return node;
        }
    }
}
