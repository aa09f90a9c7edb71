/*
 * Draws a poker combination as a row of cards with a localized name label to their right.
 * CardCombinationInfo carries the type, cards, active indices and name key into Create. Each card
 * node comes from a caller-supplied factory, placed at index times (card width + spacing).
 * Highlight, Dim and RevertToNormalState switch card visuals, with the active indices separating
 * highlighted cards from dimmed ones. UpdateCards rebuilds the cards only when the card list has
 * changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Immutable holder passed to UICardCombination.Create. ActiveIndecies are positions in Cards that
/// Highlight emphasises.
/// </summary>
public class CardCombinationInfo
{
    public CardCombinationInfo(CardCombination _Type,
                               List<CardInfo> _Cards,
                               List<int> _ActiveIndecies,
                               string _NameKey)
    {
        Type = _Type;
        Cards = _Cards;
        ActiveIndecies = _ActiveIndecies;
        NameKey = _NameKey;
    }

    public CardCombination Type { get; private set; }
    public List<CardInfo> Cards { get; private set; }
    public List<int> ActiveIndecies { get; private set; }
    public string NameKey { get; private set; }
}

public class UICardCombination : UINode
{
    public delegate
        ICombinationCard CardFactoryMethod(UINode _Group, Rect _Rect, CardInfo _CardInfo);

    /// <summary>
    /// Indices into m_Cards, not card values. UpdateCards leaves them unchanged, so they apply to
    /// whatever cards sit at those positions after a rebuild.
    /// </summary>
    private List<int> m_ActiveIndices;

    private List<CardInfo> m_CardsInfo;
    private CardCombination m_Type = CardCombination.None;
    private float m_CardAspect;
    private float m_HorizontalSpacing;
    private CardFactoryMethod m_CardFactoryMethod;

    private List<ICombinationCard> m_Cards = new List<ICombinationCard>();

    #region CREATE METHODS

    public static UICardCombination Create(UINode _Group, string _ID, Rect _Rect,
                                           CardCombinationInfo _Combination,
                                           CardFactoryMethod _CardFactoryMethod,
                                           bool _DrawBackground,
                                           float _CardAspect,
                                           float _HorizontalSpacing = 0f)
    {
        UICardCombination _Node = UITools.CreateObject<UICardCombination>(_Group, _ID);
        _Node.Create(_Rect, _Combination, _CardFactoryMethod, _DrawBackground, _CardAspect, _HorizontalSpacing);
        return _Node;
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Cards fill the node's height, and their width follows the aspect ratio. For example, a
    /// height of 60 and an aspect of 0.7 give 42 by 60.
    /// </summary>
    private UISize CardSize
    {
        get { return new UISize(RectInLCS.height * m_CardAspect, RectInLCS.height); }
    }

    private float CardsBottomOffset
    {
        get { return AppConfig.IS_HD ? -1 : 1; }
    }

    private float CardsRightOffset
    {
        get { return AppConfig.IS_HD ? 0 : 10; }
    }

    private float CardsWidth
    {
        // Total width of the card row plus a small margin: 1 in HD, 3 otherwise. Four 42-wide
        // cards with spacing 2 give 176 + 3 = 179 outside HD.
        get { return (CardSize.width + m_HorizontalSpacing) * m_Cards.Count + (AppConfig.IS_HD ? 1 : 3); }
    }

    /// <summary>
    /// Clears any earlier state and stops any running highlight before a new one starts. The
    /// name-based StartCoroutine is what lets RevertToNormalState stop it by name.
    /// </summary>
    public void Highlight()
    {
        RevertToNormalState();
        StartCoroutine("DoHighlight");
    }

    /// <summary>
    /// Dims every card, active ones included. It does not stop DoHighlight or clear existing
    /// highlights.
    /// </summary>
    public void Dim()
    {
        EnableDim(m_Cards);
    }

    public void RevertToNormalState()
    {
        StopCoroutine("DoHighlight");
        foreach (ICombinationCard card in m_Cards)
        {
            card.DisableHighlight();
            card.DisableDim();
            card.StopAnimatedScaling();
        }
    }

    /// <summary>
    /// If the new list matches element by element, nothing is rebuilt. Otherwise all old card nodes
    /// are removed and new ones are made from a copy of the list, so later changes to the caller's
    /// list do not reach m_CardsInfo.
    /// </summary>
    public void UpdateCards(List<CardInfo> _Cards)
    {
        if (IsCardsEquals(_Cards))
        {
            return;
        }

        for (int i = 0; i < m_Cards.Count; i++)
        {
            m_Cards[i].Remove();
        }

        m_Cards.Clear();

        m_CardsInfo = new List<CardInfo>(_Cards);
        for (int i = 0; i < m_CardsInfo.Count; ++i)
        {
            CardInfo removeInfo = m_CardsInfo[i];
            m_Cards.Add(CreateCard(i, removeInfo));
        }
    }

    #endregion

    #region PRIVATE METHODS

    private void Create(Rect _Rect,
                        CardCombinationInfo _Combination,
                        CardFactoryMethod _CardFactoryMethod,
                        bool _DrawBackground,
                        float _CardAspect,
                        float _HorizontalSpacing)
    {
        Create(_Rect);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_ActiveIndices = _Combination.ActiveIndecies;
        m_Type = _Combination.Type;

        // Here the combination's list is kept itself, not a copy. UpdateCards later replaces it
        // with its own copy.
        m_CardsInfo = _Combination.Cards;

        m_CardAspect = _CardAspect;
        m_HorizontalSpacing = _HorizontalSpacing;
        m_CardFactoryMethod = _CardFactoryMethod;
        for (int i = 0; i < m_CardsInfo.Count; ++i)
        {
            CardInfo cardInfo = m_CardsInfo[i];
            m_Cards.Add(CreateCard(i, cardInfo));
        }

        // An out-of-range index is only logged. ActiveCards never yields it, because Where only
        // sees indices below m_Cards.Count.
        foreach (int index in m_ActiveIndices)
            if (index >= m_Cards.Count)
                Print.LogError(string.Format("Wrong active index={0} in UI Poker Combination \"{1}\"", index, m_Type));

        // The label area starts just left of the card row's end and takes the remaining width plus
        // CardsRightOffset. For example, a node 300 wide with CardsWidth 179 outside HD gives x
        // 178 and width 300 - 179 + 10 = 131.
        UINode textNode = UINode.Create(this,
                                        "textNode",
                                        new Rect(CardsWidth - 1,
                                                 -1,
                                                 RectInLCS.width - CardsWidth + CardsRightOffset,
                                                 RectInLCS.height - CardsBottomOffset),
                                        false);

        if (_DrawBackground)
        {
            UIImage text = UIImage.Create(textNode,
                                          "textBg",
                                          textNode.RectInLCS,
                                          UIRender.GetStyle("blank_image"),
                                          false);
            text.Color = new Color(1f, 1f, 1f, 0.3f);
        }

        UIText.Create(textNode,
                      "label",
                      textNode.RectInLCS,
                      Language.Get(_Combination.NameKey),
                      AppConfig.IS_HD
                          ? UIRender.GetStyle("card_combination_label_hd")
                          : UIRender.GetStyle("card_combination_label"));
    }

    private ICombinationCard CreateCard(int _Index, CardInfo _CardInfo)
    {
        // Card x is index times (spacing + width). With width 42 and spacing 2, card 2 sits at x
        // 88.
        var cardRect = new Rect(_Index * (m_HorizontalSpacing) + _Index * CardSize.width,
                                0,
                                CardSize.width,
                                CardSize.height);
        return m_CardFactoryMethod(this, cardRect, _CardInfo);
    }

    private IEnumerable<ICombinationCard> ActiveCards()
    {
        // Evaluated lazily on each enumeration, so it reflects m_Cards and m_ActiveIndices as they
        // are at that moment.
        return m_Cards.Where((_Card, _Index) => { return m_ActiveIndices.Contains(_Index); });
    }

    private IEnumerable<ICombinationCard> InactiveCards()
    {
        return m_Cards.Where((_Card, _Index) => { return !m_ActiveIndices.Contains(_Index); });
    }

    /// <summary>
    /// Inactive cards are dimmed, and active ones are highlighted with their scaling stopped. After
    /// a 0.01 s wait, which resumes on a later frame, the active cards start scaling.
    /// </summary>
    private IEnumerator DoHighlight()
    {
        EnableDim(InactiveCards());

        foreach (ICombinationCard card in ActiveCards())
        {
            card.EnableHighlight();
            card.DisableDim();
            card.StopAnimatedScaling();
        }

        yield return new WaitForSeconds(0.01f);

        foreach (ICombinationCard card in ActiveCards())
        {
            card.StartAnimatedScaling();
        }
    }

    private void EnableDim(IEnumerable<ICombinationCard> _Cards)
    {
        foreach (ICombinationCard card in _Cards)
        {
            card.EnableDim();
        }
    }

    /// <summary>
    /// Lists of different lengths never match. Elements are compared pairwise with Equals, and a
    /// null entry matches only a null entry at the same position.
    /// </summary>
    private bool IsCardsEquals(List<CardInfo> _Cards)
    {
        if (_Cards.Count != m_CardsInfo.Count)
        {
            return false;
        }

        bool result = true;
        for (int i = 0; i < m_CardsInfo.Count; i++)
        {
            result &= m_CardsInfo[i] == null ? _Cards[i] == null : m_CardsInfo[i].Equals(_Cards[i]);
            if (!result)
            {
                break;
            }
        }

        return result;
    }

    #endregion
}
