/*
 * Shows a scrollable list of items split into groups, where each group has an optional header, a
 * limited set of item views and a show-more button that creates further views in batches of five.
 * Create builds a stack layout inside a draggable container, sorts items into per-group descriptor
 * lists and creates the first views. SetItems and CacheItems then match a new item list against
 * those descriptors and drop the views of removed items, and UpdateItems re-sorts, reindexes,
 * creates required views and refreshes dividers, headers and show-more buttons. A side triangle
 * follows ArrowOffset and narrows near group edges. Create must run first, because every other
 * member uses the caches and layout it builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UIGrouppedEventsList : UINode
{
	/// <summary>
	/// Settings for one group, keyed by group id in the dictionary given to Create. When both
	/// ShowMoreText and RefreshShowMoreView are null, the group creates views for all of its items;
	/// otherwise items past the required index wait behind a show-more button.
	/// </summary>
	public class GroupDescr
	{
		public GroupDescr()
		{
			DefaultGroupSize = 1;
		}

		/// <summary>
		/// Copied into the stack layout's group on build, and copied again by UpdateItems whenever
		/// it differs.
		/// </summary>
		public int Position { get; set; }

		public string Name { get; set; }

		public string ShowMoreText { get; set; }

		/// <summary>
		/// Called with the show-more button's extra content node and the objects of the group's
		/// items that still have no view.
		/// </summary>
		public Action<UINode, List<IGroupItem>> RefreshShowMoreView { get; set; }

		/// <summary>
		/// Applied when the list is built and on every UpdateItems; with null, items keep the order
		/// of the input list.
		/// </summary>
		public Comparison<IGroupItem> SortOrder { get; set; }

		public bool HideHeader { get; set; }

		/// <summary>
		/// Returns a block label for an item; an item gets divider text when its label differs from
		/// the one before it.
		/// </summary>
		public Func<IGroupItem, string> GetDividerBlock { get; set; }

		public Func<UINode, UINode> CreateHeaderAdditionalView { get; set; }

		public Action<UINode, IGroupItem> RefreshHeaderView { get; set; }

		/// <summary>
		/// Items at indexes below this value always get views; FindFirstRequiredItem uses it minus
		/// one as the lowest required index.
		/// </summary>
		public int DefaultGroupSize { get; set; }

		public UIStyle BodyStyle { get; set; }

		public UIStyle BottomBodyStyle { get; set; }

		public UIStyle FrameStyle { get; set; }

		public bool DividerInHeader { get; set; }

		public bool DividerOnLeftSide { get; set; }

		/// <summary>
		/// When false, the last unread item and every item above it get views; when true, unread
		/// state is ignored.
		/// </summary>
		public bool HideUnreadMessages { get; set; }
	}

	public interface IGroupItem
	{
		bool IsUnread { get; }

		int GroupId { get; }
	}

	/// <summary>
	/// Links an item to its view; Node stays null until CreateElement runs, GroupId -1 marks a
	/// descriptor not yet placed in a group, and Index is its place in the sorted group list.
	/// </summary>
	private class ItemDescr
	{
		public IGroupItem Object;

		public UIGrouppedItem Node;

		public int GroupId;

		public int Index;
	}
	
	private UIGrouppedStackLayout m_StackLayout;

	private Rect m_Area;

	private Dictionary<int, GroupDescr> m_Groups;

	private List<IGroupItem> m_Items;

	private Func<float, IGroupItem, int, UINode> m_CreateItem;

	private float m_ArrowOffset;

	private UIImage m_Arrow;

	private UIImage m_HeaderArrow;

	/// <summary>
	/// m_ItemsCache holds each group's descriptors in display order, and m_ItemsSetCache maps each
	/// item object to its descriptor, so a repeated object keeps its view across SetItems calls.
	/// </summary>
	private Dictionary<int, List<ItemDescr>> m_ItemsCache = new Dictionary<int, List<ItemDescr>>();
	private Dictionary<IGroupItem, ItemDescr> m_ItemsSetCache = new Dictionary<IGroupItem, ItemDescr>();

	/// <summary>
	/// Holds, per group, either the view returned by CreateHeaderAdditionalView or the header
	/// divider text; CheckForDividers only writes to it when it is a UIText.
	/// </summary>
	private Dictionary<int, UINode> m_HeaderDividersCache = new Dictionary<int, UINode>();
	/// <summary>
	/// Show-more factories kept here so RefreshItemView can give a group its button back after
	/// clearing it.
	/// </summary>
	private Dictionary<int, Func<UINode, UINode>> m_ShowMoreCache = new Dictionary<int, Func<UINode, UINode>>();

	private UIStyle m_ElementBody = UIRender.GetStyle("news_feed_background_body");
	private UIStyle m_SingleElementBody = UIRender.GetStyle("news_feed_background_no_header_body");
	private UIStyle m_ElementBottom = UIRender.GetStyle("news_feed_background_item_bottom");

	public UIGrouppedEventsList()
	{
	}

    public static UIGrouppedEventsList Create(UINode _Parent, string _ID, Rect _Rect, Dictionary<int, GroupDescr> _Groups, Func<float, IGroupItem, int, UINode> _CreateItem, List<IGroupItem> _Items)
	{
		UIGrouppedEventsList gEvents = UITools.CreateObject<UIGrouppedEventsList>(_Parent, _ID);
		gEvents.Create(_Rect, _Groups, _CreateItem, _Items);
		return gEvents;
	}

	public Dictionary<int, GroupDescr> Groups
	{
		get { return m_Groups; }
	}

	public List<IGroupItem> Items
	{
		get
		{
			return m_Items;
		}
		set
		{
			// An inactive object cannot start the delayed coroutine that the animated path uses,
			// so the update is made instant.
			SetItems(value, !gameObject.activeInHierarchy);
		}
	}

	public float ArrowOffset
	{
		get
		{
			return m_ArrowOffset;
		}
		set
		{
			// An unchanged value skips the arrow recalculation.
			if (m_ArrowOffset == value)
				return;
			m_ArrowOffset = value;
			UpdateArrow();
		}
	}

	public void SetItems(List<IGroupItem> _Items, bool _Instant = false)
	{
		// Compared by reference, so a list changed in place and passed again is ignored; only a
		// different list instance triggers CacheItems.
		if (m_Items == _Items)
			return;
		m_Items = _Items;
		CacheItems(!_Instant);
	}

	private void Create(Rect _Rect, Dictionary<int, GroupDescr> _Groups, Func<float, IGroupItem, int, UINode> _CreateItem, List<IGroupItem> _Items)
	{
		Create(_Rect);
		m_CreateItem = _CreateItem;
		m_Groups = _Groups;
		m_Items = _Items;
		// The usable area is inset 14 units on the left to leave room for the triangle, which is
		// placed at m_Area.x minus its width plus 5.
		m_Area = new Rect(RectInLCS.x + 14, RectInLCS.y, RectInLCS.width - 14, RectInLCS.height);
		Dictionary<int, UIGrouppedStackLayout.GroupDescr> groups = new Dictionary<int, UIGrouppedStackLayout.GroupDescr>();
		foreach (var group in _Groups)
		{
			UIGrouppedStackLayout.GroupDescr descr = new UIGrouppedStackLayout.GroupDescr {
				Position = group.Value.Position,
			};
			// Groups with HideHeader get no header factory, so the layout shows no header for
			// them.
			if (!group.Value.HideHeader)
			{
				int groupId = group.Key;
				descr.CreateHeader = (node) => CreateGroupHeader(node, groupId);
			}
			groups.Add(group.Key, descr);
			// Every configured group gets a list, even an empty one, so later
			// m_ItemsCache[groupId] lookups do not throw.
			m_ItemsCache[group.Key] = new List<ItemDescr>();
		}

		var draggable = UIDraggable.Create(this, "drag", RectInLCS, new Vector2(0.0f, 1.0f), UIDraggable.DraggableBehavior.None);
		m_StackLayout = UIGrouppedStackLayout.Create(draggable, "list", RectInLCS, groups);
		foreach (var item in m_Items)
		{
			// Null items and items whose group is not configured are skipped and never shown.
			if (item == null || !m_Groups.ContainsKey(item.GroupId))
				continue;

			ItemDescr descr = new ItemDescr {
				GroupId = item.GroupId,
				Object = item
			};
			List<ItemDescr> items;
			if (!m_ItemsCache.TryGetValue(descr.GroupId, out items))
				m_ItemsCache[descr.GroupId] = items = new List<ItemDescr>();
			items.Add(descr);
			m_ItemsSetCache[item] = descr;
		}

		foreach (var cache in m_ItemsCache)
		{
			int groupId = cache.Key;
			if (m_Groups[groupId].SortOrder != null)
			{
				cache.Value.Sort((ItemDescr x, ItemDescr y) =>
				                  {
									  return m_Groups[groupId].SortOrder(x.Object, y.Object);
								  }
			                 );
			}

			// Indexes are assigned after sorting because CreateElement uses them to mark the last
			// item.
			for (int i = 0; i < cache.Value.Count; i++)
			{
				cache.Value[i].Index = i;
			}

			groups[groupId].CreateShowMore = m_ShowMoreCache[groupId] = (_Node) =>
            {
                string showMoreText = m_Groups[groupId].ShowMoreText != null ? m_Groups[groupId].ShowMoreText.ToUpperInvariant() : null;
                UINode additionalView = null;
				UINode showMoreNode = UIButton.Create(_Node,
                                                      "show_more",
                                                      new Rect(m_Area.x, 0.0f, m_Area.width, 72f),
                                                      showMoreText,
                                                      UIRender.GetStyle("news_feed_background_bottom"),
                                                      () => {
                                                          // Each click creates up to five more views, redoes
                                                          // the dividers, drops the button once the last item
                                                          // has a view, and refreshes the extra view with the
                                                          // items still hidden.
                                                          AddItems(groupId);
                                                          CheckForDividers();
                                                          RefreshItemView();
                                                          RefreshShowMoreViewIfNeeded(additionalView, groupId);
                                                      }, null);
				UIStyle arrowStyle = UIRender.GetStyle("news_feed_show_more_triangle");
				// The arrow sits 28 units from the button's right edge, vertically centred and
				// raised by 2.
				UIImage arrow = UIImage.Create(showMoreNode,
				                "icon",
				                new Rect(showMoreNode.Rect.width - arrowStyle.SpriteSize.width - 28f,
				                         0.5f * (showMoreNode.Rect.height - arrowStyle.SpriteSize.height) - 2,
				                         arrowStyle.SpriteSize.width,
				                         arrowStyle.SpriteSize.height),
				                         arrowStyle,
				                         false);

                if (m_Groups[groupId].RefreshShowMoreView != null)
                {
                    // The extra content spans from the button's left edge to the arrow's left
                    // edge.
                    additionalView = UINode.Create(showMoreNode, "additional_content", new Rect(0f, 0f, arrow.Rect.xMin, showMoreNode.Rect.height), false);
                }
                RefreshShowMoreViewIfNeeded(additionalView, groupId);
                return showMoreNode;
            };

			// Without show-more settings all items get views; otherwise the count comes from
			// FindFirstRequiredItem, e.g. DefaultGroupSize 3 with no unread items gives index 2,
			// so 3 views.
			if (m_Groups[groupId].ShowMoreText == null && m_Groups[groupId].RefreshShowMoreView == null)
			{
				AddItemsToGroup(groupId, m_ItemsCache[groupId].Count);
			}
			else
			{
				AddItemsToGroup(groupId, FindFirstRequiredItem(groupId) + 1);
			}

		}

		draggable.Movable = m_StackLayout;
		m_StackLayout.OptimizeStrategy = UIOptimizeStrategy.Follow;
		CheckForDividers();
		// The first layout pass is not animated.
		RefreshItemView(false);

		UIStyle triangleStyle = new UIStyle(UIRender.GetStyle("news_feed_background_triangle"));
		UISize triangleSize = triangleStyle.SpriteSize;
		// Both triangles share one size and x position; UpdateArrow at the end sets their real y
		// position and visibility.
		m_Arrow = UIImage.Create(this, "triangle", new Rect(m_Area.x - triangleSize.width + 5, 200, triangleSize.width, triangleSize.height), triangleStyle, false);
		m_HeaderArrow = UIImage.Create(this, "header_triangle", new Rect(m_Area.x - triangleSize.width + 5, 200, triangleSize.width, triangleSize.height), UIRender.GetStyle("news_feed_background_triangle_header"), false);

		draggable.OnUpdate += (bool _Instant, bool _Scrolled) =>
		{
			UpdateArrow();
		};
		UpdateArrow();
	}

	/// <summary>
	/// Walks the group in order and creates views for items that lack one until _Count new views
	/// exist; items that already have views do not count.
	/// </summary>
	private void AddItemsToGroup(int _GroupId, int _Count)
	{
		int count = 0;
		foreach (var item in m_ItemsCache[_GroupId])
		{
			if (item.Node.IsNULL())
			{
				CreateElement(item);
				++count;
			}
			if (count >= _Count)
				break;
		}
	}

	private void AddItems(int _GroupId)
	{
		AddItemsToGroup(_GroupId, 5);
	}

    /// <summary>
    /// Builds a 48-unit-high header holding a background, the upper-cased group name sized to its
    /// text width, and at most one of two things to its right: the custom additional view or a
    /// divider text.
    /// </summary>
    private UINode CreateGroupHeader(UINode _GroupNode, int _GroupId)
    {
        UINode container = UINode.Create(_GroupNode, "container", new Rect(m_Area.x, 0, m_Area.width, 48), false);

        UIImage.Create(container, "bg_image", new Rect(0, 0, container.RectInLCS.width, container.RectInLCS.height),
            UIStyleStateType.Normal, false, UIRender.GetStyle("news_feed_background_top"), true, false);

        UIStyle style = UIRender.GetStyle("news_feed_background_top");
        string text = m_Groups[_GroupId].Name.ToUpperInvariant();
        float width = style.CalcScreenWidth(text);
        UIText.Create(container, "text", new Rect(0f, 0f, width, container.RectInLCS.height), text, UIStyleStateType.Normal, style, false);
        if (m_Groups[_GroupId].CreateHeaderAdditionalView != null)
        {
			m_HeaderDividersCache[_GroupId] = m_Groups[_GroupId].CreateHeaderAdditionalView(UINode.Create(container, "additional_view", new Rect(width, 0, Mathf.Max(0, container.RectInLCS.width - width), container.RectInLCS.height), false));
        }
        else if (m_Groups[_GroupId].GetDividerBlock != null && m_Groups[_GroupId].DividerInHeader)
        {
            string block = null;

            // The header divider starts from the first item's block; in an empty group it stays
            // null until CheckForDividers sets it.
            ItemDescr firstItem = m_ItemsCache[_GroupId].FirstOrDefault();
            if (firstItem != null)
                block = m_Groups[_GroupId].GetDividerBlock(firstItem.Object).ToUpperInvariant();

            UIStyle dividerStyle = m_Groups[_GroupId].DividerOnLeftSide ? UIRender.GetStyle("news_feed_block_divider_text_left") :
                UIRender.GetStyle("news_feed_block_divider_text_right");
            m_HeaderDividersCache[_GroupId] = UIText.Create(container, "divider_block", container.RectInLCS, block, dividerStyle, false);
        }
        return container;
    }

	/// <summary>
	/// Creates an item view whose content comes from m_CreateItem, 8 units narrower than the area.
	/// The last flag compares Index with the group size. Body and bottom styles fall back to the
	/// group-less style when the header is hidden, and to the regular styles otherwise.
	/// </summary>
	private void CreateElement(ItemDescr _Item)
	{
		List<ItemDescr> items = m_ItemsCache[_Item.GroupId];

		UIGrouppedItem item = UIGrouppedItem.Create(null,
                                                    "event",
                                                    new Rect(m_Area.x, 0, m_Area.width, 0),
                                                    m_CreateItem(m_Area.width - 8, _Item.Object, _Item.Index),
                                                    _Item.GroupId,
                                                    _Item.Index,
                                                    _Item.Index == items.Count - 1,
                                                    m_Groups[_Item.GroupId].HideHeader,
            m_Groups[_Item.GroupId].DividerOnLeftSide,
        m_Groups[_Item.GroupId].BodyStyle != null ? m_Groups[_Item.GroupId].BodyStyle : 
            (m_Groups[_Item.GroupId].HideHeader ? m_SingleElementBody : m_ElementBody),
        m_Groups[_Item.GroupId].BottomBodyStyle != null ? m_Groups[_Item.GroupId].BottomBodyStyle : 
            (m_Groups[_Item.GroupId].HideHeader ? m_SingleElementBody : m_ElementBottom),
        m_Groups[_Item.GroupId].FrameStyle);
		
		_Item.Node = item;
		m_StackLayout.AddItem(item);
	}

	private void RefreshItemView(bool _Animated = true)
	{
		foreach (KeyValuePair<int, List<ItemDescr>> cache in m_ItemsCache)
		{
			// Once the last item of a group has a node, or the group is empty, the show-more
			// button is removed. It is put back when the group gets items without nodes.
			m_StackLayout.Groups[cache.Key].CreateShowMore = !cache.Value.Any() || cache.Value.Last().Node.IsNotNULL() ? null : m_ShowMoreCache[cache.Key];
		}
		// Layout is invalidated before header views are refreshed from the first item of each
		// group.
		m_StackLayout.InvalidateLayout(_Animated);
		CheckForHeaderUpdate();
	}

	/// <summary>
	/// Runs _Action after _Delay seconds; a null action ends at once.
	/// </summary>
	private IEnumerator DelayCoroutine(Action _Action, float _Delay)
	{
		if (_Action == null)
			yield break;

		yield return new WaitForSeconds(_Delay);
		_Action();
	}

	/// <summary>
	/// Matches m_Items against the known descriptors. Every known descriptor starts in removItems
	/// and is taken out when its item is seen again; leftovers lose their view and cache entries.
	/// New items get GroupId -1, so the group-change branch below places them at once.
	/// </summary>
	private void CacheItems(bool _Animated = true)
	{
		HashSet<ItemDescr> removItems = new HashSet<ItemDescr>(m_ItemsSetCache.Values);
		foreach (var item in m_Items)
		{
			int key = item != null ? item.GroupId : -1;
			if (item == null || !m_Groups.ContainsKey(key))
				continue;

			ItemDescr descr;
			if (!m_ItemsSetCache.TryGetValue(item, out descr))
			{
				descr = m_ItemsSetCache[item] = new ItemDescr { Object = item, GroupId = -1};
			}
			else
			{
				descr.Object = item;
			}
			removItems.Remove(descr);

			// An existing item that changed group leaves its old list but keeps its old GroupId;
			// UpdateItems sees that this differs from the list key, fixes the ids and fills the
			// old group.
			if (descr.GroupId != item.GroupId)
			{
				if (descr.GroupId >= 0)
				{
					m_ItemsCache[descr.GroupId].Remove(descr);
				}
				else
				{
					descr.GroupId = item.GroupId;
				}

				List<ItemDescr> items;
				if (!m_ItemsCache.TryGetValue(key, out items))
					m_ItemsCache[key] = items = new List<ItemDescr>();
				items.Add(descr);
			}

		}

		foreach (var removItem in removItems)
		{
			m_ItemsSetCache.Remove(removItem.Object);
			m_ItemsCache[removItem.GroupId].Remove(removItem);
			if (removItem.Node.IsNotNULL())
				removItem.Node.Remove();
		}

		// Removals force a refresh even when UpdateItems finds nothing else to change.
		UpdateItems(_Animated, removItems.Any());
	}

	private void UpdateItems(bool _Animated = true, bool _HasRemovedItems = false)
	{
		bool needRefreshView = false;

		foreach (KeyValuePair<int, List<ItemDescr>> cache in m_ItemsCache)
		{
			int groupId = cache.Key;
			if (m_Groups[groupId].SortOrder != null)
			{
				cache.Value.Sort((ItemDescr x, ItemDescr y) =>
				                  {
									  return m_Groups[groupId].SortOrder(x.Object, y.Object);
								  }
			                 );
			}

			// This loop searches from the end and stops at the last created node, so it holds the
			// highest created index. It is then raised to at least the required index.
			int lastCreatedIndex = -1;
			// The search runs from the end and stops at the last item that has a view, so it finds
			// the highest created index. It is then raised to at least the required index.
			for (int index = cache.Value.Count - 1; index >= 0; index--)
			{
				if (cache.Value[index].Node.IsNotNULL())
				{
					lastCreatedIndex = index;
					break;
				}
			}

			int requiredIndex = FindFirstRequiredItem(groupId);
			if (lastCreatedIndex < requiredIndex)
				lastCreatedIndex = requiredIndex;

			for (int index = 0; index < cache.Value.Count; index++)
			{
				ItemDescr descr = cache.Value[index];
				if (descr.Node.IsNULL())
				{
					// A missing view is created if it lies within the shown range, within
					// DefaultGroupSize, or in a group without show-more. For example, with views
					// at 0..3 and a new item sorted into index 1, the range grows to 4 and index 1
					// is filled, so no gap is left.
					if (index <= lastCreatedIndex || index <= m_Groups[groupId].DefaultGroupSize - 1 ||
					    (m_Groups[groupId].ShowMoreText == null && m_Groups[groupId].RefreshShowMoreView == null))
					{
						needRefreshView = true;
						CreateElement(descr);
					}
				}

				// A new index is passed on to the view so its position and last-item state stay
				// correct.
				if (descr.Index != index)
				{
					needRefreshView = true;
					descr.Index = index;
					if (descr.Node.IsNotNULL())
					{
						descr.Node.GroupId = descr.GroupId;
						descr.Node.Index = index;
					}
				}
				
				if (descr.GroupId != cache.Key)
				{
					needRefreshView = true;
					int oldGroupId = descr.GroupId;
					descr.GroupId = cache.Key;
					if (descr.Node.IsNotNULL())
					{
						descr.Node.GroupId = cache.Key;
						descr.Node.Index = descr.Index;
					}

					// When an item leaves a group whose first item now has no view, five views are
					// created there so the group does not appear empty.
					if (oldGroupId >= 0 && m_ItemsCache[oldGroupId].Count > 0 && m_ItemsCache[oldGroupId].FirstOrDefault().Node.IsNULL())
						AddItems(oldGroupId);
				}
			}
		}

		// Group positions may change without item changes, so they are compared and copied
		// separately.
		foreach (var groupDescr in m_StackLayout.Groups)
		{
			GroupDescr curGroup = Groups[groupDescr.Key];
			if (groupDescr.Value.Position != curGroup.Position)
			{
				needRefreshView = true;
				groupDescr.Value.Position = Groups[groupDescr.Key].Position;
			}
		}

		if (needRefreshView || _HasRemovedItems)
		{
			CheckForDividers();
			if (_Animated)
			{
				// When animated, last-item flags are updated after 0.5 seconds; otherwise at once.
				StartCoroutine(DelayCoroutine(CheckForLastPosition, 0.5f));
			}
			else
			{
				CheckForLastPosition();
			}
			RefreshItemView(_Animated);
			UpdateArrow();
		}
	}

	/// <summary>
	/// Sets divider text only on items with views, stopping at the first item without one. For
	/// blocks A, A, B the dividers are A, none and B. With DividerInHeader, a block change on the
	/// item at index 0 goes to the header text instead.
	/// </summary>
	private void CheckForDividers()
	{
		foreach (KeyValuePair<int, List<ItemDescr>> cache in m_ItemsCache)
		{
			GroupDescr groupDesc = m_Groups[cache.Key];
			if (groupDesc.GetDividerBlock == null)
				continue;
			
			string previous = null;
			foreach (var item in cache.Value)
			{
				if (item.Node.IsNULL())
					break;
				
				string block = groupDesc.GetDividerBlock(item.Object);
				if (block != previous)
				{
					previous = block;
					if (groupDesc.DividerInHeader && item.Index == 0)
					{
						item.Node.Divider = null;
						UINode headerDivider;
						if (m_HeaderDividersCache.TryGetValue(cache.Key, out headerDivider))
						{
							UIText headerText = headerDivider as UIText;
							if (headerText.IsNotNULL())
							{
								headerText.Text = previous.ToUpperInvariant();
							}
						}
					}
					else
					{
						item.Node.Divider = previous.ToUpperInvariant();
					}
				}
				else
				{
					item.Node.Divider = null;
				}
			}
		}
	}

	/// <summary>
	/// Passes each group's header view and the first item in sorted order to RefreshHeaderView;
	/// empty groups and groups without a stored header are skipped.
	/// </summary>
	private void CheckForHeaderUpdate()
	{
		foreach (KeyValuePair<int, List<ItemDescr>> cache in m_ItemsCache)
		{
			GroupDescr groupDesc = m_Groups[cache.Key];
			if (groupDesc.RefreshHeaderView == null)
				continue;
			
			UINode header;
			if (!cache.Value.Any() || !m_HeaderDividersCache.TryGetValue(cache.Key, out header) || header.IsNULL()) continue;

			ItemDescr lastItem = cache.Value.First();
			groupDesc.RefreshHeaderView(header, lastItem.Object);
		}
	}

	/// <summary>
	/// Marks every created view as last or not from its current index and group size.
	/// </summary>
	private void CheckForLastPosition()
	{
		foreach (KeyValuePair<IGroupItem, ItemDescr> cache in m_ItemsSetCache)
		{
			ItemDescr item = cache.Value;
			if (item.Node.IsNotNULL())
			{
				item.Node.Last = item.Index == m_ItemsCache[item.GroupId].Count - 1;
			}
		}
	}

	private void UpdateArrow()
	{
		// Finds the group under the arrow in layout coordinates; the arrow shows only when that
		// group extends more than 6 units above and below it.
		UIGrouppedStackLayout.GroupPosition? groupPosition = m_StackLayout.GetGroupByPosition(ArrowOffset - m_StackLayout.Offset.y);
		if (groupPosition.HasValue && groupPosition.Value.Min < -6 && groupPosition.Value.Max > 6)
		{
			float collapse = 0.0f;
			// Narrows the arrow near group edges, e.g. Max 14 gives collapse 1 - 8/16 = 0.5 and a
			// width of 8; Min -14 gives 1 + (-8)/16 = 0.5 as well.
			if (groupPosition.Value.Max - 6 < 16)
			{
				collapse = 1 - (groupPosition.Value.Max - 6) / 16f;
			}
			else if (groupPosition.Value.Min + 6 > -16)
			{
				collapse = 1 + (groupPosition.Value.Min + 6) / 16f;
			}
			Matrix4x4 uvMatrix = Matrix4x4.Scale(new Vector3(1f - collapse, 1, 1));
			m_Arrow.UVMatrix = uvMatrix;
			m_HeaderArrow.UVMatrix = uvMatrix;

			UISize size = new Vector2(16 - (int)(collapse * 16f), 31);
			m_HeaderArrow.Rect = m_Arrow.Rect = new Rect(m_Area.x - size.width + 5, ArrowOffset - 0.5f * size.height, size.width, size.height);
			// The header arrow is fully opaque while HeaderEnd is at least 16 and ShowMoreStart is
			// at most -16; e.g. HeaderEnd -16 lowers alpha by 1.
			m_HeaderArrow.Alpha = 2 - Mathf.Clamp01((16 - groupPosition.Value.HeaderEnd) / 32f) - Mathf.Clamp01((16 + groupPosition.Value.ShowMoreStart) / 32f);

			m_Arrow.gameObject.SetActive(true);
			m_HeaderArrow.gameObject.SetActive(true);
		}
		else
		{
			m_Arrow.gameObject.SetActive(false);
			m_HeaderArrow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing without a RefreshShowMoreView callback or a live view; otherwise passes the
	/// items still lacking views.
	/// </summary>
	private void RefreshShowMoreViewIfNeeded(UINode _View, int _GroupId)
	{
		if (m_Groups[_GroupId].RefreshShowMoreView != null && _View.IsNotNULL())
		{
			m_Groups[_GroupId].RefreshShowMoreView(_View, m_ItemsCache[_GroupId]
				.Where(x => x.Node.IsNULL())
				.Select(x => x.Object)
				.ToList());
		}
	}

	/// <summary>
	/// Unknown groups give 0. Otherwise the result is DefaultGroupSize minus one, raised to the
	/// last unread index unless HideUnreadMessages is set; e.g. size 1 with unread items at 0 and 3
	/// gives 3, and no unread items gives 0.
	/// </summary>
	private int FindFirstRequiredItem(int _GroupId)
	{
		GroupDescr group;
		if (!m_Groups.TryGetValue(_GroupId, out group))
			return 0;
		if (group.HideUnreadMessages)
		{
			return group.DefaultGroupSize - 1;
		}
		else
		{
			return Mathf.Max(group.DefaultGroupSize - 1, m_ItemsCache[_GroupId].FindLastIndex(x => x.Object.IsUnread));
		}
	}
}
