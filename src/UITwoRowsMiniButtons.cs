/*
 * Lays out mini buttons in pages of m_Rows by m_Columns cells, placed side by side along x inside
 * the base class's movable container. CreateButtonConfig splits the button list into pages, builds
 * each page and sets Lock when there is at most one page. It then sizes the movable node to its
 * children. Create must run first, because the page capacity and cell size depend on the row and
 * column counts it stores.
 */
using System.Collections.Generic;

using UnityEngine;

public class UITwoRowsMiniButtons : UIMiniButtons
{
    private const float PAGE_MARGIN = 5f;

    private int m_Rows;
    private int m_Columns;

    public static UIMiniButtons Create(UINode _Group, string _ID, Rect _Rect, int _Rows, int _Columns, int _Margin)
    {
        UITwoRowsMiniButtons _object = UITools.CreateObject<UITwoRowsMiniButtons>(_Group, _ID);
        _object.Create(_Rect, _Rows, _Columns, _Margin);
        return _object;
    }

    private int PageCapacity
    {
        get
        {
            return m_Columns * m_Rows;
        }
    }

    private float PageWidth
    {
        get
        {
            // Each page extends 5 pixels past the node on both sides.
            return RectInLCS.width + PAGE_MARGIN * 2;
        }
    }

    private float PageHeight
    {
        get
        {
            return (m_ButtonSize + m_Margin * 2f) * m_Rows;
        }
    }

    public void Create(Rect _Rect, int _Rows, int _Columns, int _Margin)
    {
        m_Columns = _Columns;
        m_Rows = _Rows;

        // Cell size is the width divided across the columns; for example, 300 / 5 gives 60.
        this.Create(_Rect, _Rect.width / _Columns, _Margin);
    }

    protected override void CreateButtonConfig(List<ButtonDesc> _Buttons)
    {
        // The dictionary is rebuilt on every call and keyed by button type, so a duplicate type
        // makes Dictionary.Add throw.
        m_Buttons = new Dictionary<MiniButtonType, UICasinoButton>();

        // Ceiling division: 7 buttons at capacity 6 give (7 + 5) / 6 = 2 pages, and the second
        // page holds min(6, 7 - 6) = 1 button.
        int _pageCount = (_Buttons.Count + PageCapacity - 1) / PageCapacity;

        for (int _currentPage = 0; _currentPage < _pageCount; _currentPage++)
        {
            int _count = Mathf.Min(PageCapacity, _Buttons.Count - _currentPage * PageCapacity);
            CreateMiniButtonsPage(m_MiniButtons.Movable, _currentPage, _Buttons.GetRange(_currentPage * PageCapacity, _count));                
        }

        m_MiniButtons.Lock = _pageCount <= 1;
        m_MiniButtons.Movable.ApplyBoundChildRectToSelf();
    }

    private void CreateMiniButtonsPage(UINode _Group, int _Page, List<ButtonDesc> _Buttons)
    {
        // Page i starts at i times PageWidth, so the pages form a horizontal strip.
        UINode _page = Create(_Group, string.Format("page_{0}", _Page), new Rect(_Page * PageWidth, 0, PageWidth, PageHeight));
        _page.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        if (_Buttons != null && _Buttons.Count > 0)
        {
            int _index = 0;
            for (int _row = 0; _row < m_Rows; ++_row)
            {
                for (int _column = 0; _column < m_Columns; ++_column)
                {
					// Cells are m_ButtonSize apart, shifted by the page margin, and shrunk by the
					// margin on each side.
					var _rect = new Rect(PAGE_MARGIN + m_Margin + m_ButtonSize * _column,  m_Margin + m_ButtonSize * _row, m_ButtonSize - m_Margin * 2f, m_ButtonSize - m_Margin * 2f);

					var _btnDesc = _Buttons[_index];
                    UICasinoButton _button = null;
                    _button = UICasinoButton.Create(_page, "scroll_button", _rect, 
                        UICasinoButton.CreateDefaultViews(_btnDesc.Text, _btnDesc.Icon, _btnDesc.Style, _btnDesc.AdditionalStyle), 
                        UICasinoButton.SelectDefault, _btnDesc.Action
                        );

					if (_btnDesc.GetUnread != null)
                    {
						// The badge offset depends on whether the HD config is active.
						UIBadge.Create(_button, "unread_count", AppConfig.IS_HD ? new Vector2(_rect.width, 8f) : new Vector2(_rect.width + 2f, 6f),
							_btnDesc.GetUnread, TextAnchor.MiddleRight, UINotificationUtility.GetBadgeStyle(), null);
                    }

					m_Buttons.Add(_btnDesc.ButtonType, _button);
					// The method returns once every button is placed, so the remaining cells of a
					// partial last page stay empty.
					if (++_index >= _Buttons.Count) {
						return;
					}
                }
            }
        }
    }
}
