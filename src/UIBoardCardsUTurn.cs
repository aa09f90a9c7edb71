/*
 * Animates the board for UTurn and Pair parties by placing the card slots under a private animator
 * that plays wave, flip and pair clips. Three callbacks link the animator to the board: one at the
 * start marks an animation in progress and locks the table's card combination. A second reveals
 * the stored card at the stored position and, in Pair mode, adds an effect. A third clears the
 * flag, restacks the slots, unlocks the combination and removes the effects. CreateCards and
 * ChangeCard store the card and position those callbacks read, then queue the clips.
 */
using UnityEngine;
using System;
using System.Linq;

public class UIBoardCardsUTurn : UIBoardCards
{
    /// <summary>
    /// Card slots are created under the animator node, so its clips move them.
    /// </summary>
    protected override UINode Container
    {
        get { return m_Container; }
    }

    private UICommonCardsUTurn m_Container;

    /// <summary>
    /// Holds pair effects; it is emptied when a change animation finishes.
    /// </summary>
    private UINode m_FXs;

    /// <summary>
    /// Stopping the animator runs the finish callback, so the flag and lock are reset before the
    /// cards close. Callers holding a UIBoardCards reference get the base default of true for
    /// _Animated.
    /// </summary>
    public override void DeleteAllCards(bool _Animated = false)
    {
        if (m_Container.IsNotNULL())
            m_Container.Stop();
        
        base.DeleteAllCards(_Animated);
    }

    /// <summary>
    /// Card and slot last requested; the change callback reads them when the clip reaches the
    /// reveal.
    /// </summary>
    private CardInfo m_CardInfo;
    private int m_CardPosition;

    protected override void Create(PokerBase _Table, Vector2 _Pivot, float _CardWidth, float _CardHeight)
    {
        // The animator has to exist before base.Create, because base.Create reads Container to
        // size it and to parent the slots.
        m_Container = UICommonCardsUTurn.Create(this, "common_cards", new Rect(), () =>
        {
            PlayingAnimation = true;
            if (_Table.IsNotNULL()) _Table.LockCardCombination(true);
        }, () =>
        {
            // Positions outside the slot list are ignored, including the -1 a caller may pass.
            if (Cards == null || m_CardPosition < 0 || m_CardPosition >= Cards.Count) return;

            Cards[m_CardPosition].SetCard(m_CardInfo);
            Cards[m_CardPosition].OpenCardImmediate();

            if (Poker.IsNotNULL() && Poker.PartyType == PokerPartyType.Pair)
                UIModel.Create(m_FXs, "fx", Cards[m_CardPosition].Rect, "FX/party_pair_fx", Vector2.zero);
        }, () =>
        {
            PlayingAnimation = false;
            StackCards();
            if (_Table.IsNotNULL()) _Table.LockCardCombination(false);
            if (m_FXs.IsNotNULL()) m_FXs.RemoveAllNodes();
        });
        
        base.Create(_Table, _Pivot, _CardWidth, _CardHeight);
        // Created after base.Create so it takes the final, possibly scaled, rect.
        m_FXs = UINode.Create(this, "fxs", RectInLCS, false);
    }

    public override void CreateCards(CardInfo[] _Cards)
    {
        // Only a full set of common cards in a Pair party takes the pair path; anything else uses
        // the plain update.
        if (Poker.IsNotNULL() && _Cards != null && _Cards.Length == Poker.CommonCardsCount 
          && Poker.PartyType == PokerPartyType.Pair)
        {
            // The last card is the paired one; it comes from the first earlier slot holding an
            // equal card.
            m_CardPosition = _Cards.Length - 1;
            m_CardInfo = _Cards[m_CardPosition];

            int _SourcePosition = -1;
            for (int i = 0; i < m_CardPosition; i++)
                if (_Cards[i] != null && _Cards[i] == m_CardInfo)
                {
                    _SourcePosition = i;
                    break;
                }
            
            // With no equal card, a random earlier slot is used: for 5 slots, one of 0 to 3, since
            // the int Range excludes its maximum.
            if (_SourcePosition < 0)
                _SourcePosition = UnityEngine.Random.Range(0, m_CardPosition);

            // Re-linking puts the paired slot and then its source at the end of the container's
            // children.
            Container.UnlinkChild(Cards[m_CardPosition]);
            Container.UnlinkChild(Cards[_SourcePosition]);

            Container.LinkChild(Cards[m_CardPosition]);
            Container.LinkChild(Cards[_SourcePosition]);

            // The base update gets every card except the last, which the change callback reveals
            // later.
            CardInfo[] _CommonCards = new CardInfo[m_CardPosition];
            Array.Copy(_Cards, _CommonCards, _CommonCards.Length);
            base.CreateCards(_CommonCards);

            int _AnimatedCards = 0;
            int _DisabledCards = 0;
            // The last slot is skipped; empty slots count as skips for the clips, and slots still
            // showing set the wait.
            for (int i = 0; i < Cards.Count - 1; i++)
            {
                var card = Cards[i];
                if (card.IsNULL()) continue;
                if (card.Card == null) _DisabledCards++;
                if (card.State == UIPokerCard.CardState.Showing) _AnimatedCards++;
            }

            Action _OnWaveAnimOver = () =>
            {
                if (m_Container.IsNotNULL())
                {
                    m_Container.Wave(_DisabledCards);
                    m_Container.Pair(_SourcePosition, _DisabledCards);
                }
            };

            // Example: two slots still showing wait 0.3 * 2 + 0.3 = 0.9 s before wave and pair
            // start.
            if (_AnimatedCards > 0)
                StartCoroutine(Coroutines.Update(null, null, _OnWaveAnimOver, 0f, CARD_ANIM_TIME * _AnimatedCards + CARD_ANIM_DELAY));
            else _OnWaveAnimOver();
        }
        else base.CreateCards(_Cards);
    }

