using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertical stack of item groups: groups in the order of their Position, each with an optional
/// header, its items in the order of their Index, and an optional show-more node. The layout's
/// height follows its content, so a draggable holding it scrolls the whole list. Items that
/// change group move on the next layout; animated layouts slide items to their new places.
/// </summary>
public class UIGrouppedStackLayout : UINode
{
	#region Structs / classes

	public class GroupDescr
	{
		public int Position { get; set; }

		/// <summary>
		/// Builds the header under the given group node and returns it.
		/// </summary>
		public Func<UINode, UINode> CreateHeader { get; set; }

		/// <summary>
		/// Builds the show-more node under the given group node; null for a group without one.
		/// </summary>
		public Func<UINode, UINode> CreateShowMore { get; set; }
	}

	/// <summary>
	/// Where a group lies relative to a point of the stack: its top (Min), bottom (Max), header
	/// bottom and show-more top, each less the point.
	/// </summary>
	public struct GroupPosition
	{
		public int GroupId;
		public float Min;
		public float Max;
		public float HeaderEnd;
		public float ShowMoreStart;
	}

	private class GroupState
	{
		public UINode Node;
		public UINode Header;
		public UINode ShowMore;
		public Func<UINode, UINode> ShowMoreBuilder;
		public float Top;
		public float HeaderEnd;
		public float ShowMoreStart;
		public float Bottom;
	}

	#endregion

	#region Members

	private const float ANIMATION_SPEED = 12f;

	private Dictionary<int, GroupDescr> m_Groups;
	private readonly Dictionary<int, GroupState> m_States = new Dictionary<int, GroupState>();
	private readonly List<UIGrouppedItem> m_Items = new List<UIGrouppedItem>();
	private readonly Dictionary<UINode, float> m_Targets = new Dictionary<UINode, float>();

	#endregion

	#region Create

	public static UIGrouppedStackLayout Create(UINode _Parent, string _ID, Rect _Rect, Dictionary<int, GroupDescr> _Groups)
	{
		UIGrouppedStackLayout layout = UITools.CreateObject<UIGrouppedStackLayout>(_Parent, _ID);
		layout.Create(_Rect, _Groups);
		return layout;
	}

	private void Create(Rect _Rect, Dictionary<int, GroupDescr> _Groups)
	{
		Create(_Rect);
		m_Groups = _Groups ?? new Dictionary<int, GroupDescr>();

		foreach (KeyValuePair<int, GroupDescr> group in m_Groups)
		{
			GroupState state = new GroupState();
			state.Node = UINode.Create(this, "group_" + group.Key, new Rect(0f, 0f, RectInLCS.width, 0f));
			m_States[group.Key] = state;
		}
	}

	#endregion

	#region Public

	public Dictionary<int, GroupDescr> Groups
	{
		get { return m_Groups; }
	}

	/// <summary>
	/// Adds an item to its group; it takes its place on the next layout.
	/// </summary>
	public void AddItem(UIGrouppedItem _Item)
	{
		if (_Item.IsNULL() || m_Items.Contains(_Item))
		{
			return;
		}

		m_Items.Add(_Item);
		_Item.GroupChanged += OnItemGroupChanged;
		_Item.OnRemove += OnItemRemoved;

		GroupState state;
		if (m_States.TryGetValue(_Item.GroupId, out state))
		{
			state.Node.LinkChild(_Item);
		}
	}

