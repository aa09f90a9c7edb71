/*
 * Animates the cards of a collected combination: copies of the shown player and board cards fly
 * into a centred row while a black overlay fades, then fly to a button. A fixed pool of four card
 * nodes is created once and reused. PlayCollectCards positions pooled copies over the originals,
 * removes the originals, and plays the first clip. That clip's completion callback starts the
 * second clip, which in turn ends with ResetCards. Each animating card's Target holds the offset
 * it must travel during the current clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICardCollectionAnimator : UINode
{
    #region PRIVATE VARIABLES
    private PokerEventBased m_Poker = null;
	private UIAnimator m_Animator = null;
    private UIBlackScreen m_BlackScreen = null;
	/// <summary>
	/// Fixed pool of four animation cards, filled in Create. Every copy shown by PlayCollectCards
	/// comes from here, so at most four cards can be animated at once.
	/// </summary>
	private List<UICollectionTableCard> m_Cards = new List<UICollectionTableCard>();
	#endregion

	#region CREATE METHODS
	public static UICardCollectionAnimator Create(UINode _Group, string _ID, Rect _Rect, PokerEventBased _Poker)
	{
		UICardCollectionAnimator _Node = UITools.CreateObject<UICardCollectionAnimator>(_Group, _ID);
		_Node.Create(_Rect, _Poker);
		return _Node;
	}

    /// <summary>
    /// Returns every pooled card to an inactive, reset state. It runs before each new collection
    /// and again when the second clip finishes.
    /// </summary>
    public void ResetCards()
    {
        for (int i = 0; i < m_Cards.Count; i++)
        {
            m_Cards[i].Reset();
            m_Cards[i].gameObject.SetActive(false);
            m_Cards[i].name = "not_animating";
        }
    }

    public void PlayCollectCards(List<CardInfo> _Cards, UINode _Button)
    {
        m_Poker.Log("PlayCollectCards");

        ResetCards();

        // Without a view for the local account the method returns after ResetCards, so nothing is
        // animated and no cards are removed.
        GUIPlayerViewPortraitPoker playerView = m_Poker.PlayersAnimator.GetPlayerView(Account.instance.ID);
        if (playerView.IsNULL())
            return;

        List<UICollectionTableCard> animating = new List<UICollectionTableCard>();

        // The row holds as many slots as there are cards, capped at the pool size. For example, 5
        // requested cards with a pool of 4 gives 4 slots, and the fifth match logs an error.
        int count = Mathf.Min(_Cards.Count, m_Cards.Count);
        List<Vector2> positions = GetPositions(count, new UISize(84, 112), 26);

        int j = 0;
        // Player cards are walked from the last index to the first. Only shown cards that appear
        // in _Cards are used, and each match takes the next row slot j.
        for (int i = 0; i < playerView.PlayerCards.Count; i++)
        {
            UIPokerCard card = playerView.PlayerCards[playerView.PlayerCards.Count - i - 1];
            if (card.State != UIPokerCard.CardState.Shown)
                continue;

            if (_Cards.Contains(card.Card))
            {
                if (j >= count)
                {
                    Print.LogError("PlayCollectCards error: invalid cards collection. Cards count shouldn't be more than 4.");
                    break;
                }

                // Player cards take pool slots from the end (3, 2, …) and board cards from the
                // start (0, 1, …). Because j caps their combined number at count, which is at most
                // the pool size, the two ranges never meet.
                UICollectionTableCard animCard = m_Cards[m_Cards.Count - j - 1];

                animCard.Rect = card.Rect;
                animCard.name = "card_" + (playerView.PlayerCards.Count - i - 1 + 5);
                // The copy is placed exactly over the original card in world x and y. Its own z is
                // kept so its draw depth does not change.
                animCard.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, animCard.transform.position.z);

                animCard.gameObject.SetActive(true);
                animCard.SetCard(card.Card);

                // Target is the local offset from where the copy now sits to its row slot; the
                // clip moves the card along it.
                animCard.Target = positions[j] - (Vector2)animCard.transform.localPosition;

                animating.Add(animCard);
                j++;
            }
        }

        int k = 0;
        for (int i = 0; i < m_Poker.BoardCards.Cards.Count; i++)
        {
            UIPokerCard sharedCard = m_Poker.BoardCards.Cards[i];
            if (sharedCard.State != UIPokerCard.CardState.Shown)
                continue;

            if (_Cards.Contains(sharedCard.Card))
            {
                if (j >= count)
                {
                    Print.LogError("PlayCollectCards error: invalid cards collection. Cards count shouldn't be more than 4.");
                    break;
                }

                UICollectionTableCard animCard = m_Cards[k++];

                animCard.Rect = sharedCard.Rect;
                animCard.name = "card_" + i;
                animCard.transform.position = new Vector3(sharedCard.transform.position.x, sharedCard.transform.position.y, animCard.transform.position.z);

                animCard.gameObject.SetActive(true);
                animCard.SetCard(sharedCard.Card);

                animCard.Target = positions[j] - (Vector2)animCard.transform.localPosition;

                animating.Add(animCard);
                j++;
            }
        }

        // The originals are removed only after their copies are placed on top of them. The
        // hand-off then shows no gap.
        m_Poker.BoardCards.DeleteCardsImmediate(_Cards);
        playerView.HidePlayerCards(_Cards);

        UIAnimationClip anim = UIRender.GetAnimation("animator_collections_anim_01");
        // When the first clip ends, the cards are sent on to the button, using the animating list
        // captured here.
        m_Animator.Play(anim,
                        null,
                        () => StartCardsDisapearAnimation(animating, _Button));
        // The overlay darkens over the clip's length, holds 0.9 s, then clears over 0.2 s.
        StartCoroutine(FadeBackground(anim.Lenght, 0.9f, 0.2f));
    }
    #endregion

    #region PRIVATE METHODS
    private void Create(Rect _Rect, PokerEventBased _Poker)
	{
		Create(_Rect);
        m_Poker = _Poker;

        m_Animator = UIAnimator.Create(this, "animator_collections", RectInLCS);
        // The black screen is sized to the camera screen rect. The screen rect is then shifted so
        // the overlay is centred on this node.
        Rect screenRect = UICamera.ScreenRectOffset.Add(new Rect(Rect.width / 2, Rect.height / 2, Rect.width, Rect.height));
        m_BlackScreen = UIBlackScreen.Create(m_Animator, "black_screen", screenRect);
        m_BlackScreen.RectInLCS = new Rect(-Rect.width / 2, -Rect.height / 2, screenRect.width, screenRect.height);
        m_BlackScreen.IgnoreEvents = true;
        m_BlackScreen.Alpha = 0f;
        // This scale undoes the node's world scale, using its x scale for both axes.
        m_BlackScreen.transform.localScale = new Vector3(1f / transform.lossyScale.x, 1f / transform.lossyScale.x, 1f);

        // Four pooled cards of 84 by 112 are built. PlayCollectCards uses the same size when it
        // computes row positions.
        for (int i = 0; i < 4; i++)
			m_Cards.Add(UICollectionTableCard.Create(m_Animator, "card_" + i, new Rect(0, 0, 84, 112)));

        ResetCards();
    }

    /// <summary>
    /// The alpha rises to 0.7 over _FadeInTime, holds for _Delay seconds, then falls to 0 over
    /// _FadeOutTime. Each step waits for the previous one to finish.
    /// </summary>
    private IEnumerator FadeBackground(float _FadeInTime, float _Delay, float _FadeOutTime)
    {
        yield return StartCoroutine(
            SmoothAction((time) => { m_BlackScreen.Alpha = Mathf.SmoothStep(0f, 0.7f, time / _FadeInTime); },
                        _FadeInTime)
        );

        yield return new WaitForSeconds(_Delay);

        yield return StartCoroutine(
            SmoothAction((time) => { m_BlackScreen.Alpha = Mathf.SmoothStep(0.7f, 0f, time / _FadeOutTime); },
                        _FadeOutTime)
        );
    }

    /// <summary>
    /// Calls the action each frame with the elapsed time, then once more with _duration so the
    /// final value is exact. If _duration is zero or less, only the final call happens.
    /// </summary>
    private IEnumerator SmoothAction(System.Action<float> _UpdateAction, float _duration)
    {
        for (float time = 0f; time < _duration; time += Time.deltaTime)
        {
            _UpdateAction(time);
            yield return new WaitForEndOfFrame();
        }
        _UpdateAction(_duration);
    }

    /// <summary>
    /// Each card's Rect is moved by its first Target, to where the first clip left it. It is then
    /// renamed card_0, card_1… in the order it was collected.
    /// </summary>
    private void StartCardsDisapearAnimation(List<UICollectionTableCard> _Cards, UINode _Button)
    {
        for (int i = 0; i < _Cards.Count; i++)
        {
            Vector2 position = _Cards[i].Rect.position + _Cards[i].Target;
            _Cards[i].name = "card_" + i;
            _Cards[i].Rect = new Rect(position.x, position.y, _Cards[i].Rect.width, _Cards[i].Rect.height);
            _Cards[i].ResetMoveRoot();

            // The new Target is the world offset from the card to the button's Rect centre,
            // divided by the card's world scale to give local units. Without a button the Target
            // is zero, so the card stays where it is.
            Vector2 target = _Button.IsNotNULL() ? (Vector2)(_Button.transform.position + new Vector3(_Button.Rect.width / 2, _Button.Rect.height / 2) - _Cards[i].transform.position) : Vector2.zero;
            _Cards[i].Target = new Vector2(target.x / _Cards[i].transform.lossyScale.x, target.y / _Cards[i].transform.lossyScale.y);
        }

		// When this clip ends, ResetCards hides every pooled card again.
		m_Animator.Play(UIRender.GetAnimation("animator_collections_anim_02"), null, ResetCards);
    }

    /// <summary>
    /// Spreads _Count slots evenly around the centre, 38 units below it. For 3 cards of width 84
    /// with spacing 26, the row is 304 wide and x = cx-110, cx, cx+110. A count of 0 returns an
    /// empty list.
    /// </summary>
    private List<Vector2> GetPositions(int _Count, UISize _RectSize, float _Offset)
    {
        float containerWidth = _RectSize.width * _Count + _Offset * (_Count - 1);
        float first = RectInLCS.center.x - containerWidth / 2 + _RectSize.width / 2;

        List<Vector2> result = new List<Vector2>();
        for (int i = 0; i < _Count; i++)
        {
            result.Add(new Vector2(first, RectInLCS.center.y - 38));
            first += _RectSize.width + _Offset;
        }
        return result;
    }
    #endregion
}
