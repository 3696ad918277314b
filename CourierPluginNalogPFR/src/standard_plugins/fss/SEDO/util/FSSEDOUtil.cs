/*
 * Helpers for incoming SEDO XML: one copies a tag's text or attribute into a document header and
 * returns the value, the other joins name parts into a single full-name string.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
    public class FSSEDOUtil : FSSGOSTUtil
    {
        public static string addXmlDocHeaderFromIncomingTag(CourierDocument document, XmlDocument xmlBody, XmlNode docNode, 
            string tagName, string tagNS = "*", string attrName ="", string headerName = "", Func<string, string> convert = null, bool isMainHeader = true, bool addIfEmpty = true)
        {
            XmlNodeList nodes = xmlBody.GetElementsByTagName(tagName, tagNS);
            string value = "";
            if (nodes.Count > 0)
            {
                // Only the first matching tag is used; later ones are ignored.
                var node = nodes[0];
                value = (string.IsNullOrEmpty(attrName) ? node.InnerText : XmlUtil.getAttrValue(node, attrName)) ?? "";
                // An empty header name defaults to the tag name, or to tag_attr, e.g. tag "eln"
                // with attribute "id" gives "eln_id".
                if (string.IsNullOrEmpty(headerName)) headerName = string.IsNullOrEmpty(attrName) ? tagName : tagName + "_"+ attrName ;
            }
            // convert also runs on the empty value of a tag that is missing.
            if (convert != null) value = convert(value);
            if (addIfEmpty || !string.IsNullOrEmpty(value))
                document.addXmlDocHeader(docNode, headerName, value, isMainHeader);
            // Returns the converted value whether or not a header was written.
            return value;
        }


        public static string getFIO(XmlNode fioNode)
        {
            var lastNameNode = XmlUtil.getFirstSubnodeByTagLocalName(fioNode, "lastName");
            var firstNameNode = XmlUtil.getFirstSubnodeByTagLocalName(fioNode, "firstName");
            var middleNameNode = XmlUtil.getFirstSubnodeByTagLocalName(fioNode, "middleName");
            // The null-conditional access turns missing parts into empty text and Trim drops outer
            // spaces, e.g. only lastName A gives "A".
            return (lastNameNode?.InnerText + " " + firstNameNode?.InnerText + " " + middleNameNode?.InnerText).Trim();
        } 
    }
}
