using UnityEngine;

/// <summary>
/// The store page of a free offer: while the offer wall and the video offers are asked for, a
/// loader; then the offer's picture and title with a button for each kind that answered (watch a
/// video, open the offer wall), or the no-offers notice when neither did.
/// </summary>
public class UIFreeItemViewFull : UIFreeItemViewFreeOffer
{
	#region Constants
	private const float BUTTON_HEIGHT = 62f;
	private const float BUTTON_WIDTH = 280f;
	private const float PADDING = 16f;
	#endregion

	#region Fields
	private bool? m_OfferwallReady;
	private bool? m_VideoReady;
	#endregion

	#region Properties
	/// <summary>
	/// True once both requests have answered.
	/// </summary>
	public bool Settled
	{
		get { return m_OfferwallReady.HasValue && m_VideoReady.HasValue; }
	}
	#endregion

	#region Static methods
	public static UIFreeItemViewFull Create(UINode _Group, string _ID, Rect _Rect, FreeItem _Item, UIStoreSkin _Skin)
	{
		var view = UITools.CreateObject<UIFreeItemViewFull>(_Group, _ID);
		view.Create(_Rect, _Item, _Skin, false);
		return view;
	}
	#endregion

	#region Protected methods
	protected override void Create(Rect _Rect, FreeItem _Item, UIStoreSkin _Skin, bool _Compact)
	{
		base.Create(_Rect, _Item, _Skin, _Compact);

		if (_Item == null)
			return;

		if (_Item.OfferWallEnabled)
			OffersManager.RequestOfferwall(_Item, () => OnOfferwall(true), () => OnOfferwall(false));
		else
			m_OfferwallReady = false;

		OffersManager.RequestVideoOffers(_Item, () => OnVideo(true), () => OnVideo(false));
	}
	#endregion

	#region Private methods
	private void OnOfferwall(bool _Ready)
	{
		m_OfferwallReady = _Ready;
		Show();
	}

	private void OnVideo(bool _Ready)
	{
		m_VideoReady = _Ready;
		Show();
	}

	private void Show()
	{
		// The answers may come after the view is gone, and the page is built once both are in.
		if (this.IsNULL() || !Settled)
			return;

		if (!m_OfferwallReady.Value && !m_VideoReady.Value)
		{
			CreateNoOffers(m_Item.Icon, string.Format("{0}\n{1}", Language.Get("NO_OFFERS_AVAILABLE_TEXT"), Language.Get("OFFER_COMEBACK_LATER")));
			return;
		}

		RemoveAllNodes();
		CrtIcon(m_Item.Icon, IconRect);

		Rect area = RectInLCS;
		float x = IconRect.xMax + PADDING;
		UIText.Create(this, "title", new Rect(x, PADDING, area.width - x - PADDING, 56f), (m_Item.Title ?? string.Empty).ToUpperInvariant(), UIRender.GetStyle("store_text_narrow_free_offer"));

		float y = area.height - PADDING - BUTTON_HEIGHT;
		if (m_VideoReady.Value)
		{
			UIButton.Create(this, "video", new Rect(x, y, BUTTON_WIDTH, BUTTON_HEIGHT), Language.Get("STORE_WATCH_VIDEO", false, "Watch video").ToUpperInvariant(), UIContentButton.ButtonType.Positive.ToStyle(), () => OffersManager.ShowVideoOffer(m_Item, null));
			x += BUTTON_WIDTH + PADDING;
		}
		if (m_OfferwallReady.Value)
		{
			UIButton.Create(this, "offerwall", new Rect(x, y, BUTTON_WIDTH, BUTTON_HEIGHT), Language.Get("OFFERWALL_STORE_PAGE_TITLE").ToUpperInvariant(), UIContentButton.ButtonType.Positive.ToStyle(), () => OffersManager.ShowOfferwall(m_Item, null, null));
		}
	}
	#endregion
}
