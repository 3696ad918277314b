/*
 * Converts a code page 866 text file into a pseudo-XML byte array; the file is made of name:value
 * lines, grouped into blocks that are separated by "###", "@@@" or "===" lines.
 * generatePseudoXmlForFormat3 reads the blocks one at a time through readBlock. The first block
 * becomes the root element "Файл", the second becomes its child "Документ", and each later block
 * becomes a "Блок_<first name>" child of "Документ". Blocks up to and including the one that
 * starts with ПризФОтч are written as attributes by appendHeaderNode, and later ones as child
 * elements by appendNode, which groups requisites using complexReqs. Values of importantKeys are
 * collected along the way and copied onto the root and document elements at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

namespace MelveLin.util
{
    /// <summary>
    /// Класс для работы с файлами в формате .mns.
    /// </summary>
    public static class LegacyMNSFormatUtil
    {
        /// <summary>
        /// Генерируем псевдо-xml из массива байт.
        /// </summary>
        public static byte[] generatePseudoXmlForFormat3(byte[] content)
        {
            // On .NET Core, GetEncoding(866) works only after the code pages encoding provider has
            // been registered.
            string fileString = Encoding.GetEncoding(866).GetString(content);
            using (StringReader reader = new StringReader(fileString))
            {
                XmlDocument doc = new XmlDocument();
                Dictionary<string, string> importantValues = new Dictionary<string, string>();

                // 1. ВерсФорм="5.02" ИдФайл="QNGC0000_0001_1230_00000_000000"
                // ИдПоставщика="FNS001QN" ПрПоставщика="0"
                var fileReqs = readBlock(reader, out _);
                // readBlock consumes the separator that ends a block, so the next call starts on
                // the first line of the next block.
                XmlElement topNode = appendHeaderNode(doc, "Файл", fileReqs);
                
                // 2. @@@
                // 3. DnLic:1230_00000_000000
                var docHeaderReqs = readBlock(reader, out _);
                XmlElement docNode = appendHeaderNode(topNode, "Документ", docHeaderReqs);
                
                // Stays true until the block starting with ПризФОтч has been written, so that
                // block and every earlier one become attributes and later blocks become nested
                // elements.
                bool isFirstBlock = true;
                // Ends when readBlock returns null: at end of input, at an empty line, or when a
                // separator directly follows the one the previous call consumed.
                while (true)
                {
                    // 4. ===
                    
                    // 5. ПервПлат:e8e089f2-cfdd-11ea-9694-3cd92b88f962
                    // 6.1 ДатаПлат:20200622
                    // 6.2 НомерПлат:228091203
                    // 6.3 СумПлат:69276
                    string firstRequisite;
                    var reqs = readBlock(reader, out firstRequisite);
                    if (reqs == null)
                        break;

                    if (reqs.Count > 0)
                    {
                        if (isFirstBlock)
                            appendHeaderNode(docNode, $"Блок_{firstRequisite}", reqs);
                        else
                            appendNode(docNode, $"Блок_{firstRequisite}", reqs);
                        
                        if (firstRequisite == "ПризФОтч")
                            isFirstBlock = false;
                        
                        // Забираем важную информацию для добавления в аттрибуты "Файл" и "Документ" в результирующем псевдо-xml.
                        foreach (var r in reqs)
                        {
                            // When the same key appears again in a later block, its value
                            // overwrites the earlier one, so the last occurrence wins.
                            var key = r.Item1;
                            if (importantKeys.Contains(key))
                            {
                                importantValues[key] = r.Item2;
                            }
                        }
                    }
                }
                
                // The input must contain ВерФОтч in some block, otherwise this lookup throws
                // KeyNotFoundException.
                XmlUtil.setAttrValue(topNode, "ВерсФорм", importantValues["ВерФОтч"]);
                // Every collected key, ВерФОтч included, also becomes an attribute of the Документ
                // element.
                foreach (var key in importantValues.Keys)
                {
                    XmlUtil.setAttrValue(docNode, key, importantValues[key]);
                }
                
                return XmlUtil.getXmlByteArray(doc, null, false, " ");
            }
        }

        private static XmlElement appendHeaderNode(XmlNode parent, string nodeName, List<Tuple<string, string>> reqs)
        {
            XmlElement newNode = XmlUtil.AppendNode(parent, nodeName, null);
            foreach (Tuple<string, string> req in reqs) {
                XmlUtil.setAttrValueIfNull(newNode, req.Item1, req.Item2);
            }
            return newNode;
        }
        
        /// <summary>
        /// Writes each requisite as a child element holding its value. A name that is a key of
        /// complexReqs opens a Группа_&lt;name&gt; element, and the requisites listed for that key
        /// go inside it until the first unlisted name returns output to the block node. For
        /// example, П000040003001:1, П000040003005:2, X:3 gives Группа_П000040003001 holding
        /// П000040003001 and П000040003005, with X directly under the block.
        /// </summary>
        private static XmlElement appendNode(XmlNode parent, string nodeName, List<Tuple<string, string>> reqs)
        {
            XmlElement newNode = XmlUtil.AppendNode(parent, nodeName, null);
            XmlElement groupNode = newNode;
            List<string> groupReqs = null;
            foreach (Tuple<string, string> req in reqs) {
                List<string> foundedGroupReqs;
                if (complexReqs.TryGetValue(req.Item1, out foundedGroupReqs))
                {
                    groupReqs = foundedGroupReqs;
                    // A new group is always attached to the block node, even while another group
                    // is open, so groups never nest.
                    groupNode = XmlUtil.AppendNode(newNode, $"Группа_{req.Item1}", req.Item2);
                }
                else if (groupNode != newNode && groupReqs != null && !groupReqs.Contains(req.Item1))
                {
                    groupNode = newNode;
                    groupReqs = null;
                }
                XmlUtil.AppendNode(groupNode, req.Item1, req.Item2);
            }
            return newNode;
        }

        /// <summary>
        /// Читаем блок реквизитов из строки.
        /// </summary>
        /// <param name="firstRequisite">Возвращает первый реквизит поля.</param>  
        private static List<Tuple<string, string>> readBlock(TextReader reader, out string firstRequisite)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            string line = reader.ReadLine();
            firstRequisite = "";
            // The first line decides whether a block exists at all; firstRequisite stays empty
            // when null is returned.
            if (string.IsNullOrEmpty(line) || line == "###" || line == "@@@" || line == "===")
            {
                return null;
            }

            // Splitting into at most two parts keeps colons inside the value: "A:b:c" yields name
            // A and value "b:c", and a line without a colon gets an empty value.
            string[] nameValuePair = line.Split(":".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
            firstRequisite = nameValuePair[0];
            RennefenLogger.infoDevMode($"Первый реквизит: {firstRequisite}");
            result.Add(new Tuple<string, string>(nameValuePair[0], nameValuePair.Count() > 1 ? nameValuePair[1] : ""));
            while ((line = reader.ReadLine()) != null)
            {
                // The separator is consumed here rather than pushed back, so the caller's next
                // read begins on the line after it.
                if (line == "###" || line == "@@@" || line == "===")
                {
                    break;
                }

                RennefenLogger.infoDevMode(line);

                nameValuePair = line.Split(":".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
                // Only an empty line splits into no parts, so blank lines inside a block are
                // skipped.
                if (nameValuePair.Length == 0)
                {
                    continue;
                }
                string requisiteName = nameValuePair[0];
                result.Add(new Tuple<string, string>(requisiteName,
                    nameValuePair.Count() > 1 ? nameValuePair[1] : ""));
            }
            return result;
        }

        /// <summary>
        /// Requisites whose values are copied onto the Файл and Документ elements after all blocks
        /// have been read.
        /// </summary>
        public static HashSet<string> importantKeys = new HashSet<string>()
        {
            "КНД",
            "ВерФОтч",
            "ПризФОтч",
            "ПризВидДок",
            "ПризПериодОтч",
            "ПериодОтч",
            "ГодПериодОтч"
        };

        /// <summary>
        /// Maps each requisite that opens a group to the requisites allowed to follow it inside
        /// that group.
        /// </summary>
        public static Dictionary<string, List<string>> complexReqs = new Dictionary<string, List<string>>()
        {
            {"П000040003001", new List<string>(){"П000040003005"}},
            {"П000040008001", new List<string>(){"П000040008005"}},
            {"П000040013001", new List<string>(){"П000040013005"}},
            {"П000040016001", new List<string>(){"П000040016005"}}
        };
    }
}
