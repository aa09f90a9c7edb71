/*
 * Draws a seated player's private cards in the portrait layout: a face-down pocket-card stack that
 * flies in from the dealer, and the player's own cards, which are dealt into a fan and can later
 * be laid flat above the avatar. DealPocketCards builds the pocket nodes on first use through
 * CreatePocketCards, then either runs DealPocketCardsCoroutine or only fixes the mirroring. The
 * animated HidePocketCards finishes in HidePocketCardsCallback, which hides the stack and puts it
 * back where it started. The empty OnStart/OnFinish hooks run at the start and end of both deal
 * coroutines so subclasses can add effects, and OnDeletePlayerCards clears m_ShiftGiftView, which
 * ShowCardsAboveAvatar sets.
 */
#region

using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

#endregion

public class GUIPlayerViewPortraitMultipleCards : GUIPlayerViewPortraitPoker
{
    /// <summary>
    /// Degrees of tilt per card index in the dealt fan, so card i ends at i * 11 degrees; for
    /// example, the third card (i = 2) rests at 22 degrees.
    /// </summary>
    protected const float CARD_ROTATION_ANGLE = 11;

    /// <summary>
    /// Carries the place's cards rect and the horizontal mirror scale, and its world position is
    /// the landing point of the deal animation.
    /// </summary>
    protected UINode m_PocketCardsRoot;
    /// <summary>
    /// Child of m_PocketCardsRoot that is actually moved, rotated and faded, so the animations
    /// never disturb the root's layout.
    /// </summary>
    protected UINode m_PocketCards;

    public static GUIPlayerViewPortraitMultipleCards Instantiate(UINode _Group, Table _Table, UIPokerPlace _Place, PlayerPoker _Player, bool _EnableGiftButton = true)
    {
        GUIPlayerViewPortraitMultipleCards _view = UITools.CreateObject<GUIPlayerViewPortraitMultipleCards>(_Group, "PlayerViewPoker");
        _view.Create(_Table, _Place, _Player, _EnableGiftButton);
        return _view;
    }

    /// <summary>
    /// The table's private card count, or 0 when there is no table; it drives the size checks and
    /// every layout calculation below.
    /// </summary>
    protected override int CardsNumber
    {
        get { return this.Table.IsNotNULL() ? this.Table.PrivateCardsCount : 0; }
    }

    protected override PokerSettings Settings
    {
        get { return TexasSettings.Instance; }
    }

    /// <summary>
    /// Both branches show the node, but the animated path starts it at alpha 0 for the coroutine to
    /// fade in, while the instant path shows it opaque and only sets the mirroring.
    /// </summary>
    public override void DealPocketCards(bool _Animate)
    {
        if (m_PocketCards.IsNULL())
        {
            CreatePocketCards();
            m_PocketCards.gameObject.SetActive(true);
            SetPocketCardsAlpha(_Animate ? 0 : 1);
        }
        else
        {
            m_PocketCards.gameObject.SetActive(true);
            SetPocketCardsAlpha(_Animate ? 0 : 1);
        }

        if (_Animate)
        {
            StartCoroutine(DealPocketCardsCoroutine());
        }
        else
        {
            UpdatePocketCardsOrientation();
        }
    }

