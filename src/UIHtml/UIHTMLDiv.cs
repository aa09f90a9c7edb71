using HtmlAgilityPack;

namespace UIHtml
{
    /// <summary>
    /// A nested block. It parses its children right away.
    /// </summary>
    public class UIHTMLDiv : UIHTMLBlock
    {
        public UIHTMLDiv()
        {
        }

        new public static UIHTMLDiv Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            // Children are parsed right away, because _ParseImmidiate defaults to true.
            var divNode = Create<UIHTMLDiv>(_Group, _TdNode, _DOM);
            divNode.name = "div";
            return divNode;
        }
    }
}
