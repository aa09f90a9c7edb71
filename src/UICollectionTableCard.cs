/*
 * Builds one card view for a collection table. A move-animation wrapper is centred on the node,
 * and an inner root under it holds the shadow, card face, particles and glow frame, created in
 * that order. Callers build it through the static Create, assign a CardInfo with SetCard, drive
 * movement through Target, and call Reset to bring it back to rest before reuse. The card face
 * takes its style name from the card's string form, and a null card hides the face.
 */
using System;
using UnityEngine;

public class UICollectionTableCard : UINode {
	#region Internal variables

	private UIMoveAnimationNode	m_MoveRoot;

	private UINode				m_Root; // New nodes should be linked as children of this node

	private UIImage				m_Card;
	private UIImage				m_Shadow;

	private	UIImage				m_GlowFrame;
	private	UIParticleAnimator	m_Particles;

	private CardInfo			m_CardInfo;
	#endregion

	#region Public interface

	public static UICollectionTableCard Create(UINode _Group, string _ID, Rect _Rect) {
		UICollectionTableCard node = UITools.CreateObject<UICollectionTableCard>(_Group, _ID);
		node.Create(_Rect);
		return node;
	}

	public CardInfo Card		{ get { return m_CardInfo;	} }

	public Vector2	Target		{ get { return m_MoveRoot.Target;       } set { m_MoveRoot.Target = value; } }

	public override void Create(Rect _Rect) {
		base.Create(_Rect);

		float width = _Rect.width;
		float height = _Rect.height;

		// Offsetting by half the size puts the card's centre at this node's origin. For a 100x140
		// rect this gives (-50,-70,100,140), and the shadow, card and frame below reuse the same
		// centred rect.
		m_MoveRoot = UIMoveAnimationNode.Create(this, "anim_move_root", new Rect(-width / 2f, -height / 2f, width, height), true);
		m_Root = UINode.Create(m_MoveRoot, "anim_root", m_MoveRoot.RectInLCS, true);
		// This tag required to handle move and tap inside one node
		m_Root.EnableAttribute(UIAttributeMoving.ID, true);
		// The shadow is built on this node's local rect and then given the centred rect, as the
		// card and frame are too.
		m_Shadow = UIImage.Create(m_Root, "anim_shadow", RectInLCS, UIRender.GetStyle("collection_card_shadow"), false);
		m_Shadow.RectInLCS = new Rect(-width / 2f, -height / 2f, width, height);
		m_Card = UIImage.Create(m_Root, "anim_card", RectInLCS, null, true);
		m_Card.RectInLCS = new Rect(-width / 2f, -height / 2f, width, height);
		m_Particles = UIParticleAnimator.Create(m_Root, "particles", RectInLCS, "card_col_fx");
		// Frame should be on top of card
		m_GlowFrame = UIImage.Create(m_Root, "anim_glow_frame", RectInLCS, UIRender.GetStyle("collection_table_card_frame"), false);
		m_GlowFrame.RectInLCS = new Rect(-width / 2f, -height / 2f, width, height);
		m_GlowFrame.IgnoreEvents = true;
		// The glow frame stays hidden and ignores events until something turns it on.
		m_GlowFrame.gameObject.SetActive(false); // Should be visible only in final animation
	}

	public void ResetMoveRoot() {
		// Zeroing both progress and the start point lets the next move animate from the wrapper's
		// origin toward Target.
		m_MoveRoot.Progress = 0f;
		m_MoveRoot.From = new Vector2(0f, 0f);
	}

	public void Reset() {
		ResetMoveRoot();

		if (m_Root.IsNotNULL()) {
			m_Root.Alpha = 1f;
			m_Root.transform.localScale = Vector3.one;
			m_Root.transform.localPosition = new Vector3(0f, 0f, m_Root.transform.localPosition.z);
		}
		if (m_Shadow.IsNotNULL()) {
			m_Shadow.transform.localScale = Vector3.one;
			m_Shadow.transform.localPosition = new Vector3(0f, 0f, m_Root.transform.localPosition.z);
		}
	}

	public void SetCard(CardInfo _CardInfo) {
		m_CardInfo = _CardInfo;
		if (m_CardInfo == null) {
			m_Card.gameObject.SetActive(false);
		} else {
			// The card's ToString() result is used directly as the style name for the card face.
			m_Card.ImageStyle = UIRender.GetStyle(Card.ToString());
			m_Card.gameObject.SetActive(true);
		}
		// Particles values scaled with size of card image
		if (m_Particles.IsNotNULL()) {
			// The particle size follows the node's world x-scale, so a lossyScale.x of 0.5 sets
			// StartSizeScale to 0.5.
			m_Particles.StartSizeScale = transform.lossyScale.x;
		}
	}
	#endregion
}
