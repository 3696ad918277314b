/*
 * Operator abonent: built empty, its type is the operator constant; built from XML, its type is
 * the element's own name.
 */
using System.Xml;

namespace MelveLin.transport.pfredo
{
    public class PFREDOAbnOperator : PFREDOAbonent
    {
        public PFREDOAbnOperator() : base()
        {
            AbnType = PFREDOConsts.ABN_TYPE_OPERATOR;
        }

        public PFREDOAbnOperator(XmlNode abnNode) : base(abnNode)
        {
        }
    }
}