    protected override UIPokerCard CreateCard(UINode _Group, int _Index, Rect _Rect)
    {
        // The two-digit, one-based names match the numbering of the flip clip names.
        return UIPokerCard.Create(_Group, String.Format("poker_card_{0:00}", _Index + 1),
            _Rect, UIRender.GetStyle("party_card_back"), true, true);
    }

    /// <summary>
    /// Only stores the card and moves its node last among its siblings; the change callback sets
    /// and opens the card.
    /// </summary>
    public override void ChangeCard(CardInfo _Card, int _Position)
    {
        m_CardInfo = _Card;
        m_CardPosition = _Position;

        if (Cards == null) return;

        if (m_CardPosition >= 0 && m_CardPosition < Cards.Count)
        {
            UIPokerCard _Node = Cards[m_CardPosition];
            UINode _Parent = _Node.Parent;
            if (_Parent.IsNotNULL())
            {
                _Parent.UnlinkChild(_Node);
                _Parent.LinkChild(_Node);
            }
        }

        if (m_Container.IsNotNULL())
        {
            int _DisabledCards = 0;
            // Counts slots with no node or no card; the clips use this count to skip ahead.
            foreach (var card in Cards)
                if (card.IsNULL() || card.Card == null) _DisabledCards++;
            
            m_Container.Wave(_DisabledCards);
            m_Container.Flip(_Position, _DisabledCards);
        }
    }

    /// <summary>
    /// Plays the clips for the board and calls back into it. Stop runs the finish callback, so the
    /// board's state resets even when clips are cut short.
    /// </summary>
    private class UICommonCardsUTurn : UIAnimator
    {
        private const int SKIP_FRAMES = 9;
        private const int TRANSITION_FRAMES = 8;

        private Action m_StartChangeCard;
        private Action m_ChangeCard;
        private Action m_FinishChangeCard;
        
        public static UICommonCardsUTurn Create(UINode _Group, string _ID, Rect _Rect,
            Action _StartChangeCard, Action _ChangeCard, Action _FinishChangeCard)
        {
            UICommonCardsUTurn _Container = UITools.CreateObject<UICommonCardsUTurn>(_Group, _ID);
            _Container.Create(_Rect, _StartChangeCard, _ChangeCard, _FinishChangeCard);
            return _Container;
        }

        public void Stop()
        {
            StopAll();
            if (m_FinishChangeCard != null) m_FinishChangeCard();
        }

        public void Wave(int _SkipCount)
        {
            var _Clip = UIRender.GetAnimation("party_uturn_wave");
            if (_Clip == null) return;

            // Frame count assumes 60 fps: a 1 s clip has 60 frames, so skipping 9 frames is 0.15 s
            // and 8 frames is about 0.133 s.
            float _FramesCount = Mathf.Ceil(_Clip.Lenght * 60f);
            float _SkipDelay = SKIP_FRAMES / _FramesCount * _Clip.Lenght;
            float _TransitionDelay = TRANSITION_FRAMES / _FramesCount * _Clip.Lenght;

            // With two skipped slots the value is 0.3 - 0.133 = 0.167 s for a 1 s clip; with none
            // it is negative. Wave carries the start callback.
            PlayQueued(_Clip, 0f, _SkipDelay * _SkipCount - _TransitionDelay, m_StartChangeCard, null);
        }

        public void Flip(int _Position, int _SkipCount)
        {
            var _Clip = UIRender.GetAnimation(String.Format("party_uturn_flip_card_{0:00}", _Position + 1));
            if (_Clip == null) return;

            float _FramesCount = Mathf.Ceil(_Clip.Lenght * 60f);
            float _SkipDelay = SKIP_FRAMES / _FramesCount * _Clip.Lenght;

            // Flip and Pair carry the finish callback, which ends the change.
            PlayQueued(_Clip, _SkipDelay * _SkipCount, 0f, null, m_FinishChangeCard);
        }

        public void Pair(int _SourcePosition, int _SkipCount)
        {
            var _Clip = UIRender.GetAnimation(String.Format("party_pair_card_{0:00}", _SourcePosition + 1));
            if (_Clip == null) return;

            float _FramesCount = Mathf.Ceil(_Clip.Lenght * 60f);
            float _SkipDelay = SKIP_FRAMES / _FramesCount * _Clip.Lenght;

            PlayQueued(_Clip, _SkipDelay * _SkipCount, 0f, null, m_FinishChangeCard);
        }

        private void Create(Rect _Rect, Action _StartChangeCard, Action _ChangeCard, Action _FinishChangeCard)
        {
            Create(_Rect);
            m_StartChangeCard = _StartChangeCard;
            m_ChangeCard = _ChangeCard;
            m_FinishChangeCard = _FinishChangeCard;
        }

        /// <summary>
        /// Runs the callback that reveals the stored card.
        /// </summary>
        public void ChangeCard()
        {
            if (m_ChangeCard != null) m_ChangeCard();
        }
    }
}
