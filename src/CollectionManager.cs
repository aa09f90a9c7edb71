/*
 * Keeps the player's current collection and its type info in sync with the server and tells
 * subscribers when it changes. Every refresh goes through RequestCollection, which lets only one
 * GetCollection request run at a time. Every server reply goes through UpdateCollection, which
 * stores the collection, looks up its info, clears the cached unread count and raises
 * OnUpdateCollection. Refreshes are triggered by a new subscriber, by Update while a build is due
 * or expired, by server push events and by GetUnreadCount when nothing is loaded. Build, claim and
 * create each check the collection's state first and fail at once if it does not fit.
 */
using Network;
using System;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;
using UnityEngine;

public class CollectionManager : MonoBehaviour
{
    /// <summary>
    /// Suite groups per collection type: bronze has one group of all suits, silver splits by colour
    /// and gold has one group per suit.
    /// </summary>
    private static readonly Dictionary<CollectionType, List<CardSuiteGroupType>> GROUPS = new Dictionary<CollectionType, List<CardSuiteGroupType>>
    {
        { CollectionType.BRONZE, new List<CardSuiteGroupType> { CardSuiteGroupType.ALL } },
        { CollectionType.SILVER, new List<CardSuiteGroupType> { CardSuiteGroupType.RED, CardSuiteGroupType.BLACK } },
        { CollectionType.GOLD,   new List<CardSuiteGroupType> { CardSuiteGroupType.DIAMONDS, CardSuiteGroupType.HEARTS, CardSuiteGroupType.CLUBS, CardSuiteGroupType.SPADES } },
    };
    /// <summary>
    /// Suites in each group, read by GetSuitesByGroup.
    /// </summary>
    private static readonly Dictionary<CardSuiteGroupType, List<CardSuite>> CARD_SUITES = new Dictionary<CardSuiteGroupType, List<CardSuite>>
    {
        { CardSuiteGroupType.ALL,    new List<CardSuite> { CardSuite.Clubs, CardSuite.Diamonds, CardSuite.Hearts, CardSuite.Spades } },
        { CardSuiteGroupType.RED,    new List<CardSuite> { CardSuite.Diamonds, CardSuite.Hearts } },
        { CardSuiteGroupType.BLACK,  new List<CardSuite> { CardSuite.Clubs, CardSuite.Spades } },
        { CardSuiteGroupType.SPADES,    new List<CardSuite> { CardSuite.Spades } },
        { CardSuiteGroupType.HEARTS,  new List<CardSuite> { CardSuite.Hearts } },
        { CardSuiteGroupType.DIAMONDS,    new List<CardSuite> { CardSuite.Diamonds } },
        { CardSuiteGroupType.CLUBS,  new List<CardSuite> { CardSuite.Clubs } },
    };

    #region Fields 
    /// <summary>
    /// Type info by ID, filled by Init and read through GetCollectionInfo.
    /// </summary>
    Dictionary<ulong, CollectionInfo> m_Collections;
    /// <summary>
    /// True while a GetCollection request is in flight; further requests are skipped until it
    /// succeeds or fails.
    /// </summary>
    bool m_Requesting;
    /// <summary>
    /// Whether any refresh asked for since the last reply came from a server push;
    /// RequestCollection ORs it in and the next reply passes it to subscribers.
    /// </summary>
    bool m_StateUpdated;
    /// <summary>
    /// Cached unread count; null means GetUnreadCount must recompute it from m_Collection.
    /// </summary>
    int? m_UnreadCount;
    Collection m_Collection;
    /// <summary>
    /// Info for m_Collection's type, refreshed together with it in UpdateCollection.
    /// </summary>
    CollectionInfo m_CollectionInfo;
    #endregion // Fields

    #region Properties
    /// <summary>
    /// Subscribing also requests a fresh collection, so a new listener receives the current state
    /// through the callback; null handlers are ignored.
    /// </summary>
    public event Action<Collection, bool> OnUpdateCollection
    {
        add
        {
            if (value == null)
            {
                return;
            }

            m_OnCollectionUpdate.Event += value;
            RequestCollection(false);
        }
        remove
        {
            if (value == null)
            {
                return;
            }

            m_OnCollectionUpdate.Event -= value;
        }
    }
    private CustomEventList<Collection, bool> m_OnCollectionUpdate = new CustomEventList<Collection, bool>();

    public static CollectionManager Instance { get; private set; }

    public Collection LatestCollection
    {
        get { return m_Collection; }
    }
    #endregion // Properties 

    #region Behaviour
    /// <summary>
    /// Subscribes to the two server push events that trigger refreshes.
    /// </summary>
    void Awake()
    {
        #region Subscribe them
        EventSink.CollectionStateUpdated += EventSink_CollectionStateUpdated;
        EventSink.CollectionUpdated += EventSink_CollectionUpdated;
        #endregion
    }

