using UnityEngine;

/// <summary>
/// A news-feed tile whose content is built by the subclass and built again whenever the item it
/// shows has changed (CheckItem), checked every frame.
/// </summary>
public abstract class UINewsFeedItemViewBase : UINode
{
	private UINode m_Content;
	private ServerEventType m_EventType;

	protected void Create(Rect _Rect, ServerEventType _EventType)
	{
		Create(_Rect);
		m_EventType = _EventType;
		Rebuild();
	}

	/// <summary>
	/// True when what is shown no longer matches the item.
	/// </summary>
	protected abstract bool CheckItem();

	/// <summary>
	/// Builds the tile's content under the given node.
	/// </summary>
	protected abstract void CreateContent(UINode _Content);

	private void Update()
	{
		if (m_Content.IsNotNULL() && CheckItem())
		{
			Rebuild();
		}
	}

	private void Rebuild()
	{
		if (m_Content.IsNotNULL())
		{
			m_Content.Remove();
		}

		m_Content = UINode.Create(this, "content_" + m_EventType.ToString().ToLowerInvariant(), RectInLCS);
		CreateContent(m_Content);
	}
}
