/*
 * Adds a tiled profile section that shows a player's cups on pedestals. NeedLoad stays true until
 * cups have loaded, and again after an empty result, so LoadContent sends a GetCups request each
 * time that holds. On success, cups unknown to CupManager are dropped, and the item count is
 * rounded up to whole rows so the last row is padded with faded empty-cup images. An empty result
 * draws a "no cups" placeholder instead. An error clears the loading state and redraws through the
 * base UpdateSection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIPlayerCupsSection : UIPlayerSectionTiled {

    private Table m_Table;

    private int m_NumItems;

    private bool m_NeedReload;

    private List<KeyValuePair<int, int>> m_Cups;

    public static UIPlayerCupsSection Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table) {
        UIPlayerCupsSection tResult = UITools.CreateObject<UIPlayerCupsSection>(_Group, _ID);
        // Each cup tile is 150 by 250.
        tResult.Create(_Rect, _Player, _Table, new Vector2(150f, 250f));
        return tResult;
    }

    private UIStyle EmptyCupStyle {
        get {
            return UIRender.GetStyle("profile_empty_cups");
        }
    }

    protected override string SectionName {
        get {
            return Language.Get("PROFILE_CUPS");
        }
    }

    protected override bool NeedLoad {
        get {
            return m_Cups == null || m_NeedReload;
        }
    }

    protected override int NumItems {
        get {
            return m_NumItems;
        }
    }

    /// <summary>
    /// Adds a 10-unit horizontal gap to each item, so one area is 160 by 250.
    /// </summary>
    protected override Vector2 ItemAreaSize {
        get {
            return new Vector2(10f, 0f) + ItemSize;
        }
    }

    protected override bool StretchRaw {
        get {
            return true;
        }
    }

    private void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Vector2 _Size) {
        Create(_Rect, _Player, _Size);
        m_Table = _Table;
    }

    protected override void LoadContent() {
        GameClient.instance.Send(new Network.Packets.GetCups(Player.ID
            , delegate(Dictionary<int, int> _Cups) {
                CreateCupsPage(_Cups);
            }, delegate(string _Error) {
                CreateErrorPage();
            }, delegate {
                CreateErrorPage();
            }));
    }

    /// <summary>
    /// Indexes below the cup count draw a real cup centred in its area, 5 units in, because (160 -
    /// 150) / 2 = 5. Higher indexes fill the padded end of the last row.
    /// </summary>
    protected override void CreateItem(int _Index, float _xOffset, float _yOffset) {

        if (_Index < m_Cups.Count) {
            CupInfo cupInfo = CupManager.instance.GetCupInfo(m_Cups[_Index].Key);
            // A cup whose info has vanished since loading leaves its slot blank.
            if (cupInfo != null) {
                UICup.CupDescription description = new UICup.CupDescription();

                description.CupBottomOffset = 22f;
                description.PedestalHeight = 70f;
                description.PedestalShadowHeight = 50f;
                description.MinPedestalWidth = 110f;
                description.BadgeHeight = 35f;
                description.PedestalFontSize = 20;
                description.BadgeOffset = new Vector2(8f, 25f);

                UICup.Create(Group, "cup", new Rect(_xOffset + ((ItemAreaSize.x - ItemSize.x) / 2f), _yOffset, ItemSize.x, ItemSize.y), cupInfo, m_Cups[_Index].Value, 180f, description);
            }
        } else {
            // The empty cup is half the item width (75) and is centred in the area, at offsets
            // (160 - 75) / 2 = 42.5 and (250 - 75) / 2 = 87.5. It is drawn at 20% alpha.
            float emptyCupSize = ItemSize.x / 2;
            UIImage emptyCup = UIImage.Create(Group, "empty_cup", new Rect(_xOffset + ((ItemAreaSize.x - emptyCupSize) / 2f), _yOffset + ((ItemAreaSize.y - emptyCupSize) / 2f), emptyCupSize, emptyCupSize), EmptyCupStyle);
            emptyCup.Alpha = 0.2f;
        }

    }

    /// <summary>
    /// Left empty so that no load-more control is added, because all cups come in one response.
    /// </summary>
    protected override void CreateLoadMore(ref float _yOffset) {
    }

    protected override void LogProfileEvent() {
        StatisticManager.LogUIProfilePageOpen(Player, m_Table, "cups", true);
    }

    private void CreateCupsPage(Dictionary<int, int> _Cups) {

        // The reply can arrive after this node has been destroyed.
        if (this.IsNULL()) return;

        m_Cups = new List<KeyValuePair<int, int>>();

        foreach (KeyValuePair<int, int> tCup in _Cups) {
            if (CupManager.instance.GetCupInfo(tCup.Key) != null) {
                m_Cups.Add(tCup);
            }
        }

        Loading = false;

        // Rounds up to whole rows. For example, 7 cups with 4 per line gives ceil(1.75) × 4 = 8
        // slots, so one slot shows an empty cup.
        m_NumItems = Mathf.CeilToInt((float)m_Cups.Count / NumItemsPerLine) * NumItemsPerLine;

        if (NumItems == 0) {
            // Setting m_NeedReload keeps NeedLoad true, so the cups are fetched again the next
            // time the section loads.
            m_NeedReload = true;
            Group.RemoveAllNodes();
            Group.Rect = new Rect(0f, 55f, RectInLCS.width, 180f);
            UIStyle tTextStyle = UIRender.GetStyle("profile_empty_cups_text");
            // The block is a 100-unit cup, a 5-unit gap and one text line, centred vertically in
            // the 180-unit placeholder.
            float tHeight = 105f + tTextStyle.CalcLineHeight();
            Rect tCupRect = new Rect((Group.RectInLCS.width - 100f) / 2, (Group.RectInLCS.height - tHeight) / 2, 100f, 100f);
            UIImage.Create(Group, "empty_cup", tCupRect, EmptyCupStyle);
            UIText.Create(Group, "empty_cup_text", new Rect(0f, tCupRect.yMax + 5f, RectInLCS.width, tTextStyle.CalcLineHeight()), Language.Get("NO_CUPS").ToUpperInvariant(), tTextStyle);
            ApplyBoundChildRectToSelf(Vector2.zero, new Vector2(RectInLCS.width, 0f));
            MoveParentIterator(false);
        } else {
            m_NeedReload = false;
            // Passes false for _SendPackage so this redraw of loaded cups does not send another
            // request.
            UpdateSection(false, false);
        }
    }

    /// <summary>
    /// An error leaves m_Cups as it was, so if cups were never loaded it stays null and NeedLoad
    /// stays true for the next attempt.
    /// </summary>
    private void CreateErrorPage() {
        if (this.IsNULL()) return;
        Loading = false;
        m_NeedReload = false;
        UpdateSection(false, false);
    }
}
