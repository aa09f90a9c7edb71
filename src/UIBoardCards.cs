/*
 * Lays out a row of face-down poker card slots for the shared board cards, centered on a pivot and
 * scaled down when the row would be wider than MAX_WIDTH. The static Create picks a subclass from
 * the party type, then the instance Create builds one slot per common card and positions them
 * through StackCards. Later calls such as CreateCards, ChangeCard, CreateCard and DeleteAllCards
 * reuse these fixed slots rather than adding or removing nodes. Highlight, dim and move-up calls
 * then mark slots by matching their CardInfo against the lists passed in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class UIBoardCards : UINode
{
    protected bool PlayingAnimation { get; set; }

    public const float CARD_GAP = 1f;
    public const float MAX_WIDTH = 500f;

    public const float CARD_ANIM_TIME = 0.3f;
    public const float CARD_ANIM_DELAY = 0.3f;

    /// <summary>
    /// Fixed slot list, filled once in Create with one entry per common card and never resized
    /// afterwards.
    /// </summary>
    private readonly List<UIPokerCard> m_Cards = new List<UIPokerCard>(5);

    public List<UIPokerCard> Cards
    {
        get
        {
            return m_Cards;
        }
    }

    private PokerBase m_Poker;
    protected PokerBase Poker { get { return m_Poker; } }

    private float m_CardWidth = 0f;
    private float m_CardHeight = 0f;

    /// <summary>
    /// Parent node for the card slots; subclasses can return a different node so the cards live
    /// under it instead of this one.
    /// </summary>
    protected virtual UINode Container { get { return this; } }

    public static UIBoardCards Create(UINode _Group, PokerBase _Poker, Vector2 _Pivot)
    {
        return Create(_Group, _Poker, _Pivot, 84f, 112f);
    }

    public static UIBoardCards Create(UINode _Group, PokerBase _Poker, Vector2 _Pivot, float _CardWidth, float _CardHeight)
    {
        UIBoardCards _Cards;
        // UTurn and Pair parties get the animated subclass; a null poker or any other party type
        // gets the plain board.
        if (_Poker.IsNotNULL() && (_Poker.PartyType == PokerPartyType.UTurn
                               || _Poker.PartyType == PokerPartyType.Pair))
            _Cards = UITools.CreateObject<UIBoardCardsUTurn>(_Group, "BoardCards");
        else _Cards = UITools.CreateObject<UIBoardCards>(_Group, "BoardCards");

        _Cards.Create(_Poker, _Pivot, _CardWidth, _CardHeight);
        return _Cards;
    }

    /// <summary>
    /// Order matters: the poker and sizes are stored first, because the slot count and width come
    /// from them.
    /// </summary>
    protected virtual void Create(PokerBase _Poker, Vector2 _Pivot, float _CardWidth, float _CardHeight)
    {
        m_Poker = _Poker;

        m_CardWidth = _CardWidth;
        m_CardHeight = _CardHeight;

        float CARD_GAP = UIBoardCards.CARD_GAP;
        int _Count = m_Poker.IsNULL() ? 0 : m_Poker.CommonCardsCount;
        // Row width is every card plus the gaps between them, so with the default 84 width and 5
        // cards it is 85 * 5 - 1 = 424; with no poker the count is 0 and no slots are made.
        float _Width = (m_CardWidth + CARD_GAP) * _Count - CARD_GAP;

        // Example: 7 cards give 85 * 7 - 1 = 594, so everything scales by 500 / 594 (about 0.84)
        // and each card becomes about 70.7 wide.
        if (_Width > MAX_WIDTH)
        {
            float _Scaling = MAX_WIDTH / _Width;
            CARD_GAP *= _Scaling;
            _Width *= _Scaling;

            m_CardWidth *= _Scaling;
            m_CardHeight *= _Scaling;
        }

        // The node's left edge is shifted by half the width so the row is centered horizontally on
        // the pivot.
        Create(new Rect(_Pivot.x - _Width / 2f, _Pivot.y, _Width, m_CardHeight));
        Container.RectInLCS = RectInLCS;
        
        for (int i = 0; i < _Count; i++)
        {
            UIPokerCard _Card = CreateCard(Container, i, new Rect(0f, 0f, m_CardWidth, m_CardHeight));
            // Every slot starts closed, with no face shown.
            _Card.CloseCardImmediate();
            m_Cards.Add(_Card);
        }

        StackCards();
    }

    /// <summary>
    /// Places each slot's center from the container origin using the stored card width and the
    /// constant gap; with the default 84 width, slot 0 sits at 42 and slot 1 at 127.
    /// </summary>
    protected void StackCards()
    {
        float CARD_GAP = UIBoardCards.CARD_GAP;
        Vector2 _LCS_Origin = Container.IsNotNULL() ? Container.RectInLCS.position : Vector2.zero;

        for (int i = 0; i < m_Cards.Count; i++)
        {
            var _Card = m_Cards[i];
            if (_Card.IsNULL()) continue;

            _Card.Offset = _LCS_Origin + new Vector2(i * (m_CardWidth + CARD_GAP) + m_CardWidth / 2f, 0f);
            _Card.ResetCard();
        }
    }

    protected virtual UIPokerCard CreateCard(UINode _Group, int _Index, Rect _Rect)
    {
        return UIPokerCard.Create(_Group, _Rect, (UIStyle)null, false, false);
    }

    /// <summary>
    /// Logs the incoming cards, then hands the work to a coroutine.
    /// </summary>
    public virtual void CreateCards(CardInfo[] _Cards)
    {
        m_Poker.Log("CreateCards " + (_Cards != null ? string.Join("-", new List<CardInfo>(_Cards).Select(c => c.ToString()).ToArray()) : "null"));
        // Null is ignored, and so is an empty array outside a tournament; in a tournament an empty
        // array still runs the routine, which closes every slot.
        if (_Cards == null || (_Cards.Length == 0 && !m_Poker.Session.IsTournament)) return;

        StartCoroutine(CreateCardsRoutine(_Cards));
    }

    /// <summary>
    /// Updates each slot in place: slots past the new array close, and slots whose card differs or
    /// that are hidden or hiding are changed with staggered delays.
    /// </summary>
    private IEnumerator CreateCardsRoutine(CardInfo[] _Cards)
    {
        if (_Cards == null) yield break;

        // Remembers whether an animation was running on entry, because the flag is false once the
        // wait below ends.
        bool playingAnimation = PlayingAnimation;
        if (PlayingAnimation)
            yield return new WaitWhile(() => PlayingAnimation);

        int animatedCardNum = 0;
        for (int i = 0; i < m_Cards.Count; i++)
        {
            // Each slot counted as not Shown adds another CARD_ANIM_DELAY (0.3 s) before later
            // slots change, so three changed slots start at 0, 0.3 and 0.6 s.
            if (i >= _Cards.Length)
                m_Cards[i].CloseCard(m_Poker.IsNULL() ? null : m_Poker.SoundStore, CARD_ANIM_TIME, 0f);
            else if (m_Cards[i].Card != _Cards[i] || m_Cards[i].State == UIPokerCard.CardState.Hiden 
                     || m_Cards[i].State == UIPokerCard.CardState.Hiding)
                m_Cards[i].ChangeCard(_Cards[i], m_Poker.IsNULL() ? null : m_Poker.SoundStore, CARD_ANIM_TIME / 2f, CARD_ANIM_DELAY * animatedCardNum);

            if (m_Cards[i].State != UIPokerCard.CardState.Shown)
                animatedCardNum += 1;
        }

        // Refreshes the hand combination only when the routine had to wait for a running
        // animation.
        if (m_Poker.IsNotNULL() && playingAnimation) m_Poker.RefreshCardCombination();
    }

    public virtual void ChangeCard(CardInfo _Card, int _Position)
    {
        m_Poker.Log(String.Format("ChangeCard {0} at {1}", _Card, _Position));
        // Positions past the last slot are ignored; negative positions are not checked.
        if (_Position >= m_Cards.Count) return;

        m_Cards[_Position].SetCard(_Card);
    }

    public void MoveCardsUp(CardCombination _Combination, List<CardInfo> _Cards)
    {
        m_Poker.Log("MoveCardsUp");

        // Without card hints, every slot whose card appears anywhere in _Cards is raised.
        if (!m_Poker.Settings.EnableCardHints)
        {
            foreach (var _Card in m_Cards)
                if (_Cards.Contains(_Card.Card)) _Card.MoveUp();
            
        }
        else
        {
            // With hints, only the first entries of _Cards that form the combination are raised;
            // _Cards must hold at least that many entries, otherwise GetRange throws.
            int _Num = m_Poker.GetCombinationCardsNum(_Combination);
            var _CombinationCards = _Cards.GetRange(0, _Num);
            foreach (var _Card in m_Cards)
                if (_CombinationCards.Contains(_Card.Card)) _Card.MoveUp();
        }
    }

    public void ShineCard(int _Index, float _Duration)
    {
        if (_Index < 0 || _Index >= m_Cards.Count || m_Cards[_Index].IsNULL()) return;

        m_Cards[_Index].Shine(_Duration);
    }

    /// <summary>
    /// The two lists are merged here only for the log line; the else branch below removes matched
    /// cards from the caller's own lists.
    /// </summary>
    public void HighlightCards(List<CardInfo> _HighligtCards, List<CardInfo> _CombinationCards, bool _DoDim = true)
    {
        List<CardInfo> _HighlightRequested = new List<CardInfo>();
        _HighlightRequested.AddRange(_HighligtCards);
        _HighlightRequested.AddRange(_CombinationCards);
        m_Poker.Log("HighlightCards " + string.Join("-", _HighlightRequested.Select(c => c.ToString()).ToArray()) + " DoDim: " + _DoDim);

        // Without hints, cards outside both lists are dimmed and the rest are left untouched, so
        // earlier highlights stay in place.
        if (!m_Poker.Settings.EnableCardHints && _DoDim)
        {
            foreach (var _Card in m_Cards)
            {
                if (_HighligtCards.Contains(_Card.Card)) continue;
                if (_CombinationCards.Contains(_Card.Card)) continue;
                _Card.EnableDim();
            }
        }
        else
        {
            foreach (var _Card in m_Cards)
            {
                // Closed or closing slots are always cleared, whatever the lists hold.
                if (_Card.State == UIPokerCard.CardState.Hiding || _Card.State == UIPokerCard.CardState.Hiden)
                {
                    _Card.DisableDim();
                    _Card.DisableHighlight();
                    continue;
                }

                if (_HighligtCards.Contains(_Card.Card))
                {
                    _Card.EnableHighlight();
                    // Removing the match means a second slot with an equal card is not highlighted
                    // again.
                    _HighligtCards.Remove(_Card.Card);
                    continue;
                }

                // Cards in neither list are dimmed only when dimming is requested.
                if (_DoDim && !_CombinationCards.Contains(_Card.Card))
                {
                    _Card.EnableDim();
                    continue;
                }

                // Combination cards, and unlisted cards when _DoDim is false, end up plain.
                _Card.DisableDim();
                _Card.DisableHighlight();
                _CombinationCards.Remove(_Card.Card);
            }
        }
    }

    public void ResetCardsHighlight()
    {
        m_Poker.Log("ResetCardsHighlight");
        foreach (UIPokerCard _Card in m_Cards)
        {
            _Card.DisableDim();
            _Card.DisableHighlight();
        }
    }

    public void DeleteCardsImmediate(List<CardInfo> _Cards)
    {
        m_Poker.Log("DeleteCardsImmediate");

        // Closes matching slots at once; the slots themselves remain in the list.
        for (int i = m_Cards.Count - 1; i >= 0; i--)
        {
            if (_Cards.Contains(m_Cards[i].Card))
            {
                m_Cards[i].CloseCardImmediate();
            }
        }
    }

    public virtual void DeleteAllCards(bool _Animated = true)
    {
        m_Poker.Log("DeleteAllCards");

        for (int i = m_Cards.Count - 1; i >= 0; i--)
        {
            if (_Animated)
            {
                // Delay grows with the slot index, so with 5 slots slot 4 starts after 0.6 s and
                // slot 0 at once, each closing in 0.1 s.
                float _Delay = CARD_ANIM_DELAY * i / 2f;
                m_Cards[i].CloseCard(m_Poker.IsNULL() ? null : m_Poker.SoundStore, CARD_ANIM_DELAY / 3f, _Delay);
            }
            else m_Cards[i].CloseCardImmediate();
        }
    }

    public void CreateCard(int _Index, CardInfo _Card, float _ShowDelay = 0f)
    {
        m_Poker.Log("CreateCard " + _Index + " : " + _Card + " show delay: " + _ShowDelay);
        // No bounds check: _Index must be a valid slot index.
        var _PokerCard = Cards[_Index];
        _PokerCard.SetCard(_Card);
        _PokerCard.OpenCard(m_Poker.IsNULL() ? null : m_Poker.SoundStore, CARD_ANIM_TIME, _ShowDelay);
    }
}
