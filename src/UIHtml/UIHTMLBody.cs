/*
 * Root block for a document body; its children are left queued for later ParseIteration calls, and
 * it is aligned to the top.
 */
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLBody : UIHTMLBlock
    {
        public UIHTMLBody()
        {
        }

        new public static UIHTMLBody Create(UINode _Group, HtmlNode _HtmlNode, DOM _DOM)
        {
            // Passing false defers all child parsing to whoever drives ParseIteration.
            var htmlBody = Create<UIHTMLBody>(_Group, _HtmlNode, _DOM, false);
            htmlBody.NodeStyle.VAlign = VALIGN.TOP;
            return htmlBody;
        }
    }
}
