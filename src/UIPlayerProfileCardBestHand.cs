/// <summary>
/// Adds a fan of cards between the header and the value label of a best-hand display. Create builds
/// the base, stores card size, radius, default count and factory, makes a card area sized to what
/// the header and value leave free, and lays out the cards; SetCards clears that area and lays them
/// out again. Each card comes from the factory centred in the area and is then rotated about a
/// point offset from it by half its size plus the radius, scaled by lossyScale. A null or empty
/// array gives the default number of cards with null CardInfo, and no factory means no cards. The
/// step is 25/count + 5 degrees starting at step*(count-1)/2, so 5 cards get 20, 10, 0, -10 and
/// -20.
/// </summary>
public abstract class UIPlayerProfileCardBestHand : UIPlayerProfileBestHand {
	protected UIPlayerProfileCardBestHand() {
	}

	protected void Create(UnityEngine.Rect _Rect, string _Title, string _Value, UIStyle _ValueStyle, float _TextHeight, CardInfo[] _Cards, UnityEngine.Vector2 _CardSize, float _Radius, int _Default, System.Func<UINode, UnityEngine.Rect, CardInfo, UINode> _Create) {
		Create(_Rect, _Title, _TextHeight, _Value, _ValueStyle);
		m_Default = _Default;
		m_CardSize = _CardSize;
		m_Radius = _Radius;
		m_CardCreate = _Create;
		m_CardsRoot = UINode.Create(this, "root", new UnityEngine.Rect(0f, _TextHeight, _Rect.width, _Rect.height - 2f * _TextHeight - _ValueStyle.Padding.vertical), false);
		CreateCards(_Cards);
	}

	protected void SetCards(CardInfo[] _Cards) {
		if (!ExtensionUINode.IsNotNULL(m_CardsRoot)) {
			return;
		}
		Print.LogWarning("UIPlayerProfileCardBestHand: Update cards");
		m_CardsRoot.RemoveAllNodes();
		CreateCards(_Cards);
	}

	private UnityEngine.Rect CalcCardRect() {
		return new UnityEngine.Rect((m_CardsRoot.RectInLCS.width - m_CardSize.x) / 2f, (m_CardsRoot.RectInLCS.height - m_CardSize.y) / 2f, m_CardSize.x, m_CardSize.y);
	}

	private void CreateCards(CardInfo[] _Cards) {
		if (m_CardCreate == null) {
			return;
		}
		bool hasCards = _Cards != null && _Cards.Length > 0;
		int cardCount = hasCards ? _Cards.Length : m_Default;
		float angleStep = 25f / cardCount + 5f;
		float angle = angleStep * (cardCount - 1) / 2f;
		UnityEngine.Vector3 lossyScale = base.transform.lossyScale;
		for (int i = 0; i < cardCount; i++) {
			UINode uINode = m_CardCreate.Invoke(m_CardsRoot, CalcCardRect(), hasCards ? _Cards[i] : null);
			UnityEngine.Vector3 position = uINode.gameObject.transform.position;
			uINode.gameObject.transform.RotateAround(new UnityEngine.Vector3(position.x + uINode.Rect.width / 2f * lossyScale.x, position.y + uINode.Rect.height / 2f * lossyScale.y + m_Radius * lossyScale.y, position.z), UnityEngine.Vector3.back, angle);
			angle -= angleStep;
		}
	}

	UnityEngine.Vector2			m_CardSize;
	int							m_Default;
	float						m_Radius;
	UINode						m_CardsRoot;
	System.Func<UINode, UnityEngine.Rect, CardInfo, UINode>	m_CardCreate;
}
