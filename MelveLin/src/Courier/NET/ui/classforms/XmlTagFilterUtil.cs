using System;
using System.IO;
using System.Xml;
using Courier.NET.engine;
using MelveLin.util;

namespace Courier.NET.ui.classforms
{
    /// <summary>
    /// Отбор элементов большого XML-файла (реестра) по условиям фильтра: фильтруемые элементы, не
    /// отвечающие условиям, удаляются; оставленных фильтруемых элементов не более maxFilterTags.
    /// </summary>
    public class XmlTagFilterUtil
    {
        private int maxFilterTags = Int32.MaxValue;
        private string filename = "";

        /// <summary>
        /// Число оставленных фильтруемых элементов
        /// </summary>
        public int TagsCount { get; private set; }

        public void setMaxFilterTags(int max)
        {
            maxFilterTags = max;
        }

        public void setFilename(string name)
        {
            filename = name;
        }

        public XmlDocument filterXmlStream(Stream input, IXMLFilterPlugin filter, Action<int> progress)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(input);
            TagsCount = 0;
            if (doc.DocumentElement != null)
                filterChildren(doc.DocumentElement, filter, progress);
            RennefenLogger.info("Фильтрация " + filename + ": оставлено элементов " + TagsCount);
            return doc;
        }

        private void filterChildren(XmlNode parent, IXMLFilterPlugin filter, Action<int> progress)
        {
            XmlNode child = parent.FirstChild;
            while (child != null)
            {
                XmlNode next = child.NextSibling;
                if (child.NodeType == XmlNodeType.Element)
                {
                    if (filter != null && filter.isTagFilterable(child))
                    {
                        if (TagsCount >= maxFilterTags || !filter.isTagNeeded(child))
                            parent.RemoveChild(child);
                        else
                        {
                            TagsCount++;
                            if (progress != null) progress(TagsCount);
                        }
                    }
                    else
                        filterChildren(child, filter, progress);
                }
                child = next;
            }
        }
    }
}
