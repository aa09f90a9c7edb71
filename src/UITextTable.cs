/*
 * Builds a text table under a UI node from a rows-by-columns array of cells. Row 0 is a fixed
 * 50-unit header, and the remaining rows share the rest of the height. Create sizes the columns
 * first. It then draws backgrounds and separators in either a simple two-panel layout or a
 * per-column layout. Finally it places one UIText per cell, using the same row and column
 * geometry.
 */
using System;
using UnityEngine;

public class UITextTable : UINode
{
	public static UITextTable Create(UINode _Group, string _ID, Rect _Rect, TableTextInfo[,] _ContentInfo, bool _Simple = false)
	{
		UITextTable uitextTable = UITools.CreateObject<UITextTable>(_Group, _ID);
		uitextTable.Create(_Rect, _ContentInfo, _Simple);
		return uitextTable;
	}

	/// <summary>
	/// Picks the rounded-corner piece for a background image. Create asks for it at every row of
	/// the first column, but in other columns only at rows 0 and 1, where row 1 is a single panel
	/// spanning all body rows.
	/// </summary>
	private static UIStyle GetItemBackgroundStyle(int _Column, int _Row, int _ColumnCount, int _RowCount)
	{
		if (_ColumnCount == 1)
		{
			if (_Row == 0)
			{
				return UIRender.GetStyle("background_transparent_top");
			}
			return UIRender.GetStyle("background_transparent_bottom");
		}
		else if (_Column == 0)
		{
			if (_Row == 0)
			{
				return UIRender.GetStyle("background_transparent_top_left");
			}
			if (_Row == _RowCount - 1)
			{
				return UIRender.GetStyle("background_transparent_bottom_left");
			}
			return UIRender.GetStyle("background_transparent_middle");
		}
		else
		{
			if (_Column != _ColumnCount - 1)
			{
				return UIRender.GetStyle("background_transparent_middle");
			}
			if (_Row == 0)
			{
				return UIRender.GetStyle("background_transparent_top_right");
			}
			if (_Row != 1)
			{
				return UIStyle.none;
			}
			return UIRender.GetStyle("background_transparent_bottom_right");
		}
	}

