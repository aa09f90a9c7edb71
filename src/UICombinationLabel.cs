/// <summary>
/// Base for labels that show the current poker hand combination. Create picks the party subclass
/// when the poker object is a party game, and the card subclass otherwise, including when it is
/// null. It then subscribes to the poker object's CombinationUpdated event. On each update the
/// highlighted combination is read, and Show runs for anything except None and HighCard, with Hide
/// running otherwise. DoDestroy unsubscribes, so a destroyed label stops receiving updates.
/// </summary>
public abstract class UICombinationLabel : UINode {
    private PokerBase m_Poker;
    private CardCombination m_Combination;

    public static UICombinationLabel Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, PokerBase _Poker) {
        UICombinationLabel sprite;
        if (_Poker.IsNotNULL() && _Poker.IsParty) {
            sprite = UITools.CreateObject<UIPartyCombinationLabel>(_Group, _ID);
        } else {
            sprite = UITools.CreateObject<UICardCombinationLabel>(_Group, _ID);
        }
        sprite.Create(_Rect, _Poker);
        return sprite;
    }

    public abstract void Show(CardCombination _Combination);
    public abstract void Hide();

    public CardCombination Combination {
        get { return m_Combination; }
        protected set { m_Combination = value; }
    }

    protected override void DoDestroy() {
        base.DoDestroy();
        if (m_Poker.IsNotNULL()) {
            m_Poker.CombinationUpdated -= OnCombinationChanged;
        }
    }

    protected virtual void Create(UnityEngine.Rect _Rect, PokerBase _Poker) {
        base.Create(_Rect);
        m_Poker = _Poker;
        if (m_Poker.IsNotNULL()) {
            m_Poker.CombinationUpdated += OnCombinationChanged;
        }
    }

    private void OnCombinationChanged() {
        CardCombination combination = m_Poker.IsNotNULL() ? m_Poker.HighlightedCardCombination : CardCombination.None;
        if (combination != CardCombination.None && combination != CardCombination.HighCard) {
            Show(combination);
        } else {
            Hide();
        }
    }
}
