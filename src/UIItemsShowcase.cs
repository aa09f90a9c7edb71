/*
 * Lays out ShowcaseItem tiles as a horizontal draggable strip and keeps the selection on a visible
 * tile. Populate picks a tile width so that the first tile crossing the right edge shows about
 * three quarters of itself, then creates one page node per item. Drag updates cancel any pending
 * delayed move and move the selection to a neighbour when the selected tile leaves the content
 * bounds. m_RetargetIndex records a tile to select once it scrolls into view. Delayed moves run
 * through a single coroutine held in m_WaitRoutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIItemsShowcase : UIDraggable
{
	private const float ITEM_DEFAULT_OFFSET = 4f;
	private const float SPACE = 24f;
	private const float ITEM_SPACE = ITEM_DEFAULT_OFFSET * 1.25f;

	private IEnumerator m_WaitRoutine = null;
	private Action<ShowcaseItem> m_Select = null;

	private int m_ItemWidth = 0;
	private int m_ItemHeight = 0;
	private UINode m_Content = null;

	private ShowcaseItem m_ActiveItemView = null;

	private List<ShowcaseItem> m_Items = new List<ShowcaseItem>();
	private List<UINode> m_Pages = new List<UINode>();

	/// <summary>
	/// -1 means no pending retarget.
	/// </summary>
	private int m_RetargetIndex = -1;

	public static UIItemsShowcase Create(UINode _Group, string _ID, Rect _Rect, int _ItemWidth, int _ItemHeight, UINode _Content, Action<ShowcaseItem> _Select)
	{
		UIItemsShowcase result = UITools.CreateObject<UIItemsShowcase>(_Group, _ID);
		result.Create(_Rect, _ItemWidth, _ItemHeight, _Content, _Select);
		return result;
	}

	public ShowcaseItem Active
	{
		get
		{
			return m_ActiveItemView;
		}
	}

	public void Clear()
	{
		Movable.RemoveAllNodes();
		m_ActiveItemView = null;
		m_RetargetIndex = -1;
		m_Pages.Clear();
		// A new list is assigned so that the list handed to Populate is not emptied.
		m_Items = new List<ShowcaseItem>();

		StopWait();
	}

	public void Populate(List<ShowcaseItem> _Items)
	{
		Clear();
		m_Items = _Items;

		float widthOffset = 0f;

		// Finds the first tile after the first one that straddles the right edge. With width 520
		// and tiles 100 wide, tile 4 starts at 440 and shows 0.8 of itself, which is over 0.75.
		// The tile is therefore widened to (520 - 24 - 16) / 4.75 ≈ 101.05.
		for (int i = 0; i < _Items.Count; ++i)
		{
			float currentItemStart = SPACE + (float)m_ItemWidth * (float)i + ITEM_DEFAULT_OFFSET * (float)i; // 4 px offset between items
			float currentItemMax = currentItemStart + (float)m_ItemWidth;

			if (currentItemStart >= RectInLCS.width || currentItemMax <= RectInLCS.width || i <= 0)
				continue;

			float newWidthOffsetPercentage = (RectInLCS.width - currentItemStart) / m_ItemWidth;

			if (newWidthOffsetPercentage > 0.75f)
			{
				widthOffset = GetWidthLambda(i, 0.75f) - m_ItemWidth;
			}
			else if (newWidthOffsetPercentage < 0.25f && i > 1)
			{
				// Too little of this tile shows, so the previous tile is sized to show three
				// quarters instead.
				i--;
				widthOffset = GetWidthLambda(i, 0.75f) - m_ItemWidth;
			}

			break;
		}

		int finalWidth = Mathf.RoundToInt(m_ItemWidth + widthOffset);

		float estimatedLen = _Items.Count * (finalWidth + ITEM_DEFAULT_OFFSET) + SPACE * 2;
		float scrollLen = Mathf.Max(RectInLCS.width, estimatedLen);

		float startXOffset = 0f;

		if (estimatedLen < RectInLCS.width)
		{
			// A strip shorter than the view is centred.
			startXOffset = 0.5f * (RectInLCS.width - estimatedLen);
		}

		float startOffset = 0f;

		for (int i = 0; i < _Items.Count; ++i)
		{
			CreateItem(_Items[i], i, startOffset, finalWidth, m_ItemHeight, scrollLen, startXOffset);
			startOffset += (finalWidth + ITEM_DEFAULT_OFFSET);
		}

		Movable.ApplyBoundChildRectToSelf();
		// Scrolling is locked when the first and the last tile both fit.
		Lock = AllElementsAreVisibleAndCanBeSelected();
	}

	public void SelectByDefault(ShowcaseItem _Default, bool _Preview = false)
	{
		int index = m_Items.FindIndex((ShowcaseItem _Item) => { return ReferenceEquals(_Item, _Default); });

		if (index < 0)
		{
			Print.LogError("Cant find preselect item");
			return;
		}

		// Without preview, or when locked, the strip jumps straight to the item and selects it.
		if (!_Preview || Lock)
		{
			MoveToItem(index, true);
			SelectItem(index);
			return;
		}

		bool half = index >= m_Items.Count / 2;

		bool fits = false;

		// Instant moves run synchronously, so fits records whether the item is visible at the end
		// (second half) or the start (first half). The strip then jumps to the opposite end.
		if (half)
		{
			MoveToEnd(true);
			fits = !ItemIsOutOfBounds(index);
			MoveToItem(0, true);
		}
		else
		{
			MoveToItem(0, true);
			fits = !ItemIsOutOfBounds(index);
			MoveToEnd(true);
		}

		// OnDraggableUpdate selects this item once the delayed scroll brings it into bounds.
		m_RetargetIndex = index;

		if (ItemIsOutOfBounds(index))
		{
			if (m_Select != null)
				m_Select(m_Items[index]);
		}
		else
		{
			SelectItem(index);
		}

		if (!fits)
		{
			// After 0.5 s, scrolls to the item itself if it never fits at that end, or else to the
			// end it was measured at.
			MoveToItem(index, false, 0.5f);
		}
		else
		{
			if (half)
				MoveToItem(m_Items.Count - 1, false, 0.5f);
			else
				MoveToItem(0, false, 0.5f);
		}
	}

	private void Create(Rect _Rect, int _ItemWidth, int _ItemHeight, UINode _Content, Action<ShowcaseItem> _Select)
	{
		Create(_Rect, new Vector2(1.0f, 0.0f), DraggableBehavior.None); // no bounds

		m_Select = _Select;
		m_ItemWidth = _ItemWidth;
		m_ItemHeight = _ItemHeight;
		m_Content = _Content;

		// Any drag update cancels a pending delayed move and re-evaluates the selection.
		OnUpdate += (bool _Instant, bool _Scrolled) =>
		  {
			  StopWait();
			  OnDraggableUpdate();
		  };
	}

	private void MoveToItem(int _Index, bool _Instant = false, float _Delay = -1.0f)
	{
		// A negative delay makes WaitTime call back inside StartCoroutine, so instant moves take
		// effect before MoveToItem returns.
		if (_Instant)
			_Delay = -1.0f;

		StopWait();

		StartCoroutine(m_WaitRoutine = WaitTime(_Delay, delegate()
			{
				if (_Index >= m_Pages.Count)
					return;

				UINode tile = m_Pages[_Index];

				if (tile.IsNotNULL())
					MoveTo(tile, _Instant);
			}));
	}

	private bool ItemIsOutOfBounds(UINode _Tile, out bool _OutMin, out bool _OutMax)
	{
		const float ELEMENT_BOUNDS_OFFSET = 0.0001f; // Element alignment ( to bounds )

		// In world units, a tile counts as out when it comes within ITEM_DEFAULT_OFFSET (scaled)
		// of either content edge.
		float parentOffsetX = -ITEM_DEFAULT_OFFSET * this.transform.lossyScale.x + ELEMENT_BOUNDS_OFFSET;

		_OutMax = _Tile.RectInWCS.xMax > m_Content.RectInWCS.xMax + parentOffsetX;
		_OutMin = _Tile.RectInWCS.xMin < m_Content.RectInWCS.xMin - parentOffsetX;

		return _OutMin || _OutMax;
	}

	private bool ItemIsOutOfBounds(int _Index)
	{
		// A missing index or container counts as out of bounds.
		if (_Index >= m_Items.Count)
			return true;

		UINode tile = m_Items[_Index].ContainerView;

		if (!tile.IsNotNULL())
			return true;

		bool _OutMin, _OutMax;
		return ItemIsOutOfBounds(tile, out _OutMin, out _OutMax);
	}

	private void RecenterItem(int _Index)
	{
		StopWait();

		if (_Index >= m_Pages.Count)
			return;

		UINode tile = m_Pages[_Index];

		if (tile.IsNotNULL())
			Recenter(tile, false);
	}

	private bool AllElementsAreVisibleAndCanBeSelected()
	{
		return !(m_Pages.Count > 0 && (ItemIsOutOfBounds(m_Pages.Count - 1) || ItemIsOutOfBounds(0)));
	}

	private float GetWidthLambda(int _Index, float _TargetPercentage)
	{
		// Solves SPACE + i*(w + 4) + p*w = view width for the tile width w, so that tile i shows
		// fraction p of itself.
		return -(SPACE + ITEM_DEFAULT_OFFSET * _Index - RectInLCS.width) / (float)(_Index + _TargetPercentage);
	}

	private void StopWait()
	{
		if (m_WaitRoutine != null)
			StopCoroutine(m_WaitRoutine);

		m_WaitRoutine = null;
	}

	private IEnumerator WaitTime(float _Time, Action _Callback)
	{
		// negative value == do not wait

		if (_Time < 0)
		{
			// Cleared before the callback, so a StopWait reached from the callback does not stop
			// this routine.
			m_WaitRoutine = null;

			if (_Callback != null)
				_Callback();

			yield break;
		}

		yield return new WaitForSeconds(_Time);

		m_WaitRoutine = null;

		if (_Callback != null)
			_Callback();
	}

	private void CreateItem(ShowcaseItem _Item, int _Index, float _StartOffset, float _Width, float _Height, float _ScrollLen, float _AdditionalOffset)
	{
		float itemContainerWidth = _Width + (SPACE * 2);

		Rect itemAreaLocal = new Rect(_StartOffset, 0, itemContainerWidth, _Height);
		// Each page is a view-wide area centred on its tile and clamped into [0, scrollLen].
		// itemRect then places the tile back at its strip position inside the page: with view 500
		// and container 149, tile 2 at 210 gets a page at 34.5 and a tile x of 199.5.
		Rect itemArea = new Rect(itemAreaLocal.x - 0.5f * (RectInLCS.width - itemAreaLocal.width), 0, RectInLCS.width, itemAreaLocal.height);

		itemArea.x += Mathf.Max(0, -itemArea.x);
		itemArea.x -= Mathf.Max(0, itemArea.xMax - _ScrollLen);

		Rect itemRect = new Rect(itemAreaLocal.x - itemArea.x + _AdditionalOffset + SPACE, 0, itemAreaLocal.width - SPACE * 2, _Height);

		m_Pages.Add(UIResizableNode.Create(Movable, "recenter_" + _Index, itemArea, delegate(UINode _Node)
		{
			InstantiateViewTile(_Node, _Index, _Item, itemRect);
		}));
	}

	private void SelectItem(int _Index, bool _ManualSelect = false)
	{
		if (_Index >= 0 && _Index < m_Items.Count)
		{
			// Reselecting the current item does nothing, so it neither calls back nor recentres.
			if (ReferenceEquals(m_ActiveItemView, m_Items[_Index]))
				return;

			m_ActiveItemView = m_Items[_Index];
		}
		else
			m_ActiveItemView = null;

		// An out-of-range index clears the selection and deactivates every tile without calling
		// m_Select.
		if (m_ActiveItemView != null && m_Select != null)
			m_Select(m_ActiveItemView);

		for (int i = 0; i < m_Items.Count; ++i)
		{
			m_Items[i].Active = (_Index == i);
		}

		// A tap recentres only when scrolling is unlocked.
		if (_ManualSelect && !Lock)
		{
			RecenterItem(_Index);
		}
	}

	private void OnDraggableUpdate()
	{
		ShowcaseItem selected = m_ActiveItemView;

		if (selected != null && selected.ContainerView.IsNotNULL())
		{
			bool _OutMin, _OutMax;
			if (ItemIsOutOfBounds(selected.ContainerView, out _OutMin, out _OutMax))
			{
				bool select = false;

				int index = m_Items.FindIndex((ShowcaseItem _Item) => { return ReferenceEquals(_Item, selected); });

				if (index >= 0)
				{
					// A tile leaving the right side hands selection to its left neighbour, and one
					// leaving the left side to its right neighbour. With a retarget pending, -1
					// clears the selection instead.
					if (_OutMax && index >= 1)
					{
						select = true;
						SelectItem(m_RetargetIndex < 0 ? index - 1 : -1);
					}
					else if (_OutMin && index < m_Items.Count - 1)
					{
						select = true;
						SelectItem(m_RetargetIndex < 0 ? index + 1 : -1);
					}
				}

				if (!select)
				{
					// With no neighbour to take over, the tile only hides its active view and
					// stays m_ActiveItemView.
					selected.Active = false;
				}
			}
			else if (!selected.Active)
			{
				selected.Active = true;
			}
		}

		// A pending retarget is selected as soon as it is in bounds, then cleared.
		if (m_RetargetIndex >= 0 && !ItemIsOutOfBounds(m_RetargetIndex))
		{
			SelectItem(m_RetargetIndex);
			m_RetargetIndex = -1;
		}
	}

	private void InstantiateViewTile(UINode _Node, int _Index, ShowcaseItem _Item, Rect _ItemRect)
	{
		_Item.CreateView(_Node, "item" + _Index, _ItemRect, delegate()
		{
			// A tapped tile that is partly hidden is recentred and selected later through the
			// retarget; a visible one is selected at once.
			if (ItemIsOutOfBounds(_Index))
			{
				m_RetargetIndex = _Index;
				RecenterItem(_Index);
			}
			else
			{
				SelectItem(_Index, true);
			}
		});
	}
}
