/*
 * Shows the account's cups in a horizontally laid-out draggable row, with a bottom strip holding a
 * tournament text and, while a tournament is current or upcoming, a button that opens the
 * tournament menu. CreateContent shows a loader and sends a GetCups request. CreateCups handles a
 * successful reply, and the error path shows the empty state. CreateCups places cups with
 * separators between them, pads with faded placeholders up to a full row, and locks dragging when
 * everything fits. Update rebuilds the tournament block when tournament availability changes, and
 * cups reload on enable and on CupManager updates.
 */
using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

public class UIProfileCups : UINode
{
    /// <summary>
    /// Height reserved at the bottom for the tournament block. The cup frame is inset by it, and
    /// the block is placed inside it.
    /// </summary>
    private const float BOTTOM_OFFSET = 70;
    private const float SEPARATOR_WIDTH = 28.0f;
    private const float SEPARATOR_OFFSET = 42.0f;

    private UINode m_InnerNode;
    private bool m_HasTournament;
    private UINode m_TournamentText;
    private UINode m_TournamentButton;

    public UIProfileCups()
    {
    }
    public static UIProfileCups Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIProfileCups cupsNode = UITools.CreateObject<UIProfileCups>(_Group, _ID);
        cupsNode.Create(_Rect);
        return cupsNode;
    }

    private UIStyle EmptyCupStyle
    {
        get
        {
            return UIRender.GetStyle("profile_empty_cups");
        }
    }

    private bool HasTournament
    {
        get
        {
            return TournamentManager.Instance.WeeklySchedule.Current != null || TournamentManager.Instance.WeeklySchedule.Upcoming != null;
        }
    }

    /// <summary>
    /// Waits until Create has built the tournament block once, then rebuilds it only when the
    /// cached flag no longer matches.
    /// </summary>
    private void Update()
    {
        if (m_TournamentText.IsNULL())
            return;

        if (m_HasTournament != HasTournament)
            CreateTournamentBlock();
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // subscribe
        CupManager.instance.OnCupsUpdate += OnCupsUpdate;

        // On the first enable the inner node may not exist yet; Create's frame callback then loads
        // the content itself.
        if (m_InnerNode.IsNotNULL())
            CreateContent();
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        //unsubscribe
        CupManager.instance.OnCupsUpdate -= OnCupsUpdate;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        // A RectOffset whose bottom is 70 shrinks the frame so it ends above the tournament strip.
        UIUtils.CreateInnerFrame(this, new RectOffset(0,0,0,(int)BOTTOM_OFFSET).Remove(RectInLCS), delegate (Rect _FrameRect) {
            m_InnerNode = UINode.Create(this, "inner_node", _FrameRect);
            CreateContent();
        });

        CreateTournamentBlock();
    }

    private void CreateContent ()
    {
        if (m_InnerNode.IsNULL())
            return;

        m_InnerNode.RemoveAllNodes();
        UILoader.Create(m_InnerNode, "loader",  m_InnerNode.RectInLCS);

        // Success passes the cup dictionary to CreateCups. The error delegate and the final
        // callback both fall back to the empty view.
        GameClient.instance.Send(new GetCups(Account.instance.ID, CreateCups, delegate(string _Error) {
            CreateEmpty();
        }, CreateEmpty));
    }

    /// <summary>
    /// Returns true as soon as any key maps to a known cup type. Unknown IDs alone count as no
    /// cups.
    /// </summary>
    private bool HasCups(Dictionary<int,int> _Cups)
    {
        foreach(int cupTypeID in _Cups.Keys)
        {
            if (CupManager.instance.GetCupInfo(cupTypeID) != null)
                return true;
        }

        return false;
    }

    private void CreateCups(Dictionary<int,int> _Cups)
    {
        // The reply can arrive after the node was deactivated, and nothing is built then.
        if (!gameObject.activeInHierarchy)
            return;

        if (m_InnerNode.IsNULL())
            return;
        m_InnerNode.RemoveAllNodes();

        CupManager.instance.Read();

        if (!HasCups(_Cups))
        {
            CreateEmpty();
            return;
        }

        // Counts every entry, including IDs that CupManager does not know.
        int cupsLeftToCreate = _Cups.Count;

        // Example: with an inner width of 1000 there are 4 per row. Five cups give 4 separators
        // and 4.5 slots, so the cup width is (1000 - 112) / 4.5 ≈ 197.3 and half a cup peeks past
        // the edge. Two cups give 3 separators and a width of (1000 - 84) / 4 = 229.
        int cupsPerRow = RectInLCS.width < 960 ? 3 : 4;
        int numberOfSeparators = cupsLeftToCreate > cupsPerRow ? cupsPerRow : cupsPerRow - 1;
        float cumulativeXPos = 0;
        float adjustedCupsPerRow = cupsLeftToCreate > cupsPerRow ? cupsPerRow + 0.5f : cupsPerRow;
        float cupWidth = (m_InnerNode.RectInLCS.width - SEPARATOR_WIDTH * numberOfSeparators) / adjustedCupsPerRow;
        // The icon is 56 wider than its slot but capped at 256, for example 197.3 + 56 = 253.3.
        float iconSize = Mathf.Min(cupWidth + 56, 256);
        int cupsPerDrag = 0;

        // At least one full row of slots, so fewer cups are padded with placeholders.
        int totalCups = Mathf.Max(cupsLeftToCreate, cupsPerRow);

        var draggable = UIDraggable.Create(m_InnerNode, "cups", m_InnerNode.RectInLCS, new Vector2(1, 0), UIDraggable.DraggableBehavior.None);
        draggable.EnableAttribute(UIAttributeClipping.ID, true);

        foreach(KeyValuePair<int,int> pair in _Cups)
        {
            CupInfo cupInfo = CupManager.instance.GetCupInfo(pair.Key);

            if (cupInfo == null)
                continue;

            UIStyle cupGlowStyle = UIRender.GetStyle("profile_cup_glow");
            UISize cupGlowSize = cupGlowStyle.SpriteSize;
            UIImage.Create(draggable.Movable, "glow", new Rect(cumulativeXPos, 0, cupWidth, cupGlowSize.height * (cupWidth / cupGlowSize.width)), cupGlowStyle);

            UINode cupNode = UICup.Create(draggable.Movable, "cup", new Rect(cumulativeXPos, 0, cupWidth, m_InnerNode.RectInLCS.height - 20), cupInfo, pair.Value, iconSize,
                new UICup.CupDescription {CupBottomOffset = 20, PedestalHeight = 80, PedestalShadowHeight = 55, MinPedestalWidth = 140, BadgeHeight = 40, BadgeOffset = new Vector2(8, SEPARATOR_WIDTH)});

            if (CupManager.instance.IsNewCup(pair.Key, pair.Value))
            {
                // The flag is shifted further left on every cup except the first.
                UILabel.Create(cupNode, "new_cup_flag", new Rect(cupsPerDrag > 0 ? -19 : -5, SEPARATOR_OFFSET, 95, 59), 
                               Language.Get("NEW_CUP").ToUpperInvariant(), UIRender.GetStyle("new_cup_flag"));
            }
            
            cumulativeXPos += cupWidth;
            cupsPerDrag++;

            // Separators go only between slots, never after the last one.
            if (cupsPerDrag < totalCups)
            {
                CreateSeparator(draggable.Movable, cumulativeXPos);
                cumulativeXPos += SEPARATOR_WIDTH;
            }
        }

        //create empty cups
        while (cupsPerDrag < totalCups)
        {
            // Each placeholder is a 100×100 image centered in its slot and drawn at 20% alpha.
            var emptyCup = UIImage.Create(draggable.Movable, "empty_cup", new Rect(cumulativeXPos + (cupWidth - 100) / 2, (m_InnerNode.RectInLCS.height - 100) / 2, 100, 100), EmptyCupStyle);
            emptyCup.Alpha = 0.2f;

            cumulativeXPos += cupWidth;
            cupsPerDrag++;

            if (cupsPerDrag < totalCups)
            {
                CreateSeparator(draggable.Movable, cumulativeXPos);
                cumulativeXPos += SEPARATOR_WIDTH;
            }
        }

        //lock dragging if everything fits onscreen
        if (cumulativeXPos < RectInLCS.width)
            draggable.Lock = true;

        // The movable node is fitted to its children after layout, so drag bounds cover every slot
        // and separator.
        draggable.Movable.ApplyBoundChildRectToSelf();
    }

    private void CreateSeparator(UINode _Parent, float _Position)
    {
        // Separators start 42 from the top and are 84 shorter than the inner node.
        UIImage.Create(_Parent, "separator", new Rect(_Position, SEPARATOR_OFFSET, SEPARATOR_WIDTH, m_InnerNode.RectInLCS.height - 84), UIRender.GetStyle("profile_cup_separator"));
    }

    private void CreateEmpty()
    {
        if (m_InnerNode.IsNULL())
            return;

        m_InnerNode.RemoveAllNodes();

        // The icon is centered using a height of 135 rather than 110, which leaves space below it
        // for the text line.
        Rect iconRect = new Rect((m_InnerNode.RectInLCS.width - 105) / 2, (m_InnerNode.RectInLCS.height - 135) / 2, 105, 110);
        UIImage.Create(m_InnerNode, "empty_cup", iconRect, EmptyCupStyle);

        var textStyle = UIRender.GetStyle("profile_empty_cups_text");
        UIText.Create(m_InnerNode, "no_cups_text", new Rect(0, iconRect.yMax + 5, m_InnerNode.RectInLCS.width, textStyle.CalcLineHeight()), 
                      Language.Get("NO_CUPS").ToUpperInvariant(), textStyle);
    }

    private void CreateTournamentBlock()
    {
        // The flag is cached first so Update stops triggering once the block reflects the current
        // state.
        m_HasTournament = HasTournament;

        if (m_TournamentText.IsNotNULL())
            m_TournamentText.Remove();

        if (m_TournamentButton.IsNotNULL())
            m_TournamentButton.Remove();

        if (HasTournament)
        {
            // The button is 250 wide with a 23 margin on the right. When it exists, the text width
            // shrinks by 313 instead of 40 to stay clear of it.
            m_TournamentButton = UIButton.Create(this, "open_tournaments", new Rect(RectInLCS.width - 273, RectInLCS.height - BOTTOM_OFFSET + 10, 250, 55), true, false, false,
                                             Language.Get("TOURNAMENTS_BUTTON").ToUpperInvariant(), UIContentButton.ButtonType.PositiveRadial.ToStyle(),
                                             delegate {
                                                StatisticManager.LogTournamentListOpen("profile_cups");
                                                MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT);
            }, UIButtonHoverModificator.DarkeningEffect);
        }

        m_TournamentText = UIText.Create(this, "tournament_text",
                          new Rect(20, RectInLCS.height - BOTTOM_OFFSET, HasTournament ? RectInLCS.width - 313 : RectInLCS.width - 40, BOTTOM_OFFSET),
                              Language.Get("GO_FOR_CUPS"), UIRender.GetStyle(HasTournament ? "profile_go_for_cups" : "profile_go_for_cups_no_tournaments"));
    }

    private void OnCupsUpdate ()
    {
        CreateContent(); // when cups are cached but the request is still in progress we reload them
        
        // at that point the local list contain correct data without those 'new_cup' cups
        CupManager.instance.Read();
    }
}