    public override void HidePocketCards(bool _Animate)
    {
        if (m_PocketCards.IsNotNULL())
        {
            if (_Animate)
            {
                // Target is at most 50 units along the line towards the dealer; if the dealer is
                // closer than 50, the target is the dealer position itself.
                Vector2 _dealerPosition = Vector2.MoveTowards(m_PocketCards.transform.position, this.DealerPosition, 50);

                iTween.MoveTo(m_PocketCards.gameObject, iTween.Hash(
                    "position", new Vector3(_dealerPosition.x, _dealerPosition.y, m_PocketCards.transform.position.z),
                    "time", 0.6f,
                    "easetype", iTween.EaseType.easeOutQuad));

                // This rotation tween drives the cleanup: when it completes,
                // HidePocketCardsCallback receives the position captured here, before the move
                // starts.
                iTween.RotateAdd(m_PocketCards.gameObject, iTween.Hash(
                    "z", -90,
                    "time", 0.6f,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "oncompletetarget", gameObject,
                    "oncomplete", "HidePocketCardsCallback",
                    "oncompleteparams", m_PocketCards.transform.position));

                // Fades the stack through SetPocketCardsAlpha over the same 0.6 s; when the fade
                // completes, alpha is set back to 1.
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 1f,
                    "to", 0f,
                    "time", 0.6f,
                    "onupdate", "SetPocketCardsAlpha",
                    "easetype", iTween.EaseType.easeInOutQuad,
                    "oncomplete", "SetPocketCardsAlpha",
                    "oncompleteparams", 1f));
            }
            else
            {
                SetPocketCardsAlpha(0);
                // Cancels any move or rotation still running on the stack before it is
                // deactivated.
                iTween.Stop(m_PocketCards.gameObject);
                m_PocketCards.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// No effect in this view: cards are not raised for a combination here.
    /// </summary>
    public override void MoveCardsUp(CardCombination _Combination, List<CardInfo> _Cards)
    {
    }

    /// <summary>
    /// On the first call the cards are placed straight above the avatar and the root pops from half
    /// scale; on later calls each card slides from where it is now to its new spot and untilts to 0
    /// degrees.
    /// </summary>
    public override void ShowCardsAboveAvatar(CardInfo[] _Cards)
    {
        // The layout assumes one card view per private card, and at least that many entries in
        // _Cards; anything else is logged and ignored.
        if (_Cards.Length < this.CardsNumber || m_PlayerCards.Count != this.CardsNumber)
        {
            Print.LogError(string.Format("Invalid player's cards number. Player should have exactly {0} cards.", this.CardsNumber));
            return;
        }

        // Stays true until OnDeletePlayerCards clears it.
        m_ShiftGiftView = true;

        // Only the first card's style is read, so every card is laid out with that sprite's size.
        UIStyle _cardStyle = UIRender.GetStyle(_Cards[0].ToString());

        if (m_PlayerCardsShown == false)
        {
            m_PlayerCardsShown = true;

            for (int _i = 0; _i < m_PlayerCards.Count; _i++)
            {
                m_PlayerCards[_i].SetCard(_Cards[_i]);
                m_PlayerCards[_i].Rect = GetCardAboveAvatarRect(_cardStyle, _i);
                m_PlayerCards[_i].gameObject.SetActive(true);
            }

            m_PlayerCardsRoot.Alpha = 1;
            m_PlayerCardsRoot.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            iTween.ScaleTo(m_PlayerCardsRoot.gameObject, iTween.Hash(
                "easetype", iTween.EaseType.easeOutQuad,
                "scale", new Vector3(1, 1, 1),
                "time", ANIM_TIME));
        }
        else
        {
            iTween.ScaleTo(m_PlayerCardsRoot.gameObject, iTween.Hash(
                "easetype", iTween.EaseType.easeOutQuad,
                "scale", new Vector3(1, 1, 1),
                "time", ANIM_TIME));

            for (int _i = 0; _i < m_PlayerCards.Count; _i++)
            {
                m_PlayerCards[_i].gameObject.SetActive(true);

                // Assigning Rect moves the transform, so the new spot is read back as the tween
                // target and the old position is restored for the tween to start from.
                Vector3 _cardPosition = m_PlayerCards[_i].transform.localPosition;
                m_PlayerCards[_i].Rect = GetCardAboveAvatarRect(_cardStyle, _i);
                Vector3 _nextCardPosition = m_PlayerCards[_i].transform.localPosition;
                m_PlayerCards[_i].transform.localPosition = _cardPosition;

                iTween.MoveTo(m_PlayerCards[_i].gameObject, iTween.Hash(
                    "easetype", iTween.EaseType.easeOutQuad,
                    "time", ANIM_TIME,
                    "position", _nextCardPosition,
                    "islocal", true));

                // Removes the fan tilt given by the deal coroutine.
                iTween.RotateTo(m_PlayerCards[_i].gameObject, iTween.Hash(
                    "easetype", iTween.EaseType.easeOutQuad,
                    "time", ANIM_TIME,
                    "z", 0));
            }
        }
    }

    public override void DeletePlayerCards(bool _Animate = false)
    {
        base.DeletePlayerCards(_Animate);

        // Runs after the base deletion, so the gift-view flag and any subclass cleanup follow it.
        OnDeletePlayerCards();
    }

    /// <summary>
    /// Called after the mirroring is set and before the stack starts moving; empty here.
    /// </summary>
    protected virtual void OnStartDealPocketCards()
    {
    }

    /// <summary>
    /// Yielded at the end of DealPocketCardsCoroutine, so the deal coroutine lasts until this
    /// finishes.
    /// </summary>
    protected virtual System.Collections.IEnumerator OnFinishDealPocketCards()
    {
        yield break;
    }

    protected virtual void OnStartDealPlayerCards()
    {
    }

    protected virtual System.Collections.IEnumerator OnFinishDealPlayerCards()
    {
        yield break;
    }

    protected override void OnDeletePlayerCards()
    {
        base.OnDeletePlayerCards();

        m_ShiftGiftView = false;
    }

    protected void UpdatePocketCardsOrientation()
    {
        Vector3 _localScale = m_PocketCardsRoot.transform.localScale;
        // A negative x scale mirrors the whole stack when the place keeps its cards on the left; y
        // and z are left as they were.
        _localScale.x = this.Place.PositionConfig.IsCardsRightSide ? 1 : -1;
        m_PocketCardsRoot.transform.localScale = _localScale;
    }

    /// <summary>
    /// Over 0.6 s, position eases from the dealer to the root and the tilt falls linearly from 180
    /// to 0 degrees (for example, at t = 0.5 the tilt is 90). Alpha follows its own ANIM_TIME clock
    /// and is clamped at 1.
    /// </summary>
    private System.Collections.IEnumerator DealPocketCardsCoroutine()
    {
        UpdatePocketCardsOrientation();

        this.OnStartDealPocketCards();

        float _time = 0;
        while (_time < 0.6f)
        {
            float _t = _time / 0.6f;
            m_PocketCards.transform.position = new Vector3(
                Utility.EaseOutQuadFunc(this.DealerPosition.x, m_PocketCardsRoot.transform.position.x, _t),
                Utility.EaseOutQuadFunc(this.DealerPosition.y, m_PocketCardsRoot.transform.position.y, _t),
                m_PocketCards.transform.position.z);
            m_PocketCards.transform.localEulerAngles = new Vector3(0, 0, 180 * Mathf.Clamp01(1 - _t));

            SetPocketCardsAlpha(Utility.EaseOutQuadFunc(0, 1, Mathf.Clamp01(_time / ANIM_TIME)));
            
            yield return new WaitForEndOfFrame();
            // Stops the coroutine once the view has been destroyed during the frame wait.
            if (this.IsNULL())
                yield break;
            _time += Time.deltaTime;
        }
        // The last frame usually stops short of t = 1, so the end state is applied exactly.
        m_PocketCards.transform.position = new Vector3(m_PocketCardsRoot.transform.position.x, m_PocketCardsRoot.transform.position.y, m_PocketCards.transform.position.z);
        m_PocketCards.transform.localEulerAngles = new Vector3(0, 0, 0);

        SetPocketCardsAlpha(1);

        yield return this.OnFinishDealPocketCards();
    }

    /// <summary>
    /// The nodes are built only once. Party tables use the 3-card sprite when CardsNumber is 3 and
    /// the generic party sprite otherwise, and other tables use the standard sprite. Later calls
    /// only reapply the place rect and clear any rotation left on the stack.
    /// </summary>
    protected override void CreatePocketCards()
    {
        if (m_PocketCards.IsNULL())
        {
            UIStyle _pocketCardsStyle = (this.Table.IsParty
                ? (CardsNumber == 3 ? UIRender.GetStyle("party_pocket_3_cards_poker") : UIRender.GetStyle("party_pocket_cards_poker"))
                : UIRender.GetStyle("pocket_cards_poker"));
            UISize cardSize = _pocketCardsStyle.SpriteSize;

            m_PocketCardsRoot = UINode.Create(m_ContentNode, "pocket_cards_root", this.Place.PositionConfig.CardsRect, false);
            m_PocketCards = UINode.Create(m_PocketCardsRoot, "pocket_cards", m_PocketCardsRoot.RectInLCS, false);

            // The sprite is centred on the node's origin, so the stack rotates around the card's
            // middle.
            UIImage.Create(m_PocketCards, "pocket_cards_sprite",
                new Rect(-cardSize.width / 2, -cardSize.height / 2, cardSize.width, cardSize.height),
                _pocketCardsStyle, false);
            // The node is created hidden. DealPocketCards activates it.
            m_PocketCards.gameObject.SetActive(false);
        }
        else
        {
            m_PocketCardsRoot.Rect = this.Place.PositionConfig.CardsRect;
            m_PocketCards.Rect = m_PocketCardsRoot.RectInLCS;
            m_PocketCards.transform.localEulerAngles = Vector3.zero;
        }

        UpdatePocketCardsOrientation();
    }

    [UsedImplicitly]
    private void HidePocketCardsCallback(Vector3 _InititialPosition)
    {
        if (m_PocketCards.IsNotNULL())
        {
            HidePocketCards(false);
            m_PocketCards.gameObject.transform.position = _InititialPosition;
        }
    }

    /// <summary>
    /// Also the onupdate target of the hide fade, which is why it takes a single float.
    /// </summary>
    private void SetPocketCardsAlpha(float _Value)
    {
        m_PocketCards.SetAlpha(_Value);
    }

    /// <summary>
    /// Each card is laid out by GetCardRect, and that spot is saved as its end. The card is then
    /// moved onto the dealer, flipped to 180 degrees and halved in scale, and over 0.9 s it eases
    /// back. When _Animate is false, the final loop snaps the cards straight to their end state.
    /// </summary>
    protected override System.Collections.IEnumerator DealPlayerCardsCoroutine(CardInfo[] _Cards, bool _Animate)
    {
        m_PlayerCardsShown = true;

        for (int _i = 0; _i < m_PlayerCards.Count; _i++)
        {
            m_PlayerCards[_i].gameObject.SetActive(true);
            // Card views beyond the length of _Cards get a null card.
            m_PlayerCards[_i].SetCard(_i < _Cards.Length ? _Cards[_i] : null);
            m_PlayerCards[_i].Rect = GetCardRect(_i);
        }

        this.OnStartDealPlayerCards();

        Vector3[] _endPos = new Vector3[m_PlayerCards.Count];
        Vector3[] _startPos = new Vector3[m_PlayerCards.Count];

        // Prepare for animation.
        for (int _i = 0; _i < m_PlayerCards.Count; _i++)
        {
            if (m_PlayerCards[_i].IsNULL())
                continue;

            // Captured after GetCardRect has positioned the card and before it is moved to the
            // dealer.
            _endPos[_i] = m_PlayerCards[_i].transform.localPosition;

            m_PlayerCards[_i].transform.position = new Vector3(
                this.DealerPosition.x,
                this.DealerPosition.y,
                m_PlayerCards[_i].transform.position.z);
            m_PlayerCards[_i].transform.localEulerAngles = new Vector3(0, 0, 180);
            m_PlayerCards[_i].transform.localScale = new Vector3(0.5f, 0.5f, 1);

            _startPos[_i] = m_PlayerCards[_i].transform.localPosition;
        }

        // Animate, if needed.
        if (_Animate)
        {
            float _animTime2 = 0.90000004f; // the rise animation of cards.

            float _time = 0;
            while (_time <= _animTime2)
            {
                for (int _i = 0; _i < m_PlayerCards.Count; _i++)
                {
                    if (m_PlayerCards[_i].IsNULL())
                        continue;

                    float _x = Utility.EaseOutQuadFunc(
                                    _startPos[_i].x,
                                    _endPos[_i].x,
                                    _time / _animTime2);

                    float _y = Utility.EaseOutQuadFunc(
                                    _startPos[_i].y,
                                    _endPos[_i].y,
                                    _time / _animTime2);

                    m_PlayerCards[_i].transform.localPosition = new Vector3(
                        _x,
                        _y,
                        m_PlayerCards[_i].transform.localPosition.z
                        );

                    // For example, card 1 turns from 180 down to 11 degrees.
                    float _angle = Utility.EaseOutQuadFunc(180, (_i * CARD_ROTATION_ANGLE), _time / _animTime2);

                    m_PlayerCards[_i].transform.localEulerAngles = new Vector3(
                        m_PlayerCards[_i].transform.localEulerAngles.x,
                        m_PlayerCards[_i].transform.localEulerAngles.y,
                        _angle
                        );

                    float _scale = Utility.EaseOutQuadFunc(0.5f, 1f, _time / _animTime2);
                    m_PlayerCards[_i].transform.localScale = new Vector3(_scale, _scale, 1);
                }

                // The fade uses only the first 0.6 s of the 0.9 s move; after that alpha holds
                // until the final loop sets it to 1.
                if (_time <= 0.6f)
                {
                    float _alpha = Utility.EaseOutQuadFunc(0, 1, _time / 0.6f);
                    foreach (UIPokerCard _i in m_PlayerCards)
                    {
                        if (_i.IsNotNULL())
                        {
                            _i.SetAlpha(_alpha);
                        }
                    }
                }

                yield return new WaitForEndOfFrame();
                if (this.IsNULL())
                {
                    // Clears the routine handle even when exiting early, so no deal is recorded as
                    // still running.
                    m_DealPlayerCardsRoutine = null;
                    yield break;
                }
                _time += Time.deltaTime;
            }
        }

        // Apply the final results.
        for (int _i = 0; _i < m_PlayerCards.Count; _i++)
        {
            if (m_PlayerCards[_i].IsNULL())
                continue;

            // SetXY keeps the card's current z.
            m_PlayerCards[_i].transform.localPosition = m_PlayerCards[_i].transform.localPosition.SetXY(_endPos[_i]);
            m_PlayerCards[_i].transform.localEulerAngles = m_PlayerCards[_i].transform.localEulerAngles.SetZ(_i * CARD_ROTATION_ANGLE);
            m_PlayerCards[_i].transform.localScale = Vector3.one;
            m_PlayerCards[_i].SetAlpha(1);
        }

        m_DealPlayerCardsRoutine = null;

        yield return this.OnFinishDealPlayerCards();
    }

    /// <summary>
    /// Spreads the cards over the avatar width minus one card width, with at least a quarter card
    /// of spread per card. For example, with card width 80, avatar width 200 and 3 cards, the
    /// spread is max(60, 120) = 120 and the step is 60, so x = xMin + 40, +100 and +160.
    /// </summary>
    private Rect GetCardAboveAvatarRect(UIStyle _CardStyle, int _Index)
    {
        Rect _playerAvatarRect = m_PlayerCardsRoot.Rect;
        UISize _cardSize = _CardStyle.SpriteSize;

        const float CARDS_OFFSET = 24f;

        float _cardsOriginalOffset = _cardSize.width / 4;
        float _cardsMaxTotalWidth = Mathf.Max(_cardsOriginalOffset * this.CardsNumber, _playerAvatarRect.width - _cardSize.width);
        float _cardOffset = _cardsMaxTotalWidth / Mathf.Max(0, this.CardsNumber - 1);

        return new Rect(
            _playerAvatarRect.xMin + (_playerAvatarRect.width - _cardsMaxTotalWidth)/2 + _Index * _cardOffset,
            _playerAvatarRect.yMax - _cardSize.height / 2 - CARDS_OFFSET,
            _cardSize.width, _cardSize.height
            );
    }

    protected override Rect GetCardRect(int _Index)
    {
        // With more than two cards the fan is tighter. Three cards give x, y of (170, 92), (195,
        // 92) and (220, 102); two cards give (170, 92) and (205, 92). Every card is 84 x 112.
        bool _isShortCards = this.CardsNumber > 2;

        float _cardXOffset = _isShortCards ? 25 : 35;
        float _cardYOffset = _isShortCards ? 10 : 15;

        return new Rect(_Index * _cardXOffset + 170, (Mathf.Max(0, _Index - 1)) * _cardYOffset + 92, 84, 112);
    }
}
