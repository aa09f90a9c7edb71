/*
 * Builds the content of the baccarat payout dialog: a centred logo, a points table and a payout
 * table side by side, and below them an example box and a hint box. Create places the boxes using
 * the sizes the two table builders report through ref parameters, so those builders must run
 * first. CreateTextGroup and CreateCardsGroup draw the same grey-tinted frame with a title on its
 * edge. The first puts the title on the top edge with text inside; the second puts it on the
 * bottom edge under a row of cards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class UIBccPayTableContent : UINode
{
    #region CRUD
    public static UIBccPayTableContent Create(UINode _Group, string _ID, Rect _Rect, Baccarat _Bcc)
    {
        UIBccPayTableContent node = UITools.CreateObject<UIBccPayTableContent>(_Group, _ID);
        node.Create(_Rect, _Bcc);
        return node;
    }

    #endregion
    //-----------------------------------------------------------------------------

    #region Values
	private List<UINode> m_Frames = new List<UINode>();

	#endregion
	//-----------------------------------------------------------------------------

    #region Function
    public void Create(Rect _Rect, Baccarat _Bcc)
    {
        base.Create(_Rect);

        Vector2 pointsSize = Vector2.zero;

        UIStyle logoIcon = UIRender.GetStyle("bcc_stat_logo");
        UIImage.Create(this, "logo", new Rect(Rect.width * 0.5f - logoIcon.SpriteSize.width * 0.5f, 15f, logoIcon.SpriteSize.width, logoIcon.SpriteSize.height), logoIcon);

        // Inner area for the tables: 30 in from each side, starting 55 down below the logo,
        // leaving 10 at the bottom.
        Rect tablesRect = new Rect(30, 55, Rect.width - 60, Rect.height - 65);
        
        // The points table gets its own node on the left half and reports its content size in
        // pointsSize, whose y later decides how far down the example box sits.
        UINode pointsTableGroup = CreatePointsTable(UINode.Create(
            this, "points", new Rect(35, 
                tablesRect.y + 10, tablesRect.width * 0.5f, tablesRect.height - 10), false), ref pointsSize);
        
        Rect paytableRect = new Rect(pointsTableGroup.Rect.x + pointsTableGroup.Rect.width, 
            pointsTableGroup.Rect.y, tablesRect.width * 0.5f, tablesRect.height - 10);
        
        // Starts at zero, since the default Vector3 converts to a zero Vector2. CreatePayTable
        // fills it, and its x feeds the example box width.
        Vector2 paytableSize = default(Vector3);

        CreatePayTable(UINode.Create(
            this, "payout", paytableRect, false), ref paytableSize);


        UINode exampleGroup = UINode.Create(this, "example", 
                new Rect(pointsTableGroup.Rect.x + 10 + 30, pointsSize.y + 35, paytableSize.x + paytableRect.x - 20 - 50, 54));

        // The 308-wide rect only centres the title horizontally; the box size comes from
        // exampleGroup.
        CreateTextGroup(exampleGroup, Language.Get("EXAMPLE"), Language.Get("EXAMPLE_TEXT"), new Rect(0, 0, 308, 54));

        UINode hintGroup = UINode.Create(this, "example", new Rect(exampleGroup.Rect.x, exampleGroup.Rect.y +
                    exampleGroup.Rect.height + 20f, exampleGroup.Rect.width, 100));



        // With an empty header the hint box gets the plain frame style and no title, so the
        // default rect is never read.
        CreateTextGroup(hintGroup, string.Empty, Language.Get("PAYOUT_HINT"), default(Rect));
    }


    

    /// <summary>
    /// Draws a tinted frame that fills _Group. When _Header is not empty, it adds a title centred
    /// across _HeaderRect.width and lifted half its height above the top edge, with a line on each
    /// side. The title width is capped at the group width minus 20, and content text is inset 10
    /// units.
    /// </summary>
    private void CreateTextGroup(UINode _Group, string _Header, string _ContentText, Rect _HeaderRect)
    {
        UIStyle frameStyle_1 = UIRender.GetStyle("bcc_payout_table_header_text");

        float widthHeader = Mathf.Min(frameStyle_1.CalcWidth(_Header), _Group.Rect.width - 20);

        float heightHeader = frameStyle_1.CalcHeight(_Header, widthHeader);

        UINode frameNode = UINode.Create(_Group, "frameNode", new Rect(0, 0, _Group.Rect.width, _Group.Rect.height));
        // Grey tint from fixed RGB values, keeping the node's current alpha.
        frameNode.Color = new Color(132f / 255f, 139f / 255f, 145f / 255f, frameNode.Color.a);

        UIImage frame = UIImage.Create(frameNode, "frame", frameNode.Rect, UIRender.GetStyle("bcc_payout_table_frame_up"));
        
        m_Frames.Add(frame);

        if (!string.IsNullOrEmpty(_Header))
        {
            // With a 308-wide header rect and a 100-wide title, the title starts at 104. The left
            // line runs from 8 and is 84 long, ending at 92, and the right line starts at 214, so
            // there is a gap on each side of the 104 to 204 title.
            Rect headerRect = new Rect((_HeaderRect.width - widthHeader) * 0.5f, -heightHeader * 0.5f, widthHeader, heightHeader);

            UIText.Create(_Group, "header", new Rect(headerRect.x, headerRect.y - 3, headerRect.width, headerRect.height), 
                            _Header.ToUpperInvariant(), frameStyle_1);

            UIImage line_1 = UIImage.Create(frameNode, "left",
                                new Rect(frame.Rect.x + 8, frame.Rect.y, headerRect.x - 10f - 10f, 2f),
                                    UIRender.GetStyle("bcc_payout_frame_line"));

            UIImage.Create(frameNode, "right",
                                new Rect(frame.Rect.x + 10 + headerRect.width + 20f + line_1.Rect.width,
                                    line_1.Rect.y, frame.Rect.width - headerRect.width - 20f - line_1.Rect.width - 16f, line_1.Rect.height),
                                        UIRender.GetStyle("bcc_payout_frame_line"));
        }
        else
        {
            // Without a title, the frame switches to the normal style and no side lines are drawn.
            frame.ImageStyle = UIRender.GetStyle("bcc_payout_table_frame_normal");
        }

        if (!string.IsNullOrEmpty(_ContentText))
        {
            UIText.Create(_Group, "content", new Rect(10f, 10, _Group.Rect.width - 20f, _Group.Rect.height - 20), 
                                _ContentText, UIRender.GetStyle("bcc_payout_table_text"));
        }
    }


    /// <summary>
    /// Frames a row of 50 by 70 cards with an upper-cased title on the bottom edge, so _Header must
    /// not be null. Each card sits _CardOffset further right than the last, with a 60 by 80 shadow
    /// created just before it.
    /// </summary>
    private void CreateCardsGroup(UINode _Group, string _Header, List<CardInfo> _Cards, float _CardOffset)
    {
        UIStyle frameStyle_1 = UIRender.GetStyle("bcc_payout_table_subtitle");

        string header = _Header.ToUpperInvariant();

        float widthHeader = Mathf.Min(frameStyle_1.CalcWidth(header), _Group.Rect.width - 20);

        float heightHeader = frameStyle_1.CalcHeight(header, widthHeader);


        UINode frameNode = UINode.Create(_Group, "frameNode", new Rect(0, 0, _Group.Rect.width, _Group.Rect.height));
        frameNode.Color = new Color(132f / 255f, 139f / 255f, 145f / 255f, frameNode.Color.a);

        UIImage frame = UIImage.Create(frameNode, "frame", frameNode.Rect, UIRender.GetStyle("bcc_payout_table_frame_down"));



        Rect headerRect = new Rect((_Group.Rect.width - widthHeader) * 0.5f,
            _Group.Rect.height - heightHeader * 0.5f, widthHeader, heightHeader);

        UIText.Create(_Group, "points_by_nominal_text", new Rect(headerRect.x,
            headerRect.y - 10f + headerRect.height * 0.5f, headerRect.width, headerRect.height),
                            header, frameStyle_1);



        
        // Centres the row, whose span is _CardOffset * (count - 1) + 50. A 300-wide frame with
        // offset 30 and three cards gives a span of 110 and a first x of 95. With no cards the
        // loop does nothing.
        float cardX = (frame.Rect.width - (_CardOffset * _Cards.Count) - (50f - _CardOffset)) * 0.5f;
        float cardY = (frame.Rect.height - 70f) * 0.5f;

        for (int i = 0; i < _Cards.Count; i ++)
        {
            Rect cardRect = new Rect(cardX, cardY, 50f, 70f);
            UIImage.Create(_Group, "shadow", new Rect(cardRect.x - 6f, cardRect.y - 2f, 60f, 80f), UIRender.GetStyle("bcc_card_shadow"));
            UIMaskedCard.Create(_Group,  string.Format("card_{0}", i), cardRect, _Cards[i]);
            cardX += _CardOffset;
        }

        // Both lines sit on the bottom edge at height - 2 and are headerRect.x - 20 long.
        UIImage line_1 = UIImage.Create(frameNode, "left",
                            new Rect(frame.Rect.x + 5,
                                frame.Rect.y + frame.Rect.height - 2, headerRect.x - 10f - 10f, 2f),
                                    UIRender.GetStyle("bcc_payout_frame_line"));

        UIImage.Create(frameNode, "right",
                            new Rect(frame.Rect.x + 10 + headerRect.width + 20f + line_1.Rect.width,
                                    line_1.Rect.y, headerRect.x - 10f - 10f,
                                        line_1.Rect.height), UIRender.GetStyle("bcc_payout_frame_line"));

    }
    #endregion
}
