/*
 * Rewrites a loaded XML document in place and returns it. The method checks the root and document
 * markers, updates the identifier and format-version attributes, removes address elements for
 * newer format versions and changes the КНД code. Finally it lifts the ПрОблПолн elements out of
 * ПолнДов and deletes ПолнДов. The path overload loads the file and uses the default format
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace MelveLin.util
{
  public class DoverConverter
  {

    public static XmlDocument ConvertToNewDover(String path)
    {
      XmlDocument xml = new XmlDocument();
      xml.Load(path);
      return ConvertToNewDover(xml);
    }

    public static XmlDocument ConvertToNewDover(XmlDocument xml, string formatVersion = "5.02")
    {
      XmlElement root = xml.DocumentElement;
      if (!root.Name.Equals("Файл"))
      {
        throw new Exception("Разбираемый файл не является доверенностью");
      }

      string id = XmlUtil.getAttrValue(root, "ИдФайл");
      XmlUtil.setAttrValue(root, "ИдФайл", id.Replace("NO_DOVER_", "ON_DOV_"));
      XmlUtil.setAttrValue(root, "ВерсФорм", formatVersion);
      XmlNode docNode = root.GetElementsByTagName("Документ")[0];

      // An absent Документ element gives null from the list indexer, which leads to this
      // exception.
      if (docNode == null)
      {
        throw new Exception("Документ не является доверенностью!");
      }

      // Uses culture-sensitive string comparison, so "5.02" or "5.1" removes every АдрРФ element
      // in the document while "5.01" keeps them. The nodes are copied to a list before removal so
      // the loop does not walk a node list that changes as nodes are removed.
      if (formatVersion.CompareTo("5.02") >= 0)
      {
        var nodes = xml.GetElementsByTagName("АдрРФ").Cast<XmlNode>();
        List<XmlNode> lst = new List<XmlNode>( nodes );
        for (int i = 0; i < lst.Count; ++i)
        {
          var node = lst[i];
          node.ParentNode.RemoveChild(node);
        }
      }

      // This check runs after the earlier edits, so a document rejected here already has ИдФайл
      // and ВерсФорм changed, and possibly АдрРФ removed.
      string KND = XmlUtil.getAttrValue(docNode, "КНД");

      if (!KND.Equals("1166005"))
      {
        throw new Exception("Документ не является старой довернностью, КНД должен быть 1166005!");
      }

      XmlUtil.setAttrValue(docNode, "КНД", "1167005");

      XmlNode documentNode = root.SelectSingleNode("Документ/СвУпПред");
      XmlNodeList prOblPolnList = root.SelectNodes("Документ/СвУпПред/ПолнДов/ПрОблПолн");
      // Each PrependChild moves the node from ПолнДов to the front of СвУпПред, reversing their
      // order: A then B ends up as B, A.
      foreach (XmlNode prOblPolnNode in prOblPolnList.Cast<XmlNode>().ToList())
      {
        documentNode.PrependChild(prOblPolnNode);
      }
      XmlNode polnDovNode = root.SelectSingleNode("Документ/СвУпПред/ПолнДов");
      documentNode.RemoveChild(polnDovNode);
      return xml;
    }
  }
}
