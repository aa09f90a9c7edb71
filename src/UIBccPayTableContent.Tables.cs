using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The two tables of the pay-table dialog: the points of the cards and the payout of each cell.
/// </summary>
public partial class UIBccPayTableContent
{
    #region Values

    private const float CARDS_GROUP_HEIGHT = 100f;
    private const float GROUPS_SPACING = 25f;

    /// <summary>
    /// The cells in the order of the bet board, with the payout each wins for a stake of 1.
    /// </summary>
    private static readonly KeyValuePair<string, string>[] PAYOUTS =
    {
        new KeyValuePair<string, string>("BACCARAT_STAT_PLAYER", "1:1"),
        new KeyValuePair<string, string>("BACCARAT_STAT_BANKER", "0.95:1"),
        new KeyValuePair<string, string>("BACCARAT_STAT_TIE", "8:1"),
        new KeyValuePair<string, string>("BACCARAT_STAT_TABLO_PP", "11:1"),
        new KeyValuePair<string, string>("BACCARAT_STAT_TABLO_BP", "11:1"),
    };

    #endregion

    #region Function

    /// <summary>
    /// Three framed rows of cards: the ace counts 1, two to nine count their number, tens and
    /// faces count 0. _Size gets the width of the table and the y of its bottom edge.
    /// </summary>
    private UINode CreatePointsTable(UINode _Group, ref Vector2 _Size)
    {
        var rows = new[]
        {
            new { Header = Language.Get("BACCARAT_PAYTABLE_POINTS_ACE"), Offset = 30f,
                  Cards = new List<CardInfo> { new CardInfo(CardSuite.Spades, CardValue.Ace) } },
            new { Header = Language.Get("BACCARAT_PAYTABLE_POINTS_NOMINAL"), Offset = 24f,
                  Cards = new List<CardInfo> { new CardInfo(CardSuite.Hearts, CardValue.Two), new CardInfo(CardSuite.Clubs, CardValue.Five),
                                               new CardInfo(CardSuite.Diamonds, CardValue.Seven), new CardInfo(CardSuite.Spades, CardValue.Nine) } },
            new { Header = Language.Get("BACCARAT_PAYTABLE_POINTS_ZERO"), Offset = 24f,
                  Cards = new List<CardInfo> { new CardInfo(CardSuite.Clubs, CardValue.Ten), new CardInfo(CardSuite.Hearts, CardValue.Jack),
                                               new CardInfo(CardSuite.Diamonds, CardValue.Queen), new CardInfo(CardSuite.Spades, CardValue.King) } },
        };

        float y = 0f;
        float width = _Group.Rect.width - 20f;
        for (int i = 0; i < rows.Length; i++)
        {
            UINode row = UINode.Create(_Group, string.Format("points_{0}", i), new Rect(0f, y, width, CARDS_GROUP_HEIGHT), false);
            CreateCardsGroup(row, rows[i].Header, rows[i].Cards, rows[i].Offset);
            y += CARDS_GROUP_HEIGHT + GROUPS_SPACING;
        }

        _Group.Rect = new Rect(_Group.Rect.x, _Group.Rect.y, width + 20f, y - GROUPS_SPACING);
        _Size = new Vector2(_Group.Rect.width, _Group.Rect.y + _Group.Rect.height);
        return _Group;
    }

    /// <summary>
    /// One framed box listing each cell with its payout. _Size gets the width and height of the
    /// box.
    /// </summary>
    private void CreatePayTable(UINode _Group, ref Vector2 _Size)
    {
        string[] lines = new string[PAYOUTS.Length];
        for (int i = 0; i < PAYOUTS.Length; i++)
        {
            lines[i] = string.Format("{0}  {1}", Language.Get(PAYOUTS[i].Key), PAYOUTS[i].Value);
        }

        float height = 3f * CARDS_GROUP_HEIGHT + 2f * GROUPS_SPACING;
        UINode box = UINode.Create(_Group, "payouts", new Rect(0f, 0f, _Group.Rect.width - 20f, height), false);
        string header = Language.Get("BACCARAT_PAYTABLE_PAYOUTS");
        CreateTextGroup(box, header, string.Join("\n", lines), new Rect(0f, 0f, box.Rect.width, 0f));

        _Size = new Vector2(box.Rect.width, box.Rect.height);
    }

    #endregion
}
