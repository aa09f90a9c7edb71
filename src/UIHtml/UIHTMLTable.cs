/*
 * Lays out a small HTML subset as a tree of UI nodes. UIHTMLNode defines the layout passes:
 * per-node width and height estimates, then top-down AdjustWidth and AdjustHeight, then top-down
 * child placement, with RebuildDocBranch rerunning the passes from the root when a height changes.
 * UIHTMLTable groups its cell nodes into Tr rows and Td columns. It shrinks the widest columns
 * until they fit, spreads any spare width, makes each row one height and positions border
 * delimiter lines. UIHTMLText flattens a text node into one string plus link ranges, and later
 * splits the wrapped lines into plain text and clickable pieces. UIHTMLStyle turns width, height,
 * align, valign and color attributes into values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
	/// <summary>
	/// The table's cells are UIHTMLTd nodes held in Childs, m_Rows and m_Columns at once, so
	/// resizing a column writes Width onto the same cell objects that the rows and children use.
	/// </summary>
	public class UIHTMLTable : UIHTMLNode
	{
		/// <summary>
		/// Kept so that ParseTr can pass the document to every cell it creates.
		/// </summary>
		private DOM m_DOM;

		/// <summary>
		/// Created only when the table tag has a non-empty border attribute; its presence turns on
		/// BorderPadding, BorderLineSize and BorderDelimiterPadding.
		/// </summary>
		private UIImage m_Border;
		private List<Tr> m_Rows = new List<Tr>();
		/// <summary>
		/// Filled once by MakeColumns after parsing; never rebuilt when rows change.
		/// </summary>
		private List<Td> m_Columns = new List<Td>();
		/// <summary>
		/// Delimiter images are pooled by index and reused on every UpdateSizes instead of being
		/// recreated.
		/// </summary>
		private List<UIImage> m_BorderHorizontalLines = new List<UIImage>();
		private List<UIImage> m_BorderVerticalLines = new List<UIImage>();

		private UIStyle BorderStyle
		{
			get { return UIRender.GetStyle("html_border"); }
		}

		private UIStyle BorderDelimiterStyle
		{
			get { return UIRender.GetStyle("html_line"); }
		}

		private RectOffset BorderPadding
		{
			// Without a border every padding value is zero, so the width, height and overdraft
			// math uses plain content sizes.
			get { return HasBorder ? this.BorderStyle.Padding : new RectOffset(); }
		}

		private Boolean HasBorder
		{
			get { return this.m_Border.IsNotNULL(); }
		}

		private Int32 BorderLineSize
		{
			get { return HasBorder ? 2 : 0; }
		}

		private RectOffset BorderDelimiterPadding
		{
			get { return HasBorder ? this.BorderDelimiterStyle.Padding : new RectOffset(); }
		}

		/// <summary>
		/// Returns the pooled line at _Index, adding one image if the pool is short, and shows or
		/// hides it; callers ask for indexes in ascending order from 0, so a single Add reaches
		/// _Index.
		/// </summary>
		private UIImage GetTableHorizontalLine(Int32 _Index, Boolean _Visibility)
		{
			if (this.m_BorderHorizontalLines.Count <= _Index)
			{
				this.m_BorderHorizontalLines.Add(UIImage.Create(this, "h_line", new Rect(0, 0, 0, BorderLineSize), BorderDelimiterStyle));
			}

			this.m_BorderHorizontalLines[_Index].gameObject.SetActive(_Visibility);

			return this.m_BorderHorizontalLines[_Index];
		}

		private UIImage GetTableVerticalLine(Int32 _Index, Boolean _Visibility)
		{
			if (this.m_BorderVerticalLines.Count <= _Index)
			{
				this.m_BorderVerticalLines.Add(UIImage.Create(this, "v_line", new Rect(0, 0, 0, BorderLineSize), BorderDelimiterStyle));
			}

			this.m_BorderVerticalLines[_Index].gameObject.SetActive(_Visibility);

			return this.m_BorderVerticalLines[_Index];
		}

		/// <summary>
		/// The order matters: m_DOM must be set before ParseChilds hands it to cells,
		/// ParseTableAttributes must create m_Border before cells read BorderDelimiterPadding, and
		/// MakeColumns needs m_Rows already filled.
		/// </summary>
		public static T Create<T>(UINode _Group, HtmlNode _TableNode, DOM _DOM) where T : UIHTMLTable
		{
			var table = UITools.CreateObject<T>(_Group, "htmltable");
			
			table.Create(new Rect(0,0,0,0));

			table.m_DOM = _DOM;
			table.InitDefaultParams(_TableNode, _DOM);
			table.ParseTableAttributes(_TableNode);
			table.ParseChilds(_TableNode);
			table.MakeColumns();

			return table;
		}

		public UIHTMLTable()
		{
		}

		private void ParseTableAttributes(HtmlNode _Table)
		{
			// GetAttributeValue yields the empty default when the attribute is absent; any present
			// non-empty value, even "0", enables the border.
			if (!String.IsNullOrEmpty(_Table.GetAttributeValue("border", String.Empty)))
			{
				this.m_Border = UIImage.Create(this, "border", new Rect(), BorderStyle);
			}
		}

		/// <summary>
		/// After the base resize, the border is stretched over the whole node. Vertical lines sit
		/// at the left edge of each column, with x accumulating column widths: widths 100 and 60
		/// give lines at 0 and 100. Horizontal lines sit under each row, with y accumulating row
		/// heights plus the delimiter top padding.
		/// </summary>
		protected override void UpdateSizes(Rect _Prev, Rect _New)
		{
			base.UpdateSizes(_Prev, _New);

			if (this.m_Border.IsNotNULL())
			{
				this.m_Border.RectInLCS = new Rect(0, 0, Width, Height);

				Single offset = 0;
				for (Int32 i = 0; i < this.m_Columns.Count; i++)
				{
					// A vertical line is shown only if some cell in that column has child objects.
					UIImage line = GetTableVerticalLine(i, this.m_Columns[i].HasContent);
					line.RectInLCS = new Rect(offset + this.m_Border.Rect.x, this.m_Border.Rect.y, BorderLineSize, this.m_Border.RectInLCS.height);
					offset += this.m_Columns[i].GetWidth();
				}

				Single heightOffset = 0;
				for (Int32 i = 0; i < this.m_Rows.Count; i++)
				{
					heightOffset += GetRowHeight(i);

					// The last row never shows its line, and rows with no cells or no cell holding
					// child objects hide theirs.
					UIImage line = GetTableHorizontalLine(i, this.m_Rows[i].Count > 0 && i < this.m_Rows.Count - 1 && this.m_Rows[i].HasContent);
					line.RectInLCS = new Rect(this.m_Border.Rect.x, heightOffset + this.BorderDelimiterPadding.top + this.m_Border.Rect.y, Width, line.Rect.height);
				}
			}
		}

		/// <summary>
		/// The column count comes from the first row alone; extra cells in longer rows belong to no
		/// column, and shorter rows are skipped by columns past their length.
		/// </summary>
		private void MakeColumns()
		{
			if (this.m_Rows.Count > 0)
			{
				for (Int32 i = 0; i < this.m_Rows[0].Count; i++)
				{
					this.m_Columns.Add(new Td(this.m_Rows, i));
				}
			}
		}

		/// <summary>
		/// For right alignment the list is reversed in place before it is stored, so Childs and the
		/// Tr both hold the cells right to left and column 0 is the last HTML cell.
		/// </summary>
		protected void AddRow(List<UIHTMLTd> _TdList, ALIGN _Align)
		{
			if (_Align == ALIGN.RIGHT)
			{
				_TdList.Reverse();
			}

			foreach (var td in _TdList)
			{
				Childs.Add(td);
			}

			this.m_Rows.Add(new Tr(_TdList));
		}

		/// <summary>
		/// Only direct tr children are read, so rows nested inside other elements such as tbody are
		/// not found.
		/// </summary>
		protected virtual void ParseChilds(HtmlNode _HtmlNode)
		{
			foreach (var childNode in _HtmlNode.ChildNodes)
			{
				switch (childNode.Name)
				{
					case "tr":
						AddRow(ParseTr(childNode), NodeStyle.Align);
						break;
				}
			}
		}

		protected List<UIHTMLTd> ParseTr(HtmlNode _TrNode)
		{
			List<UIHTMLTd> tdList = new List<UIHTMLTd>();

			foreach (var node in _TrNode.ChildNodes)
			{
				switch (node.Name)
				{
					// th and td are built the same way; whitespace text and other nodes are
					// ignored.
					case "th":
					case "td":
						UIHTMLTd td = UIHTMLTd.Create(this, node, this.m_DOM, BorderDelimiterPadding);
						tdList.Add(td);
						break;
				}
			}
			return tdList;
		}

		/// <summary>
		/// A non-zero width attribute wins. Otherwise the widest cell of each column is summed and
		/// capped at the available width, then left padding is added for both sides: columns 120
		/// and 90 with 150 available and padding 4 give 158.
		/// </summary>
		protected override Single CalcWidth(Single _MaxAvaibleWidth)
		{
			if (NodeStyle.Width != 0)
			{
				return NodeStyle.Width;
			}

			Single width = 0;

			foreach (var column in this.m_Columns)
			{
				width += column.GetWidth();
			}

			return Mathf.Min(_MaxAvaibleWidth, width) + BorderPadding.left * 2;
		}

		/// <summary>
		/// A non-zero height attribute wins; otherwise each row adds its tallest cell's current
		/// Height, plus top padding counted twice.
		/// </summary>
		protected override Single CalcHeight(Single _Width)
		{
			if (NodeStyle.Height != 0)
			{
				return NodeStyle.Height;
			}

			Single height = 0;

			foreach (var row in m_Rows)
			{
				Single rowHeight = 0;

				foreach (var cell in row.Items)
				{
					rowHeight = Mathf.Max(rowHeight, cell.Height);
				}

				height += rowHeight;
			}

			return height + BorderPadding.top * 2;
		}

		/// <summary>
		/// While columns plus padding exceed Width, every column tied for widest loses
		/// ceil(overdraft / count), so wide columns are trimmed first. Example: widths 200, 200, 80
		/// in Width 400 with no padding give overdraft 80, each wide column drops by 40 and the
		/// total hits 400. Rounding up can overshoot, and the underdraft step spreads that back.
		/// </summary>
		protected override void AdjustWidthForChilds()
		{
			for (Single overdraft = GetOverdraft(); overdraft > 0; overdraft = GetOverdraft())
			{
				List<Td> cols = GetAllColumnWhereWidthIsEqualTo(GetMaxColumnWidth());

				// With no columns the overdraft can never change, so the loop must stop here.
				if (cols.Count == 0)
				{
					break;
				}

				Single decrement = Mathf.Ceil(overdraft / cols.Count);

				foreach (var column in cols)
				{
					column.AdjustColumnWidth(column.GetWidth() - decrement);
				}
			}

			// Spare width is split evenly over all columns so that they fill Width exactly.
			Single underdraft = -GetOverdraft();

			if (underdraft > 0 && this.m_Columns.Count > 0)
			{
				foreach (var column in this.m_Columns)
				{
					column.AdjustColumnWidth(column.GetWidth() + underdraft / this.m_Columns.Count);
				}
			}

			// Rewrites each column's widest width onto all its cells, so every cell in a column
			// ends equal even when nothing was shrunk or grown.
			foreach (var column in this.m_Columns)
			{
				column.AdjustColumnWidth(column.GetWidth());
			}
		}

		/// <summary>
		/// Every cell in a row is set to that row's largest DirtyHeight.
		/// </summary>
		protected override void AdjustHeightForChilds()
		{
			for (Int32 i = 0; i < this.m_Rows.Count; i++)
			{
				AdjustRowHeight(i, GetRowHeight(i));
			}
		}

		/// <summary>
		/// Resets each cell to the origin while keeping its size; the actual positions come from
		/// Offset in UpdateChildNodesPlacementsInternal.
		/// </summary>
		public override void CalcRectForChilds()
		{
			foreach (var row in this.m_Rows)
			{
				foreach (var node in row.Items)
				{
					node.Rect = new Rect(0, 0, node.Width, node.Height);
				}
			}
		}

		/// <summary>
		/// Cells are placed left to right by their widths, and each row starts below the previous
		/// row's tallest cell; the shared alignment then shifts them all.
		/// </summary>
		protected override void UpdateChildNodesPlacementsInternal()
		{
			Single height = 0;
			foreach (var row in m_Rows)
			{
				Single rowHeight = 0;
				foreach (var node in row.Items)
				{
					if (node.IsNotNULL() && node.Height > rowHeight)
					{
						rowHeight = node.Height;
					}
				}
				
				Single width = 0;
				foreach (var node in row.Items)
				{
					node.Offset = new Vector2(width, height);
					width += node.Width;
				}

				height += rowHeight;
			}

			AdjustAlign();
		}

		/// <summary>
		/// After the base alignment offset, cells are shifted by the border padding: rightward for
		/// LEFT, leftward for RIGHT.
		/// </summary>
		protected override void AdjustAlign()
		{
			base.AdjustAlign();
			foreach (var row in m_Rows)
			{
				foreach (var td in row.Items)
				{
					if (NodeStyle.Align == ALIGN.LEFT)
					{
						td.Offset += new Vector2(BorderPadding.top, 0);
					}
					if (NodeStyle.Align == ALIGN.RIGHT)
					{
						td.Offset += new Vector2(-BorderPadding.left, 0);
					}
				}
			}
		}

		/// <summary>
		/// Uses DirtyHeight, so it reads the estimate rather than an already adjusted Height.
		/// </summary>
		private Single GetRowHeight(Int32 _Index)
		{
			Single height = 0;
			foreach (var td in m_Rows[_Index].Items)
			{
				height = Mathf.Max(height, td.DirtyHeight);
			}
			return height;
		}

		private void AdjustRowHeight(Int32 _Index, Single _Height)
		{
			foreach (var td in m_Rows[_Index].Items)
			{
				td.Height = _Height;
			}
		}

		/// <summary>
		/// Sorts a copy in descending order so that m_Columns keeps its order; returns 0 with no
		/// columns.
		/// </summary>
		private Single GetMaxColumnWidth()
		{
			List<Td> cols = new List<Td>(m_Columns);
			cols.Sort((_A, _B) => -_A.GetWidth().CompareTo(_B.GetWidth()));
			return cols.Count > 0 ? cols[0].GetWidth() : 0;
		}

		/// <summary>
		/// Exact float equality holds because AdjustColumnWidth writes one value to every cell and
		/// the maximum comes from the same GetWidth values.
		/// </summary>
		private List<Td> GetAllColumnWhereWidthIsEqualTo(Single _Width)
		{
			return this.m_Columns.FindAll(_Column => _Column.GetWidth() == _Width);
		}

		/// <summary>
		/// Positive when the columns plus padding on both sides exceed the node's Width; negative
		/// when there is room to spare.
		/// </summary>
		private Single GetOverdraft()
		{
			Single width = 0;

			foreach (var column in m_Columns)
			{
				width += column.GetWidth();
			}

			return width - Width + BorderPadding.left * 2;
		}

		/// <summary>
		/// A column view: it holds the cell at _ColIndex from each row long enough to have one, and
		/// its width is the widest of those cells.
		/// </summary>
		private class Td
		{
			private List<UIHTMLTd> m_TdList;

			public Td(List<Tr> _Grid, Int32 _ColIndex)
			{
				m_TdList = new List<UIHTMLTd>();
				foreach (var row in _Grid)
				{
					if (_ColIndex < row.Count)
					{
						m_TdList.Add(row.Items[_ColIndex]);
					}
				}
			}

			public Boolean HasContent
			{
				get { return this.m_TdList != null && this.m_TdList.Any(t => t.gameObject.transform.childCount > 0); }
			}

			public Single GetWidth()
			{
				Single width = 0;
				foreach (var td in this.m_TdList)
				{
					width = Mathf.Max(width, td.Width);
				}
				return width;
			}

			public void AdjustColumnWidth(Single _Width)
			{
				foreach (var td in this.m_TdList)
				{
					td.Width = _Width;
				}
			}
		}

		/// <summary>
		/// Wraps the given list without copying it, so it is the same list AddRow may have
		/// reversed.
		/// </summary>
		public class Tr
		{
			private List<UIHTMLTd> m_TdGrid;

			public Tr(List<UIHTMLTd> _Items)
			{
				m_TdGrid = _Items;
			}

			public List<UIHTMLTd> Items
			{
				get { return this.m_TdGrid; }
			}

			public Int32 Count
			{
				get { return this.m_TdGrid.Count; }
			}

			public Boolean HasContent
			{
				get { return this.m_TdGrid != null && this.m_TdGrid.Any(t => t.gameObject.transform.childCount > 0); }
			}
		}
	}

	/// <summary>
	/// Text node whose content is one flattened string; m_Links records the character ranges that
	/// came from a elements.
	/// </summary>
	public class UIHTMLText : UIHTMLNode
	{
		private String m_Content;

		private List<Link> m_Links;

		protected UIStyle Style { get; set; }
		protected UIStyle LinkStyle { get; set; }

		public static UIHTMLText Create(UINode _Group, HtmlNode _TextNode, DOM _DOM)
		{
			return Create<UIHTMLText>(_Group, _TextNode, _DOM);
		}

		/// <summary>
		/// Each child's text is decoded and trimmed of blank lines, then appended. An a child first
		/// records its href at the current content length: "See " then &lt;a
		/// href=x&gt;docs&lt;/a&gt; gives content "See docs" with a link at Position 4, Length 4.
		/// Returns null without creating an object when no text remains, so callers must handle
		/// null.
		/// </summary>
		public static UIHTMLText Create<T>(UINode _Group, HtmlNode _TextNode, DOM _DOM) where T : UIHTMLText
		{
			String content = String.Empty;

			List<Link> links = new List<Link>();

			if (_TextNode.ChildNodes != null && _TextNode.ChildNodes.Count > 0)
			{
				foreach (var childNode in _TextNode.ChildNodes)
				{
					String str = FixHtmlSymbols(childNode.InnerText);
					// RemoveEmptyLines returns null for all-blank input; coalescing keeps Length
					// and the append working.
					str = RemoveEmptyLines(str) ?? String.Empty;

					if (childNode.Name == "a")
					{
						links.Add(new Link
						{
							HyperLink = childNode.GetAttributeValue("href", String.Empty),
							Length = str.Length,
							Position = content.Length,
						});
					}

					content += str;
				}
			}
			else
			{
				content = FixHtmlSymbols(_TextNode.InnerText);
				content = RemoveEmptyLines(content);
			}

			if (String.IsNullOrEmpty(content))
			{
				return null;
			}

			UIHTMLText text = (UIHTMLText) UITools.CreateObject<T>(_Group, "htmltext");
			
			text.Create(new Rect(0,0,0,0));

			text.InitDefaultParams(_TextNode, _DOM);

			text.m_Content = content;
			text.m_Links = links;
			// The style is picked by tag name and falls back to the paragraph style when none
			// exists.
			text.Style = UIRender.GetStyle("menu_help_content_" + _TextNode.Name.ToLowerInvariant());
			if (text.Style == null)
			{
				text.Style = UIRender.GetStyle("menu_help_content_p");
			}

			text.LinkStyle = UIRender.GetStyle("menu_help_content_a");

			return text;
		}

		/// <summary>
		/// Replaces only this fixed set of entities, leaving all others untouched; both guillemets
		/// become plain double quotes.
		/// </summary>
		private static String FixHtmlSymbols(String _Str)
		{
			_Str = _Str.Replace("&laquo;", "\"");
			_Str = _Str.Replace("&raquo;", "\"");
			_Str = _Str.Replace("&nbsp;", " ");
			_Str = _Str.Replace("&rsquo;", "'");
			_Str = _Str.Replace("&reg;", "®");
			_Str = _Str.Replace("&copy;", "©");
			_Str = _Str.Replace("&mdash;", "—");
			_Str = _Str.Replace("&ndash;", "–");
			_Str = _Str.Replace("&#8232;", "\n");
			return _Str;
		}

		public UIHTMLText()
		{
		}

		protected override Single CalcWidth(Single _MaxAvaibleWidth)
		{
            Single calcWidth =  this.Style.CalcWidth(m_Content);
            if(NodeStyle.Align == ALIGN.RIGHT)
            {
                //Align hack
                return _MaxAvaibleWidth;
            }
            return Mathf.Min(_MaxAvaibleWidth, calcWidth);
		}

		protected override Single CalcHeight(Single _Width)
		{
			// The height is the wrapped text height at the given width, but never below the height
			// attribute.
			return Mathf.Max(NodeStyle.Height, this.Style.CalcHeight(m_Content, _Width, true));
		}

		/// <summary>
		/// Pieces are built and positioned by Offset in CalcRectForChilds and are not in Childs, so
		/// there is nothing to adjust here.
		/// </summary>
		protected override void AdjustWidthForChilds()
		{ }

		protected override void AdjustHeightForChilds()
		{ }

		protected override void UpdateChildNodesPlacementsInternal()
		{ }

		private struct Link
		{
			public String HyperLink;
			public Int32 Position;
			public Int32 Length;
		}

		/// <summary>
		/// Wraps the content to Width, then cuts each line at link boundaries into plain UIText
		/// pieces and clickable UIButton pieces. pos holds the content offset where the current
		/// line starts, and link is the next link not yet placed. Each line is put below the
		/// previous line's last piece.
		/// </summary>
		public override void CalcRectForChilds()
		{
			// A copy of Style with wrapping off, so each piece is measured and drawn as one line.
			UIStyle linkStyle = new UIStyle(this.Style) {WrapStyle = UIStyle.WrapStyles.None};
			List<UIString> lines = new List<UIString>(this.Style.SplitText(new UIString(m_Content).CombineSymbols(), Width));
			if (lines.Count == 0)
			{
				return;
			}

			UINode previous = null;
			Int32 pos = 0;
			Int32 link = 0;

			for (Int32 i = 0; i < lines.Count; i++)
			{
				Boolean rightAlign = false;

				Single lineHeight = this.Style.CalcLineHeight();

				List<UIString> splitted = new List<UIString>();
				List<Int32> index = new List<Int32>();

				Int32 linePos = 0;
				// Example: the line "See docs now" with pos 0 and a link at 4, length 4 gives "See
				// " (-1) and "docs" (link 0), and the tail " now" (-1) is added after the loop.
				while (link < this.m_Links.Count && this.m_Links[link].Position < pos + lines[i].Length)
				{
					splitted.Add(lines[i].Substring(linePos, this.m_Links[link].Position - pos - linePos));
					linePos += splitted[splitted.Count - 1].Length;
					index.Add(-1);
					splitted.Add(lines[i].Substring(linePos, this.m_Links[link].Length));
					index.Add(link);
					linePos += this.m_Links[link].Length;
					link++;
				}
				// The tail piece is always added, even when empty.
				splitted.Add(lines[i].Substring(linePos, lines[i].Length - linePos));
				index.Add(-1);

				pos += lines[i].Length;

				UINode lastNode = null;

				for (Int32 j = 0; j < splitted.Count; j++)
				{
					UINode currentChild;

					if (index[j] < 0)
					{
						currentChild = UIText.Create(this, "content_text", new Rect(0, 0, linkStyle.CalcWidth(splitted[j].ToString()), lineHeight), splitted[j].ToString(), linkStyle);
					}
						
					else
					{
						// Copied into a local because the lambda would otherwise capture the
						// shared loop variable j.
						String link1 = this.m_Links[index[j]].HyperLink;
						currentChild = UIButton.Create(this, "content_link", UIText.ComputeBounding(new Rect(0, 0, linkStyle.CalcWidth(splitted[j].ToString()), lineHeight), new[] { splitted[j] }, linkStyle), splitted[j].ToString(), this.LinkStyle, () => { UrlProcessor.Open(link1); });
					}

					Single childWidth = currentChild.Rect.width;

					rightAlign = (NodeStyle.Align == ALIGN.RIGHT);

					// The first piece starts at 0, or at the right edge minus its width for RIGHT.
					// Later pieces follow the previous piece's xMax, or end at its xMin for RIGHT.
					// y is the previous line's yMax, or 0 on the first line.
					currentChild.Offset = new Vector2(lastNode.IsNULL() ? (rightAlign ? RectInLCS.xMax - childWidth : 0) : (rightAlign ? (lastNode.Rect.xMin - childWidth) : lastNode.Rect.xMax), previous.IsNULL() ? 0 : previous.Rect.yMax);

					lastNode = currentChild;
				}

				previous = lastNode;
			}
		}

		/// <summary>
		/// Drops leading and trailing blank lines and collapses runs of blank lines into one,
		/// restarting the scan after each removal: "\n a\n\n \nb\n" becomes " a\n \nb". Returns
		/// null when nothing remains.
		/// </summary>
		private static String RemoveEmptyLines(String _Str)
		{
			List<String> strList = new List<String>(_Str.Split(new[] { '\n' }));

			while (strList.Count > 0 && LineIsEmpty(strList[0]))
			{
				strList.RemoveAt(0);
			}

			while (strList.Count > 0 && LineIsEmpty(strList[strList.Count - 1]))
			{
				strList.RemoveAt(strList.Count - 1);
			}

			Boolean edited = false;

			while (!edited)
			{
				edited = true;
				for (Int32 i = 0; i < strList.Count - 1; i++)
				{
					if (LineIsEmpty(strList[i]) && LineIsEmpty(strList[i + 1]))
					{
						strList.RemoveAt(i);
						edited = false;
						break;
					}
				}
			}

			return (strList.Count == 0) ? null : String.Join("\n", strList.ToArray());
		}

		/// <summary>
		/// A line counts as empty when it holds only spaces, tabs and newlines.
		/// </summary>
		private static Boolean LineIsEmpty(String _Line)
		{
			if (String.IsNullOrEmpty(_Line))
			{
				return true;
			}

			_Line = _Line.Replace("\n", String.Empty);
			_Line = _Line.Replace("\t", String.Empty);
			_Line = _Line.Replace(" ", String.Empty);

			return String.IsNullOrEmpty(_Line);
		}
	}

	/// <summary>
	/// Each pass recurses through Childs after handling the node itself, so a parent fixes its
	/// children's sizes before they adjust their own children.
	/// </summary>
	public abstract class UIHTMLNode : UINode
	{
		/// <summary>
		/// Taken from the transform parent at init; null at the document root, which ends the
		/// RebuildDocBranch walk.
		/// </summary>
		public UIHTMLNode ParentHtmlNode;
		public UIHTMLStyle NodeStyle;
		protected abstract Single CalcWidth(Single _MaxAvaibleWidth);
		protected abstract void AdjustWidthForChilds();
		protected abstract Single CalcHeight(Single _Width);
		protected abstract void AdjustHeightForChilds();
		protected abstract void UpdateChildNodesPlacementsInternal();
		public abstract void CalcRectForChilds();
		public List<UIHTMLNode> Childs = new List<UIHTMLNode>();
		public event Action OnSizeChanged;

		/// <summary>
		/// Rect is a struct, so the setter changes a copy and assigns it back.
		/// </summary>
		public Single Width
		{
			get { return Rect.width; }
			set
			{
				Rect rect = this.Rect;
				rect.width = value;
				this.Rect = rect;
			}
		}

		public Single Height
		{
			get { return Rect.height; }
			set
			{
				Rect rect = this.Rect;
				rect.height = value;
				this.Rect = rect;
			}
		}

		public Vector2 Size
		{
			get { return new Vector2(Width, Height); }
		}

		/// <summary>
		/// Requires a transform parent, which CreateObject provides before Create calls this.
		/// </summary>
		protected void InitDefaultParams(HtmlNode _Node, DOM _DOM)
		{
			NodeStyle = new UIHTMLStyle(_Node, _DOM);
			ParentHtmlNode = this.transform.parent.GetComponent<UIHTMLNode>();
			this.Color = NodeStyle.Color;
		}

		/// <summary>
		/// Post-order: all descendants are added before the node itself.
		/// </summary>
		public void GetChilds(ref List<UIHTMLNode> _Childs)
		{
			foreach (var child in this.Childs)
			{
				child.GetChilds(ref _Childs);
			}
			_Childs.Add(this);
		}

		public void CalcDirtyWidth(Single _MaxAvaibleWidth)
		{
			Width = CalcWidth(_MaxAvaibleWidth);
		}

		public void CalcDirtyHeight()
		{
			Height = CalcHeight(Width);
		}

		public void AdjustWidth()
		{
			AdjustWidthForChilds();

			foreach (var child in this.Childs)
			{
				child.AdjustWidth();
			}
		}

		public void AdjustHeight()
		{
			AdjustHeightForChilds();

			foreach (var child in this.Childs)
			{
				child.AdjustHeight();
			}
		}

		public void UpdateChildNodesPlacements()
		{
			UpdateChildNodesPlacementsInternal();

			foreach (var child in Childs)
			{
				child.UpdateChildNodesPlacements();
			}
		}

		public void Debug()
		{
			UIDebug.CreateBlackBox(this);
			foreach (var child in this.Childs)
			{
				child.Debug();
			}
		}

		/// <summary>
		/// Moves every child by one offset computed from their shared bounding box.
		/// </summary>
		protected virtual void AdjustAlign()
		{
			Vector2 offset = GetAlignOffset(GetContentBounding());
			foreach (var child in this.Childs)
			{
				child.Offset += offset;
			}
		}

		/// <summary>
		/// The slack is clamped at 0 so oversized content never moves negative; CENTER uses half of
		/// it: Width 300 and content 200 give x 50.
		/// </summary>
		private Vector2 GetAlignOffset(Rect _ContentRect)
		{
			Vector2 alignOffset = Vector2.zero;

			if (NodeStyle.Align == ALIGN.LEFT)
			{
				alignOffset.x = 0;
			}
			if (NodeStyle.Align == ALIGN.RIGHT)
			{
				alignOffset.x = Mathf.Max(0, Width - _ContentRect.width);
			}
			if (NodeStyle.Align == ALIGN.CENTER)
			{
				alignOffset.x = 0.5f * Mathf.Max(0, Width - _ContentRect.width);
			}

			if (NodeStyle.VAlign == VALIGN.TOP)
			{
				alignOffset.y = 0;
			}
			if (NodeStyle.VAlign == VALIGN.BOTTOM)
			{
				alignOffset.y = Mathf.Max(0, Height - _ContentRect.height);
			}
			if(NodeStyle.VAlign == VALIGN.CENTER)
			{
				alignOffset.y = 0.5f * Mathf.Max(0, Height - _ContentRect.height);
			}

			return alignOffset;
		}

		/// <summary>
		/// With no Childs the result has negative size, which is harmless because AdjustAlign then
		/// has nothing to move.
		/// </summary>
		protected virtual Rect GetContentBounding()
		{
			Single minX = Width;
			Single minY = Height;
			Single maxX = 0;
			Single maxY = 0;
			foreach (var node in Childs)
			{
				minX = Mathf.Min(minX, node.Rect.xMin);
				minY = Mathf.Min(minY, node.Rect.yMin);
				maxX = Mathf.Max(maxX, node.Rect.xMax);
				maxY = Mathf.Max(maxY, node.Rect.yMax);
			}

			return Rect.MinMaxRect(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Recomputes this node's height and each ancestor's in turn; only the root reruns
		/// AdjustHeight and placement for the whole tree and raises OnSizeChanged.
		/// </summary>
		protected void RebuildDocBranch()
		{
			CalcDirtyHeight();

			if (ParentHtmlNode.IsNotNULL())
			{
				ParentHtmlNode.RebuildDocBranch();
			}
			else
			{
				AdjustHeight();
				UpdateChildNodesPlacements();

				if (OnSizeChanged != null)
				{
					OnSizeChanged();
				}
			}
		}

		protected override void DoAwake()
		{
			base.DoAwake();
			OptimizeStrategy = UIOptimizeStrategy.Parallel;
		}
	}

	public class UIHTMLStyle
	{
		public ALIGN Align { get; set; }
		public VALIGN VAlign { get; set; }
		public Single Width { get; private set; }
		public Single Height { get; private set; }
		public Color Color { get; set; }

		public UIHTMLStyle(HtmlNode _Node, DOM _DOM)
		{
			// "50%" gives half the DOM width, "120px" or "120" gives 120, and unparsable text
			// gives 0, which the layout treats as unset.
			String rawWidth = _Node.GetAttributeValue("width", "0");

            if(rawWidth.Contains("%"))
            {
				rawWidth = rawWidth.Replace("%", string.Empty);
				Single width = GetFloatValue(rawWidth);
				Width = width / 100f * _DOM.Rect.width;
            }
            else
            {
				rawWidth = rawWidth.Replace("px", string.Empty);
				Width = GetFloatValue(rawWidth);
			}

			String rawHeight = _Node.GetAttributeValue("height", "0");
			if (rawHeight.Contains("%"))
			{
				rawHeight = rawHeight.Replace("%", string.Empty);
				Single height = GetFloatValue(rawHeight);
				Height = height / 100f * _DOM.Rect.height;
			}
			else
			{
				rawHeight = rawHeight.Replace("px", string.Empty);
				Height = GetFloatValue(rawHeight);
			}

			// A missing valign means center; an unknown value leaves VAlign at its enum default.
			String rawVAlign = _Node.GetAttributeValue("valign", "center");
			if (rawVAlign.ToLowerInvariant() == "bottom")
			{
				VAlign = VALIGN.BOTTOM;
			}
			if (rawVAlign.ToLowerInvariant() == "top")
			{
				VAlign = VALIGN.TOP;
			}
			if (rawVAlign.ToLowerInvariant() == "center")
			{
				VAlign = VALIGN.CENTER;
			}

			// A missing align follows the DOM's direction: left when the DOM is LEFT, otherwise
			// right.
			String rawAlign = _Node.GetAttributeValue("align", _DOM.Align == ALIGN.LEFT ? "left" : "right");

			if (rawAlign.ToLowerInvariant() == "center")
			{
				Align = ALIGN.CENTER;
			}
			if (rawAlign.ToLowerInvariant() == "right")
			{
				Align = ALIGN.RIGHT;
			}
			if (rawAlign.ToLowerInvariant() == "left")
			{
				Align = ALIGN.LEFT;
			}

			Color = Utility.Str2Color(_Node.GetAttributeValue("color", "#FFFFFFFF"));
		}

		/// <summary>
		/// Returns _Default when parsing fails or throws.
		/// </summary>
		private Single GetFloatValue(String _Src, Single _Default = 0)
		{
			try
			{
				Single size;
				if (Single.TryParse(_Src, NumberStyles.Any, CultureInfo.InvariantCulture, out size))
				{
					return size;
				}
				return _Default;
			}
			catch (Exception)
			{
				return _Default;
			}
		}
	}
}
