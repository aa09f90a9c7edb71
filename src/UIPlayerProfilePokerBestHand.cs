/*
 * Shows one player's best poker hand for a single game in a profile view. Create reads the
 * player's stats once to build the caption and the card row through the base class, and Update
 * polls the same stats every frame after that. GetGameStats supplies both the combination and the
 * cards, and missing or empty stats become no combination and no cards.
 */
using System;
using UnityEngine;
[AddComponentMenu("Scripts/Client/UI/Utils/UIPlayerProfilePokerBestHand")]
public class UIPlayerProfilePokerBestHand : UIPlayerProfileCardBestHand
{
    private PlayerInfo m_Player;
    private CardCombination m_Combination;
    private CardInfo[] m_Cards;
    private GameID m_GameID;
    public static UIPlayerProfilePokerBestHand Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, float _TextHeight, Vector2 _CardSize, float _Radius, GameID _GameID)
    {
        UIPlayerProfilePokerBestHand bestHand = UITools.CreateObject<UIPlayerProfilePokerBestHand>(_Group, _ID);
        bestHand.Create(_Rect, _Player, _TextHeight, _CardSize, _Radius, _GameID);
        return bestHand;
    }
    private void Update()
    {
        if (this.m_Player == null)
        {
            return;
        }
        CardCombination combination;
        CardInfo[] cards;
        // This runs every frame. Array equality below is by reference (or both null), so SetCards
        // runs whenever the stats hold a different array instance, even if it has the same cards.
        this.GetGameStats(out combination, out cards);
        if (combination != this.m_Combination)
        {
            this.SetValue(this.GetCombinationText(this.m_Combination = combination));
        }
        if (!object.Equals(cards, this.m_Cards))
        {
            this.SetCards(this.m_Cards = cards);
        }
    }
    private void Create(Rect _Rect, PlayerInfo _Player, float _TextHeight, Vector2 _CardSize, float _Radius, GameID _GameID)
    {
        // The game ID and player must be set first because GetGameStats reads both of them.
        this.m_GameID = _GameID;
        this.m_Player = _Player;
        this.GetGameStats(out this.m_Combination, out this.m_Cards);
        base.Create(_Rect, Language.Get("BEST_HAND", false, null), this.GetCombinationText(this.m_Combination), UIRender.GetStyle("profile_best_hand_text_bottom"), _TextHeight, this.m_Cards, _CardSize, _Radius, 5, new Func<UINode, Rect, CardInfo, UINode>(this.CreateCard));
    }
    private UINode CreateCard(UINode _Group, Rect _Rect, CardInfo _Info)
    {
        // A null CardInfo draws the card back; otherwise the style is looked up by the card's
        // string form.
        return UIImage.Create(_Group, "card", _Rect, (_Info != null) ? UIRender.GetStyle(_Info.ToString()) : UIRender.GetStyle("Card_back"), false);
    }
    private void GetGameStats(out CardCombination _Combination, out CardInfo[] _Cards)
    {
        // The as-cast makes stats of any other type count as no best hand, the same as null stats,
        // a null hand or an empty card array.
        PokerPlayerStats pokerPlayerStats = this.m_Player.GetStatsByGameID(this.m_GameID) as PokerPlayerStats;
        if (pokerPlayerStats != null && pokerPlayerStats.BestHand != null && pokerPlayerStats.BestHand.Cards != null && pokerPlayerStats.BestHand.Cards.Length > 0)
        {
            _Combination = pokerPlayerStats.BestHand.Combination;
            _Cards = pokerPlayerStats.BestHand.Cards;
            return;
        }
        _Combination = CardCombination.None;
        _Cards = null;
    }
    private string GetCombinationText(CardCombination _Combination)
    {
        if (_Combination != CardCombination.None)
        {
            return _Combination.ToLocalizedName(false);
        }
        return Language.Get("EMPTY", false, null);
    }
}
