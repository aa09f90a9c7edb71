/*
 * Renders ul elements as a top-aligned table. Each li becomes a row of a 40-wide right-aligned
 * marker cell, a 10-wide spacer cell and a content cell. Optional spacer rows of height "space" go
 * between items.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using HtmlAgilityPack;

namespace UIHtml
{
    public class UIHTMLList : UIHTMLTable
    {
        private float m_Space;
        /// <summary>
        /// Marker used when the list is not numeric.
        /// </summary>
        private const string NON_NUMERIC_ITERATOR = "-";
        private bool m_Numeric = true;

        public UIHTMLList()
        {
        }

        private string GetPrefixNode(string _Symbol = null)
        {
            // Passing null gives the "-" marker; a number string gives a numbered item.
            return string.Format("<td width=\"40\" align=\"right\" valign=\"top\">{0}</td><td width=\"10\"></td>", _Symbol != null ? _Symbol : NON_NUMERIC_ITERATOR);
        }

        new public static UIHTMLList Create(UINode _Group, HtmlNode _TableNode, DOM _DOM)
        {
            var htmlList = Create<UIHTMLList>(_Group, _TableNode, _DOM);
            htmlList.Init(_TableNode);
            return htmlList;
        }

        private void Init(HtmlNode _Node)
        {
            NodeStyle.VAlign = VALIGN.TOP;
        }

        protected override void ParseChilds(HtmlNode _HtmlNode)
        {
            // An unparsable space attribute leaves m_Space unchanged, so rows get no gap.
            var spaceAttr = _HtmlNode.GetAttributeValue("space", "0");
            float space;
            if (float.TryParse(spaceAttr, NumberStyles.Any, CultureInfo.InvariantCulture, out space))
            {
                m_Space = space;
            }

            // Only "true" in any letter case turns on numbering.
            m_Numeric = _HtmlNode.GetAttributeValue("numeric", "false").ToLowerInvariant() == "true";

            int counter = 0;
            // Counts every child node, text nodes included, so it can tell whether the current li
            // is the last child of the list.
            int nodeIdx = 1;
            foreach (var htmlNode in _HtmlNode.ChildNodes)
            {
                switch (htmlNode.Name)
                {
                case "li":
                    // The counter advances only for li nodes, so three items are numbered 1, 2 and
                    // 3 even with whitespace text nodes between them.
                    string tr = string.Format("<tr>{0}<td valign=\"top\">{1}</td></tr>", GetPrefixNode(m_Numeric ? (++counter).ToString() : null), htmlNode.InnerHtml);
                    HtmlDocument doc = new HtmlDocument();
                    doc.Load(new StringReader(tr));
                    var trNode = doc.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "tr");

                    AddRow(ParseTr(trNode), NodeStyle.Align);

                    // For space between elements
                    if (nodeIdx != _HtmlNode.ChildNodes.Count)
                    {
                        // Three cells of equal height match the three columns of an item row.
                        string trSpace = string.Format("<tr><td height=\"{0}\"></td><td height=\"{0}\"></td><td height=\"{0}\"></td></tr>", m_Space);
                        HtmlDocument docSpace = new HtmlDocument();
                        docSpace.Load(new StringReader(trSpace));
                        var trNodeSpace = docSpace.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "tr");

                        AddRow(ParseTr(trNodeSpace), NodeStyle.Align);
                    }
                    break;
                }
                nodeIdx++;
            }
        }
    }
}
