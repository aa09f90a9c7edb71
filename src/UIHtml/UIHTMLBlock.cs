/*
 * Lays out HTML child elements as a vertical stack of UI nodes. Create stores the DOM, applies the
 * element's default style and queues the element's children. ParseIteration then turns one queued
 * child per call into a UI node of the matching kind. Sizing takes an explicit style size, or else
 * uses the widest child and the summed child heights plus fixed gaps. The same gaps are used by
 * the placement pass, which reruns on every UIRender screen update until DoDestroy unsubscribes
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
    public abstract class UIHTMLBlock : UIHTMLNode
    {
        /// <summary>
        /// Gap between stacked children. CalcHeight and UpdateChildNodesPlacementsInternal both use
        /// it, so the computed height matches where children are actually placed.
        /// </summary>
        private const float SPACE = 20f;

        private DOM m_DOM;
        /// <summary>
        /// HTML nodes still waiting to become UI nodes, consumed from the front one at a time by
        /// ParseIteration.
        /// </summary>
        private List<HtmlNode> m_ParseList;

        protected UIHTMLBlock()
        {
        }

        /// <summary>
        /// Creates the game object under _Group and initialises it; with _ParseImmidiate false the
        /// queued children stay pending until ParseIteration is called.
        /// </summary>
        public static T Create<T>(UINode _Group, HtmlNode _HtmlNode, DOM _DOM, bool _ParseImmidiate = true) where T : UIHTMLBlock
        {
            var imgBlock = UITools.CreateObject<T>(_Group, "block");
            imgBlock.Create(_HtmlNode, _DOM, _ParseImmidiate);
            return imgBlock as T;
        }

        public void Create(HtmlNode _HtmlNode, DOM _DOM, bool _ParseImmidiate)
        {
            base.Create(new Rect(0f, 0f, 0f, 0f));

            // Each screen update re-stacks the children; DoDestroy removes this handler.
            UIRender.OnUpdateScreen += UpdateScreen;

            m_DOM = _DOM;

            InitDefaultParams(_HtmlNode, _DOM);

            // Copies the child list so that queue removals and additions never change the HtmlNode
            // itself.
            m_ParseList = new List<HtmlNode>(_HtmlNode.ChildNodes);
            if (_ParseImmidiate)
            {
                // Drains the whole queue now, one node per iteration.
                while (ParseIteration() == false)
                    continue;
            }
        }

        /// <summary>
        /// Handles only the first pending node, then stops, so a caller can spread parsing over
        /// several calls. Returns true once nothing is pending, which includes an empty queue from
        /// the start.
        /// </summary>
        public bool ParseIteration()
        {
            var tmpList = new List<HtmlNode>(m_ParseList);
            foreach (var child in tmpList)
            {
                switch (child.Name)
                {
                case "a":
                case "p":
                case "h1":
                case "h2":
                case "h3":
                case "#text":
                    Childs.Add(UIHTMLText.Create(this, child, m_DOM));
                    break;
                case "cut":
                    Childs.Add(UIHTMLCut.Create(this, child, m_DOM));
                    break;
                case "img":
                    Childs.Add(UIHTMLImage.Create(this, child, m_DOM));
                    break;
                case "table":
                    Childs.Add(UIHTMLTable.Create<UIHTMLTable>(this, child, m_DOM));
                    break;
                case "ul":
                    Childs.Add(UIHTMLList.Create(this, child, m_DOM));
                    break;
                case "hr":
                    Childs.Add(UIHTMLLine.Create(this, child, m_DOM));
                    break;
                case "div":
                    Childs.Add(UIHTMLDiv.Create(this, child, m_DOM));
                    break;
                }
                // The node is dequeued whether or not its tag matched; unlisted tags such as
                // "span" produce no UI node at all.
                m_ParseList.Remove(child);
                break;
            }
            // so, this is nasty, we can return back el due to unactive htmlcut button
            Childs.RemoveAll(_Node => _Node.IsNULL());

            return m_ParseList.Count == 0;
        }

        /// <summary>
        /// Queues an extra node and runs one iteration. If earlier nodes are still pending, that
        /// iteration handles the front node rather than this one.
        /// </summary>
        protected void AddChildInternal(HtmlNode _AdditionalNode)
        {
            m_ParseList.Add(_AdditionalNode);
            ParseIteration();
        }

        /// <summary>
        /// Example without a style width: children 300 and 500 wide with 400 available give
        /// min(500, 400) = 400.
        /// </summary>
        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            if (NodeStyle.Width != 0f)
            {
                return NodeStyle.Width;
            }

            float calcWidth = 0f;
            foreach (var uiHtmlNode in Childs)
            {
                calcWidth = Mathf.Max(calcWidth, uiHtmlNode.Width);
            }
            return Mathf.Min(calcWidth, _MaxAvaibleWidth);
        }

        /// <summary>
        /// Example without a style height: children 10, 20 and 30 high give 60 + 20 * 2 = 100; no
        /// children give 0.
        /// </summary>
        protected override float CalcHeight(float _Width)
        {
            if (NodeStyle.Height != 0f)
            {
                return NodeStyle.Height;
            }

            float calcHeight = 0f;
            foreach (var uiHtmlNode in Childs)
            {
                calcHeight += uiHtmlNode.Height;
            }

            if (Childs.Count > 0)
            {
                calcHeight += SPACE * (Childs.Count - 1);
            }

            return calcHeight;
        }

        /// <summary>
        /// Keeps every child no wider than this block after the block's own width is settled.
        /// </summary>
        protected override void AdjustWidthForChilds()
        {
            foreach (var uiHtmlNode in Childs)
            {
                uiHtmlNode.Width = Mathf.Min(Width, uiHtmlNode.Width);
            }
        }

        protected override void AdjustHeightForChilds()
        {
        }

        public override void CalcRectForChilds()
        {
            foreach (var uiHtmlNode in Childs)
            {
                uiHtmlNode.Rect = new Rect(0, 0, uiHtmlNode.Width, uiHtmlNode.Height);
            }
        }

        /// <summary>
        /// Stacks the children top to bottom. If the first child is 50 high, the second starts at
        /// 50 + 20 = 70. CalcDirtyHeight runs first so that each child's Height is current before
        /// the next offset is computed.
        /// </summary>
        protected override void UpdateChildNodesPlacementsInternal()
        {
            UIHTMLNode prevNode = null;
            foreach (var uiHtmlNode in Childs)
            {
                uiHtmlNode.CalcDirtyHeight();
                if (prevNode.IsNotNULL())
                {
                    uiHtmlNode.Offset = new Vector2(0f, prevNode.Offset.y + prevNode.Height + SPACE);
                }
                else
                {
                    uiHtmlNode.Offset = Vector2.zero;
                }
                prevNode = uiHtmlNode;
            }
            AdjustAlign();
        }

        private void UpdateScreen()
        {
            UpdateChildNodesPlacementsInternal();
        }

        protected override Rect GetContentBounding()
        {
            return base.GetContentBounding();
        }

        /// <summary>
        /// Unsubscribes so that a destroyed block no longer gets screen updates.
        /// </summary>
        protected override void DoDestroy()
        {
            base.DoDestroy();
            UIRender.OnUpdateScreen -= UpdateScreen;
        }
    }
}