    static CollectionManager()
    {
        Instance = PluginUtility.CreateSinglton<CollectionManager>();
    }
    #endregion // Behaviours

    /// <summary>
    /// Polls only while a collection is building and someone listens, and asks for a refresh once
    /// it has expired or its progress has passed the type's build time; the in-flight flag in
    /// RequestCollection keeps this to one request at a time.
    /// </summary>
    void Update()
    {
        // if the collection is null or is not being built
        if (m_Collection == null || m_Collection.State != CollectionState.Building ||
            m_CollectionInfo == null)
        {
            return;
        }

        if (m_OnCollectionUpdate.IsEmpty == true)
        {
            return;
        }

        // if the collection is expired
        // or if its build time has elapsed
        if (m_Collection.IsExpired == true || m_CollectionInfo.BuildTime < m_Collection.GetProgress())
        {
            RequestCollection(false);
        }
    }

    #region Interface
    /// <summary>
    /// Clears the current collection state and rebuilds the info table; with duplicate IDs the
    /// first entry in the array is kept.
    /// </summary>
    public void Init(CollectionInfo[] _Collections)
    {
        Uninitialize();

        m_Collections = new Dictionary<ulong, CollectionInfo>();

        // this code make stable values of collection info
        foreach (CollectionInfo collection in _Collections)
        {
            if (m_Collections.ContainsKey(collection.ID) == false)
            {
                m_Collections[collection.ID] = collection;
            }
        }
    }

    public void Uninitialize()
    {
        // init attributes
        m_Requesting = false;
        m_UnreadCount = null;
        m_Collection = null;
        m_CollectionInfo = null;
    }

    /// <summary>
    /// The count is 1 when the collection is Collected or Built and 0 in any other state. With no
    /// collection it starts a request and returns 0; a failed request sets the cache to 0, so later
    /// calls stop requesting.
    /// </summary>
    public int GetUnreadCount()
    {
        if (m_UnreadCount == null)
        {
            if (m_Collection != null)
            {
                // if the collection is ready 
                if (m_Collection.State == CollectionState.Collected || m_Collection.State == CollectionState.Built)
                {
                    m_UnreadCount = 1;
                }
                else
                {
                    m_UnreadCount = 0;
                }
            }
            else
            {
                RequestCollection(false);
            }
        }

        return m_UnreadCount ?? 0;
    }

    public CollectionInfo GetCollectionInfo(ulong _Id)
    {
        CollectionInfo collectionInfo = null;

        if (m_Collections != null)
        {
            m_Collections.TryGetValue(_Id, out collectionInfo);
        }

        return collectionInfo;
    }

    /// <summary>
    /// Returns a new array so callers cannot change the shared lists; an unknown type gives an
    /// empty array.
    /// </summary>
    public CardSuiteGroupType[] GetSuiteGroupsByType(CollectionType _Type)
    {
        if (!GROUPS.ContainsKey(_Type))
        {
            return new CardSuiteGroupType[] { };
        }

        return GROUPS[_Type].ToArray();
    }

    /// <summary>
    /// Same copying and empty-array rules as GetSuiteGroupsByType.
    /// </summary>
    public CardSuite[] GetSuitesByGroup(CardSuiteGroupType _Group)
    {
        if (!CARD_SUITES.ContainsKey(_Group))
        {
            return new CardSuite[] { };
        }

        return CARD_SUITES[_Group].ToArray();
    }

    /// <summary>
    /// Finishes a building collection at once for its skip cost. It reports false when nothing is
    /// building, the build time has already passed or the collection has expired; on success the
    /// server reply replaces the current collection.
    /// </summary>
    public void BuildCollection(Action<bool> _Failed)
    {
        if (m_Collection == null || m_Collection.State != CollectionState.Building)
        {
            if (_Failed != null)
            {
                _Failed(false);
            }
            return;
        }

        var collection = GetCollectionInfo(m_Collection.TypeID);
        // Example: build time 3600 and progress 3700 give -100, so the call fails before any coin
        // check.
        var remainingTime = collection.BuildTime - m_Collection.GetProgress();

        if (remainingTime < 0 || m_Collection.IsExpired == true)
        {
            if (_Failed != null)
            {
                _Failed(false);
            }

            return;
        }

        // The first callback given to IsEnoughCoins is the only path that reports true to _Failed;
        // the request is sent only when IsEnoughCoins returns true.
        if (GameManager.instance.IsEnoughCoins(m_Collection.SkipCost, () =>
        {
            if (_Failed != null)
            {
                _Failed(true);
            }
        }, "NOT_ENOUGH_COINS_TITLE", () =>
        {
            if (_Failed != null)
            {
                _Failed(false);
            }
        }))
        {
            GameClient.instance.Send(new InstantBuildCollection(_Collection =>
            {
                UpdateCollection(_Collection, false);
            },_Reason =>
            {
                if (_Failed != null)
                {
                    _Failed(false);
                }
            }));
        }
    }