	/// <summary>
	/// Places groups and items again and sets the layout's height to its content.
	/// </summary>
	public void InvalidateLayout(bool _Animated)
	{
		List<KeyValuePair<int, GroupState>> groups = new List<KeyValuePair<int, GroupState>>(m_States);
		groups.Sort((x, y) => m_Groups[x.Key].Position.CompareTo(m_Groups[y.Key].Position));

		float y = 0f;
		foreach (KeyValuePair<int, GroupState> group in groups)
		{
			GroupState state = group.Value;
			UpdateShowMore(group.Key, state);

			List<UIGrouppedItem> items = m_Items.FindAll(_Item => _Item.IsNotNULL() && _Item.GroupId == group.Key);
			items.Sort((a, b) => a.Index.CompareTo(b.Index));

			// A group with nothing shown takes no room. Its header is built when it first shows
			// something, so the list has filed the group's items by then.
			bool empty = items.Count == 0 && state.ShowMore.IsNULL();
			if (!empty && state.Header.IsNULL() && m_Groups[group.Key].CreateHeader != null)
			{
				state.Header = m_Groups[group.Key].CreateHeader(state.Node);
			}

			state.Top = y;
			float local = 0f;
			if (state.Header.IsNotNULL())
			{
				Place(state.Header, local, false);
				local += state.Header.RectInLCS.height;
			}
			state.HeaderEnd = y + local;

			foreach (UIGrouppedItem item in items)
			{
				if (!item.Parent.IsEqual(state.Node))
				{
					state.Node.LinkChild(item);
				}
				Place(item, local, _Animated);
				local += item.RectInLCS.height;
			}

			state.ShowMoreStart = y + local;
			if (state.ShowMore.IsNotNULL())
			{
				Place(state.ShowMore, local, false);
				local += state.ShowMore.RectInLCS.height;
			}

			state.Node.gameObject.SetActive(!empty);
			if (empty)
			{
				local = 0f;
			}

			state.Node.Rect = new Rect(0f, y, RectInLCS.width, local);
			y += local;
			state.Bottom = y;
		}

		RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, y);
	}

	/// <summary>
	/// The group under a point of the stack (in the layout's space), or null.
	/// </summary>
	public GroupPosition? GetGroupByPosition(float _Y)
	{
		foreach (KeyValuePair<int, GroupState> group in m_States)
		{
			GroupState state = group.Value;
			if (!state.Node.gameObject.activeSelf || _Y < state.Top || _Y >= state.Bottom)
			{
				continue;
			}

			return new GroupPosition
			{
				GroupId = group.Key,
				Min = state.Top - _Y,
				Max = state.Bottom - _Y,
				HeaderEnd = state.HeaderEnd - _Y,
				ShowMoreStart = state.ShowMoreStart - _Y,
			};
		}

		return null;
	}

	#endregion

	#region Private

	private void UpdateShowMore(int _GroupId, GroupState _State)
	{
		Func<UINode, UINode> builder = m_Groups[_GroupId].CreateShowMore;
		if (builder == _State.ShowMoreBuilder)
		{
			return;
		}

		if (_State.ShowMore.IsNotNULL())
		{
			_State.ShowMore.Remove();
		}
		_State.ShowMore = builder != null ? builder(_State.Node) : null;
		_State.ShowMoreBuilder = builder;
	}

	private void Place(UINode _Node, float _Y, bool _Animated)
	{
		Rect rect = _Node.Rect;
		if (_Animated && _Node.gameObject.activeInHierarchy)
		{
			m_Targets[_Node] = _Y;
			return;
		}

		m_Targets.Remove(_Node);
		_Node.Rect = new Rect(rect.x, _Y, rect.width, rect.height);
	}

	private void Update()
	{
		if (m_Targets.Count == 0)
		{
			return;
		}

		foreach (UINode node in new List<UINode>(m_Targets.Keys))
		{
			if (node.IsNULL())
			{
				m_Targets.Remove(node);
				continue;
			}

			Rect rect = node.Rect;
			float target = m_Targets[node];
			float y = Mathf.Lerp(rect.y, target, Mathf.Clamp01(Time.deltaTime * ANIMATION_SPEED));
			if (Mathf.Abs(y - target) < 0.5f)
			{
				y = target;
				m_Targets.Remove(node);
			}
			node.Rect = new Rect(rect.x, y, rect.width, rect.height);
		}
	}

	private void OnItemGroupChanged()
	{
		InvalidateLayout(false);
	}

	private void OnItemRemoved(UINode _Node)
	{
		m_Items.Remove(_Node as UIGrouppedItem);
		m_Targets.Remove(_Node);
	}

	#endregion
}
