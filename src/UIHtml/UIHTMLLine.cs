/*
 * Horizontal rule built as a block holding one synthetic image element with a line style, full
 * width, and a height of at least 1.
 */
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLLine : UIHTMLBlock
    {
        public UIHTMLLine()
        {
        }

        new public static UIHTMLLine Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            var line = Create<UIHTMLLine>(_Group, _TdNode, _DOM);
            line.name = "line";
            // Example: an hr with no style height yields height="1"; one with height 3 yields 3.
            string html = string.Format("<img uistyle=\"menu_help_content_line\" width=\"100%\" height=\"{0}\">" ,
                Mathf.Max(1f, line.NodeStyle.Height));
            HtmlDocument doc = new HtmlDocument();
            doc.Load(new StringReader(html));
            var tdNode = doc.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "img");
            // The hr's own children were already parsed by Create, so the queue is empty and this
            // call turns the synthetic image into a child at once.
            line.AddChildInternal(tdNode);
            return line;
        }
    }
}
