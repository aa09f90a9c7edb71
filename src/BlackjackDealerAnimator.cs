/*
 * Drives the table's card and chip animations for three player places (indexes 0 to 2) and the
 * dealer (index 3) by turning game calls into actions added to GameActionsPool components. One
 * dealer pool, reached through both DealerCardsActionPool and DealerChipsActionPool, takes the
 * dealing, opening, collecting and payout steps. Each Hand also owns a pool of its own for bet and
 * insurance chip moves. Places and hands are created on demand by GetPlace and GetHand and kept in
 * m_Places; each Hand holds its cards, chip stacks and status widget, and places cards on slot
 * transforms from m_CardPlaces. Init must run before any other call because it creates m_Places,
 * the stores, the dealer pool and the slot lookup, while HardReset discards hands and empties
 * m_Places again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlackjackDealerAnimator : MonoBehaviour
{
    /// <summary>
    /// Place index of the dealer in m_Places and in HandDescriptor.PlaceIndex; in slot names it
    /// becomes place number 4, while players use indexes 0 to 2.
    /// </summary>
    public const int DEALER_CARD_INDEX = 3;
    public const float DELAY_AFTER_DESICION = 1f;

    /// <summary>
    /// Slot name pattern: place number (index plus one), hand slot 1 to 3, then a two digit card
    /// slot, for example Card12_03. HandMaskRoot fills only the first two parts and leaves {0} for
    /// GetCardPlace to fill.
    /// </summary>
    private const string CARD_PLACE_MASK = "Card{0}{1}_{2}";
    private const float START_ANIMATION_DEFAULT_DELAY = 1f;
    /// <summary>
    /// Half a second. PayoutLose uses it as the stop delay and doubles it for the start delay, and
    /// Reset waits this long before collecting cards.
    /// </summary>
    private const float STOP_ANIMATION_DEFAULT_DELAY = .5f;
    /// <summary>
    /// Card slots per player hand. Card indexes wrap modulo this value, and cards at or past it are
    /// raised. ChipStackLimit also returns it, so 12 chips is the most a hand may hold in
    /// ChipNumIsValid.
    /// </summary>
    private const int PLAYER_CARD_PLACE_LIMIT = 12;
    private const int DEALER_CARD_PLACE_LIMIT = 12;

    /// <summary>
    /// Height added to cards whose index has wrapped, so they lie above the earlier card in the
    /// same slot; dealer cards get the smaller offset below.
    /// </summary>
    private const float Y_CARD_OFFSET = 0.02f;
    private const float Y_CARD_OFFSET_DEALER = 0.008f;

    public enum HandMode { SplitRight, SplitLeft, Default, Dealer }

    /// <summary>
    /// Identifies a hand by its place index, its hand id and the ids of all hands at that place.
    /// Hands holds more than one id only after a split, and its order decides which split slot a
    /// hand uses.
    /// </summary>
    public class HandDescriptor
    {
        /// <summary>
        /// A null or empty hand list is replaced with a one element list holding the hand id, so
        /// Hands is never empty after construction and the hand counts as unsplit.
        /// </summary>
        public HandDescriptor(int _PlaceIndex, int _HandId, int[] _Hands)
        {
            PlaceIndex = _PlaceIndex;
            HandId = _HandId;
            if(_Hands != null && _Hands.Length > 0)
                Hands = _Hands;
            else
                Hands = new int[] { _HandId };
        }

        public int PlaceIndex { get; set; }
        public int HandId { get; set; }
        public int[] Hands { get; set; }

        public HandDescriptor Clone()
        {
            // Copies the Hands array, so the clone can be changed without touching this
            // descriptor.
            return new HandDescriptor(PlaceIndex, HandId, (Hands.Clone() as int[]));
        }

        /// <summary>
        /// Two descriptors match when place, hand id and the number of hands agree. The ids inside
        /// the arrays are not compared, so {1,2} and {1,5} count as the same. A null argument gives
        /// false.
        /// </summary>
        public bool Same(HandDescriptor _B)
        {
            if(_B == null)
                return false;
            return (PlaceIndex == _B.PlaceIndex) && (HandId == _B.HandId) && (Hands.Length == _B.Hands.Length);
        }

        /// <summary>
        /// Same comparison as Same, but against the hand held by a
        /// BlackjackDealer.CardHandModifierDescriptor; null or any other modifier type gives false.
        /// </summary>
        public bool SameHand(IKAnimatorSetup.IModifierDescriptor _B)
        {
            if(_B == null)
                return false;
            var b = _B as BlackjackDealer.CardHandModifierDescriptor;
            if(b == null)
                return false;
            return (PlaceIndex == b.Hand.PlaceIndex) && (HandId == b.Hand.HandId) && (Hands.Length == b.Hand.Hands.Length);
        }

        /// <summary>
        /// True only after a split, when more than one hand id shares the place.
        /// </summary>
        public bool IsSplitedHand()
        {
            return (Hands != null && Hands.Length > 1);
        }

        /// <summary>
        /// Position of _Id in Hands. Unsplit hands and ids that are not present both give 0, so a
        /// result of 0 does not prove that the id was found.
        /// </summary>
        public int IndexOfHandId(int _Id)
        {
            if(Hands == null || Hands.Length <= 1)
                return 0;
            for(var i = 0; i < Hands.Length; ++i)
            {
                if(_Id == Hands[i])
                    return i;
            }
            return 0;
        }

        public override string ToString()
        {
            return string.Format("P:{0}, H:{1}, L:{2}", PlaceIndex, HandId, Hands.Length);
        }

        /// <summary>
        /// Builds the slot name prefix for this hand's cards. Unsplit hands use hand slot 1; after
        /// a split the first listed hand uses slot 2 and any other hand uses slot 3. For place
        /// index 0 with Hands {5,6} and HandId 6 this gives Card13_{0}.
        /// </summary>
        public string HandMaskRoot()
        {
            var __HandIndex = 1;
            if(Hands != null && Hands.Length > 1)
                __HandIndex = Hands[0] == HandId ? 2 : 3;
            return string.Format(CARD_PLACE_MASK, PlaceIndex + 1, __HandIndex, "{0}");
        }
    }

    /// <summary>
    /// Groups the hands of one table place by hand id. Entries are added by GetHand and dropped
    /// only when HardReset clears m_Places.
    /// </summary>
    public class Place
    {
        public int PlaceIndex { get; set; }
        public Dictionary<int, Hand> Hands = new Dictionary<int, Hand>();
    }

    public delegate List<Chip> GetChipsDelegate();

    /// <summary>
    /// Runtime state of one hand: the cards dealt to it with their slot indexes, the chip stacks of
    /// its bet and insurance, its score status widget, and its own action pool for chip animations.
    /// </summary>
    public class Hand
    {
        public const float VERTICAL_CARD_OFFSET = 0.002f;
        /// <summary>
        /// Card size in local units, used to step from a card's centre to one of its corners when
        /// placing score and status widgets.
        /// </summary>
        private const float CARD_WIDTH = 0.55f;
        private const float CARD_HEIGHT = 0.73f;

        public int Id;
        public int Place;

        private Blackjack m_Bj;
        /// <summary>
        /// Maps each card to its slot index in the hand. Lookups by index scan the values, and the
        /// dictionary rejects the same card twice.
        /// </summary>
        private Dictionary<Card, int> m_Cards = new Dictionary<Card, int>();

        /// <summary>
        /// Starts with one empty bet stack and one empty insurance stack, so Chips[0] and
        /// Insurance[0] can be read at once. It also adds a new GameActionsPool component to the
        /// dealer animator's object for this hand; Uninitialize destroys that component.
        /// </summary>
        public Hand(Transform _CardRoot, Transform _UpperPoint, Transform _BottomPoint, GUIHandStatus _HandStatus, Transform _ScoresPlace, HandDescriptor _Desc, Blackjack _Bj)
        {
            HandDesc = _Desc;
            CardRoot = _CardRoot;
            UpperPoint = _UpperPoint;
            BottomPoint = _BottomPoint;
            HandStatus = _HandStatus;
            m_Bj = _Bj;
            Chips = new List<List<Chip>>();
            Chips.Add(new List<Chip>());
            ActionPool = m_Bj.DealerAnimator.gameObject.AddComponent<GameActions.GameActionsPool>();
            TargetChips = new List<ChipType>();
            Insurance = new List<List<Chip>>();
            Insurance.Add(new List<Chip>());
        }

        public HandDescriptor HandDesc { get; private set; }
        public Transform CardRoot { get; private set; }
        public Transform UpperPoint { get; private set; }
        public Transform BottomPoint { get; private set; }
        public GUIHandStatus HandStatus { get; private set; }
        public List<ChipType> TargetChips { get; set; }
        /// <summary>
        /// Insurance amount recorded when insurance is placed; PayoutInsurance compares the payout
        /// with it and sets it back to 0.
        /// </summary>
        public double TargetInsurance { get; set; }
        /// <summary>
        /// Bet stacks. Index 0 is the main bet, index 1 the double down stack, and PayoutWin
        /// appends a temporary win stack while it runs.
        /// </summary>
        public List<List<Chip>> Chips { get; set; }
        public GameActions.GameActionsPool ActionPool { get; set; }
        /// <summary>
        /// Insurance stacks, kept like Chips, with stack 0 holding the insurance bet.
        /// </summary>
        public List<List<Chip>> Insurance { get; set; }

        /// <summary>
        /// True while any card of the hand still has queued actions.
        /// </summary>
        public bool CardsIsAnimating()
        {
            return m_Cards.Any(card => !card.Key.ActionsPool.IsEmpty);
        }

        public List<Card> GetCards()
        {
            return m_Cards.Keys.ToList();
        }

        public int CardsCount()
        {
            return m_Cards.Count;
        }

        public int GetCardIndex(Card _Card)
        {
            if(!m_Cards.ContainsKey(_Card))
                return -1;
            return m_Cards[_Card];
        }

        /// <summary>
        /// Linear search over the slot indexes; returns null when no card holds that slot.
        /// </summary>
        public Card GetCard(int _CardIndex)
        {
            foreach(var cardKP in m_Cards)
            {
                if(cardKP.Value == _CardIndex)
                    return cardKP.Key;
            }
            return null;
        }

        /// <summary>
        /// Registers the card under its slot and listens for OnPlaced, so the card is set onto its
        /// slot transform once placed. Adding a card that is already in the hand throws from
        /// Dictionary.Add.
        /// </summary>
        public void AddCard(Card _Card, int _CardIndex)
        {
            m_Cards.Add(_Card, _CardIndex);
            _Card.OnPlaced += OnCardPlaced;
        }

        /// <summary>
        /// Every card is unsubscribed before the clear, so later OnPlaced events from reused cards
        /// no longer move them. With _UtilizeCards the cards are also handed back through Utilize.
        /// The status widget goes back to NONE.
        /// </summary>
        public void Reset(bool _UtilizeCards = false)
        {
            foreach(var cardKP in m_Cards)
            {
                cardKP.Key.OnPlaced -= OnCardPlaced;
                if(_UtilizeCards)
                    cardKP.Key.Utilize();
            }
            m_Cards.Clear();
            HandStatus.SetState(BlackjackHandState.NONE, this, false, false, -1f, -1, false);
        }

        /// <summary>
        /// Destroys this hand's action pool component; HardReset calls it before discarding the
        /// hand.
        /// </summary>
        public void Uninitialize()
        {
            if(ActionPool != null)
                GameObject.DestroyImmediate(ActionPool);
        }

        public Vector3 GetHandStatusPos(bool _Right = true)
        {
            return HumanHandStatusPlace(_Right);
        }

        public List<Chip> GeneralList()
        {
            var __Chips = new List<Chip>();
            foreach(var collection in Chips)
            {
                __Chips.AddRange(collection);
            }
            return __Chips;
        }

        /// <summary>
        /// Finds the group of cards at the far end of the hand and returns a world point at one
        /// corner of it. Starting from card 0's x, visible cards within 0.03 of the reference x
        /// join the current group. A card further out (smaller x when _Right is set, larger x
        /// otherwise) starts a new group and becomes the reference. Returns Vector3.zero when there
        /// are no cards or no visible card matches.
        /// </summary>
        public Vector3 CardsScoresPlace(bool _Right)
        {
            if(m_Cards.Count < 1)
                return Vector3.zero;
            float __PrevX = GetCard(0).transform.localPosition.x;
            float __TriggerOffset = 0.03f;
            var __FoundCards = new List<Card>();
            foreach(var kp in m_Cards)
            {
                if(!kp.Key.ViewInHand)
                    continue;
                var __Offset = kp.Key.transform.localPosition.x - __PrevX;
                // Example with _Right set and reference x of 0: a card at -0.02 joins, a card at
                // -0.5 starts a new group at -0.5, and a card at 0.4 is skipped.
                if(Mathf.Abs(__Offset) <= __TriggerOffset)
                    __FoundCards.Add(kp.Key);
                else if((__Offset < 0 && _Right) || (__Offset > 0 && !_Right))
                {
                    __FoundCards.Clear();
                    __FoundCards.Add(kp.Key);
                    __PrevX = kp.Key.transform.localPosition.x;
                }
            }
            if(__FoundCards.Count == 0)
                return Vector3.zero;
            // Of the grouped cards, the one with the largest local z is used.
            var __ResultCard = __FoundCards[0];
            foreach(var card in __FoundCards)
            {
                if(card.transform.localPosition.z > __ResultCard.transform.localPosition.z)
                    __ResultCard = card;
            }
            Vector3 __LocalPlace;
            if(_Right)
            {
                // Corner at negative x and positive z in the card's frame. When the card's up axis
                // points downward (its dot product with world up is below 0), the z sign flips.
                var __CardRightOffset = new Vector3(-CARD_WIDTH * 0.5f, 0, CARD_HEIGHT * 0.5f);
                var __CardUp = Vector3.up;
                var __Up = __ResultCard.transform.rotation * __CardUp;
                if(Vector3.Dot(__CardUp, __Up) < 0)
                    __CardRightOffset = new Vector3(-CARD_WIDTH * 0.5f, 0, -CARD_HEIGHT * 0.5f);

                __LocalPlace = __ResultCard.transform.rotation * __CardRightOffset;
            }
            else
                __LocalPlace = __ResultCard.transform.rotation * new Vector3(CARD_WIDTH * 0.5f, 0, CARD_HEIGHT * 0.5f);
            return __ResultCard.transform.position + __LocalPlace;
        }

        /// <summary>
        /// Runs when a card reports that it has been placed; cards of other hands are ignored. The
        /// card is made static and active, moved to its slot transform plus any raise for a wrapped
        /// index, and turned 90 degrees about x from the slot rotation. A card with no Info is
        /// turned over by a further 180 degrees.
        /// </summary>
        private void OnCardPlaced(Card _Card)
        {
            if(!m_Cards.ContainsKey(_Card))
                return;
            _Card.Static = true;
            _Card.gameObject.SetActive(true);
            var __CardIndex = m_Cards[_Card];
            var __Tray = m_Bj.DealerAnimator.GetCardPlace(HandDesc, __CardIndex);
            _Card.transform.position = __Tray.position + (Vector3.up * FixCardYOffset(__CardIndex));
            _Card.transform.rotation = __Tray.rotation;
            _Card.transform.rotation *= Quaternion.AngleAxis(90, Vector3.right);
            if(_Card.Info == null)
                _Card.transform.rotation *= Quaternion.AngleAxis(180, Vector3.right);
        }

        /// <summary>
        /// Only cards at or past the place limit of 12 are raised. Index 11 gets 0, and index 12
        /// gets 0.02 on a player hand or 0.008 on the dealer hand. GetCardPlace wraps the slot, so
        /// index 12 shares slot 01 with index 0 but lies above it.
        /// </summary>
        private float FixCardYOffset(int _CardIndex)
        {
            var __YOffsetValue = HandDesc.PlaceIndex == BlackjackDealerAnimator.DEALER_CARD_INDEX ?
                    (_CardIndex < BlackjackDealerAnimator.DEALER_CARD_PLACE_LIMIT ? 0 : Y_CARD_OFFSET_DEALER) :
                    (_CardIndex < BlackjackDealerAnimator.PLAYER_CARD_PLACE_LIMIT ? 0 : Y_CARD_OFFSET);
            return __YOffsetValue;
        }

        /// <summary>
        /// Works like CardsScoresPlace with a wider tolerance of 0.09, but skips cards whose z
        /// differs from card 0 by more than 0.09 and uses the first card of the last group. The
        /// point returned is that card's negative z corner on the chosen side, moved 0.055 inward
        /// along both axes.
        /// </summary>
        private Vector3 HumanHandStatusPlace(bool _Right)
        {
            var __Card = GetCard(0);
            if(__Card == null)
                return Vector3.zero;
            float __PrevZ = __Card.transform.localPosition.z;
            float __PrevX = __Card.transform.localPosition.x;
            float __TriggerOffset = 0.09f;
            var __FoundCards = new List<Card>();
            foreach(var kp in m_Cards.Keys)
            {
                if(!kp.ViewInHand)
                    continue;
                if(Mathf.Abs(kp.transform.localPosition.z - __PrevZ) > __TriggerOffset)
                    continue;
                var __Offset = kp.transform.localPosition.x - __PrevX;
                if(Mathf.Abs(__Offset) <= __TriggerOffset)
                    __FoundCards.Add(kp);
                else if((__Offset < 0 && _Right) || (__Offset > 0 && !_Right))
                {
                    __FoundCards.Clear();
                    __FoundCards.Add(kp);
                    __PrevX = kp.transform.localPosition.x;
                }
            }
            if(__FoundCards.Count == 0)
                return Vector3.zero;
            var __ResultCard = __FoundCards[0];

            Vector3 __LocalPlace;
            var __Offset2 = 0.055f;
            if(_Right)
                __LocalPlace = __ResultCard.transform.rotation * new Vector3(-CARD_WIDTH * 0.5f + __Offset2, 0, -CARD_HEIGHT * 0.5f + __Offset2);
            else
                __LocalPlace = __ResultCard.transform.rotation * new Vector3(CARD_WIDTH * 0.5f - __Offset2, 0, -CARD_HEIGHT * 0.5f + __Offset2);

            return __ResultCard.transform.position + __LocalPlace;
        }
    }

    /// <summary>
    /// Both DealerCardsActionPool and DealerChipsActionPool return this one pool, so dealer card
    /// actions and dealer chip actions go into the same pool.
    /// </summary>
    private GameActions.GameActionsPool m_DealerPool;

    /// <summary>
    /// Places by index (players 0 to 2, dealer 3), created on demand by GetPlace; null until Init
    /// runs.
    /// </summary>
    private Dictionary<int, Place> m_Places;

    private Blackjack m_BJ;
    private CardStore m_CardStore;
    private ChipStoreBlackjack m_ChipStore;

    [SerializeField]
    private Transform m_CardStatusPrefabRight;
    [SerializeField]
    private Transform m_CardStatusPrefabLeft;

    /// <summary>
    /// Slot transforms keyed by full name, such as Card41_05, filled by Init; dealer slots may also
    /// have an entry with Closed appended to the name.
    /// </summary>
    private Dictionary<string, Transform> m_CardPlaces = new Dictionary<string, Transform>();
    private List<PlayerHands> m_PlayerHands = new List<PlayerHands>();

    /// <summary>
    /// Touch start position and flag, used to tell a tap from a drag when the player touches their
    /// chip stacks.
    /// </summary>
    private Vector2 m_TouchDown;
    private bool m_InTouch;

    public float LastBetAnimationStartTime { get; set; }

    public int ChipStackLimit
    {
        get { return PLAYER_CARD_PLACE_LIMIT; }
    }

    private GameActions.GameActionsPool DealerCardsActionPool
    {
        get { return m_DealerPool; }
    }

    private GameActions.GameActionsPool DealerChipsActionPool
    {
        get { return m_DealerPool; }
    }

    private BlackjackDealer Dealer
    {
        get { return m_BJ.Dealer; }
    }

    /// <summary>
    /// Half the stack limit: 12 / 2 = 6 chips. Insurance uses it as the chip count when the
    /// insurance equals the bet.
    /// </summary>
    public int MaxChipsNumForBet
    {
        get
        {
            return Mathf.FloorToInt(ChipStackLimit / 2);
        }
    }

    public Card PrefetchCard(CardValue _Value, CardSuite _Suite)
    {
        return FetchCard(new CardInfo(_Suite, _Value));
    }

    public Vector3 TopOrigin()
    {
        return new Vector3(0, 0, -2.86f);
    }

    /// <summary>
    /// Wraps the card index to the place's slot range, adds one and pads it to two digits, then
    /// fills the hand's name prefix. Index 0 gives 01, index 9 gives 10, and index 13 wraps to 1
    /// and gives 02. Logs an error and returns null when no transform is registered under that
    /// name.
    /// </summary>
    public Transform GetCardPlace(HandDescriptor _Desc, int _CardIndex)
    {
        _CardIndex = FixCardIndex(_Desc, _CardIndex);
        var __Mask = string.Format(_Desc.HandMaskRoot(), _CardIndex < 9 ? "0" + (_CardIndex + 1) : (_CardIndex + 1).ToString());
        if(!m_CardPlaces.ContainsKey(__Mask) || m_CardPlaces[__Mask] == null)
        {
            Print.LogError("GetCardPlace is null: " + __Mask);
            return null;
        }
        return m_CardPlaces[__Mask];
    }

    /// <summary>
    /// Does nothing for a place that was never created. Each hand's status is made visible (the
    /// flag is passed as the instant argument) and set to NONE; with _DestroyHandStatus the widget
    /// is also removed.
    /// </summary>
    public void ResetHandStatus(int _Place, bool _DestroyHandStatus)
    {
        if(!m_Places.ContainsKey(_Place))
            return;
        foreach(var hand in m_Places[_Place].Hands.Values)
        {
            hand.HandStatus.SetVisibility(true, _DestroyHandStatus);
            hand.HandStatus.SetState(BlackjackHandState.NONE, null, false, false);
            if(_DestroyHandStatus)
                hand.HandStatus.Remove();
        }
    }

    /// <summary>
    /// Makes the top chip of a bet stack show the whole bet. If the chips add up to a different
    /// amount, that chip gets a FakeCost equal to its own cost plus the difference. Chips worth 95,
    /// a bet of 100 and a top chip costing 25 give a FakeCost of 30. _Bet is cut to a whole number
    /// for the comparison, and chips still in the store are left alone. The label is rotated by
    /// ChipStore's angle for the player, then 180 degrees about y.
    /// </summary>
    public static void FixLastBetChip(PlayerBlackjack _Player, IChipInfoData _ChipInfo, double _Bet, List<Chip> _Chips)
    {
        if(_Chips == null || _Chips.Count == 0)
            return;
        var __Chip = _Chips[_Chips.Count - 1];
        if(__Chip != null && !__Chip.InStore)
        {
            __Chip.LabelDisabled = false;
            __Chip.SetText(_Bet);
            var __ChipsBalance = ChipMath.GetChipsAmount(_ChipInfo, _Chips);
            if((long)_Bet - __ChipsBalance != 0)
                __Chip.FakeCost = _ChipInfo.GetChipCostByType(__Chip.Type) + ((long)_Bet - __ChipsBalance);
            __Chip.SetDefaultLabelPos();
            __Chip.Label.transform.localRotation = Quaternion.AngleAxis(ChipStore.ChipLabelToPlayerAngle(_Player), Vector3.forward)
                * Quaternion.AngleAxis(180, Vector3.up);
        }
    }

    /// <summary>
    /// Returns null when no prefab is assigned; otherwise the new status is put on this object's
    /// layer.
    /// </summary>
    public GUICardStatus CreateCardStatusRight()
    {
        var __Status = m_CardStatusPrefabRight == null ? null : Instantiate(m_CardStatusPrefabRight).GetComponent<GUICardStatus>();
        if(__Status != null)
            __Status.gameObject.SetLayer(gameObject.layer, true);
        return __Status;
    }

    public GUICardStatus CreateCardStatusLeft()
    {
        var __Status = m_CardStatusPrefabLeft == null ? null : Instantiate(m_CardStatusPrefabLeft).GetComponent<GUICardStatus>();
        if(__Status != null)
            __Status.gameObject.SetLayer(gameObject.layer, true);
        return __Status;
    }

    public float ChipWidth()
    {
        return m_ChipStore.ChipHeight();
    }

    public void ResetAnimations(PlayerBlackjack _Player, int _Hand)
    {
        var __Hand = GetHand(_Player, _Hand);
        if(__Hand != null)
            ResetAnimations(__Hand);
    }

    /// <summary>
    /// True when no player hand has queued actions. Dealer hands are skipped, so only player chip
    /// animations count.
    /// </summary>
    public bool ChipAnimationsAreDone()
    {
        return m_Places.Values.All(p => !p.Hands.Values.Any(h => h.Place != DEALER_CARD_INDEX && !h.ActionPool.IsEmpty));
    }

    public bool HandHasAnimations(PlayerBlackjack _Player, int _Hand)
    {
        var __Hand = GetHand(_Player, _Hand);
        return (__Hand != null && !__Hand.ActionPool.IsEmpty);
    }

    /// <summary>
    /// Calls Reset on the action pool of every hand at every place.
    /// </summary>
    public void ResetChipAnimations()
    {
        var __Places = new List<Place>(m_Places.Values);
        foreach(var place in __Places)
            ResetAnimations(place);
    }

    /// <summary>
    /// Valid when the hand's stacks add up to the bet, compared as floats with Mathf.Approximately,
    /// and hold no more than 12 chips in total. The hand is created if it does not exist yet.
    /// </summary>
    public bool ChipNumIsValid(PlayerBlackjack _Player, double _Bet, int _Hand)
    {
        var __Chips = GetHand(_Player, _Hand).GeneralList();
        var __Amount = ChipMath.GetChipsAmount(m_BJ, __Chips);
        return Mathf.Approximately(0f, (float)(__Amount - _Bet)) && __Chips.Count <= ChipStackLimit;
    }

    /// <summary>
    /// Must run once before any other call. The chip store is set up before InitDealerTrays and
    /// before the player trays because both receive it. The touch handlers are attached here, and
    /// the avatar hands for P1 to P3 are collected in place order into m_PlayerHands.
    /// </summary>
    public void Init(Blackjack _BJ)
    {
        m_BJ = _BJ;
        m_Places = new Dictionary<int, Place>();
        m_CardStore = gameObject.GetComponent<CardStore>();
        m_CardStore.Init();

        m_ChipStore = transform.GetComponentInChildren<ChipStoreBlackjack>();
        m_ChipStore.Init(m_BJ);
        m_ChipStore.LookCamera = m_BJ.GUICamera;

        InitDealerTrays();

        // Each of the three player trays gets the chip store, the game, the shared tray master and
        // its place index.
        for(int i = 0; i < 3; ++i)
            m_BJ.TableSetup.PlayerPlaces[i].TrayPlace.Init(m_ChipStore, m_BJ, m_BJ.TableSetup.TrayMaster, i);
        m_BJ.Screen.OnTouchDown += OnScreenTouchDown;
        m_BJ.Screen.OnTouchUp += OnScreenTouchUp;

        var playerHandsParent = transform.Find("PlayerHands");
        for(int i = 0; i < 3; ++i)
        {
            var playerHandsGameObject = playerHandsParent.Find(string.Format("P{0}", i + 1));
            if(playerHandsGameObject == null)
            {
                Print.LogError(string.Format("player avatar does not found , pl = {0}", i));
                continue;
            }
            var playerHands = playerHandsGameObject.GetComponent<PlayerHands>();
            if(playerHands == null)
            {
                Print.LogError(string.Format("player avatar does not found , pl = {0}", i));
                continue;
            }
            playerHands.Init(m_BJ.SoundStore as GameSoundStore);
            m_PlayerHands.Add(playerHands);
        }

        // The dealer pool is created here; every dealer action method adds to it.
        m_DealerPool = gameObject.AddComponent<GameActions.GameActionsPool>();

        // Registers slot transforms for place numbers 1 to 4 and hand slots 1 to 3. The dealer
        // (place 4) uses only hand slot 1. Each slot gets 12 card positions with two digit
        // numbers, such as Card23_07. Missing names are logged and skipped.
        var __CardPlaces = transform.Find("CardPlaces");
        for(int __Hand = 1; __Hand <= 4; ++__Hand)
        {
            for(int __HandId = 1; __HandId <= 3; ++__HandId)
            {
                if(__Hand == 4 && __HandId > 1)
                    continue;
                for(int __HandPlace = 1; __HandPlace <= DEALER_CARD_PLACE_LIMIT; ++__HandPlace)
                {
                    var __HPS = __HandPlace < 10 ? "0" + __HandPlace : __HandPlace.ToString();
                    var __PlaceName = string.Format(CARD_PLACE_MASK, __Hand, __HandId, __HPS);
                    var __Tr = __CardPlaces.Find(__PlaceName);
                    if(__Tr == null)
                    {
                        Print.LogError("Couldn't find card place: " + __PlaceName);
                        continue;
                    }
                    m_CardPlaces[__PlaceName] = __Tr;
                    if(__Hand == 4)
                    {
                        // Dealer slots may also have a Closed variant, which is stored only when
                        // the transform exists.
                        var __PlaceCloseName = __PlaceName + "Closed";
                        __Tr = __CardPlaces.Find(__PlaceCloseName);
                        if(__Tr != null)
                            m_CardPlaces[__PlaceCloseName] = __Tr;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Position of the top chip on the last stack of the player's current hand. A vector with NaN
    /// in x and y means there is no chip to point at.
    /// </summary>
    public Vector3 GetChipTopPos(PlayerBlackjack _Player)
    {
        var chips = GetHand(_Player).Chips;
        if(chips != null
            && chips.Count > 0
            && chips.Last() != null
            && chips.Last().Count > 0
            && chips.Last().Last() != null)
            return chips.Last().Last().transform.position;

        return new Vector3(float.NaN, float.NaN);
    }

    /// <summary>
    /// Top chip of the first insurance stack, or null when that stack is empty.
    /// </summary>
    public Chip GetTopChipInsurance(PlayerBlackjack _Player, int _Hand)
    {
        Chip __Chip = null;
        var __Insurance = GetHand(_Player, _Hand).Insurance[0];
        if(__Insurance.Count > 0)
            __Chip = __Insurance[__Insurance.Count - 1];
        return __Chip;
    }

    /// <summary>
    /// Top chip of the main bet stack, or null when it is empty.
    /// </summary>
    public Chip GetTopChip(PlayerBlackjack _Player, int _Hand)
    {
        Chip __Chip = null;
        var __Chips = GetHand(_Player, _Hand).Chips[0];
        if(__Chips.Count > 0)
            __Chip = __Chips[__Chips.Count - 1];
        return __Chip;
    }

    /// <summary>
    /// The dealer's hole card is the card in slot 1 of dealer hand 0, and GetOpenedDealerCard reads
    /// slot 0. Each is null until it has been dealt.
    /// </summary>
    public Card GetClosedDealerCard()
    {
        var __Hand = GetHand(3, 0, null);
        return __Hand.GetCard(1);
    }

    /// <summary>
    /// Added to the dealer pool, so the card receives its info only when the pool reaches this
    /// step.
    /// </summary>
    public void SetClosedDealerCard(CardInfo _CardInfo)
    {
        var __Action = new GameActions.CallbackAction(delegate()
        {
            var card = m_BJ.DealerAnimator.GetClosedDealerCard();
            if(card != null)
                card.Info = _CardInfo;
        });
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Accepts only place indexes 0 to 2. The place's chips and tray are cleared before the tray is
    /// refreshed for the new player.
    /// </summary>
    public void RegisterPlayer(PlayerBlackjack _Player)
    {
        if(_Player == null)
            return;
        if(_Player.PlaceIndex < 0 || _Player.PlaceIndex > 2)
        {
            Print.LogError("Invlaid player place index: " + _Player.PlaceIndex);
            return;
        }

        ClearPlace(GetPlace(_Player), _Player);

        m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace.Refresh(_Player, true);
    }

    /// <summary>
    /// Resets the card state softly, keeping status widgets and cards, then clears the chips and
    /// the tray.
    /// </summary>
    public void UnregisterPlayer(PlayerBlackjack _Player)
    {
        if(_Player == null)
            return;
        ResetCardPlace(_Player.PlaceIndex, false);
        var __Place = GetPlace(_Player);
        ClearPlace(__Place, _Player);
    }

    public void ResetPlace(PlayerBase _Player)
    {
        var __Place = GetPlace(_Player);
        ResetChipPlace(__Place);
    }

    /// <summary>
    /// The order matters. Queued card actions are stopped first, then cards are utilized and status
    /// widgets removed, and then the card store is reset. Insurance and bet chips are utilized
    /// after that. Only then are the hand action pools destroyed and m_Places emptied, so later
    /// calls rebuild places and hands from scratch. The dealer is reset last.
    /// </summary>
    public void HardReset()
    {
        ResetCardAnimations();
        foreach(var place in m_Places.Keys)
        {
            ResetCardPlace(place, true);
        }
        m_CardStore.HardReset();

        ResetInsurancesForAll();

        var __Places = new List<Place>(m_Places.Values);
        foreach(var place in __Places)
        {
            ResetChipPlace(place);
        }

        ClearBank(true);

        foreach(var place in m_Places.Values)
        {
            foreach(var hand in place.Hands.Values)
            {
                hand.Uninitialize();
            }
        }

        m_Places.Clear();

        m_BJ.Dealer.Reset();
    }

    public void ResetInsurancesForAll()
    {
        var __Places = new List<Place>(m_Places.Values);
        foreach(var place in __Places)
            ResetInsurance(place);
    }

    /// <summary>
    /// Resets the dealer pool (reached through both properties) and the action pool of every card
    /// in every hand; hand chip pools are not touched.
    /// </summary>
    private void ResetCardAnimations()
    {
        DealerCardsActionPool.Reset();
        DealerChipsActionPool.Reset();

        var __Places = new List<Place>(m_Places.Values);
        foreach(var place in __Places)
        {
            var __Hands = new List<Hand>(place.Hands.Values);
            foreach(var hand in __Hands)
            {
                var __Cards = hand.GetCards();
                foreach(var card in __Cards)
                    card.ActionsPool.Reset();
            }
        }
    }

    /// <summary>
    /// A null player means the dealer. Otherwise the player's place index and hand numbers are
    /// passed on, and the hand numbers decide the hand's split slot.
    /// </summary>
    public void DealDiff(PlayerBlackjack _Player,
                                    int _Hand,
                                    CardInfo[] _Cards,
                                    Action _OnFinish = null,
                                    bool _Instant = false)
    {
        var __Hands = _Player == null ? null : _Player.BjInfo.Hands.Select((hand) => hand.Number).ToArray();
        DealDiff(_Player == null ? DEALER_CARD_INDEX : _Player.PlaceIndex, _Hand, __Hands, _Cards, _OnFinish, _Instant);
    }

    /// <summary>
    /// The status receives the hand, a flag that is true for a player whose Info.IsAccount is
    /// false, and a banner type: Hit21 for the dealer or when _DontShowBannerForced is set, None
    /// otherwise.
    /// </summary>
    public void SetPoints(PlayerBlackjack _Player, int _Hand, BlackjackHandState _State, bool _HardHand, double _Win = -1f, bool _ShowAttentionStatus = false, bool _DontShowBannerForced = false, bool _Jump = false)
    {
        var __Hand = GetHand(_Player, _Hand);
        var __Status = __Hand.HandStatus;
        __Status.Jump = _Jump;
        __Status.SetState(_State, GetHand(_Player, _Hand), _HardHand, _Player != null && !_Player.Info.IsAccount, _Win, _Player == null || _DontShowBannerForced ? (int)GUIStatusBanner.BannerType.Hit21 : (int)GUIStatusBanner.BannerType.None, _ShowAttentionStatus);
    }

    /// <summary>
    /// True only when this exact Hand object belongs to the dealer place.
    /// </summary>
    public bool HandIsDealer(Hand _Hand)
    {
        return m_Places.Any(placekvp => placekvp.Value.Hands.Values.Any(hand => hand == _Hand && placekvp.Key == DEALER_CARD_INDEX));
    }

    /// <summary>
    /// Dealer hand 0; the null list becomes Hands {0}.
    /// </summary>
    public HandDescriptor DealerHandDesc()
    {
        return new HandDescriptor(DEALER_CARD_INDEX, 0, null);
    }

    public Card FetchCard(CardInfo _CardInfo)
    {
        return m_CardStore.FetchCard(_CardInfo);
    }

    /// <summary>
    /// Returns only hands that hold at least one card; Reset and GrabBustedCard pass this to their
    /// collect actions.
    /// </summary>
    public Hand[] GetAllHands()
    {
        List<Hand> __Hands = new List<Hand>();
        foreach(var placekvp in m_Places)
        {
            foreach(var handkvp in placekvp.Value.Hands)
            {
                if(handkvp.Value.CardsCount() > 0)
                    __Hands.Add(handkvp.Value);
            }
        }
        return __Hands.ToArray();
    }

    public bool CardsIsAnimating()
    {
        return m_Places.Values.Any(place => place.Hands.Any(hand => hand.Value.CardsIsAnimating()));
    }

    /// <summary>
    /// With a null or empty list every status is shown. Otherwise a hand is shown only if a listed
    /// descriptor matches it by place, id and hand count, and all other hands are hidden.
    /// </summary>
    public void EnableScoresVisibilityForHands(List<HandDescriptor> _Hands, bool _Instant)
    {
        foreach(var placeKVP in m_Places)
        {
            foreach(var hand in placeKVP.Value.Hands)
            {
                if(_Hands != null && _Hands.Count > 0)
                {
                    var __NeededVisibility = _Hands.Any(h => hand.Value.HandDesc.Same(h));
                    hand.Value.HandStatus.SetVisibility(__NeededVisibility, _Instant);
                }
                else
                    hand.Value.HandStatus.SetVisibility(true, _Instant);
            }
        }
    }

    /// <summary>
    /// Checks that the hand holds exactly the listed cards in slot order: same count, unknown
    /// (null) infos in the same slots, and matching suite and value everywhere else. The hand is
    /// created if it is missing.
    /// </summary>
    public bool CardsAreValid(HandDescriptor _Hand, List<CardInfo> _Cards)
    {
        var __Hand = GetHand(_Hand);
        if(__Hand == null)
            return false;
        if(_Cards.Count != __Hand.CardsCount())
            return false;
        for(int i = 0; i < _Cards.Count; i++)
        {
            var __Info = _Cards[i];
            var __HandCardInfo = __Hand.GetCard(i).Info;
            if((__Info == null && __HandCardInfo != null) || (__HandCardInfo == null && __Info != null))
                return false;
            if(__Info == null && __HandCardInfo == null)
                continue;
            if(__Info.Suite != __HandCardInfo.Suite || __Info.Value != __HandCardInfo.Value)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Wraps a card index into its place's slot range. Both limits are 12, so index 14 becomes 2.
    /// </summary>
    public int FixCardIndex(HandDescriptor _Desc, int _CardIndex)
    {
        return _Desc.PlaceIndex == BlackjackDealerAnimator.DEALER_CARD_INDEX ? _CardIndex % BlackjackDealerAnimator.DEALER_CARD_PLACE_LIMIT : _CardIndex % BlackjackDealerAnimator.PLAYER_CARD_PLACE_LIMIT;
    }

    /// <summary>
    /// Adds a BlackjackDealerWaitForChips step, built with the game, to the dealer pool; Payout
    /// adds it before its own callback.
    /// </summary>
    public void WaitForChipAnimationsAreDone()
    {
        DealerCardsActionPool.Add(new BlackjackDealerWaitForChips(m_BJ));
    }

    #region DealerActions

    /// <summary>
    /// Adds a DelayAction of _Delay seconds to the dealer pool and passes _Instant and _OnFinish to
    /// it.
    /// </summary>
    public void Delay(float _Delay, bool _Instant, Action _OnFinish = null)
    {
        GameActions.DelayAction __Action = new GameActions.DelayAction(_Delay, _Instant, _OnFinish);
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// A null player deals to the dealer; otherwise the player's place index and hand numbers go to
    /// the index based overload.
    /// </summary>
    public void Deal(PlayerBlackjack _Player,
                                int _Hand,
                                CardInfo _CardInfo,
                                Action _OnFinish,
                                bool _Instant = false)
    {
        var __Hands = _Player == null ? null : _Player.BjInfo.Hands.Select((hand) => hand.Number).ToArray();
        Deal(_Player == null ? DEALER_CARD_INDEX : _Player.PlaceIndex, _Hand, __Hands, _CardInfo, _OnFinish, _Instant);
    }

    public void Idle(int _Hand, float _WaitTime, bool _Instant, Action _OnFinish)
    {
        BlackjackChipIdleAnimation __Action = new BlackjackChipIdleAnimation(_WaitTime, null, _OnFinish, _Instant);
        DealerChipsActionPool.Add(__Action);
    }

    /// <summary>
    /// Forwards to Stack with the id from the hand's descriptor, which is the _Hand id that GetHand
    /// built it from.
    /// </summary>
    public void Bet(PlayerBlackjack _Player,
                                double _Bet,
                                Action _OnStart,
                                Action _OnFinish,
                                bool _Instant,
                                int _Hand)
    {
        Stack(_Player, _Bet, _OnStart, _OnFinish, _Instant, GetHand(_Player, _Hand).HandDesc.HandId);
    }

    /// <summary>
    /// Adds a callback to the hand's own pool. When it runs it records the insurance target, clears
    /// old insurance chips and picks a chip count in proportion to the bet: ratio = bet chips /
    /// insurance, and chips = round(6 / ratio). A bet of 100 with insurance of 50 gives a ratio of
    /// 2 and 3 chips. An insurance of 0, or a bet with no chips, gives 6.
    /// </summary>
    public void Insurance(PlayerBlackjack _Player,
                                double _Amount,
                                Action _OnStart,
                                Action _OnFinish,
                                bool _Instant,
                                int _Hand)
    {
        var __Action = new GameActions.CallbackAction(delegate()
        {
            var __Place = GetPlace(_Player);

            var __Hand = GetHand(_Player, _Hand);

            __Hand.TargetInsurance = _Amount;
            ResetInsurance(__Place);
            var __Ratio = Mathf.Approximately(0, (float)_Amount) ? 1f : (float)(ChipMath.GetChipsAmount(m_BJ, __Hand.Chips[0]) / _Amount);
            var __ChipsNum = Mathf.Approximately(0, __Ratio) ? MaxChipsNumForBet : Mathf.RoundToInt(MaxChipsNumForBet / __Ratio);
            var __ChipTypes = ChipMath.ChangeChips(m_BJ, (long)_Amount, true, __ChipsNum);
            // When the amount cannot be broken into chips, both callbacks run at once and no
            // animation is added.
            if(__ChipTypes.Count == 0)
            {
                if(_OnStart != null)
                    _OnStart();
                if(_OnFinish != null)
                    _OnFinish();
                return;
            }
            GameActions.GameAction __Bet = CreateBetChipAnimation(
                    _Player,
                    m_BJ,
                    m_ChipStore,
                    _Amount,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].Insurance.position,
                    __Hand.Insurance[0],
                    _Instant,
                    __ChipTypes,
                    _OnStart,
                    null,
                    _OnFinish);
            // The chip animation is added from inside the callback, so it comes after this
            // callback in the same hand pool.
            __Hand.ActionPool.Add(__Bet);
        });
        GetHand(_Player, _Hand).ActionPool.Add(__Action);
    }

    /// <summary>
    /// Adds a callback to the hand pool. It makes sure a second stack exists, copies the chip types
    /// of the main stack into TargetChips, and moves chips of those types worth half of _Bet to
    /// StackPlaces[1]. A _Bet of 200 sends 100.
    /// </summary>
    public void Doubledown(PlayerBlackjack _Player,
                                double _Bet,
                                Action _OnStart,
                                Action _OnFinish,
                                bool _Instant,
                                int _Hand)
    {
        var __Action = new GameActions.CallbackAction(delegate()
        {
            var __Hand = GetHand(_Player, _Hand);
            if(__Hand.Chips.Count < 2)
                __Hand.Chips.Add(new List<Chip>());
            var __ChipTypes = ChipMath.ChipListToTypeList(__Hand.Chips[0]);
            __Hand.TargetChips.AddRange(__ChipTypes);

            var __Bet = CreateBetChipAnimation(
                    _Player,
                    m_BJ,
                    m_ChipStore,
                    _Bet * 0.5,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[1].position,
                    __Hand.Chips[1],
                    _Instant,
                    __ChipTypes,
                    _OnStart,
                    null,
                    _OnFinish);
            GetHand(_Player, _Hand).ActionPool.Add(__Bet);
        }                                );
        GetHand(_Player, _Hand).ActionPool.Add(__Action);
    }

    /// <summary>
    /// Brings the hand's cards into line with _TargetCards when the dealer pool reaches this step.
    /// For the dealer, a hole card that still has no info gets its value set and is then opened,
    /// with both steps added to the dealer pool after this one.
    /// </summary>
    public void DealDiff(int _PlaceIndex,
                                    int _Hand,
                                    int[] _Hands,
                                    CardInfo[] _TargetCards,
                                    Action _OnFinish,
                                    bool _Instant)
    {
        var __Action = new GameActions.CallbackAction(delegate()
        {
            var __Hand = GetHand(_PlaceIndex, _Hand, _Hands);
            var __Cards = __Hand.GetCards();
            int i = 0;
            if(_PlaceIndex == DEALER_CARD_INDEX)
            {
                if(__Cards.Count >= 2 && _TargetCards.Length >= 2)
                {
                    if(__Cards[1].Info == null)
                    {
                        SetClosedDealerCard(_TargetCards[1]);
                        OpenDealerCard(delegate() { __Hand.HandStatus.UpdateScores(_Instant, true); }, _Instant);
                    }
                }
            }
            // Existing cards take the target infos slot by slot, and the remaining targets are
            // then dealt one at a time. With 2 cards in hand and 4 targets, cards 0 and 1 are
            // updated and targets 2 and 3 are dealt, the last one carrying _OnFinish.
            for(; i < __Cards.Count && i < _TargetCards.Length; ++i)
                __Cards[i].Info = _TargetCards[i];
            for(; i < _TargetCards.Length - 1; ++i)
                Deal(_PlaceIndex, _Hand, _Hands, _TargetCards[i], null, _Instant);
            // With nothing left to deal, a callback added to the dealer pool updates the scores
            // and then runs _OnFinish.
            if(i < _TargetCards.Length)
                Deal(_PlaceIndex, _Hand, _Hands, _TargetCards[i], _OnFinish, _Instant);
            else
                DealerWait(delegate() { __Hand.HandStatus.UpdateScores(_Instant, true); if(_OnFinish != null) _OnFinish(); });
        }                                );
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Runs _OnStart when the dealer pool reaches this step.
    /// </summary>
    public void DealerWait(Action _OnStart)
    {
        DealerCardsActionPool.Add(new GameActions.CallbackAction(_OnStart));
    }

    public Card GetOpenedDealerCard()
    {
        return GetHand(3, 0, null).GetCard(0);
    }

    /// <summary>
    /// Wraps Dealer.PointHand in a BlackjackDealerSeed on the dealer pool. The seed supplies the
    /// exit callback and an instant flag, and the dealer call invokes _Exit through its finish
    /// callback.
    /// </summary>
    public void PointHand(HandDescriptor _Hand, bool _Splited, bool _Instant)
    {
        var __Action = new BlackjackDealerSeed(m_BJ,
                                                delegate(Action _Exit, bool _InstantExit)
            {
                Dealer.PointHand(
                        _Hand,
                        _Splited,
                        _InstantExit,
                        delegate() { _Exit(); });
            },
            _Instant);
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Seed step that passes the exit callback to Dealer.WaitForDecision; it never runs as instant.
    /// </summary>
    public void WaitForDecision()
    {
        var __Action = new BlackjackDealerSeed(m_BJ,
                                                delegate(Action _Exit, bool _Instant)
            {
                Dealer.WaitForDecision(_Exit);
            },
            false);
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Seed step that passes the hand and the exit callback to Dealer.IdleHand.
    /// </summary>
    public void IdleHand(HandDescriptor _Hand)
    {
        var __Action = new BlackjackDealerSeed(m_BJ,
                                                delegate(Action _Exit, bool _Instant)
            {
                Dealer.IdleHand(_Hand, _Exit);
            },
            false);
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Adds the round's end steps to the dealer pool: wait for decision, a wait step, a 0.5 second
    /// delay and a collect action. GetAllHands is passed as a delegate, so the hands with cards are
    /// read when the collect action calls it. The middle callback shows every status and sets each
    /// one to NONE.
    /// </summary>
    public void Reset(Action _OnFinish = null)
    {
        WaitForDecision();
        var __WaitForP1P2 = new BlackjackDealerWait(m_BJ, null, null);

        var __Delay = new GameActions.DelayAction(STOP_ANIMATION_DEFAULT_DELAY, false, null);

        var __Collect = new BlackjackHumanDealerCollectCardsAction(m_BJ,
                                                                    GetAllHands,
                                                                    delegate()
            {
                EnableScoresVisibilityForHands(null, false);
                foreach(var place in m_Places)
                {
                    foreach(var hand in place.Value.Hands.Values)
                        hand.HandStatus.SetState(BlackjackHandState.NONE, hand, false, false);
                }
            },
            _OnFinish);

        DealerCardsActionPool.Add(__WaitForP1P2);
        DealerCardsActionPool.Add(__Delay);
        DealerCardsActionPool.Add(__Collect);
    }

    public void ClearBank(bool _Instant)
    {
    }

    /// <summary>
    /// Without _Insurance, the dealer's Insurance routine runs as a seed step. With it, a callback
    /// on the dealer pool looks up the hole card and, if there is one, adds a view action after
    /// itself; with no hole card _OnFinish runs at once.
    /// </summary>
    public void ViewDealerCard(Action _OnFinish, bool _Instant, bool _Insurance = false)
    {
        if(!_Insurance)
        {
            var __ViewAction = new BlackjackDealerSeed(m_BJ,
                                                        delegate(Action _Exit, bool _InstantAction)
                {
                    Dealer.Insurance(_InstantAction, _Exit);
                },
                _Instant);
            DealerCardsActionPool.Add(__ViewAction);
        }
        else
        {
            var __Action = new GameActions.CallbackAction(
                            delegate()
                    {
                        Card card = _Insurance ? GetClosedDealerCard() : m_Places[DEALER_CARD_INDEX].Hands[0].GetCard(0);
                        if(card == null)
                        {
                            if(_OnFinish != null)
                                _OnFinish();
                            return;
                        }
                        var __View = new BlackjackHumanDealerViewCardAction(Dealer,
                                                                            _Instant,
                                                                            delegate()
                            {
                                if(_OnFinish != null)
                                    _OnFinish();
                            });
                        DealerCardsActionPool.Add(__View);
                    }
            );
            DealerCardsActionPool.Add(__Action);
        }
    }

    /// <summary>
    /// The cards are looked up when the dealer pool reaches this step, so cards dealt by earlier
    /// steps are found. If either dealer card is missing, _OnFinish runs and nothing is animated;
    /// otherwise an open action for both cards is added after this step.
    /// </summary>
    public void OpenDealerCard(Action _OnFinish, bool _Instant = false)
    {
        var __Action = new GameActions.CallbackAction(
                        delegate()
                {
                    var __Closed = GetClosedDealerCard();
                    var __Opened = GetOpenedDealerCard();
                    if(__Closed == null || __Opened == null)
                    {
                        if(_OnFinish != null)
                            _OnFinish();
                        return;
                    }

                    var __Open = new BlackjackHumanDealerOpenCardAction(__Closed, __Opened, Dealer, _Instant, _OnFinish);
                    DealerCardsActionPool.Add(__Open);
                }
        );
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Adds one deal action for the hand, which is created now if needed. The deal's finish
    /// callback looks the hand up again, updates its scores and then calls _OnFinish.
    /// </summary>
    public void Deal(int _PlaceIndex,
                                int _Hand,
                                int[] _Hands,
                                CardInfo _CardInfo,
                                Action _OnFinish,
                                bool _Instant)
    {
        var __Deal = new BlackjackHumanDealerDealAction(m_BJ,
                                                        _CardInfo,
                                                        null,
                                                        delegate() { GetHand(_PlaceIndex, _Hand, _Hands).HandStatus.UpdateScores(_Instant, true); if(_OnFinish != null) _OnFinish(); },
                                                        _Instant,
                                                        GetHand(_PlaceIndex, _Hand, _Hands)
        );
        DealerCardsActionPool.Add(__Deal);
    }

    /// <summary>
    /// The hands are looked up at call time, so the split hands exist before the wait step runs.
    /// After the wait, the split is animated only when the seed hand holds exactly two cards;
    /// otherwise both finish callbacks run at once. The dealer pool then receives the split, a deal
    /// of _Cards[0] to the first hand with the extra flag set, and a deal of _Cards[1] to the
    /// second hand, none of them instant.
    /// </summary>
    public void SplitCards(PlayerBlackjack _Player, int _HandSeed, int _Hand1, int _Hand2, CardInfo[] _Cards, Action _OnFinishHand1, Action _OnFinishHand2)
    {
        var seedHand = GetHand(_Player, _HandSeed);
        var cardHand0 = GetHand(_Player, _Hand1);
        var cardHand1 = GetHand(_Player, _Hand2);

        var __Action = new BlackjackDealerWait(m_BJ, null, delegate()
        {
            if(seedHand == null || seedHand.CardsCount() != 2)
            {
                if(_OnFinishHand1 != null)
                    _OnFinishHand1();
                if(_OnFinishHand2 != null)
                    _OnFinishHand2();
                return;
            }

            var __Split = new BlackjackHumanDealerSplitCardsAction(seedHand, cardHand0, cardHand1, Dealer);

            var __Deal1 = new BlackjackHumanDealerDealAction(m_BJ,
                                                        _Cards[0],
                                                        null,
                                                        _OnFinishHand1,
                                                        false,
                                                        cardHand0,
                                                        true);
            var __Deal2 = new BlackjackHumanDealerDealAction(m_BJ,
                                                        _Cards[1],
                                                        null,
                                                        _OnFinishHand2,
                                                        false,
                                                        cardHand1);
            DealerCardsActionPool.Add(__Split);
            DealerCardsActionPool.Add(__Deal1);
            DealerCardsActionPool.Add(__Deal2);
        });
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Seed step that passes the exit callback to Dealer.PrepareToDeal.
    /// </summary>
    public void PrepareToDeal()
    {
        var __Action = new BlackjackDealerSeed(m_BJ,
                                                delegate(Action _Exit, bool _Instant)
            {
                Dealer.PrepareToDeal(_Exit);
            },
            false);
        DealerCardsActionPool.Add(__Action);
    }

    /// <summary>
    /// Waits, then collects one hand's cards. After collection the hand's cards are utilized and
    /// cleared, and then _OnFinish runs.
    /// </summary>
    public void GrabBustedCard(int _PlaceIndex, int _Hand, int[] _Hands, bool _Instant, Action _OnFinish = null)
    {
        var __WaitHPs = new BlackjackDealerWait(m_BJ, null, null);
        var __Grab = new BlackjackHumanDealerCollectCardsAction(m_BJ,
                                                                    delegate() { return new Hand[]{ GetHand(_PlaceIndex, _Hand, _Hands) };
                                            },
                                                                    null,
                                                                    delegate() { var hand = GetHand(_PlaceIndex, _Hand, _Hands);
                                                                        if(hand != null)
                                                                            hand.Reset(true);
                                                                        if(_OnFinish != null)
                                                                            _OnFinish();
                                                                        }                                                                 );
        DealerCardsActionPool.Add(__WaitHPs);
        DealerCardsActionPool.Add(__Grab);
    }
    #endregion

    #region Chips

    /// <summary>
    /// Builds the bet animation but does not add it to a pool; each caller adds it. The place's
    /// avatar hands are taken from m_PlayerHands by place index, so _Player must not be null.
    /// </summary>
    public GameActions.GameAction CreateBetChipAnimation(
            PlayerBlackjack _Player,
            IChipInfoData _ChipInfo,
            ChipStoreBlackjack _ChipStore,
            double _Amount,
            IChipTray _ChipTray,
            IChipFrom _ChipSource,
            Vector3 _To,
            List<Chip> _Chips,
            bool _Instant,
            List<ChipType> _SpecificTypes,
            Action _OnStart,
            Action _OnStageChips,
            Action _OnFinish
        )
    {
        var __Hands = m_PlayerHands[_Player.PlaceIndex];
        return new BlackjackHumanPlayerMakeBet(
                _Player,
                __Hands,
                m_BJ,
                _ChipInfo,
                m_ChipStore,
                _Chips,
                _Amount,
                _To,
                _ChipTray,
                _ChipSource,
                _SpecificTypes,
                _OnStart,
                _OnStageChips,
                _OnFinish);
    }

    /// <summary>
    /// Adds an update bet action to the hand pool. It brings Chips[0] to _Bet at the hand's first
    /// stack place and uses the place's tray as both tray and source.
    /// </summary>
    public void Stack(PlayerBlackjack _Player,
                                double _Bet,
                                Action _OnStart,
                                Action _OnFinish,
                                bool _Instant,
                                int _Hand)
    {
        var __Chips = GetHand(_Player, _Hand).Chips[0];
        var __UpdateBet = new BlackjackHumanPlayerUpdateBetAction(m_BJ,
                                                                    this,
                                                                    _Hand,
                                                                    _Player,
                                                                    m_ChipStore,
                                                                    __Chips,
                                                                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[0].position,
                                                                    _Bet,
                                                                    m_PlayerHands[_Player.PlaceIndex],
                                                                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                                                                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                                                                    _OnStart,
                                                                    _OnFinish,
                                                                    _Instant);
        GetHand(_Player, _Hand).ActionPool.Add(__UpdateBet);
    }

    /// <summary>
    /// Added to the dealer pool. When instant, the callbacks run in the order start, collect win,
    /// finish, and the insurance chips are cleared before finish. Otherwise the balance _Amount
    /// minus TargetInsurance decides the outcome: 0 or more pays out, less loses. Insurance of 50
    /// and a payout of 150 give a balance of 100 that the dealer adds; a payout of 0 gives -50 and
    /// the chips go to the dealer.
    /// </summary>
    public void PayoutInsurance(PlayerBlackjack _Player,
                                double _Amount,
                                Action _OnStart,
                                Action _OnFinish,
                                Action _OnCollectWin,
                                bool _Instant,
                                int _Hand)
    {
        var __Action = new GameActions.CallbackAction(delegate()
        {
            if(_Instant)
            {
                if(_OnStart != null)
                    _OnStart();
                if(_OnCollectWin != null)
                    _OnCollectWin();

                ResetInsurance(GetPlace(_Player));

                if(_OnFinish != null)
                    _OnFinish();
                return;
            }

            var __Place = GetPlace(_Player);

            var __Hand = GetHand(_Player, _Hand);

            double __BetAmount = GetHand(_Player, _Hand).TargetInsurance;
            // There is nothing to move when both amounts are zero or there are no insurance chips,
            // but the start and finish callbacks still run.
            if((__BetAmount == 0 && _Amount == 0) || __Hand.Insurance[0] == null || __Hand.Insurance[0].Count == 0)
            {
                if(_OnStart != null)
                    _OnStart();
                if(_OnFinish != null)
                    _OnFinish();
                return;
            }
            __Hand.TargetInsurance = 0;
            var __Balance = _Amount - __BetAmount;
            var __Pay = __Balance >= 0;

            // A wait for decision step is added before the payout steps, which PayoutWin and
            // PayoutLose add to the same dealer pool.
            WaitForDecision();

            if(__Pay)
            {
                var __Position = m_BJ.TableSetup.PlayerPlaces[__Place.PlaceIndex].InsurancePay;
                PayoutWin(_Player, __Hand, __Position, new List<List<Chip>>() { __Hand.Insurance[0] }, __Balance, _OnStart, _OnFinish, _OnCollectWin, true);
            }
            else
            {
                PayoutLose(_Player, _Hand, __Hand.Insurance[0], null, 0, true, _OnStart, _OnFinish, false, false);
            }
        });
        m_DealerPool.Add(__Action);
    }

    /// <summary>
    /// Adds a chip wait step and then a callback to the dealer pool. When instant, the callbacks
    /// run and the hand's chips are reset without animation. Otherwise the bet is the sum of all
    /// the hand's stacks. A win above zero pays at StackPlaces[2], and a win of 0 sends the main
    /// and double down stacks to the dealer after a 1 second start delay.
    /// </summary>
    public void Payout(PlayerBlackjack _Player,
                                double _WinAmount,
                                int _Hand,
                                Action _OnStart,
                                Action _OnFinish,
                                Action _OnCollectWin,
                                bool _Instant)
    {
        WaitForChipAnimationsAreDone();
        var __Action = new GameActions.CallbackAction(delegate()
        {
            if(_Instant)
            {
                if(_OnStart != null)
                    _OnStart();
                if(_OnCollectWin != null)
                    _OnCollectWin();
                ResetHand(GetHand(_Player, _Hand));

                if(_OnFinish != null)
                    _OnFinish();
                return;
            }
            double __Bet = 0;
            foreach(var stack in GetHand(_Player, _Hand).Chips)
            {
                __Bet += ChipMath.GetChipsAmount(m_BJ, stack);
            }

            double __Win = _WinAmount;
            GetHand(_Player, _Hand).TargetChips = new List<ChipType>();

            bool __WinChips = __Win > 0;
            if(__WinChips)
            {
                // Only the part beyond the bet is added, never less than 0. A bet of 100 and a win
                // of 200 add 100, while a win of 100 adds nothing and only returns the bet.
                var __WinDiff = __Win - __Bet;
                if(__WinDiff < 0f)
                    __WinDiff = 0f;

                var __Position = m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[WinPlaceStackIndex()];
                PayoutWin(_Player, GetHand(_Player, _Hand), __Position, GetHand(_Player, _Hand).Chips, __WinDiff, _OnStart, _OnFinish, _OnCollectWin, false);
            }
            else
            {
                var __PlayerHand = GetHand(_Player, _Hand);
                PayoutLose(_Player, _Hand, __PlayerHand.Chips[0], 1 < __PlayerHand.Chips.Count ? __PlayerHand.Chips[1] : null, 0, false,
                    _OnStart,
                    _OnFinish,
                    true,
                    false);
            }
        }
        );
        m_DealerPool.Add(__Action);
    }

    /// <summary>
    /// When the dealer pool reaches it, the seed hand's chips and targets move to the first split
    /// hand and the second hand copies those targets. The dealer then points at the seed hand, the
    /// first hand's stack is split on the dealer pool, and a bet of _Bet is placed for the second
    /// hand on its own pool using the first stack's chip types. Each of the two completion
    /// callbacks sets its flag and calls _OnFinish once both flags are set.
    /// </summary>
    public void SplitChips(PlayerBlackjack _Player, double _Bet, int _HandSeed, int _Hand1, int _Hand2, Action _OnStart, Action _OnFinish)
    {
        var __Action = new GameActions.CallbackAction(delegate()
        {
            var __Seed = false;
            var __Point1 = false;
            TransferChips(_Player, _HandSeed, _Hand1);
            GetHand(_Player, _Hand2).TargetChips = new List<ChipType>(GetHand(_Player, _Hand1).TargetChips);
            GetHand(_Player, _Hand2).TargetInsurance = GetHand(_Player, _Hand1).TargetInsurance;

            Action __CheckParallelActions = delegate()
            {
                __Seed = true;
                if(__Seed && __Point1 && _OnFinish != null)
                    _OnFinish();
            };

            PointHand(new HandDescriptor(_Player.PlaceIndex, _HandSeed, new int[] { _HandSeed }), true, false);
            var __Splitting = new BlackjackHumanDealerSplitChipsAction(Dealer,
                                _Hand1,
                                _Player,
                                GetHand(_Player, _Hand1).Chips[0],
                                m_BJ,
                                m_ChipStore,
                                m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand1, _Player.BjInfo.Hands).StackPlaces[0],
                                0.5f,
                                _Bet,
                                null,
                                __CheckParallelActions);
            DealerCardsActionPool.Add(__Splitting);

            Action __CheckParallelActions1 = delegate()
            {
                __Point1 = true;
                if(__Seed && __Point1 && _OnFinish != null)
                    _OnFinish();
            };

            var __SplitBet = CreateBetChipAnimation(
                    _Player,
                    m_BJ,
                    m_ChipStore,
                    _Bet,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand2, _Player.BjInfo.Hands).StackPlaces[0].position,
                    GetHand(_Player, _Hand2).Chips[0],
                    false,
                    ChipMath.ChipListToTypeList(GetHand(_Player, _Hand1).Chips[0]),
                    _OnStart,
                    null,
                    __CheckParallelActions1);
            GetHand(_Player, _Hand2).ActionPool.Add(__SplitBet);
        }
        );
        DealerCardsActionPool.Add(__Action);
    }

    #endregion

    private void OnScreenTouchDown(UIEvent _Event)
    {
        m_TouchDown = _Event.Position;
        m_InTouch = true;
    }

    /// <summary>
    /// A tap counts when the account's own player is in game and the pointer moved less than 35
    /// units since touch down. The point is turned into screen space by the UI camera and then into
    /// a line from the game GUI camera. That line is tested against a capsule around the main stack
    /// and the insurance stack of each of the player's own hands, and the first hit shows that
    /// place's stack values.
    /// </summary>
    private void OnScreenTouchUp(UIEvent _Event)
    {
        var __MyPlayer = m_BJ.GetPlayerByID<PlayerBlackjack>(Account.instance.ID);
        if(m_InTouch && __MyPlayer != null && __MyPlayer.InGame())
        {
            var __Distance = (_Event.Position - m_TouchDown).magnitude;
            if(__Distance < 35.0f)
            {
                var __Screen = UICamera.Camera.WorldToScreenPoint(_Event.Position);
                var __TouchLine = IntersectionMathUtils.CameraLine(m_BJ.GUICamera.Camera, __Screen);
                foreach(var placekvp in m_Places.Values)
                {
                    if(placekvp.PlaceIndex != __MyPlayer.PlaceIndex)
                        continue; //shows value only for mine chips and insurance
                    foreach(var hand in placekvp.Hands.Values)
                    {
                        if(hand.Chips.Count > 0 && hand.Chips[0].Count > 0 && IntersectionMathUtils.TestLineCapsuleIntersection(__TouchLine, IntersectionMathUtils.Chips2Capsule(hand.Chips[0])))
                        {
                            ShowTempStackValues(placekvp);
                            return;
                        }
                        if(hand.Insurance.Count > 0 && hand.Insurance[0].Count > 0 && IntersectionMathUtils.TestLineCapsuleIntersection(__TouchLine, IntersectionMathUtils.Chips2Capsule(hand.Insurance[0])))
                        {
                            ShowTempStackValues(placekvp);
                            return;
                        }
                    }
                }
            }
        }
        // Reached after a miss or when the tap test does not apply; a hit returns before this.
        m_InTouch = false;
    }

    private void ShowTempStackValues(Place _Place)
    {
        var __Player = m_BJ.GetPlayerByPlace<PlayerBlackjack>(_Place.PlaceIndex);
        if(__Player == null || !__Player.InGame())
            return;
        m_BJ.Miscellaneous.ShowStackValue(__Player, true);
        m_BJ.Miscellaneous.ShowInsuranceValue(__Player);
    }

    /// <summary>
    /// Chips already on the destination hand are utilized first. The destination then takes a new
    /// outer list that holds the source's own stack lists, and the source gets one empty stack, so
    /// both hands keep a Chips[0]. The targets and the insurance target move the same way, and the
    /// source's are cleared to empty and 0.
    /// </summary>
    private void TransferChips(PlayerBlackjack _Player, int _HandFrom, int _HandTo)
    {
        foreach(var stack in GetHand(_Player, _HandTo).Chips)
        {
            foreach(var chip in stack)
            {
                if(chip != null && !chip.InStore)
                    chip.Utilize();
            }
        }
        GetHand(_Player, _HandTo).Chips = new List<List<Chip>>(GetHand(_Player, _HandFrom).Chips);
        GetHand(_Player, _HandFrom).Chips.Clear();
        GetHand(_Player, _HandFrom).Chips.Add(new List<Chip>());
        GetHand(_Player, _HandTo).TargetChips = new List<ChipType>(GetHand(_Player, _HandFrom).TargetChips);
        GetHand(_Player, _HandTo).TargetInsurance = GetHand(_Player, _HandFrom).TargetInsurance;
        GetHand(_Player, _HandFrom).TargetChips = new List<ChipType>();
        GetHand(_Player, _HandFrom).TargetInsurance = 0;
    }

    /// <summary>
    /// Gives each dealer tray a chip value from a ten entry pattern built from the first five chip
    /// categories, with the second half in a different order. With more than ten trays the pattern
    /// starts over, so tray 11 gets the same value as tray 1. ChipCategories must have at least
    /// five entries.
    /// </summary>
    private void InitDealerTrays()
    {
        long[] __Chips = new long[10];
        var __Categories = m_BJ.ChipCategories();

        __Chips[0] = __Categories[0];
        __Chips[1] = __Categories[1];
        __Chips[2] = __Categories[2];
        __Chips[3] = __Categories[3];
        __Chips[4] = __Categories[4];

        __Chips[5] = __Categories[2];
        __Chips[6] = __Categories[1];
        __Chips[7] = __Categories[0];
        __Chips[8] = __Categories[4];
        __Chips[9] = __Categories[3];

        int i = 0;

        foreach(var tray in m_BJ.TableSetup.DealerTrays)
        {
            double __Value = 0.0;
            if(__Chips.Length > i)
                __Value = __Chips[i];
            tray.Initialize(m_BJ, m_ChipStore, __Value);

            ++i;
            if(i == __Chips.Length)
                i = 0;
        }
    }

    private Hand GetHand(HandDescriptor _Hand)
    {
        return GetHand(_Hand.PlaceIndex, _Hand.HandId, _Hand.Hands);
    }

    /// <summary>
    /// A null player means the dealer, whose hand list is just the id. For a player, the current
    /// hand numbers decide the split slot of a newly created hand.
    /// </summary>
    private Hand GetHand(PlayerBlackjack _Player, int _HandId)
    {
        if(_Player == null)
            return GetHand(DEALER_CARD_INDEX, _HandId, new int[]{ _HandId });
        else
        {
            var __Hands = _Player.BjInfo.Hands.Select(_Hand => _Hand.Number).ToArray();
            return GetHand(_Player.PlaceIndex, _HandId, __Hands);
        }
    }

    /// <summary>
    /// The player's current hand (its HandId), or dealer hand 0 when there is no player.
    /// </summary>
    private Hand GetHand(PlayerBlackjack _Player)
    {
        if(_Player == null)
            return GetHand(DEALER_CARD_INDEX, 0, new int[1]);
        else
        {
            var __Hands = _Player.BjInfo.Hands.Select(_Hand => _Hand.Number).ToArray();
            return GetHand(_Player.PlaceIndex, _Player.HandId, __Hands);
        }
    }

    /// <summary>
    /// Creates the place on first use, so any index passed here ends up in m_Places.
    /// </summary>
    private Place GetPlace(int _PlaceIndex)
    {
        if(!m_Places.ContainsKey(_PlaceIndex))
            m_Places.Add(_PlaceIndex, new Place() { PlaceIndex = _PlaceIndex });
        return m_Places[_PlaceIndex];
    }

    private Place GetPlace(PlayerBase _Player)
    {
        if(_Player == null)
            return GetPlace(DEALER_CARD_INDEX);
        else
            return GetPlace(_Player.PlaceIndex);
    }

    /// <summary>
    /// Creates the hand on its first request. This makes a CardRoot object under this animator at
    /// the hand's card transform (the dealer hand point or the player's card place for that id and
    /// hand list), a new status widget, and a descriptor from the same arguments. The hand list
    /// matters only at creation; later calls with a different list return the existing hand.
    /// </summary>
    private Hand GetHand(int _PlaceIndex, int _HandId, int[] _Hands)
    {
        var __Place = GetPlace(_PlaceIndex);
        if(!__Place.Hands.ContainsKey(_HandId))
        {
            var __Go = new GameObject("CardRoot");
            var __BottomPoint = _PlaceIndex == DEALER_CARD_INDEX ? m_BJ.TableSetup.DealersHand : m_BJ.TableSetup.PlayerPlaces[_PlaceIndex].GetHand(_HandId, _Hands).CardPlace;
            var __UpperPoint = _PlaceIndex == DEALER_CARD_INDEX ? m_BJ.TableSetup.DealerCardUpPoint : m_BJ.TableSetup.UpPlayerPoint;
            __Go.transform.parent = transform;
            __Go.transform.position = __BottomPoint.position;
            __Go.transform.rotation = __BottomPoint.rotation;
            __Go.SetLayer(gameObject.layer);
            var __HandStatus = GUIHandStatus.Instantiate(m_BJ);
            var __HandStatusPlace = _PlaceIndex == DEALER_CARD_INDEX ? m_BJ.TableSetup.DealerScoresPlace : m_BJ.TableSetup.PlayerPlaces[_PlaceIndex].GetHand(_HandId, _Hands).ScoresPlace;
            var __HandDesc = new HandDescriptor(_PlaceIndex, _HandId, _Hands);
            var __Hand = new Hand(__Go.transform, __UpperPoint, __BottomPoint, __HandStatus, __HandStatusPlace, __HandDesc, m_BJ);
            __Hand.Id = _HandId;
            __Hand.Place = _PlaceIndex;
            m_Places[_PlaceIndex].Hands.Add(_HandId, __Hand);
            __Hand.HandStatus.SetVisibility(true, false);
        }
        return m_Places[_PlaceIndex].Hands[_HandId];
    }

    /// <summary>
    /// Needs a non-null player, because the tray is found by the player's place index.
    /// </summary>
    private void ClearPlace(Place _Place, PlayerBase _Player)
    {
        ResetChipPlace(_Place);
        m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace.Clear();
    }

    /// <summary>
    /// Stops the hand's queued chip actions, utilizes chips that are not already in the store, and
    /// leaves one empty stack and no targets, the same shape the Hand constructor sets up.
    /// </summary>
    private void ResetHand(Hand _Hand)
    {
        ResetAnimations(_Hand);
        foreach(var stack in _Hand.Chips)
        {
            foreach(var chip in stack)
            {
                if(chip != null && !chip.InStore)
                    chip.Utilize();
            }
            stack.Clear();
        }
        _Hand.Chips.Clear();
        _Hand.Chips.Add(new List<Chip>());
        _Hand.TargetChips.Clear();
        _Hand.TargetInsurance = 0;
    }

    private void ResetAnimations(Place _Place)
    {
        var __Hands = new List<Hand>(_Place.Hands.Values);
        foreach(var hand in __Hands)
        {
            ResetAnimations(hand);
        }
    }

    private void ResetAnimations(Hand _Hand)
    {
        _Hand.ActionPool.Reset();
    }

    /// <summary>
    /// Insurance is cleared first, then the bet stacks of every hand at the place.
    /// </summary>
    private void ResetChipPlace(Place _Place)
    {
        ResetInsurance(_Place);
        foreach(var hand in _Place.Hands.Values)
            ResetHand(hand);
    }

    private void ResetInsurance(Place _Place)
    {
        foreach(var hand in _Place.Hands.Values)
        {
            foreach(var stack in hand.Insurance)
            {
                foreach(var chip in stack)
                {
                    if(chip != null && !chip.InStore)
                        chip.Utilize();
                }
                stack.Clear();
            }
            hand.Insurance.Clear();
            hand.Insurance.Add(new List<Chip>());
        }
    }

    /// <summary>
    /// Places that do not exist are ignored. A hard reset utilizes and clears every hand's cards
    /// and removes the status widgets; a soft reset only resets the statuses.
    /// </summary>
    private void ResetCardPlace(int _Place, bool _Hard)
    {
        if(!m_Places.ContainsKey(_Place))
            return;

        if(_Hard)
        {
            // additional safety
            foreach(var hand in m_Places[_Place].Hands.Values)
            {
                hand.Reset(true);
            }
        }
        ResetHandStatus(_Place, _Hard);
    }

    /// <summary>
    /// Has two paths. With a _Diff of 0 or less the won stacks go straight back to the player, and
    /// the success callback runs collect win and then start. Otherwise an empty win stack is
    /// appended to the hand's Chips or Insurance, the dealer fills it with chips worth _Diff, the
    /// chips move to _FinalPos, and the fly step returns everything to the player.
    /// </summary>
    private void PayoutWin(PlayerBlackjack _Player,
                            Hand _Hand,
                            Transform _FinalPos,
                            List<List<Chip>> _WonStacks,
                            double _Diff,
                            Action _OnStart,
                            Action _OnFinish,
                            Action _OnCollectWin,
                            bool _Insurance)
    {
        if(_Diff <= 0)
        {
            var __SuccesAction = new System.Action(
            delegate {
                if(_OnCollectWin != null)
                    _OnCollectWin();
                if(_OnStart != null)
                    _OnStart();
            });
            var __TakeBetOut = new BlackjackHumanPlayerTakeBetAction(_Player,
                                                                    m_PlayerHands[_Player.PlaceIndex],
                                                                    new List<List<List<Chip>>>() { _WonStacks },
                                                                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                                                                    this,
                                                                    __SuccesAction,
                                                                    null,
                                                                    _OnFinish);
            m_DealerPool.Add(__TakeBetOut);
        }
        else
        {
            var __WinChips = new List<Chip>();
            if(!_Insurance)
                _Hand.Chips.Add(__WinChips);
            else
                _Hand.Insurance.Add(__WinChips);
            var __WinAmount = __WinChips;
            var __Take = new BlackjackHumanDealerTakeChipsAction(_Hand.Id,
                                                                    m_BJ,
                                                                    _Player,
                                                                    m_BJ,
                                                                    m_ChipStore,
                                                                    _Diff,
                                                                    _WonStacks,
                                                                    _Insurance,
                                                                    __WinAmount,
                                                                    m_BJ,
                                                                    _OnStart,
                                                                    null);

            var __FlyAction = new System.Action(
                delegate
            {
                // After the return, the temporary win stack is removed from Chips, leaving the
                // hand with its bet stacks.
                Action __LocalOnFinish = delegate() {
                    if(_Hand.Chips.Contains(__WinAmount))
                        _Hand.Chips.Remove(__WinAmount);
                    if(_OnFinish != null)
                        _OnFinish();
                };

                // The stacks other than the win stack are counted. If adding the win chips keeps
                // the total at 12 or under, all of them return as one group; otherwise the win
                // chips return as a second group. With 8 stacked chips and 5 won chips, 13 is over
                // 12, so two groups are returned.
                var __TotalPlayerChips = 0;
                var __StackChips = new List<List<Chip>>();
                foreach(var stack in _WonStacks)
                {
                    if(stack != __WinAmount)
                    {
                        __TotalPlayerChips += stack.Count;
                        __StackChips.Add(stack);
                    }
                }
                var __StackLimitExceeded = __TotalPlayerChips + __WinAmount.Count > ChipStackLimit;
                var __GiveBackStacks = new List<List<List<Chip>>>() { __StackChips };
                if(!__StackLimitExceeded)
                    __StackChips.Add(__WinAmount);
                else
                    __GiveBackStacks.Add(new List<List<Chip>>() { __WinAmount });

                var __GiveBack = new BlackjackHumanPlayerTakeBetAction(_Player,
                                                                        m_PlayerHands[_Player.PlaceIndex],
                                                                        __GiveBackStacks,
                                                                        m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                                                                        this,
                                                                        null,
                                                                        null,
                                                                        __LocalOnFinish);
                m_DealerPool.Add(__GiveBack);
            }
            );

            m_DealerPool.Add(__Take);
            m_DealerPool.Add(new BlackjackHumanDealerMoveWinChipsAction(Dealer,
                                                                        _Player,
                                                                        _Hand.Id,
                                                                        __WinAmount,
                                                                        WinPlaceStackIndex(),
                                                                        _FinalPos,
                                                                        m_BJ,
                                                                        _Insurance,
                                                                        _OnCollectWin,
                                                                        null,
                                                                        __FlyAction, 0f));
        }
    }

    /// <summary>
    /// Moves the losing stacks to the dealer through the dealer pool. The start delay is 1 second
    /// when _StartDelay is set (twice 0.5), and the stop delay is 0.5 when _StopDelay is set; each
    /// is 0 otherwise. The descriptor belongs to the player's hand, or to the dealer's hand when
    /// the cast gives null.
    /// </summary>
    private void PayoutLose(PlayerBase _Player,
                            int _HandId,
                            List<Chip> _LoseChips,
                            List<Chip> _LoseChips2,
                            int _StackIndex,
                            bool _Insurance,
                            Action _OnStart,
                            Action _OnFinish,
                            bool _StartDelay,
                            bool _StopDelay)
    {
        var __StartDelay = _StartDelay ? STOP_ANIMATION_DEFAULT_DELAY * 2f : 0.0f;
        var __StopDelay = _StopDelay ? STOP_ANIMATION_DEFAULT_DELAY : 0.0f;
        var __Game = new BlackjackHumanDealerMoveLoseChipsAction(Dealer,
                                                                m_BJ,
                                                                _Player,
                                                                GetHand(_Player as PlayerBlackjack, _HandId).HandDesc,
                                                                _LoseChips,
                                                                _LoseChips2,
                                                                _StackIndex,
                                                                m_BJ,
                                                                _Insurance,
                                                                _OnStart,
                                                                    _OnFinish,
                                                                    __StartDelay,
                                                                    __StopDelay);
        DealerCardsActionPool.Add(__Game);
    }

    /// <summary>
    /// Stack place index where winnings are moved: the third stack place of a hand.
    /// </summary>
    private int WinPlaceStackIndex()
    {
        return 2;
    }
}
