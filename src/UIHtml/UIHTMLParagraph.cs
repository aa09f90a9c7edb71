/*
 * Block for paragraph elements: its children are parsed immediately and the game object is named
 * "p".
 */
using HtmlAgilityPack;

namespace UIHtml
{
    public class UIHTMLParagraph : UIHTMLBlock
    {
        public UIHTMLParagraph()
        {
        }

        new public static UIHTMLParagraph Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            var pNode = Create<UIHTMLParagraph>(_Group, _TdNode, _DOM);
            pNode.name = "p";
            return pNode;
        }
    }
}
