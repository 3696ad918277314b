/*
 * Splits a rendered html document into pages at each page-class div, keeping the source's head
 * element. Each page can then be rebuilt as its own html document. The constructor decodes the
 * bytes with the given encoding and fills pages; getHtmlPage encodes a rebuilt page back with the
 * same encoding. A document with no page divs becomes a single page made of its body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Courier.NET
{
    /// <summary>
    /// Делит html-страницу просмотра документа на листы (блоки &lt;div class="page"&gt;) для
    /// постраничного просмотра в ViewDocForm. Каждый лист отдается как отдельная страница с общим
    /// заголовком (head) исходной.
    /// </summary>
    public class HtmlDocPageSplitter
    {
        public class HtmlPage
        {
            public string Title { get; set; }
            public string Body { get; set; }
        }

        public List<HtmlPage> pages = new List<HtmlPage>();
        /// <summary>
        /// Includes the head tags themselves, or stays empty when the source has no head element.
        /// </summary>
        protected string head = "";
        protected Encoding encoding;

        public HtmlDocPageSplitter(byte[] html, Encoding encoding)
        {
            this.encoding = encoding;
            string text = encoding.GetString(html);
            Match mh = Regex.Match(text, @"<head[\s\S]*?</head>", RegexOptions.IgnoreCase);
            if (mh.Success)
                head = mh.Value;
            MatchCollection starts = Regex.Matches(text, @"<div[^>]*class\s*=\s*""?page""?[^>]*>", RegexOptions.IgnoreCase);
            for (int i = 0; i < starts.Count; i++)
            {
                int from = starts[i].Index;
                // Each page runs from its own div start to the next one's, so any closing tags
                // between pages stay with the earlier page.
                int to = i + 1 < starts.Count ? starts[i + 1].Index : text.Length;
                string body = text.Substring(from, to - from);
                // Only the last page reaches the end of the text, so only it is cut before the
                // closing body tag; a tag at index 0 is left in place.
                if (i + 1 == starts.Count)
                {
                    int end = body.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
                    if (end > 0) body = body.Substring(0, end);
                }
                // The title is the text right after the first element whose class is header, up to
                // the next tag.
                Match mt = Regex.Match(body, @"class\s*=\s*""?header""?[^>]*>([^<]*)<", RegexOptions.IgnoreCase);
                // A missing or blank header gives a numbered fallback title, so the third page
                // becomes "Лист 3".
                string title = mt.Success && mt.Groups[1].Value.Trim().Length > 0 ? mt.Groups[1].Value.Trim() : "Лист " + (i + 1);
                pages.Add(new HtmlPage { Title = title, Body = body });
            }
            if (pages.Count == 0)
            {
                Match mb = Regex.Match(text, @"<body[^>]*>([\s\S]*)</body>", RegexOptions.IgnoreCase);
                // With no page divs, the whole body content, or the whole text when there is no
                // body tag, becomes one page.
                pages.Add(new HtmlPage { Title = "Лист 1", Body = mb.Success ? mb.Groups[1].Value : text });
            }
        }

        /// <summary>
        /// Лист pageIndex (с 1) как отдельная html-страница.
        /// </summary>
        public byte[] getHtmlPage(int pageIndex)
        {
            // The index is clamped to the valid range: with 3 pages, 5 gives the third page and 0
            // or less gives the first.
            HtmlPage page = pages[Math.Max(1, Math.Min(pages.Count, pageIndex)) - 1];
            // Each page is wrapped in fresh html and body tags around the shared head.
            return encoding.GetBytes("<html>" + head + "<body>" + page.Body + "</body></html>");
        }
    }
}
