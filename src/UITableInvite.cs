/*
 * Builds a game invite dialog with two side-by-side friend lists: online friends the table
 * accepts, and offline friends flagged as inviteable. Each list rebuilds its rows on query by
 * filtering FriendManager's friends, leaving out anyone already seated at the table. Picking a row
 * sends one table invite per player, remembers it in m_InviteList and enables that row's view,
 * which then draws an invited sign in its right-hand strip. Both lists re-run their last query
 * whenever FriendManager reports a new friend list or a status change, between DoAwake and
 * DoDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class UITableInvite : UINode, UIObjectsList.ISelector {

    private delegate bool PlayerComparer(PlayerInfo _Player);


    #region Data

    public static UITableInvite Create(UINode _Group, string _ID, Rect _Rect, Table _Table) {
        UITableInvite aInstance = UITools.CreateObject<UITableInvite>(_Group, _ID);
        aInstance.Create(_Rect, _Table);
        return aInstance;
    }

    #endregion

    #region Properties

    public ulong TableID {
        get { return m_Table.Session.Table.ID; }
    }

    #endregion

    #region Interface

    public void Create(Rect _Rect, Table _Table) {
        Create(_Rect);

        m_Table = _Table;

        // Each list takes half the width left after the gap between them, and the height minus the
        // title and the 53 px help strip at the bottom. For example, a 620 x 400 rect gives two
        // 300 x 307 lists, with the offline list starting at x + 320.
        UISize aListSize = new UISize((RectInLCS.width - BUFFER_WIDTH) / 2, RectInLCS.height - TITLE_HEIGHT - 53);

        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, TITLE_HEIGHT), Language.Get("FRIENDS_DIALOG_GAME_INVITE_TITLE"), UIRender.GetStyle("dialog_title"));
        // Sits in the bottom strip: yMax - 47 + 6 places it 41 px above the bottom edge.
        UIUtils.CreateHelp(this, new Rect(RectInLCS.x + 10, RectInLCS.yMax - 47 + 6, RectInLCS.width - BUFFER_WIDTH, TITLE_HEIGHT), Language.Get("FRIENDS_DIALOG_GAME_INVITE_HELP"));

        UINode anOnlineFriends = UINode.Create(this, "friends_online", RectInLCS);
        m_OnlineList = CreateFriendList(anOnlineFriends, Language.Get("FRIENDS_DIALOG_GAME_INVITE_ONLINE"), new Rect(RectInLCS.x, RectInLCS.y + TITLE_HEIGHT, aListSize.width, aListSize.height), delegate(PlayerInfo _Player) {
            return _Player.Online && m_Table.CanInvitePlayer(_Player);
        });

        m_OnlineList.EnableAttribute(UIAttributeClipping.ID, true);

		UINode anOfflineFriends = UINode.Create(this, "friends_offline", RectInLCS);
        m_OfflineList = CreateFriendList(anOfflineFriends, Language.Get("FRIENDS_DIALOG_GAME_INVITE_OFFLINE"), new Rect(RectInLCS.x + BUFFER_WIDTH + aListSize.width, RectInLCS.y + TITLE_HEIGHT, aListSize.width, aListSize.height), delegate(PlayerInfo _Player) {
            return !_Player.Online && _Player.Inviteable;
        });

        m_OfflineList.EnableAttribute(UIAttributeClipping.ID, true);

        // Runs the first query now that both list fields are assigned; before that the refresh
        // handlers return early.
        UpdateFriendList();
    }

    #endregion

    #region Node

    protected override void DoAwake() {
        base.DoAwake();

        // Subscriptions are paired with the removals in DoDestroy, so a destroyed dialog no longer
        // gets refresh calls.
        FriendManager.OnUpdateList += UpdateFriendList;
        FriendManager.OnUpdateStatus += UpdateFriendStatus;
    }
    
    protected override void DoDestroy() {
        base.DoDestroy();

        FriendManager.OnUpdateList -= UpdateFriendList;
        FriendManager.OnUpdateStatus -= UpdateFriendStatus;
    }

    #endregion

    #region ISelector

    /// <summary>
    /// Selector callback for both lists. It enables the row view straight away so the invited sign
    /// appears, but sends the invite only once per player. The first selection records the player
    /// and calls InviteToTable, with failures going to Print.LogError. Later selections of the same
    /// player stop at the ContainsKey check. If _Item is not a PlayerInfo the cast yields null, and
    /// the dictionary lookup then throws ArgumentNullException.
    /// </summary>
    public void SelectItem(UIObjectsListItem _View, object _Item) {
        if (m_Table.IsNULL()) {
			return;
		}

        if (_View.IsNotNULL()) {
            _View.Enabled = true;
        }

        PlayerInfo aPlayerInfo = _Item as PlayerInfo;

        if (m_InviteList.ContainsKey(aPlayerInfo)) {
            return;
        }

        // The value is always true; the dictionary is used only for its keys, which also set each
        // new row's enabled flag in CreateFriendList.
        m_InviteList[aPlayerInfo] = true;

		FriendManager.instance.InviteToTable(aPlayerInfo, m_Table, null, Print.LogError);
    }

    public void DisplayView(UIObjectsListItem _View, object _Item) {

    }

    public void UpdateItems(ArrayList _Items, bool _Reset) {

    }

    /// <summary>
    /// Puts a title in the top 30 px of _Rect and an inner frame below it. The list is built inside
    /// the frame callback and returned through the captured local aList. The query delegate ignores
    /// the query text. It collects the IDs of the players at m_Table, skips friends with those IDs,
    /// keeps friends that _Comparer accepts, and hands the result to _Response with the same query
    /// ID and reset flag.
    /// </summary>
    private UIObjectsList CreateFriendList(UINode _Holder, string _Title, Rect _Rect, PlayerComparer _Comparer) {
        UIText.Create(_Holder, "title", new Rect(_Rect.x, _Rect.y, _Rect.width, 30), _Title, UIRender.GetStyle("friends_invite_group_title"));

        UIObjectsList aList = null;

        UIUtils.CreateInnerFrame(_Holder, new Rect(_Rect.x, _Rect.y + 30, _Rect.width, _Rect.height - 30), delegate(Rect _viewRect) {
            aList = UIObjectsList.Create(_Holder, "list", _viewRect,
                                  delegate(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response) {                                        
                                      ArrayList anArray = new ArrayList();

                                      IEnumerable<ulong> somePlayers = m_Table.Players.Select(x => x.Info.ID);

                                      foreach (PlayerInfo anInfo in FriendManager.instance.Friends) {
                                          if (somePlayers != null && somePlayers.Contains(anInfo.ID)) {
                                              continue;
                                          }

                                          if (_Comparer != null && _Comparer(anInfo)) {
                                              anArray.Add(anInfo);
                                          }
                                      }

                                      if (_Response != null) {
                                          _Response(anArray, _QueryID, _Reset);
                                      }
                                  },
                                  delegate(UINode _Group, string _Background, object _Item, int _Index) {
                                      // Rows are 96 px high and are enabled when the player was
                                      // already invited, so the sign survives when rows are
                                      // rebuilt after a refresh.
                                      return UITableInviteFriendView.Create(_Group, "friend", new Rect(0, 0, _Group.RectInLCS.width, 96), _Index, _Item as PlayerInfo, m_InviteList.ContainsKey(_Item as PlayerInfo));
                                  }, this, "table_cell_dark_lite");
        }, false);

        return aList;
    }

    #endregion

    /// <summary>
    /// Ignores the changed players and refreshes both lists in full. The null guard covers events
    /// that arrive before Create has built the lists.
    /// </summary>
    private void UpdateFriendStatus(List<PlayerInfo> _Players) {
        if (m_OnlineList.IsNULL() || m_OfflineList.IsNULL()) {
            return;
        }

        m_OnlineList.SearchAgainUsingLastQuery(false);
        m_OfflineList.SearchAgainUsingLastQuery(false);
    }

    private void UpdateFriendList() {
        if (m_OnlineList.IsNULL() || m_OfflineList.IsNULL()) {
            return;
        }

        m_OnlineList.SearchAgainUsingLastQuery(false);
        m_OfflineList.SearchAgainUsingLastQuery(false);
    }

    #region Members

    private UIObjectsList m_OnlineList = null;

    private UIObjectsList m_OfflineList = null;

    private Table m_Table = null;

    /// <summary>
    /// Players invited from this dialog, keyed by PlayerInfo.
    /// </summary>
    private Dictionary<PlayerInfo, bool> m_InviteList = new Dictionary<PlayerInfo, bool>();

	private const float BUFFER_WIDTH = 20;

    private const float TITLE_HEIGHT = 40;

    #endregion
}


/// <summary>
/// One row in an invite list: a profile on the left and, while the row is Enabled, an invited sign
/// centred in a 200 px strip on the right.
/// </summary>
internal class UITableInviteFriendView : UIObjectsListItem {

    #region Data

    public static UITableInviteFriendView Create(UINode _Group, string _ID, Rect _Rect, int _Index, PlayerInfo _Player, bool _Enabled) {
        UITableInviteFriendView anInstance = UITools.CreateObject<UITableInviteFriendView>(_Group, _ID);
        anInstance.Create(_Rect, _Index, _Player, _Enabled);
        return anInstance;
    }

    #endregion

    #region Properties

    public override int Index {
        set {
            base.Index = value;

            if (m_Background.IsNotNULL()) {
                // Alternates row shading: even indices are highlighted and odd ones normal,
                // matching the state chosen in Create.
                m_Background.State = (value % 2 == 0) ? UIStyleStateType.Highlighted : UIStyleStateType.Normal;
            }
        }

        get {
            return base.Index;
        }
    }

    #endregion

    #region Interface

    private void Create(Rect _Rect, int _Index, PlayerInfo _Player, bool _Enabled) {
        Create(_Rect);

        m_Background = UIImage.Create(this, "background", RectInLCS, (_Index % 2 == 0 ? UIStyleStateType.Highlighted : UIStyleStateType.Normal), UIRender.GetStyle("table_cell_dark_lite"));

        // The profile stops 200 px short of the right edge, leaving room for the sign drawn in
        // OnUpdateItem.
        UIPlayerProfileLite.Create(this, "profile", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width - 200, RectInLCS.height), _Player, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Level);

        Enabled = _Enabled;
    }

    protected override void OnUpdateItem() {
        base.OnUpdateItem();

        if (Enabled) {
            if (m_SignRoot.IsNotNULL()) {
                // Any earlier sign is removed first so that repeated updates never stack signs.
                m_SignRoot.Remove(-1);
            }

            string aMessage = Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS");

            UIStyle signStyle = UIRender.GetStyle("friends_invite_sign");
            UIStyle labelStyle = UIRender.GetStyle("friends_invite_label");

            float aLabelWidth = labelStyle.CalcWidth(aMessage);
            float aSignWidth = signStyle.SpriteSize.width + aLabelWidth;
            // Centres sign plus label in the right-hand 200 px. For example, with xMax 600, a 30
            // px sprite and a 90 px label, the pair is 120 px wide and starts at 400 + 40 = 440:
            // the sprite covers 440–470 and the label 470–560.
            float aHorOffset = RectInLCS.xMax - 200 + (200 - aSignWidth) / 2;

            m_SignRoot = UINode.Create(this, "sign_root", RectInLCS);

            UIImage.Create(m_SignRoot, "sign", new Rect(aHorOffset, RectInLCS.y, signStyle.SpriteSize.width, RectInLCS.height), signStyle);
            UIText.Create(m_SignRoot, "label", new Rect(aHorOffset + signStyle.SpriteSize.width, RectInLCS.y, aLabelWidth, RectInLCS.height), aMessage, labelStyle);
        } else {
            if (m_SignRoot.IsNotNULL()) {
                m_SignRoot.Remove(-1);
            }
        }
    }

    #endregion

    #region Members

    private UIImage m_Background;

    private UINode m_SignRoot;

    #endregion
}
