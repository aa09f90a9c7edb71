/*
 * Holds cup and pedestal definitions, counts unread cup rewards from weekly tournaments and tracks
 * how many of each cup the player last had. Init stores the definitions and asks the server for
 * the cup amounts, which IsNewCup then compares against and updates. The tournament-finished push
 * raises the unread count and OnCupsUpdate, and Read clears the count and the queued tournament
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;
using UnityEngine;

public class CupManager : MonoBehaviour
{
    #region Fields

    private Dictionary<int, CupInfo> m_Cups = new Dictionary<int, CupInfo>();
    private Dictionary<int, CupPedestal> m_Pedestals = new Dictionary<int, CupPedestal>();
    private int m_UnreadCount;
    /// <summary>
    /// Last known amount per cup ID; null until the GetCups reply arrives.
    /// </summary>
    private Dictionary<int, int> m_CupsCache;

    #endregion // Fields

    #region Callbacks

    public event Action OnCupsUpdate;

    #endregion // Callbacks

    #region Properties

    public static CupManager instance { get; private set; }

    #endregion // Properties

    #region Behaviours
    static CupManager()
    {
        PluginUtility.CreateSinglton<CupManager>();
    }

    void Awake()
    {
        instance = this;

        EventSink.WeeklyTournamentFinished += WeeklyTournamentFinished;
    }
    #endregion // Behaviours

    #region Interface

    public void Init(Dictionary<int, CupInfo> _Cups, Dictionary<int, CupPedestal> _Pedestals)
    {
        this.m_Cups = _Cups;
        this.m_Pedestals = _Pedestals;

        m_CupsCache = null;
        // Until this reply arrives, IsNewCup answers false for every cup.
        GameClient.instance.Send(new GetCups(Account.instance.ID, _CupsCache => { m_CupsCache = _CupsCache; }));
    }

    public int GetUnreadCount()
    {
        return m_UnreadCount;
    }

    public void Read()
    {
        m_UnreadCount = 0;
        EventManager.Instance.ReadAndRemoveEvents<WeeklyTournamentFinishedEventArgs>(ServerEventType.Tournaments, false, _Args => { return true; });
    }

    /// <summary>
    /// Compares with the last amount and then stores the new one, so a repeated call reports false.
    /// Example: the cache holds 2 for cup 5; IsNewCup(5, 3) returns true, and the same call again
    /// returns false.
    /// </summary>
    public bool IsNewCup(int _CupID, int _CupAmount)
    {
        if (m_CupsCache == null)
        {
            return false;
        }

        bool result = false;
        if (m_CupsCache.ContainsKey(_CupID))
        {
            result = m_CupsCache[_CupID] != _CupAmount;
        }
        else
        {
            result = true;
        }

        m_CupsCache[_CupID] = _CupAmount;
        return result;
    }

    public CupInfo GetCupInfo(int _CupID)
    {
        CupInfo result = null;
        this.m_Cups.TryGetValue(_CupID, out result);

        return result;
    }

    public CupPedestal GetPedestal(int _PedestalID)
    {
        CupPedestal result = null;
        this.m_Pedestals.TryGetValue(_PedestalID, out result);
        return result;
    }

    /// <summary>
    /// In single-table mode with an open table, the table is left first and the Cups page opens
    /// only if quitting succeeds.
    /// </summary>
    public void OpenCups(Table _Table)
    {
        if (!Account.instance.EnableMultiview && !AppConfig.IS_HD)
        {
            var playingTables = TableManager.Instance.GetPlayingTables();
            var playingTable = playingTables.FirstOrDefault();

            if (playingTable.IsNotNULL() == true)
            {
                playingTable.QuitToMenu(true, true,null,null, _bSuccess =>
                {
                    if (_bSuccess)
                    {
                        MenuProfile.Instantiate(UIProfile.PageType.Cups);
                    }
                });

                return;
            }
        }
        
        MenuProfile.Instantiate(UIProfile.PageType.Cups);
    }

    #endregion // Interface

    #region Event Handling

    /// <summary>
    /// Only cup rewards raise the unread count, but listeners are told about every finished
    /// tournament.
    /// </summary>
    private void WeeklyTournamentFinished(WeeklyTournamentFinishedEventArgs _Args)
    {
        if (_Args.Rank.MainReward == WeeklyTournamentRank.RewardType.Cup)
        {
            m_UnreadCount++;
        }

        if (OnCupsUpdate != null)
        {
            OnCupsUpdate();
        }
    }

    #endregion // Event Handling
}
