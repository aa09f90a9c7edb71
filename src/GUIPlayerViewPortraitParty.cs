/*
 * Party-table version of the multiple-card seat. It builds the pocket stack as one tilted sprite
 * per private card and uses the deal hooks to show only the first card while it flies in. For the
 * pocket-pair party type, the OnFinish hooks then play a split animation that reveals the other
 * cards, spawn an effect model that is removed after 5 s, and stop the pocket animator when the
 * cards are deleted.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class GUIPlayerViewPortraitParty : GUIPlayerViewPortraitMultipleCards
{
    /// <summary>
    /// Filled in creation order; index 0 is the only sprite left visible while dealing.
    /// </summary>
    private readonly List<UINode> m_PocketCardsSprites = new List<UINode>();

    /// <summary>
    /// Hides the base factory so the created component is this type.
    /// </summary>
    public static new GUIPlayerViewPortraitParty Instantiate(UINode _Group, Table _Table, UIPokerPlace _Place, PlayerPoker _Player, bool _EnableGiftButton = true)
    {
        GUIPlayerViewPortraitParty _view = UITools.CreateObject<GUIPlayerViewPortraitParty>(_Group, "PlayerViewPoker");
        _view.Create(_Table, _Place, _Player, _EnableGiftButton);
        return _view;
    }

    protected override void CreatePocketCards()
    {
        if (m_PocketCards.IsNULL())
        {
            // Each sprite steps half a card width right, 2 units down and 11 degrees more tilt.
            // For example, with a 60 x 80 card, three sprites sit at (-30, -40), (0, -42) and (30,
            // -44).
            UIStyle _pocketCardsStyle = UIRender.GetStyle("party_pocket_1_card_poker");
            UISize cardSize = _pocketCardsStyle.SpriteSize;

            m_PocketCardsRoot = UINode.Create(m_ContentNode, "pocket_cards_root", this.Place.PositionConfig.CardsRect, false);
            // Created as a UIAnimator so the split animation can play on it.
            m_PocketCards = UIAnimator.Create(m_PocketCardsRoot, "pocket_cards", m_PocketCardsRoot.RectInLCS);

            for (int _i = 0; _i < this.CardsNumber; _i++)
            {
                UINode _sprite = UIImage.Create(m_PocketCards, string.Format("pocket_card_{0:00}", _i + 1),
                    new Rect(-cardSize.width / 2, -cardSize.height / 2, cardSize.width, cardSize.height),
                    _pocketCardsStyle, false);
                _sprite.transform.localPosition = _sprite.transform.localPosition.SetXY(new Vector2(-cardSize.width / 2 + cardSize.width / 2 * _i, -cardSize.height / 2 - 2 * _i));
                _sprite.transform.localEulerAngles = _sprite.transform.localEulerAngles.SetZ(_i * CARD_ROTATION_ANGLE);
                m_PocketCardsSprites.Add(_sprite);
            }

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

    protected override void OnDeletePlayerCards()
    {
        base.OnDeletePlayerCards();

        // For pocket pair, stops any split animation still running on the pocket stack.
        if (this.Table.PartyType == PokerPartyType.PocketPair)
        {
            UIAnimator _animator = m_PocketCards as UIAnimator;
            if (_animator.IsNotNULL())
            {
                _animator.StopAll();
            }
        }
    }

    protected override void OnStartDealPocketCards()
    {
        // Only the pocket-pair branch of OnFinishDealPocketCards turns these back on.
        for (int _i = 1; _i < m_PocketCardsSprites.Count; _i++)
        {
            m_PocketCardsSprites[_i].gameObject.SetActive(false);
        }
    }

    protected override IEnumerator OnFinishDealPocketCards()
    {
        if (this.Table.PartyType == PokerPartyType.PocketPair)
        {
            UIAnimator _animator = m_PocketCards as UIAnimator;
            if (_animator.IsNULL())
                yield break;

            // Lets the stack settle for ANIM_TIME before the split starts.
            yield return new WaitForSeconds(ANIM_TIME);

            StartCoroutine(DelayAndRemoveModel(
                UIModel.Create(m_PocketCards, "fx", m_PocketCardsSprites[0].Rect.AddXY(14f, 22f), "FX/party_pair_pocketcard_fx", Vector2.zero)));

            // The first callback marks the animation as playing and reveals the hidden sprites;
            // the second clears the flag.
            _animator.PlayQueued(UIRender.GetAnimation("party_pair_pocket_cards_split"),
                () =>
                {
                    this.PlayingAnimation = true;
                    for (int _i = 1; _i < m_PocketCardsSprites.Count; _i++)
                    {
                        m_PocketCardsSprites[_i].gameObject.SetActive(true);
                    }
                },
                () => { this.PlayingAnimation = false; });
        }
    }

    protected override void OnStartDealPlayerCards()
    {
        // Leaves only the first card visible during the deal; the pocket-pair finish reveals the
        // rest.
        for (int _i = 1; _i < m_PlayerCards.Count; _i++)
        {
            m_PlayerCards[_i].gameObject.SetActive(false);
        }
    }

    protected override IEnumerator OnFinishDealPlayerCards()
    {
        if (this.Table.PartyType == PokerPartyType.PocketPair)
        {
            // Nothing is played when the player cards root is not an animator.
            UIAnimator _animator = m_PlayerCardsRoot as UIAnimator;
            if (_animator.IsNULL())
                yield break;

            StartCoroutine(DelayAndRemoveModel(
                UIModel.Create(_animator, "fx", m_PlayerCards[0].Rect, "FX/party_pair_playercard_fx", Vector2.zero)));

            _animator.PlayQueued(UIRender.GetAnimation("party_pair_player_cards_split"),
                () =>
                {
                    this.PlayingAnimation = true;
                    for (int _i = 1; _i < m_PlayerCards.Count; _i++)
                    {
                        m_PlayerCards[_i].gameObject.SetActive(true);
                    }
                    // The card combination stays locked while the pair splits and is unlocked in
                    // the closing callback.
                    Table.LockCardCombination(true);
                },
                () =>
                {
                    this.PlayingAnimation = false;
                    Table.LockCardCombination(false);
                });
        }
    }

    /// <summary>
    /// Temporary fix for models that are not removed.
    /// </summary>
    private IEnumerator DelayAndRemoveModel(UIModel _Model)
    {
        // The model is removed after a fixed 5 s, and only if it still exists.
        yield return new WaitForSeconds(5);

        if (_Model.IsNotNULL())
            _Model.Remove(-1f);
    }
}
