/*
 * Table cell block whose size adds its RectOffset padding to the stacked content size. It records
 * the last computed height in DirtyHeight.
 */
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLTd : UIHTMLBlock
    {
        private RectOffset m_Offs;

        public UIHTMLTd()
        {
        }

        public static UIHTMLTd Create(UINode _Group, HtmlNode _TdNode, DOM _DOM, RectOffset _Offs)
        {
            var tdNode = Create<UIHTMLTd>(_Group, _TdNode, _DOM);
            tdNode.name = "td";
            tdNode.m_Offs = _Offs;
            return tdNode;
        }

        /// <summary>
        /// Last value returned by CalcHeight, padding included.
        /// </summary>
        public float DirtyHeight
        {
            get; private set;
        }
        protected override float CalcHeight(float _Width)
        {
            // Example: content 100 high with top 5 and bottom 5 gives 110.
            DirtyHeight = base.CalcHeight(_Width) + m_Offs.top + m_Offs.bottom;
            return DirtyHeight;
        }

        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            // Padding is added after the base width is clamped, so the result can exceed the
            // available width.
            return base.CalcWidth(_MaxAvaibleWidth) + m_Offs.left + m_Offs.right;
        }
    }
}