    /// <summary>
    /// Only a Built collection can be claimed; _Success runs before the collection from the reply
    /// is stored and announced.
    /// </summary>
    public void ClaimReward(Action _Success, Action _Failed)
    {
        if (m_Collection == null || m_Collection.State != CollectionState.Built)
        {
            if (_Failed != null)
            {
                _Failed();
            }
            return;
        }

        GameClient.instance.Send(new ClaimCollectionReward(_Collection =>
        {
            if (_Success != null)
            {
                _Success();
            }
            UpdateCollection(_Collection, false);
        }, _Reason =>
        {
            if (_Failed != null)
            {
                _Failed();
            }
        }));
    }

    /// <summary>
    /// Only a Collected collection can start a new build; on success, queued collection state
    /// events are dropped before the new collection is stored.
    /// </summary>
    public void CreateCollection(Action _Failed)
    {
        if (m_Collection == null || m_Collection.State != CollectionState.Collected)
        {
            if (_Failed != null)
            {
                _Failed();
            }
            return;
        }

        GameClient.instance.Send(new StartBuildingCollection(_Collection =>
        {
            RemoveCollectionUpdatedEvents();
            UpdateCollection(_Collection);
        }, _Reason =>
        {
            if (_Failed != null)
            {
                _Failed();
            }
        }));
    }

    /// <summary>
    /// Without multiview on a non-HD build, an open playing table gets the collection dialog
    /// instead of the profile page.
    /// </summary>
    public void OpenCollections(Table _Table = null)
    {
        if (!Account.instance.EnableMultiview && !AppConfig.IS_HD)
        {
            var playingTables = TableManager.Instance.GetPlayingTables();
            var playingTable = playingTables.FirstOrDefault();

            if (playingTable.IsNotNULL() == true)
            {
                UIDialogCollection.Instantiate();
                return;
            }
        }

        MenuProfile.Instantiate(UIProfile.PageType.Collection);
    }
    #endregion // Interface

    #region Privates

    /// <summary>
    /// The predicate accepts every event, so all queued CollectionStateUpdated events of the
    /// Collections type are read and removed.
    /// </summary>
    private void RemoveCollectionUpdatedEvents()
    {
        EventManager.Instance.ReadAndRemoveEvents<CollectionStateUpdatedEventArgs>(ServerEventType.Collections, false, _Args => { return true; });
    }

    /// <summary>
    /// Example: a push calls this with true while a request is running; the flag stays set and that
    /// request's reply passes true to subscribers.
    /// </summary>
    void RequestCollection(bool _StateUpdated)
    {
        m_StateUpdated |= _StateUpdated;

        if(m_Requesting == false)
        {
            m_Requesting = true;
            GameClient.instance.Send(new GetCollection(_Collection =>
            {
                m_Requesting = false;
                UpdateCollection(_Collection, m_StateUpdated);
                m_StateUpdated = false;
            }, _Reason =>
            {
                // Both failure callbacks reset the flags and set the unread count to 0, so
                // GetUnreadCount does not retry on every call.
                m_Requesting = false;
                m_StateUpdated = false;
                m_UnreadCount = 0;
            },() =>
            {
                m_Requesting = false;
                m_StateUpdated = false;
                m_UnreadCount = 0;
            }));
        }
    }

    /// <summary>
    /// Needs a non-null collection from the reply; the unread count is recomputed on the next
    /// GetUnreadCount.
    /// </summary>
    void UpdateCollection(Collection _Collection, bool _StateUpdated = false)
    {
        m_Collection = _Collection;
        m_CollectionInfo = GetCollectionInfo(m_Collection.TypeID);
        m_UnreadCount = null;

        m_OnCollectionUpdate.InvokeEvent(_Collection, _StateUpdated);
    }
    #endregion //Privates
    #region Callback
    /// <summary>
    /// Instant state changes are skipped; any other state push refreshes with the state-updated
    /// flag set.
    /// </summary>
    void EventSink_CollectionStateUpdated(CollectionStateUpdatedEventArgs _Args)
    {
        Print.Log("EventSink_CollectionStateUpdated");

        if (_Args.Instant == true)
        {
            return;
        }

        this.RequestCollection(true);
    }

    /// <summary>
    /// Every collection update push refreshes with the state-updated flag set.
    /// </summary>
    void EventSink_CollectionUpdated(CollectionUpdatedEventArgs _Args)
    {
        Print.Log("EventSink_CollectionStateUpdated");
        this.RequestCollection(true);
    }
    #endregion // Callback
}
