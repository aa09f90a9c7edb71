using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// One playing card: its suite and value. Read from a CARD node such as
/// &lt;CARD SUITE="Hearts" VALUE="Jack"/&gt; (names or the enum numbers); the yellow cut card is
/// suite and value Yellow.
/// </summary>
public class CardInfo
{
    #region Properties

    public CardSuite Suite;
    public CardValue Value;

    #endregion

    #region Operations

    public CardInfo() { }

    public CardInfo(CardSuite _Suite, CardValue _Value)
    {
        Suite = _Suite;
        Value = _Value;
    }

    /// <summary>
    /// A null node gives null (no card, e.g. a card still face down).
    /// </summary>
    public static CardInfo Parse(XElement _Card)
    {
        if (_Card == null)
            return null;

        return new CardInfo(_Card.GetEnumAttr<CardSuite>("SUITE", true), _Card.GetEnumAttr<CardValue>("VALUE", true));
    }

    /// <summary>
    /// A null sequence gives an empty array.
    /// </summary>
    public static CardInfo[] ParseAll(IEnumerable<XElement> _Cards)
    {
        if (_Cards == null)
            return new CardInfo[0];

        return _Cards.Select(_Card => Parse(_Card)).ToArray();
    }

    public static CardInfo YellowCard()
    {
        return new CardInfo(CardSuite.Yellow, CardValue.Yellow);
    }

    public bool IsYellow()
    {
        return Suite == CardSuite.Yellow;
    }

    public CardInfo Clone()
    {
        return new CardInfo(Suite, Value);
    }

    /// <summary>
    /// A null array stays null; null cards stay null.
    /// </summary>
    public static CardInfo[] Clone(CardInfo[] _Cards)
    {
        if (_Cards == null)
            return null;

        return _Cards.Select(_Card => _Card != null ? _Card.Clone() : null).ToArray();
    }

    /// <summary>
    /// The rank and the localized suite, e.g. "J" and the name of hearts.
    /// </summary>
    public string GetPokerCardLocalizedName()
    {
        if (Suite == CardSuite.Joker || Suite == CardSuite.Yellow)
            return Suite.ToString();

        return RankName() + " " + Language.Get("POKER_CARD_SUITE_" + Suite.ToString().ToUpperInvariant());
    }

    /// <summary>
    /// The name of the card's sprite: "card_hearts_jack"; the cut card is "card_yellow".
    /// </summary>
    public override string ToString()
    {
        if (IsYellow())
            return "card_yellow";

        return "card_" + Suite.ToString().ToLowerInvariant() + "_" + Value.ToString().ToLowerInvariant();
    }

    private string RankName()
    {
        switch (Value)
        {
            case CardValue.Jack: return "J";
            case CardValue.Queen: return "Q";
            case CardValue.King: return "K";
            case CardValue.Ace: return "A";
            default: return ((int)Value).ToString();
        }
    }

    #endregion
}