	private void Create(Rect _Rect, TableTextInfo[,] _ContentInfo, bool _Simple)
	{
		base.Create(_Rect);
		int rowCount = _ContentInfo.GetLength(0);
		int columnCount = _ContentInfo.GetLength(1);
		float headerHeight = 50f;
		// Each body row gets an equal share of the height below the header, minus one gap. Height
		// 250 with 5 rows gives 200 / 4 - 2 = 48.
		float rowHeight = (_Rect.height - headerHeight) / (float)(rowCount - 1) - SPACING;
		float[] columnWidths = new float[_ContentInfo.GetLength(1)];
		float fixedWidth = 0f;
		int fixedColumnCount = 0;
		// A column's width is the largest explicit width among its cells. Columns with none stay
		// at zero and are treated as flexible.
		for (int i = 0; i < columnCount; i++)
		{
			float columnWidth = 0f;
			for (int j = 0; j < rowCount; j++)
			{
				if (_ContentInfo[j, i].Width != null)
				{
					columnWidth = Math.Max(columnWidth, _ContentInfo[j, i].Width.Value);
				}
			}
			columnWidths[i] = columnWidth;
			if (!Mathf.Approximately(0f, columnWidths[i]))
			{
				fixedWidth += columnWidth;
				fixedColumnCount++;
			}
		}
		// An overfull table is only logged, and layout continues regardless.
		if (fixedWidth + (float)(columnCount - 1) * SPACING > _Rect.width)
		{
			Print.LogError("[UITextTable] Invalid table width");
		}
		for (int k = 0; k < columnCount; k++)
		{
			// Flexible columns split what remains after the fixed widths and gaps. Width 400 with
			// three columns, one fixed at 100, gives (400 - 100 - 4) / 2 = 148 each. The division
			// only runs for zero-width columns, so its divisor is never zero.
			if (Mathf.Approximately(0f, columnWidths[k]))
			{
				columnWidths[k] = (_Rect.width - fixedWidth - (float)(columnCount - 1) * SPACING) / (float)(columnCount - fixedColumnCount);
			}
		}
		float columnX;
		if (_Simple)
		{
			UIImage.Create(this, "background", new Rect(0f, 0f, _Rect.width, headerHeight), UIRender.GetStyle("background_transparent_top"), false);
			UIImage.Create(this, "background", new Rect(0f, headerHeight + SPACING, _Rect.width, _Rect.height - headerHeight - SPACING), UIRender.GetStyle("background_transparent_bottom"), false);
			for (int l = 1; l < rowCount - 1; l++)
			{
				// A separator under row l is drawn only when row l + 1 has some non-empty text, so
				// no line is drawn above an empty row.
				bool nextRowHasText = false;
				for (int m = 0; m < columnCount; m++)
				{
					if (!string.IsNullOrEmpty(_ContentInfo[l + 1, m].Text))
					{
						nextRowHasText = true;
						break;
					}
				}
				if (nextRowHasText)
				{
					Rect separatorRect = new Rect(SEPARATOR_OFFSET, headerHeight + (SPACING + rowHeight) * (float)l + 0.5f, _Rect.width - SEPARATOR_OFFSET - SEPARATOR_OFFSET, SEPARATOR_HEIGHT);
					UIImage.Create(this, "separator", separatorRect, UIRender.GetStyle("tcpoker_paytable_separator"), false);
				}
			}
		}
		else
		{
			columnX = 0f;
			for (int column = 0; column < columnCount; column++)
			{
				float columnWidth = columnWidths[column];
				bool isFirstColumn = column == 0;
				for (int row = 0; row < rowCount; row++)
				{
					// After the header, non-first columns use one height that covers all body rows
					// and their gaps. That rect is drawn only at row 1; at later rows only its x,
					// y and width place the separator.
					Rect backgroundRect = new Rect(columnX, (row != 0) ? (headerHeight + SPACING + (rowHeight + SPACING) * (float)(row - 1)) : 0f, columnWidth, (row != 0) ? ((!isFirstColumn) ? (rowHeight * (float)(rowCount - 1) + SPACING * (float)(rowCount - 2)) : rowHeight) : headerHeight);
					if (row < 2 || isFirstColumn)
					{
						UIImage.Create(this, "background", backgroundRect, UITextTable.GetItemBackgroundStyle(column, row, columnCount, rowCount), false);
					}
					if (!isFirstColumn && row > 0 && row < rowCount - 1)
					{
						UIImage.Create(this, "separator", new Rect(backgroundRect.x + SEPARATOR_OFFSET, backgroundRect.y + rowHeight + 0.5f, backgroundRect.width - SEPARATOR_OFFSET - SEPARATOR_OFFSET, SEPARATOR_HEIGHT), UIRender.GetStyle("tcpoker_paytable_separator"), false);
					}
				}
				columnX += columnWidth + SPACING;
			}
		}
		columnX = 0f;
		for (int column = 0; column < columnCount; column++)
		{
			float width = columnWidths[column];
			for (int row = 0; row < rowCount; row++)
			{
				// Row 1 starts at 50 + 2 = 52. With rowHeight 48, row 2 starts at 50 + 4 + 48 =
				// 102, matching the background rects above.
				Rect textRect = new Rect(columnX, (row != 0) ? (headerHeight + SPACING * (float)row + rowHeight * (float)(row - 1)) : 0f, width, (row != 0) ? rowHeight : headerHeight);
				UIText.Create(this, "text", textRect, _ContentInfo[row, column].Text, _ContentInfo[row, column].Style, false, null);
			}
			columnX += width + SPACING;
		}
	}

	private const float SPACING = 2f;

	private const float SEPARATOR_OFFSET = 10f;

	private const float SEPARATOR_HEIGHT = 1f;

	public class TableTextInfo
	{
		public TableTextInfo(string _Text, UIStyle _Style, float? _Width = null)
		{
			this.Text = _Text;
			this.Style = _Style;
			this.Width = _Width;
		}

		public float? Width { get; private set; }

		public string Text { get; private set; }

		public UIStyle Style { get; private set; }
	}
}
