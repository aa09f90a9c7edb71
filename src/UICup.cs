using UnityEngine;

/// <summary>
/// A won cup standing on its pedestal: the cup's picture, the pedestal's picture with the cup's
/// title written on it over a shadow, and, for a cup won more than once, a badge with the count.
/// The description sets the sizes of the parts.
/// </summary>
public class UICup : UINode
{
	#region Types
	public class CupDescription
	{
		/// <summary>
		/// How far the cup's foot sinks into the pedestal.
		/// </summary>
		public float CupBottomOffset;
		public float PedestalHeight;
		public float PedestalShadowHeight;
		public float MinPedestalWidth;
		/// <summary>
		/// The title's font size on the pedestal; zero keeps the style's.
		/// </summary>
		public int PedestalFontSize;
		public float BadgeHeight;
		/// <summary>
		/// The badge's place from the cup picture's top right corner.
		/// </summary>
		public Vector2 BadgeOffset;
	}
	#endregion

	#region Constants
	private const float TITLE_PADDING = 20f;
	#endregion

	#region Fields
	private CupInfo m_Cup;
	private int m_Count;
	private UIWebImage m_Icon;
	private UINode m_Pedestal;
	private UINode m_Badge;
	#endregion

	#region Properties
	public CupInfo Cup
	{
		get { return m_Cup; }
	}

	public int Count
	{
		get { return m_Count; }
	}

	public UIWebImage Icon
	{
		get { return m_Icon; }
	}

	public UINode Pedestal
	{
		get { return m_Pedestal; }
	}

	/// <summary>
	/// Null for a cup won once.
	/// </summary>
	public UINode Badge
	{
		get { return m_Badge; }
	}
	#endregion

	#region Static methods
	public static UICup Create(UINode _Group, string _ID, Rect _Rect, CupInfo _Cup, int _Count, float _IconSize, CupDescription _Description)
	{
		var cup = CreateObject<UICup>(_Group, _ID);
		cup.Create(_Rect, _Cup, _Count, _IconSize, _Description ?? new CupDescription());
		return cup;
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, CupInfo _Cup, int _Count, float _IconSize, CupDescription _Description)
	{
		base.Create(_Rect);

		m_Cup = _Cup;
		m_Count = _Count;

		Rect area = RectInLCS;

		UIStyle titleStyle = UIRender.GetStyle("profile_cup_title");
		if (_Description.PedestalFontSize > 0)
		{
			titleStyle = new UIStyle(titleStyle) { FontSize = _Description.PedestalFontSize };
		}

		string title = _Cup.Title ?? string.Empty;
		float pedestalWidth = Mathf.Min(area.width, Mathf.Max(_Description.MinPedestalWidth, titleStyle.CalcWidth(title) + 2f * TITLE_PADDING));
		float pedestalY = area.height - _Description.PedestalHeight - 0.5f * _Description.PedestalShadowHeight;
		Rect pedestalRect = new Rect(area.center.x - 0.5f * pedestalWidth, pedestalY, pedestalWidth, _Description.PedestalHeight);

		UIImage.Create(this, "pedestal_shadow", new Rect(pedestalRect.x, area.height - _Description.PedestalShadowHeight, pedestalWidth, _Description.PedestalShadowHeight), UIRender.GetStyle("profile_cup_pedestal_shadow"));
		m_Pedestal = UIWebImage.Create(this, "pedestal", pedestalRect, AtlasManager.instance.PrefetchPedestalIcon(CupManager.instance.GetPedestal(_Cup.PedestalID)), false);
		UIText.Create(m_Pedestal, "title", new Rect(0f, 0f, pedestalWidth, _Description.PedestalHeight), title.ToUpperInvariant(), titleStyle);

		Rect iconRect = new Rect(area.center.x - 0.5f * _IconSize, pedestalY + _Description.CupBottomOffset - _IconSize, _IconSize, _IconSize);
		m_Icon = UIWebImage.Create(this, "icon", iconRect, AtlasManager.instance.PrefetchCupIcon(_Cup), false);

		if (_Count > 1)
		{
			float height = _Description.BadgeHeight;
			Rect badgeRect = new Rect(iconRect.xMax - height + _Description.BadgeOffset.x, iconRect.y + _Description.BadgeOffset.y, height, height);
			m_Badge = UIImage.Create(this, "badge", badgeRect, UINotificationUtility.GetBadgeStyle());
			UIText.Create(m_Badge, "count", new Rect(0f, 0f, height, height), "x" + _Count, UIRender.GetStyle("profile_cup_count"));
		}
	}
	#endregion
}
