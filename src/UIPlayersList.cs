/*
 * Backs a player list with two search functions that share one answer shape: FindFriends filters
 * the local friend list and answers at once, while FindUsers asks the server and answers from a
 * packet callback. Both hand the matches to the ResponseDelegate as an ArrayList and pass the
 * query ID and reset flag back unchanged. CreateView turns each PlayerInfo item into a 96-high row
 * as wide as the group, and returns null for any other item type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayersList : UIObjectsList
{
    public static UIPlayersList Create(UINode _Group, string _ID, Rect _Rect, FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector = null, string _ObjectStyle = "table_cell_toggle", string _BorderStyle = "table_cell_empty")
    {
        UIPlayersList node = UITools.CreateObject<UIPlayersList>(_Group, _ID);
        node.Create(_Rect, _FindItems, _CreateView, _Selector, _ObjectStyle, _BorderStyle, true, UIDraggable.DraggableBehavior.None, true);
        return node;
    }

    public static UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
    {
        if (_Item is PlayerInfo) {
            // The row width is read from the group's RectInLCS when the row is built, so it does
            // not follow later resizes of the group.
            return UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, _Group.RectInLCS.width, 96f), _Item as PlayerInfo, _ObjectStyle);
        }
        return null;
    }

    /// <summary>
    /// Lists friends matching the query; the result always goes back synchronously through
    /// _Response.
    /// </summary>
    public static void FindFriends(string _Query, int _QueryID, bool _Reset, ResponseDelegate _Response)
    {
        List<PlayerInfo> players = new List<PlayerInfo>();

        // A blank query returns every friend: in-game first, then lobby, both by nick, then the
        // rest; offline friends are ordered by most recent login first.
        if (string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim())) {
            players = new List<PlayerInfo>(FriendManager.instance.Friends);
            // The states rank InGame, then Lobby, then the rest. For example, an InGame friend
            // against a Lobby friend returns -1, so the InGame friend comes first.
            players.Sort((PlayerInfo p1, PlayerInfo p2) =>
            {
                PlayerInfo.State info1 = p1.GetState();
                PlayerInfo.State info2 = p2.GetState();

                if (info1 == PlayerInfo.State.InGame) {
                    if (info2 == PlayerInfo.State.InGame) {
                        return p1.Nick.CompareTo(p2.Nick);
                    } else {
                        return -1;
                    }
                } else if (info1 == PlayerInfo.State.Lobby) {
                    if (info2 == PlayerInfo.State.InGame ) {
                        return 1;
                    } else if (info2 == PlayerInfo.State.Lobby) {
                        return p1.Nick.CompareTo(p2.Nick);
                    } else {
                        return -1;
                    }
                } else {
                    if (info2 == PlayerInfo.State.Offline) {
                        // The arguments are swapped to sort newest first. If p2 logged in later
                        // than p1, the result is positive and p1 sorts after p2.
                        return p2.LastLogin.CompareTo(p1.LastLogin);
                    } else {
                        return 1;
                    }
                }
            });
        } else {
            _Query = _Query.ToLower();

            // Zero means the query is not an ID, and the loop checks this for each friend. A query
            // that parses to ID zero therefore falls through to e-mail or nick matching.
            ulong id = 0UL;
            // A query that parses as a player ID matches by ID only, taking priority over e-mail
            // and nick matching.
            if (Utility.StringIsPlayerID(_Query)) {
                id = Utility.GenerateIDFromQuery(Utility.ConvertPlayerIdToSerachFormat(_Query));
            }
            _Query = _Query.ToLower();
            // The e-mail test runs on the lowered query. A query that is neither an ID nor a valid
            // e-mail is matched against nicks.
            bool is_email = Utility.IsEmailAddressValid(_Query);

            foreach (PlayerInfo player in FriendManager.instance.Friends)
            {
                if (id != 0UL)
                {
                    if (player.ID == id)
                    {
                        players.Add(player);
                    }
                }
                else if (is_email)
                {
                    // E-mail and nick matches are case-insensitive prefix matches.
                    if (!string.IsNullOrEmpty(player.EMail) && player.EMail.ToLower().StartsWith(_Query))
                    {
                        players.Add(player);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(player.Nick) && player.Nick.ToLower().StartsWith(_Query))
                    {
                        players.Add(player);
                    }
                }
            }
        }

        if (_Response != null) {
            // A query with no matches still answers with an empty list, not null, unlike
            // FindUsers.
            _Response(new System.Collections.ArrayList(players), _QueryID, _Reset);
        }
    }

    /// <summary>
    /// Searches all users on the server; a blank query or a failed request answers with null rather
    /// than an empty list.
    /// </summary>
    public static void FindUsers(string _Query, int _QueryID, bool _Reset, ResponseDelegate _Response)
    {
        // Every path through FindUsers ends here, turning a null player array into a null answer.
        Action<PlayerInfo[]> DoResponse = _Players =>
        {
            if (_Response != null) {
                _Response((_Players != null) ? new System.Collections.ArrayList(_Players) : null, _QueryID, _Reset);
            }
        };

        if (string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim())) {
            DoResponse(null);
        } else {
            // The ID test runs on the query as typed, since FindUsers does not lower it.
            bool is_id = Utility.StringIsPlayerID(_Query);

            // On failure the caller gets the null answer first, and the warning is logged after
            // it.
            Action<string> error = _Error =>
            {
                DoResponse(null);

                Print.LogWarning(_Error);
            };

            if (is_id) {
                string str = Utility.ConvertPlayerIdToSerachFormat(_Query);
                // An ID query is sent as a numeric ID. Any other query is sent as the raw string,
                // untrimmed and in its original case.
                GameClient.instance.Send(new Network.Packets.FindUsers(Utility.GenerateIDFromQuery(str), DoResponse, error));
            } else {
                GameClient.instance.Send(new Network.Packets.FindUsers(_Query, DoResponse, error));
            }
        }
    }
}
