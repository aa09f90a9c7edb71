/*
 * Collapsible text section: the visible text is the cut element's title, and its inner text sits
 * in a hidden paragraph below it. A full-size button toggles the paragraph, recomputes the height
 * and rebuilds the document branch.
 */
using System.IO;
using HtmlAgilityPack;
using UnityEngine;
using System.Linq;

namespace UIHtml
{
    public class UIHTMLCut : UIHTMLText
    {
        private bool m_Active;
        private UIHTMLNode m_ContentNode;
        private string m_Content;

        public UIHTMLCut()
        {
        }

        new public static UIHTMLText Create(UINode _Group, HtmlNode _TextNode, DOM _DOM)
        {
            // Builds a synthetic cut element whose only text is the title attribute, so the base
            // text node renders the title, not the hidden content.
            string html = "<cut>" + _TextNode.GetAttributeValue("title", string.Empty) + "</cut>";
            HtmlDocument doc = new HtmlDocument();
            doc.Load(new StringReader(html));
            var tdNode = doc.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "cut");

            var cutNode = UIHTMLText.Create<UIHTMLCut>(_Group, tdNode, _DOM) as UIHTMLCut;

            cutNode.name = "cut";

            // The content must be stored before AddContent, which wraps it in a paragraph.
            cutNode.m_Content = _TextNode.InnerText;
            cutNode.AddContent(_DOM);


            // The style is taken from the original element, replacing the one built from the
            // synthetic node.
            cutNode.NodeStyle = new UIHTMLStyle(_TextNode, _DOM);

            return cutNode;
        }

        void AddContent(DOM _DOM)
        {
            string html = "<p>" + m_Content + "</p>";
            HtmlDocument doc = new HtmlDocument();
            doc.Load(new StringReader(html));
            var tdNode = doc.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "p");
            
            m_ContentNode = UIHTMLText.Create(this, tdNode, _DOM); 
            // Starts hidden; m_Active is false until the button is pressed.
            m_ContentNode.gameObject.SetActive(false);
            Childs.Add(m_ContentNode);
        }

        /// <summary>
        /// Example: if the base height is 30 and the content is 100 high, the open state gives 130
        /// and the closed state gives 30.
        /// </summary>
        protected override float CalcHeight(float _Width)
        {
            float calcHeight = base.CalcHeight(_Width);
            if (m_Active)
            {
                calcHeight += m_ContentNode.Height;
            }
            return calcHeight;
        }

        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            return Mathf.Max(base.CalcWidth(_MaxAvaibleWidth), m_ContentNode.Width);
        }

        /// <summary>
        /// The button covers the whole cut at its current size; pressing it flips m_Active, shows
        /// or hides the content, then recomputes Height before rebuilding.
        /// </summary>
        public override void CalcRectForChilds()
        {
            base.CalcRectForChilds();
            UIButton.Create(this, "button", new Rect(0, 0, this.Width, this.Height), string.Empty, UIStyle.none, () =>
            {
                m_Active = !m_Active;
                m_ContentNode.gameObject.SetActive(m_Active);
                Height = CalcHeight(Width);
                RebuildDocBranch();
            }, null);
        }

        protected override void UpdateChildNodesPlacementsInternal()
        {
            // Pins the content to the bottom: with Height 130 and content 100 it sits at y = 30,
            // under the title.
            m_ContentNode.Offset = new Vector2(0f, Height - m_ContentNode.Height);
        }

        protected override void AdjustWidthForChilds()
        {
            foreach (var uiHtmlNode in Childs)
            {
                uiHtmlNode.Width = Mathf.Min(Width, uiHtmlNode.Width);
            }
        }
    }
}
