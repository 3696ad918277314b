using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MelveLin.mns
{
    public static class XsdUtil
    {
        /// <summary>
        /// Adds to schemas the files the schema includes or imports (xs:include, xs:import,
        /// xs:redefine), recursively, each once, with paths relative to the schema that names them.
        /// </summary>
        public static void getAllSchemas(string xsdPath, List<string> schemas)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xsdPath);
            string dir = Path.GetDirectoryName(xsdPath);
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                if (n.NamespaceURI != "http://www.w3.org/2001/XMLSchema") continue;
                if (n.LocalName != "include" && n.LocalName != "import" && n.LocalName != "redefine") continue;
                XmlAttribute loc = n.Attributes["schemaLocation"];
                if (loc == null || loc.Value.Contains("://")) continue;
                string path = Path.Combine(dir, loc.Value);
                if (schemas.Contains(path) || !File.Exists(path)) continue;
                schemas.Add(path);
                getAllSchemas(path, schemas);
            }
        }
    }
}
