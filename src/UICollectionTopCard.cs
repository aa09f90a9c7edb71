/*
 * Shows one card value of a suit collection in one of three states: Collected, Active or Inactive.
 * Create builds three overlapping children on a rect centred on the origin. These are an inactive
 * label, an active label and a collected group whose image and text take their style from the
 * collection type. The active label sits inside a move-animation node aimed at a target only when
 * the starting state is Active. SetState restyles the collected group, rebuilds its text, and
 * resets visibility, scale and alpha of all three children, which undoes any animation left on
 * them. Attaching a force-suffix attribute switches the active label between its normal and VIP
 * style.
 */
using UnityEngine;

public class UICollectionTopCard : UINode {
	#region Public interface

	public enum TopCardState {
		Collected,
		Active,
		Inactive
	}

	public static UICollectionTopCard Create(UINode _Group, string _ID, Rect _Rect, CollectionType _Type, CardValue _Value, TopCardState _State, bool _Next, Vector2 _Target) {
		UICollectionTopCard node = UITools.CreateObject<UICollectionTopCard>(_Group, _ID);
		node.Create(_Rect, _Type, _Value, _State, _Next, _Target);
		return node;
	}

	public CardValue Value { get { return m_Value; } }
	#endregion

	#region Internal variables

	private UIText	m_CollectedText;
	private UIImage	m_CollectedImage;

	private UINode	m_Collected;
	private UILabel	m_Active;
	private UINode	m_Inactive;
	private CardValue m_Value;
	#endregion

	#region Private interface

	private UIStyle TopCardActiveStyle {
		// The VIP variant is chosen whenever HasVipSuffix reports true for this node at the moment
		// the style is read.
		get		{ return this.HasVipSuffix() ? UIRender.GetStyle("collection_suite_active_vip") : UIRender.GetStyle("collection_suite_active"); }
	}
	private UIStyle TopCardInactiveStyle	{ get { return UIRender.GetStyle("collection_suite_inactive"); } }

	private void Create(Rect _Rect, CollectionType _Type, CardValue _Value, TopCardState _State, bool _Next, Vector2 _Target) {
		// The node is placed at the rect's centre and its local rect is centred on the origin. For
		// example, Rect(10,20,60,80) puts the node at (40,60) with a local rect of
		// (-30,-40,60,80).
		base.Create(new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height));
		RectInLCS = new Rect(-_Rect.width / 2f, -_Rect.height / 2f, _Rect.width, _Rect.height);

		m_Value = _Value;
		string value = m_Value.GetShortName();

		// Inactive
		m_Inactive = UILabel.Create(this, "anim_inactive", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), value, TopCardInactiveStyle);
		m_Inactive.RectInLCS = RectInLCS;

		// Active
		UIMoveAnimationNode node = null;
		// Only a card that starts Active gets the move node. In any other state the active label
		// is parented straight to this node and never moves.
		if (_State == TopCardState.Active) {
			node = UIMoveAnimationNode.Create(this, "anim_active", RectInLCS, true);
			node.Target = _Target;
		}
		m_Active = UILabel.Create(node.IsNotNULL() ? (UINode)node : this, "anim_active", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), value, TopCardActiveStyle);
		m_Active.RectInLCS = RectInLCS;

		// Collected
		m_Collected = UINode.Create(this, "anim_collected", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), false);
		m_Collected.RectInLCS = RectInLCS;
		UIStyle style = GetTopCardCollectedStyle(_Type);
		// The image is centred in the collected rect using the style's sprite size. With a rect x
		// of -30, width 60 and sprite width 40, x becomes -30 + (60-40)/2 = -20.
		m_CollectedImage = UIImage.Create(
			m_Collected, "image",
			new Rect(m_Collected.RectInLCS.x + (m_Collected.RectInLCS.width - style.SpriteSize.width) / 2f,
				m_Collected.RectInLCS.y + (m_Collected.RectInLCS.height - style.SpriteSize.height) / 2f,
				style.SpriteSize.width,
				style.SpriteSize.height),
			style
		);
		// The value text shares the image's rect and the same collected style, so it is drawn over
		// the image.
		m_CollectedText = UIText.Create(m_Collected, "text", m_CollectedImage.Rect, value, style);

		m_Collected.gameObject.SetActive(_State == TopCardState.Collected);
		m_Active.gameObject.SetActive(_State == TopCardState.Active);
		// The inactive label is shown for both Collected and Inactive, so it is hidden only while
		// the card is Active.
		m_Inactive.gameObject.SetActive(_State != TopCardState.Active);
	}

	public void SetState(CollectionType _Type, TopCardState _State) {
		m_CollectedImage.ImageStyle = GetTopCardCollectedStyle(_Type);
		if (m_CollectedText.IsNotNULL()) {
			// The text is not restyled in place. It is removed and created again with the new
			// type's style, keeping the image's rect and the short value name.
			m_CollectedText.Remove(-1f);
			m_CollectedText = UIText.Create(m_Collected, "text", m_CollectedImage.Rect, Value.GetShortName(), GetTopCardCollectedStyle(_Type));
		}

		m_Collected.gameObject.SetActive(_State == TopCardState.Collected);
		// Scale and alpha are reset on every child whatever the new state, so a later state change
		// starts from the rest look.
		m_Collected.transform.localScale = Vector3.one;
		m_Collected.Alpha = 1f;

		m_Active.gameObject.SetActive(_State == TopCardState.Active);
		m_Active.transform.localScale = Vector3.one;
		m_Active.Alpha = 1f;

		m_Inactive.gameObject.SetActive(_State != TopCardState.Active);
		m_Inactive.transform.localScale = Vector3.one;
		m_Inactive.Alpha = 1f;
	}

	private UIStyle GetTopCardCollectedStyle(CollectionType _Type) {
		switch (_Type) {
			case CollectionType.BRONZE:	return UIRender.GetStyle("collection_suite_bronze");
			case CollectionType.SILVER:	return UIRender.GetStyle("collection_suite_silver");
			case CollectionType.GOLD:	return UIRender.GetStyle("collection_suite_gold");
		}
		// Any collection type other than bronze, silver or gold gets UIStyle.none.
		return UIStyle.none;
	}

	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute) {
		base.AttachAttribute(_TypeID, _Attribute);

		// The null check skips restyling when the active label has not been built yet.
		if (_Attribute is UIAttributeForceSuffix && m_Active.IsNotNULL()) {
			// Update style
			m_Active.Style = TopCardActiveStyle;
		}
	}
	#endregion
}
