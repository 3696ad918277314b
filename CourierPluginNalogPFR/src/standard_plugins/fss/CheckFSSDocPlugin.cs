/*
 * Checks FSS XML documents against an XSD schema chosen by the document's format version.
 * check(byte[]) loads the content, reads the version from top-level processing instructions whose
 * name starts with "F4", resolves a schema name through MNSFileParser over "XDesc" keyed by
 * LifeSpanCode and version, and then validates with XmlUtil.xsdCheck. Subclasses either preset
 * xsdName and LifeSpanCode in init() or let the lookup choose them. The fields xsdName,
 * lookedUpXsdName, additionalSchemas and errors persist between calls on the same instance. A
 * document with no resolvable schema passes after an informational message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using MelveLin.mns;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using System.IO;
using MelveLin.util;
using Courier.NET.GUI;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]    
    public class CheckFSSDocPlugin : DefaultCheckDocPlugin
    {       
        /// <summary>
        /// An empty value means the schema is looked up by version; a non-empty value that differs
        /// from the last looked-up name is used as is.
        /// </summary>
        protected string xsdName = "";
        /// <summary>
        /// Holds the last name returned by getXsdName, so check() can tell a looked-up name from
        /// one preset by a subclass.
        /// </summary>
        private string lookedUpXsdName = null;
        /// <summary>
        /// Holds the schemas included by the main xsd. It is filled once, when empty, in
        /// checkByXsdSchema and reused on later checks.
        /// </summary>
        protected List<string> additionalSchemas = new List<string>();
        /// <summary>
        /// Key for the schema lookup; if it is empty, getXsdName sets it to code.
        /// </summary>
        protected string LifeSpanCode = "";
        protected List<string> errors = new List<string>();

        protected override void init()
        {
            docType = "ФСС";
        }

        public override bool check()
        {
            return check(document.getDocContent());
        }

        public override bool check(byte[] content)
        {
            // Starts each check with a fresh error list; checkXsd replaces it again with the
            // validator's result.
            errors = new List<string>();
            XmlDocument doc = new XmlDocument();
            // Malformed XML throws here and the exception is not caught in this method.
            doc.Load(new MemoryStream(content));
            version = getFSSFormatVersion(doc);
            bool result = true;
            // A schema name set by a subclass takes priority; an empty or previously looked-up one
            // is looked up by version.
            if (String.IsNullOrEmpty(xsdName) || xsdName == lookedUpXsdName)
            {
                string name = getXsdName(version);
                // If the looked-up name changes, for example from a.xsd to b.xsd, the cached
                // included schemas belong to the old file and are cleared so they are collected
                // again.
                if (lookedUpXsdName != null && name != lookedUpXsdName) additionalSchemas.Clear();
                xsdName = lookedUpXsdName = name;
            }

            if (!String.IsNullOrEmpty(xsdName))
            {
                result = checkXsd(document.filename, content);
            }
            else
            {
                CourierGUI.Instance.showMessage("Для данного документа отсутствует схема для проверки, поэтому он считается прошедшим ФЛК по умолчанию.");
            }
            return result;
        }

        protected virtual string getFSSFormatVersion(XmlDocument xmlDoc)
        {
            string result = "";
            try
            {
                // Only processing instructions directly under the document node are examined, not
                // those inside elements.
                List<XmlNode> nodes = xmlDoc.ChildNodes.OfType<XmlProcessingInstruction>().ToList<XmlNode>();
                foreach (XmlNode pi in nodes)
                {
                    RennefenLogger.infoDevMode(pi.Name);
                    if (!pi.Name.StartsWith("F4")) continue;                    
                    // Splits on space, double quote, equals sign and apostrophe; for example,
                    // InnerText version="1.1" becomes ["version", "1.1"], which gives "1.1". If
                    // several pairs match, the last one wins, and the loop stops at Length-1 so
                    // k+1 stays in range.
                    string[] attrs = pi.InnerText.Split(" \"='".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                    for (var k = 0; k < attrs.Length - 1; k++)
                    {
                        if (attrs[k] == "version")
                        {
                            result = attrs[k + 1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не смогли извлечь версию формата: " + ex.Message);
            }
            RennefenLogger.infoDevMode("Версия формата документа: " + result);
            return result;
        }

        protected virtual string getXsdName(string version)
        {
            MNSFileParser fp = new MNSFileParser("XDesc");
            try
            {
                // This fallback is stored in the field, so later calls reuse the same key even if
                // code changes.
                if (String.IsNullOrEmpty(LifeSpanCode)) LifeSpanCode = this.code;
                string xname = fp.getXsdName(LifeSpanCode, version);
                RennefenLogger.infoDevMode("Схема: " + xname + " для " + LifeSpanCode + " " + version);
                return xname;
            }
            catch (Exception)
            {
                // Any lookup failure returns an empty name, which check() treats as having no
                // schema and therefore passing.
                CourierGUI.Instance.showWarningMessage(
                    "Отсутствует схема проверки для версии " + version);
                return "";
            }
        }

        protected virtual bool checkXsd(string filename, byte[] content)
        {
            errors = checkByXsdSchema(filename, content);
            // A null or empty error list counts as a successful validation.
            bool result = errors == null || errors.Count == 0;
            if (!result)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string s in errors)
                {
                    sb.AppendLine(s);
                }
                CourierGUI.Instance.showWarningMessage("Документ не прошел проверку по схеме:\r\n" + sb.ToString());
            }
            return result;
        }

        protected virtual List<string> checkByXsdSchema(string filename, byte[] content)
        {
            RennefenLogger.infoDevMode("Проверяем xsd встроенным парсером...");
            // The include list is collected only on the first validation, or after check() has
            // cleared it.
            if (additionalSchemas.Count == 0)
            {
                XsdUtil.getAllSchemas("XDesc/" + xsdName, additionalSchemas);
            }
            return XmlUtil.xsdCheck(content, "XDesc/" + xsdName, additionalSchemas);
        }
    }
}
