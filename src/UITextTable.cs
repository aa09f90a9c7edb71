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
	/// This picks the rounded-corner background for each cell position. In a single-column table
	/// only row 0 counts as the top, and every other row gets the bottom piece.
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
			// In the last column only rows 0 and 1 get a background. The caller draws only those
			// rows there, and row 1 covers all body rows.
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
		// Dimension 0 holds the rows and dimension 1 the columns. At least two rows are needed, or
		// the row height divides by zero.
		int length = _ContentInfo.GetLength(0);
		int length2 = _ContentInfo.GetLength(1);
		float num = 50f;
		// Each body row shares the height below the 50-unit header, minus spacing. For example, a
		// height of 250 with 5 rows gives 200/4-2 = 48.
		float num2 = (_Rect.height - num) / (float)(length - 1) - 2f;
		float[] array = new float[_ContentInfo.GetLength(1)];
		float num3 = 0f;
		int num4 = 0;
		for (int i = 0; i < length2; i++)
		{
			float num5 = 0f;
			for (int j = 0; j < length; j++)
			{
				if (_ContentInfo[j, i].Width != null)
				{
					num5 = Math.Max(num5, _ContentInfo[j, i].Width.Value);
				}
			}
			array[i] = num5;
			// Columns whose width is 0 or unset count as flexible and share the width left over.
			if (!Mathf.Approximately(0f, array[i]))
			{
				num3 += num5;
				num4++;
			}
		}
		// This only logs an error; the layout still goes ahead, so flexible columns can end up
		// with a negative width.
		if (num3 + (float)(length2 - 1) * 2f > _Rect.width)
		{
			Print.LogError("[UITextTable] Invalid table width");
		}
		for (int k = 0; k < length2; k++)
		{
			if (Mathf.Approximately(0f, array[k]))
			{
				// For example, a width of 300 with 3 columns, one of them fixed at 100, gives
				// (300-100-4)/2 = 98 for each of the other two.
				array[k] = (_Rect.width - num3 - (float)(length2 - 1) * 2f) / (float)(length2 - num4);
			}
		}
		float num7;
		if (_Simple)
		{
			UIImage.Create(this, "background", new Rect(0f, 0f, _Rect.width, num), UIRender.GetStyle("background_transparent_top"), false);
			UIImage.Create(this, "background", new Rect(0f, num + 2f, _Rect.width, _Rect.height - num - 2f), UIRender.GetStyle("background_transparent_bottom"), false);
			for (int l = 1; l < length - 1; l++)
			{
				bool flag = false;
				for (int m = 0; m < length2; m++)
				{
					// The separator under row l is drawn only when the next row has some text, so
					// no line is drawn above empty rows.
					if (!string.IsNullOrEmpty(_ContentInfo[l + 1, m].Text))
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					Rect rect = new Rect(10f, num + (2f + num2) * (float)l + 0.5f, _Rect.width - 10f - 10f, 1f);
					UIImage.Create(this, "separator", rect, UIRender.GetStyle("tcpoker_paytable_separator"), false);
				}
			}
		}
		else
		{
			num7 = 0f;
			for (int n = 0; n < length2; n++)
			{
				float num8 = array[n];
				bool flag2 = n == 0;
				for (int num9 = 0; num9 < length; num9++)
				{
					// Outside the first column, row 1 is stretched over every body row, so each of
					// these columns gets one tall background.
					Rect rect2 = new Rect(num7, (num9 != 0) ? (num + 2f + (num2 + 2f) * (float)(num9 - 1)) : 0f, num8, (num9 != 0) ? ((!flag2) ? (num2 * (float)(length - 1) + 2f * (float)(length - 2)) : num2) : num);
					if (num9 < 2 || flag2)
					{
						UIImage.Create(this, "background", rect2, UITextTable.GetItemBackgroundStyle(n, num9, length2, length), false);
					}
					if (!flag2 && num9 > 0 && num9 < length - 1)
					{
						UIImage.Create(this, "separator", new Rect(rect2.x + 10f, rect2.y + num2 + 0.5f, rect2.width - 10f - 10f, 1f), UIRender.GetStyle("tcpoker_paytable_separator"), false);
					}
				}
				num7 += num8 + 2f;
			}
		}
		// The text pass reuses the same column offsets, so the text lines up with the backgrounds
		// drawn above.
		num7 = 0f;
		for (int num10 = 0; num10 < length2; num10++)
		{
			float width = array[num10];
			for (int num11 = 0; num11 < length; num11++)
			{
				Rect rect3 = new Rect(num7, (num11 != 0) ? (num + 2f * (float)num11 + num2 * (float)(num11 - 1)) : 0f, width, (num11 != 0) ? num2 : num);
				UIText.Create(this, "text", rect3, _ContentInfo[num11, num10].Text, _ContentInfo[num11, num10].Style, false, null);
			}
			num7 += width + 2f;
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
