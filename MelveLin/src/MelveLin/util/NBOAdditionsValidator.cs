/*
 * Decides which documents may carry attachments and which attachment names and extensions each one
 * accepts, using rules from an XML file in the application's config folder. It also lists the
 * attachments a document names inside its own XML. Document and attachment file names are matched
 * by a key made of their first two underscore-separated parts, uppercased. The rule lookups call
 * checkInfo first, so the static tables fill on first use, and later calls reuse them once
 * anything has loaded. getInnerAttachements finds the named files through config lookup tags, or
 * through an attribute scan for NO_NDS documents, and checks each one with canAttach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using MelveLin.util;
using MelveLin.GUI;
using System.Windows.Forms;

namespace MelveLin.util
{
    /// <summary>
    /// Валидатор для документов, имеющих право содержать вложения (прирост остатка на счетах, ...)
    /// </summary>
    public static class NBOAdditionsValidator
    {
        /// <summary>
        /// Document type key, then attachment prefix, then the allowed uppercased extensions; an
        /// empty inner dictionary means the type accepts any attachment.
        /// </summary>
        private static Dictionary<string, Dictionary<string, List<string>>> noAdditionsInfo = new Dictionary<string, Dictionary<string, List<string>>>();
        /// <summary>
        /// Lookup tag specs per document type, each either a tag path or "path@attribute", consumed
        /// by getInnerAttachements.
        /// </summary>
        private static Dictionary<string, List<string>> tagsToSearch = new Dictionary <string, List<string>>();
        private static string pathToXml = Application.StartupPath + "/config/NboAdditionsConfig.xml";

        /// <summary>
        /// Every prefix read from the config in load order, duplicates included, because it is
        /// appended before the duplicate check result is known.
        /// </summary>
        private static List<string> allAdditionsPrefixes = new List<string>();
        /// <summary>
        /// Document types whose attachment names are written without extensions and must be
        /// resolved against files on disk.
        /// </summary>
        private static HashSet<string> withoutExts = new HashSet<string>();

        //ensures that info is loaded
        public static void checkInfo()
        {
            // An empty table is the only load trigger, so a missing or fully failing config file
            // is retried on every call.
            if (noAdditionsInfo.Count == 0)
                loadXml();
        }

        private static void loadXml()
        {
            lock (noAdditionsInfo)
            {
                // Without the file no rules load, so getRule returns null and no document can have
                // attachments.
                if (!File.Exists(pathToXml))
                    return;

                try
                {
                    var xml = new XmlDocument();
                    xml.Load(pathToXml);
                    foreach (XmlNode node in xml.GetElementsByTagName("Nbo"))
                    {
                        var dict = new Dictionary<string, List<string>>();
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            // Prefixes and types are uppercased here because every lookup
                            // uppercases the file name before matching.
                            var prefix = XmlUtil.getAttrValue(child, "prefix").ToUpper();

                            // Splits on comma, semicolon or space, so "PDF, XML" yields three
                            // entries, one of them empty.
                            var list = XmlUtil.getAttrValue(child, "availableTypes").Split(",; ".ToArray()).ToList();
                            list = list.Select(x => x.ToUpper()).ToList();

                            // The first entry for a repeated prefix wins; later ones are only
                            // logged.
                            if (!dict.ContainsKey(prefix))
                                dict.Add(prefix, list);
                            else
                            {
                                RennefenLogger.warn("Дубликат для префикса " + prefix + " в типе " + XmlUtil.getAttrValue(node, "type") + ", будет пропущен!");
                            }

                            allAdditionsPrefixes.Add(prefix);
                        }

                        var typeName = XmlUtil.getAttrValue(node, "type").ToUpper();

                        // Only a literal "true" in any letter case switches the type to
                        // extensionless names; a missing attribute counts as false.
                        var hasWithoutExts = XmlUtil.getAttrValue(node, "withoutExts", "false").Equals("true", StringComparison.OrdinalIgnoreCase);
                        if(hasWithoutExts)
                                withoutExts.Add(typeName);

                        // A repeated type keeps its first rule set and lookup tags, although its
                        // prefixes have already been added to allAdditionsPrefixes.
                        if (!noAdditionsInfo.ContainsKey(typeName))
                        {
                            noAdditionsInfo.Add(typeName, dict);
                            tagsToSearch.Add(typeName, XmlUtil.getAttrValue(node, "lookupTags").Split(",; ".ToArray()).ToList());
                            
                        }
                        else
                        {
                            RennefenLogger.warn("Дубликат для типа " + typeName + ", будет пропущен!");
                        }

                    }

                }
                catch (Exception ex)
                {
                    // Anything loaded before the failure stays in the tables, so a broken file can
                    // leave a partial rule set.
                    RennefenLogger.warn("Ошибка при загрузке файла правил вложений: " + ex.Message + ", часть правил могла не загрузиться!");
                }

            }
        }
      
        public static Dictionary<string,List<string>> getRule(string fname)
        {
            checkInfo();

            // For example "ab_cd_001.xml" becomes key "AB_CD"; names with no underscore have no
            // key and get null.
            var split = fname.ToUpper().Split("_".ToArray());
            if (split.Length < 2)
                return null; 

            Dictionary<string, List<string>> res = null;
            if (!noAdditionsInfo.TryGetValue(split[0] + "_" + split[1], out res))
                return null;

            return res;
        }

        /// <summary>
        /// Builds the same two-part key as getRule and returns it through prefix, even when no tags
        /// exist for it; prefix stays empty when the name has no underscore.
        /// </summary>
        public static List<string> getLookupTags(string fname, out string prefix)
        {
            prefix = "";

            checkInfo();

            var split = fname.ToUpper().Split("_".ToArray());
            if (split.Length < 2)
                return null;

            List<string> res = null;
            prefix = split[0] + "_" + split[1];
            if (!tagsToSearch.TryGetValue(prefix, out res))
                return null;

            return res;

        }

        /// <summary>
        /// Returns the shared list itself, so a caller that changes it changes what later callers
        /// see.
        /// </summary>
        public static List<string> getAdditionsPrefixes()
        {
            checkInfo();
            return allAdditionsPrefixes;
        }


        public static bool canHaveAttachments(string fname)
        {
            var rule = getRule(fname);
           
            if (rule == null)
                return false;

            return true;
        }

        public static bool canAttach(string fname, string attachment)
        {
            // Only the part after the last backslash is matched, so a full Windows path can be
            // passed.
            if (attachment.Contains("\\"))
                attachment = attachment.Split(new char[] { '\\' }).Last();

            var split = attachment.ToUpper().Split("_".ToArray());
            if (split.Length < 2)
                return false;

            var rule = getRule(fname);
            if (rule == null)
                return false;

            // A type listed with no child prefixes accepts any attachment whose name has a
            // two-part prefix.
            if (rule.Count == 0)
                return true;

            var prefix = split[0] + "_" + split[1];

            if (!rule.Keys.Contains(prefix))
                return false;
            
            var exts = rule[prefix];
            // A prefix with no extension list accepts any extension.
            if(exts.Count == 0)
                return true;

            // Path.GetExtension keeps the dot, so the config must list ".PDF" rather than "PDF"
            // for a file "AB_CD_1.pdf" to pass.
            var fnExt = Path.GetExtension(attachment).ToUpper();
            return exts.Contains(fnExt);

            
        }

        /// <summary>
        /// With a path such as "A/B/C", it searches every element named C and keeps those whose
        /// XmlUtil.getFullPath equals "A/B/C". It then returns their inner text, or the named
        /// attribute's value when attrName is given.
        /// </summary>
        private static List<string> getBuhAttNames(XmlDocument xml, string tagName, string attrName)
        {
            var res = new List<string>();
            var tn = tagName;
            var lindex = tn.LastIndexOf("/");
            if (lindex >= 0)
                tn = tn.Substring(lindex + 1);

            var repNotes = new List<XmlNode>(xml.GetElementsByTagName(tn).Cast<XmlNode>());
            if (lindex >= 0)
            {
                repNotes = repNotes.Where(p => XmlUtil.getFullPath(p) == tagName).ToList();
            }

            foreach (XmlNode node in repNotes)
            {
                if (string.IsNullOrEmpty(attrName))
                    res.Add(node.InnerText);
                else
                    res.Add(XmlUtil.getAttrValue(node, attrName));
            }

            return res;
        }

        /// <summary>
        /// Получить список вложений внутри документа, надо указать полный путь к файлу документа
        /// </summary>
        public static List<string> getInnerAttachements(string fname)
        {
            var res = new List<string>();


            // Only the bare name is used for matching, while fname stays a full path for loading
            // the XML and locating sibling files.
            var fileName = Path.GetFileNameWithoutExtension(fname);

            // NO_NDS documents skip the lookup tags and scan the attributes of the children of the
            // first "НДС" element.
            if (fileName.StartsWith("NO_NDS"))
            {
                var xml = new XmlDocument();
                xml.Load(fname);
                var node = xml.GetElementsByTagName("НДС")[0];
                if (node != null)
                {
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child != null)
                        {
                            foreach (XmlAttribute attr in child.Attributes)
                            {
                                var trimmedRnd = XmlUtil.getAttrValue(child, attr.Name);
                                // Any attribute value starting with NO_NDS is taken as an
                                // attachment reference, whatever the attribute is called.
                                if (trimmedRnd.StartsWith("NO_NDS", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Any such reference without ".xml" aborts the whole listing
                                    // with an exception rather than a warning.
                                    if (!trimmedRnd.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                                        throw new Exception("В файле НБО указано приложение неизвестного формата");

                                    // References that fail the rules are dropped silently here,
                                    // unlike the other branch, which keeps them with a warning.
                                    if (canAttach(fileName, trimmedRnd))
                                        res.Add(trimmedRnd);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                string prefix;
                var tagsToSearch = getLookupTags(fileName, out prefix);
                var rootDir = new DirectoryInfo(Path.GetDirectoryName(fname));

                // Both keys are uppercased two-part prefixes, so the lookup works only when the
                // document's type key itself is in the extensionless set.
                var fHasNoExts = withoutExts.Contains(prefix);

                if (tagsToSearch != null && tagsToSearch.Count > 0)
                {
                    RennefenLogger.infoDevMode("Для файла " + fname + " нашли тэги просмотра: " + TextUtils.getCommaSeparatedList(tagsToSearch, false, ","));
                    var attList = getInnerAttachements(fname, tagsToSearch.ToArray());
                    foreach (var att in attList)
                    {
                        var add = att;

                        if (fHasNoExts)
                        {
                            var ext = Path.GetExtension(att);
                            // A name that already has an extension is kept as written, with a
                            // warning that the document may be rejected.
                            if (ext != "" && ext != ".")
                            {
                                GenericArmGUI.getInstance().showWarningMessage("В документе указано вложение " + att + ", но данный формат предполагает отсутствие расширений в именах.\r\nФайл будет приложен, но это может привести к тому, что документ будет отвергнут.");
                            }
                            else
                            {
                                // Resolves "report" to any "report.*" in the document's folder,
                                // for example "report.pdf".
                                var files = rootDir.GetFiles(Path.GetFileNameWithoutExtension(att) + ".*");
                                if (files.Length == 0)
                                {
                                    GenericArmGUI.getInstance().showWarningMessage("В документе указано вложение " + att + ", но в каталоге не обнаружено подходящего файла (с любым расширением).");
                                }
                                else if (files.Length == 1)
                                {
                                    // A single match replaces the extensionless name with the real
                                    // file name.
                                    add = files[0].Name;
                                }
                                else
                                {
                                    GenericArmGUI.getInstance().showWarningMessage("В документе указано вложение " + att + " (по формату - без расширения), но в каталоге обнаружено более одного файла с таким именем.\r\nБудет приложен первый найденный, но обычно, подобная ситуация указывает на проблемы с исходными данными.");
                                    // With several matches the first one returned by GetFiles is
                                    // used, and the choice is left to the file system's order.
                                    add = files[0].Name;
                                }
                            }
                        }

                        // The name is added before the rule check, so failing attachments are
                        // still returned and only warned about.
                        res.Add(add);

                        if(!canAttach(fileName, add))
                        {
                            GenericArmGUI.getInstance().showWarningMessage("В документе указано вложение " + att + ", которое не проходит по правилам проверки вложений.\r\nОно будет приложено, но это может привести к тому, что документ будет отвергнут");
                        }
                    }
                }
                else
                    RennefenLogger.infoDevMode("Не нашли списка тэгов с вложениями для " + fname);
            }
            return res;
        }

        public static List<string> getInnerAttachements(string fname, params string[] tagsAndAttrs)
        {
            var xml = new XmlDocument();
            xml.Load(fname);
            return getInnerAttachements(xml, tagsAndAttrs);
        }

        public static List<string> getInnerAttachements(XmlDocument xml, params string[] tagsAndAttrs)
        {
            var res = new List<string>();
            foreach (var tat in tagsAndAttrs)
            {
                var tagName = tat;
                var attrName = "";
                // Splits at the first "@" only when it is not the first character, so
                // "Doc/File@name" gives tag "Doc/File" and attribute "name", while "@x" is treated
                // as a tag name.
                var p = tat.IndexOf("@");
                if (p > 0)
                {
                    tagName = tat.Substring(0, p);
                    attrName = tat.Substring(p + 1);
                }

                RennefenLogger.infoDevMode("Ищем вложения по тэгам " + tat);

                var attachs = getBuhAttNames(xml, tagName, attrName);
                res.AddRange(attachs);
            }

            return res;
        }
    }
}
