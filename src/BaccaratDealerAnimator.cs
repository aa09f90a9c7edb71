/*
 * Drives the Baccarat table's animated dealer: it queues payouts, losses, card deals, shuffles,
 * card collection and bet refreshes as actions on a dealer action pool, plus one pool for each of
 * five player seats. Most public methods build an action, wrap the caller's start and finish
 * callbacks around it, and add it to the pool, so steps play in the order they are queued. Many
 * finish callbacks queue WaitForDecision, so the dealer pauses between steps. Init must run first,
 * because it creates the pools, the chip and card stores and the dealer card hand. Every later
 * call relies on these.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using GameActions;
using UnityEngine;

public class BaccaratDealerAnimator : MonoBehaviour
{
    /// <summary>
    /// Game context passed to Init. It is assigned only after the player avatar loop, and every
    /// later method reads tables, cells, trays and the dealer through it.
    /// </summary>
    private Baccarat m_Bcc;
    /// <summary>
    /// Dealer queue created in Init. Most actions go through the overridable DealerActionPool
    /// property rather than this field directly.
    /// </summary>
    private GameActionsPool m_DealerPool;
    private ChipStoreBaccarat m_ChipStore;
    private CardStore m_CardStore;
    /// <summary>
    /// Hand components found under the P1..P5 children, in seat order. A missing child is skipped,
    /// so the list can hold fewer than five entries.
    /// </summary>
    private List<PlayerHands> m_PlayerAvatars;
    /// <summary>
    /// One action pool for each avatar found in Init. Later code indexes it by player place index
    /// 0..4, which assumes all five avatar nodes were found.
    /// </summary>
    private List<GameActionsPool> m_PlayerPoolList = new List<GameActionsPool>();

    public float LastBetAnimationStartTime { get; set; }

    protected virtual GameActionsPool DealerActionPool => m_DealerPool;

    public ChipStoreBaccarat ChipStore => m_ChipStore;

    /// <summary>
    /// Chips per stack when the dealer makes change for a win. Subclasses can override it.
    /// </summary>
    public virtual int ChipStackLimit => 12;

    /// <summary>
    /// Half the stack limit. With the default 12, integer division gives 12 / 2 = 6 before
    /// FloorToInt.
    /// </summary>
    public int MaxChipsNumForBet => Mathf.FloorToInt(ChipStackLimit / 2);

    /// <summary>
    /// Lazily filled cache of Place handles keyed by place index. GetPlace creates an entry on
    /// first use.
    /// </summary>
    protected Dictionary<int, Place> m_Places;
    /// <summary>
    /// Tracks which dealt card sits at which place, plus the yellow card. Deal, shuffle and collect
    /// actions share this object.
    /// </summary>
    private BaccaratDealerCardHand m_DealerCardHand;
    public const float BASE_Y = 2.799600f;
    public const float Y_CARD_OFFSET = .008f; // to avoid z-fighting with table mat

    private BaccaratDealer Dealer
    {
        get { return this.m_Bcc.Dealer; }
    }

    public bool DealInProgress { get; set; }

    /// <summary>
    /// Initializes the dealer trays.
    /// </summary>
    private void InitDealerTrays()
    {
        // Ten chip values taken from the first five chip categories, in a fixed order. Requires
        // ChipCategories to return at least five entries.
        var seq = new long[]
        {
            m_Bcc.ChipCategories()[0],
            m_Bcc.ChipCategories()[1],
            m_Bcc.ChipCategories()[2],
            m_Bcc.ChipCategories()[3],
            m_Bcc.ChipCategories()[4],

            m_Bcc.ChipCategories()[2],
            m_Bcc.ChipCategories()[1],
            m_Bcc.ChipCategories()[0],
            m_Bcc.ChipCategories()[4],
            m_Bcc.ChipCategories()[3],
        };

        // Trays take values in turn from seq. After the tenth tray the index wraps to 0, so tray
        // 11 gets the same value as tray 1, tray 12 the same as tray 2, and so on.
        int index = 0;
        foreach (var tray in m_Bcc.TableSetup.DealerTrays)
        {
            double chipValue = 0.0;
            if (seq.Length > index)
            {
                chipValue = seq[index];
            }

            tray.Initialize(m_Bcc, m_ChipStore, chipValue);
            index++;
            if (index == seq.Length)
            {
                index = 0;
            }
        }
    }

    /// <summary>
    /// Must run before any other member is used. It wires the five seat avatars, creates one action
    /// pool for each seat plus the dealer pool, initialises the chip and card stores, then the
    /// dealer and player trays, and finally the dealer card hand.
    /// </summary>
    public virtual void Init(Baccarat _Baccarat)
    {
        var players = transform.Find("PlayerHands");
        if (players == null)
        {
            Print.LogError("transform PlayerHands does not found");
        }

        m_PlayerAvatars = new List<PlayerHands>();
        int pl;
        // Seats are fixed at five. Node names are one-based ("P1".."P5"), while pl is zero-based.
        for (pl = 0; pl < 5; pl++)
        {
            var plnodename = string.Format("P{0}", pl + 1);
            var plnode = players.Find(plnodename);
            if (plnode == null)
            {
                Print.LogError(string.Format("player avatar does not found , pl = {0}, name = {1}", pl, plnodename));
                continue;
            }

            var plhands = plnode.GetComponent<PlayerHands>();
            if (plhands == null)
            {
                Print.LogError(string.Format("player avatar does not found , pl = {0}", pl));
                continue;
            }

            plhands.Init(_Baccarat.SoundStore);

            m_PlayerAvatars.Add(plhands);
            // A pool is added only when the avatar was found, so the pool list stays aligned with
            // m_PlayerAvatars rather than with the seat number.
            m_PlayerPoolList.Add(gameObject.AddComponent<GameActionsPool>());
        }

        // Assigned here, after the avatar loop (which used the _Baccarat argument directly) and
        // before the stores and trays, which read m_Bcc.
        m_Bcc = _Baccarat;
        m_DealerPool = gameObject.AddComponent<GameActionsPool>();

        m_ChipStore = transform.GetComponentInChildren<ChipStoreBaccarat>();
        m_ChipStore.Init(m_Bcc);
        m_ChipStore.LookCamera = m_Bcc.GUICamera;
        m_CardStore = gameObject.GetComponent<CardStore>();
        m_CardStore.Init();

        // Needs both m_Bcc and m_ChipStore, so it must stay after the chip store setup.
        InitDealerTrays();
        for (pl = 0; pl < 5; pl++)
        {
            m_Bcc.TableSetup.PlayerPlaces[pl].TrayPlace.Init(m_ChipStore, m_Bcc, m_Bcc.TableSetup.PlayersTrayMaster, pl);
        }

        // Built last, from the table's card root, the card places and the yellow card place.
        m_DealerCardHand = new BaccaratDealerCardHand(m_Bcc.TableSetup.CardRoot, m_Bcc.TableSetup.CardPlaces, m_Bcc.TableSetup.YellowCardPlace);

    }

    /// <summary>
    /// Resolves a player to its Place by place index. A null player gives null rather than an
    /// exception.
    /// </summary>
    public Place GetPlace(PlayerBase _Player)
    {
        if (_Player == null)
        {
            return null;
        }

        var playerIndex = _Player.PlaceIndex;

        return GetPlace(playerIndex);

    }

    /// <summary>
    /// Accepts indices 0 through 5 and returns null outside that range. Repeated calls with the
    /// same index return the same cached Place instance.
    /// </summary>
    public Place GetPlace(int _PlaceIndex)
    {
        if (_PlaceIndex < 0 || _PlaceIndex > 5)
        {
            return null;
        }

        if (this.m_Places == null)
        {
            this.m_Places = new Dictionary<int, Place>();
        }

        if (!this.m_Places.ContainsKey(_PlaceIndex))
        {
            var place = new Place(this.m_Bcc, _PlaceIndex);
            this.m_Places.Add(_PlaceIndex, place);
        }

        return this.m_Places[_PlaceIndex];

    }

    /// <summary>
    /// supply dealer with new card
    /// </summary>
    /// <param name="_CardInfo"></param>
    /// <param name="_PlaceIndex">0 - dealer, 1..5 - player hand with index</param>
    /// <param name="_Place"></param>
    /// <returns></returns>
    public Card FetchCard(CardInfo _CardInfo, int _PlaceIndex, BaccaratCardPlaceInfo.CardOwner _Place)
    {
        // The card comes from the card store and is then registered in the dealer card hand. This
        // registration is what lets GetCardsForPlace, GetCardPlace and card collection find it
        // later.
        var card = m_CardStore.FetchCard(_CardInfo);
        m_DealerCardHand.AddCard(card, new BaccaratDealerCardHand.CardPlaceDesc(_PlaceIndex, _Place));
        return card;
    }

    /// <summary>
    /// Gets the cell of the baccarat place.
    /// </summary>
    /// <returns>The cell.</returns>
    /// <param name="_Player">Player.</param>
    /// <param name="_CellType">_ cell type.</param>
    public BaccaratCell GetCell(PlayerBase _Player, BccCellType _CellType)
    {
        if (this.m_Places == null)
        {
            this.m_Places = new Dictionary<int, Place>();
        }

        // Reads PlaceIndex directly, so _Player must not be null. A place index outside 0..5 makes
        // GetPlace return null, and the following GetCell call then has no Place to use.
        var playerIndex = _Player.PlaceIndex;
        var place = this.GetPlace(playerIndex);
        return place.GetCell(_CellType);

    }

    /// <summary>
    /// Forwards to the dealer card hand and returns only the cards registered there through
    /// FetchCard or the deal actions.
    /// </summary>
    public List<Card> GetCardsForPlace(BaccaratCardPlaceInfo.CardOwner _PlaceType)
    {
        return m_DealerCardHand.GetCards(_PlaceType);
    }

    public int GetCardPlace(Card _Card)
    {
        return m_DealerCardHand.GetPlace(_Card);
    }

    #region Actions

    /// <summary>
    /// Pairs a payout amount with the cell it applies to. The parameterless constructor leaves
    /// Payout at 0.
    /// </summary>
    public class PayoutResult
    {
        public double Payout;
        public BccCellType CellType;

        public PayoutResult(double _Payout, BccCellType _Cell)
        {
            Payout = _Payout;
            CellType = _Cell;
        }

        public PayoutResult()
        {
        }
    }

    /// <summary>
    /// Settles one player's bets. The whole decision is deferred inside a dealer callback, so it
    /// runs only after previously queued dealer actions. Losing cells are raked first, then winners
    /// are paid through PayoutWin.
    /// </summary>
    public void Payout(PlayerBase _Player, BaccaratBetInfo[] _Bets, BaccaratPayoutInfo[] _Payouts,
                        bool _Instant = false,
                        Action _OnStart = null,
                        Action _OnFinish = null,
                        Action _OnDealerFinished = null)
    {
        var action = new BaccaratDealerCallback(() => {
            // Instant mode skips all animation and fires start, finish and dealer-finished, in
            // that order.
            if (_Instant)
            {
                _OnStart?.Invoke();
                _OnFinish?.Invoke();
                _OnDealerFinished?.Invoke();
                return;
            }

            // With no payouts every cell loses. Here dealer-finished fires before finish, the
            // reverse of the instant path.
            var payoutsNull = _Payouts == null || _Payouts.Length == 0;
            
            if (payoutsNull) {
                var allCells = new List<BccCellType>();
                foreach(var cell in BaccaratCell.ALLCELLTYPES) {
                    allCells.Add(cell);
                }
                PayoutLose(_Player, allCells, _Instant, _OnStart, () => {
                    _OnDealerFinished?.Invoke();
                    _OnFinish?.Invoke();
                });
                
            } else {
                // A cell counts as won only if its payout is positive. For example, payouts PLAYER
                // 20 and TIE 0 remove only PLAYER from the lose list, so the TIE chips are raked.
                var loseCells = new List<BccCellType>();
                foreach(var cell in BaccaratCell.ALLCELLTYPES) {
                    loseCells.Add(cell);
                }
                for (int i = 0; i < _Payouts.Length; i++)
                {
                    var payout = _Payouts[i];
                    if (payout.Amount > 0)
                    {
                        loseCells.Remove(payout.CellType);
                    }

                }
                // The loss step gets no start callback, so _OnStart reaches the caller only
                // through PayoutWin. PayoutWin is queued from the loss step's finish callback,
                // after a decision pause.
                PayoutLose(_Player, loseCells, _Instant, null, () => {
                    WaitForDecision();
                    PayoutWin(_Player, _Bets, _Payouts, _Instant, _OnStart, () => {
                        _OnFinish?.Invoke();
                    }, () => {
                        WaitForDecision();
                        _OnDealerFinished?.Invoke();
                    });
                });
            }          

        });
        DealerActionPool.Add(action);

    }

    /// <summary>
    /// Queues a plain callback, which runs when the dealer pool reaches it.
    /// </summary>
    public void DealerWait(Action _OnStart)
    {
        DealerActionPool.Add(new BaccaratDealerCallback(_OnStart));
    }

    /// <summary>
    /// The state changes immediately. The queued condition then holds the dealer pool until the
    /// hand status animation ends, so later dealer steps wait for it.
    /// </summary>
    public void UpdateHandStatus(BccCellType _Winner, bool _BankerPair, bool _PlayerPair)
    {
        m_Bcc.HandStatus.UpdateState(_Winner, _BankerPair, _PlayerPair);
        DealerActionPool.Add(new BaccaratDealerWaitForCondition(m_Bcc, delegate (bool _Instant)
        {
            return !m_Bcc.HandStatus.Animating;
        }));
    }

    

    /// <summary>
    /// Pays each winning cell in seat-dependent order. For each cell, the dealer adds any extra
    /// chips, then the player gathers the cell. A final callback credits any money not already
    /// shown. With no payouts it fires start, dealer-finished and finish at once.
    /// </summary>
    public void PayoutWin(PlayerBase _Player, BaccaratBetInfo[] _Bets, BaccaratPayoutInfo[] _Payouts,
                          bool _Instant = false,
                          Action _OnStart = null,
                          Action _OnFinish = null,
                          Action _OnDealerFinished = null)
    {

        if (_Payouts == null || _Payouts.Length == 0)
        {
            _OnStart?.Invoke();
            _OnDealerFinished?.Invoke();
            _OnFinish?.Invoke();
            return;
        }

        // The same onStart wrapper is handed to several actions. The flag makes _OnStart fire only
        // on the first call.
        var started = false;
        Action onStart = delegate
        {
            if (!started)
            {
                _OnStart?.Invoke();
            }
            started = true;
        };

        var sortedPayouts = new List<BaccaratPayoutInfo>();
        // Places 0..2 use the left pay order and the others the right. Payouts are visited only
        // for cell types in that list, and the list order decides the animation order.
        var sortKeys = _Player.PlaceIndex <= 2 ? BaccaratDealerPayChipsAction.CELLS_LEFT_PAY_SORTED : BaccaratDealerPayChipsAction.CELLS_RIGHT_PAY_SORTED;
        for (var i = 0; i < sortKeys.Count; i++)
        {
            var ct = sortKeys[i];
            var po = _Payouts.FirstOrDefault(r => r.CellType == ct);
            // A missing cell, or an amount below 0.01 in absolute value, produces no animation.
            if (po == null || System.Math.Abs(po.Amount) < 0.01)
            {
                continue;
            }

            sortedPayouts.Add(po);
        }

        var totalAmount = 0.0;

        foreach (var payout in sortedPayouts)
        {
            var ct = payout.CellType;
            var cellbet = GetCellAmount(ct, _Bets);
            // The part of the payout the dealer must add on top of the player's own stake. For
            // example, a bet of 10 paid 20 gives a deposit of 10. A payout equal to the bet gives
            // 0, so no extra stack is made.
            var deposit = payout.Amount - cellbet;

            // The full payout, stake included, is what gets credited. It is added to totalAmount
            // so the final callback can credit whatever was not shown per cell.
            var winAmount = payout.Amount;
            totalAmount += winAmount;


            var stacksToTake = new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>();

            // dealer put additional chips in cell
            if (deposit > 0)
            {
                var stack = new TableChipStack();

                // Breaks the deposit (truncated to whole units by the long cast) into chips,
                // limited by ChipStackLimit.
                var additionalchips = ChipMath.ChangeChips(m_Bcc, (long)deposit, true, ChipStackLimit);

                var storeAction = new BaccaratDealerPayChipsAction(m_Bcc, _Player, ct, m_ChipStore, stack,
                    deposit, additionalchips, _Instant, () => {
                        // Starts the player-side effects only when the chips actually arrive, and
                        // only for a player still in the game.
                        onStart();//push dealer action by player action


                        if (_Player.InGame())
                        {
                            var playerView = m_Bcc.GUIPlayersAnim.GetPlayerView(_Player.PlaceIndex);
                            if (playerView.IsNotNULL())
                            {
                                playerView.EnableWinnerEffect(float.MaxValue);
                            }

                            m_Bcc.Miscellaneous.ShowWinStackValue((_Player as PlayerBaccarat), ct, winAmount);
                            (_Player as PlayerBaccarat).PlayWinSound();
                            (_Player as PlayerBaccarat).PlayChipsComeSound();
                        }
                    }, () => {
                        WaitForDecision();
                    }
                );
                DealerActionPool.Add(storeAction);

                // The dealer's new stack is gathered together with the cell's own chips in one
                // request list.
                stacksToTake.Add(new BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest(stack));

            }

            // rake player money from cell
            stacksToTake.Add(new BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest(GetCell(_Player, ct).Chips));

            // Set by the gather action's last callback. Together with an idle player pool, it is
            // what lets the wait condition pass.
            var lastWasTaken = false;
            // The wait condition passes once the player's gather has finished, or once the
            // player's pool has no current action, for example when the animation was skipped. The
            // second delegate queues the gather on that player's own pool.
            var playerTakeAction = new BaccaratDealerWaitForCondition(m_Bcc, delegate (bool _WaitInstant)
                {
                    // if player skip animation
                    return lastWasTaken || !HasPlayerAction(_Player.PlaceIndex);
                },
                delegate
                {
                    // send player action puts chips to dealer master tray

                    // if player skips animation - we show money differently
                    // after player money animated to target, it will update balance
                    var moneyShown = false;

                    var gatherAction = new BaccaratHumanPlayerMultiTakeBetAction(_Player,
                        stacksToTake, this, m_Bcc,
                        onStart, (BccCellType cellType, List<Chip> chips) => {
                            // Credits this cell's win once, on the first chip batch, and removes
                            // it from totalAmount so the closing callback does not credit it
                            // twice.
                            if (!moneyShown) {
                                ShowMoneyChanged(_Player, winAmount);
                                totalAmount -= winAmount;
                                moneyShown = true;
                            }
                        }, null, () => {
                            lastWasTaken = true;
                        }
                    );

                    // Goes to the seat's pool, not the dealer pool, so the gather animates
                    // independently while the dealer waits on the condition above.
                    m_PlayerPoolList[_Player.PlaceIndex].Add(gatherAction);
                }, false);

            DealerActionPool.Add(playerTakeAction);
        }

        // send action to show money change - it is last action
        DealerActionPool.Add(new BaccaratDealerCallback(() =>
        {

            // Credits only the part not already shown. For example, with wins of 20 and 10 where
            // only the first gather reported chips, totalAmount is 10 here. If neither reported,
            // it is the full 30. ShowMoneyChanged ignores values below 0.01.
            ShowMoneyChanged(_Player, totalAmount);

            if (_Player.InGame())
            {
                var view = m_Bcc.GUIPlayersAnim.GetPlayerView(_Player.PlaceIndex);
                if (view.IsNotNULL())
                {
                    view.EndWinnerEffectWithFade();
                }
            }


            _OnDealerFinished?.Invoke();
            _OnFinish?.Invoke();
        }));

    }


    /// <summary>
    /// Player loses
    /// </summary>
    /// <param name="_Player">_ player.</param>
    /// <param name="_LoseCells">_ lose cells.</param>
    /// <param name="_Instant">If set to <c>true</c> _ instant.</param>
    /// <param name="_OnStart">_ on start.</param>
    /// <param name="_OnFinish">_ on finish.</param>
    public void PayoutLose(PlayerBase _Player, List<BccCellType> _LoseCells, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null)
    {
        // Gathers the non-empty chip stacks of the listed cells and queues one dealer action that
        // takes them all. Its finish adds a decision pause before _OnFinish.
        var place = GetPlace(_Player);
        var cells = place.GetCells();
        var stacks = new List<TableChipStack>();
        for (var i = 0; i < cells.Count; i++)
        {
            // The cell type is read before the null check below, so the entries in cells are
            // expected to be non-null.
            if (!_LoseCells.Contains(cells[i].CellType))
            {
                continue;
            }

            var cell = cells[i];
            if (cell == null)
            {
                continue;
            }

            var cellchipstack = cell.Chips;

            // Empty stacks are left out, so a player with no losing chips still gets an action,
            // just with no stacks.
            if (cellchipstack.Count > 0)
            {
                stacks.Add(cellchipstack);
            }
        }

        var dealerAction = new BaccaratDealerStoreChipsAction(m_Bcc, _Player, stacks, _Instant, _OnStart, () => {
            WaitForDecision(_Instant);
            _OnFinish?.Invoke();
        });
        DealerActionPool.Add(dealerAction);
    }

    /// <summary>
    /// Queues a step whose body passes the action's exit callback to Dealer.WaitForDecision. The
    /// dealer therefore decides when the pool moves past this step.
    /// </summary>
    public virtual void WaitForDecision(bool _Instant = false)
    {
        var waitAction = new BaccaratDealerSeed(m_Bcc, delegate (Action _Exit, bool Instant) {
            this.Dealer.WaitForDecision(_Exit);
        }, _Instant);
        DealerActionPool.Add(waitAction);
    }

    /// <summary>
    /// Nothing is queued right away: the collect action is created and added only when the dealer
    /// calls back from WaitForDecision.
    /// </summary>
    public virtual void CollectCards(Action _OnStart = null,
                                    Action _OnFinish = null,
                                    bool _Instant = false)
    {
        this.m_Bcc.Dealer.WaitForDecision(delegate
        {
            var collectAction = new BaccaratDealerCollectCardsAction(m_Bcc, m_DealerCardHand, _OnStart, () => {
                _OnFinish?.Invoke();
            }, _Instant);
            DealerActionPool.Add(collectAction);

        });
    }

    /// <summary>
    /// On finish, the shoe display is reset to the new shoe (honouring _Instant), then a decision
    /// pause is queued, then _OnFinish runs.
    /// </summary>
    public void Shuffle(ShoeInfo _Shoe, Action _OnStart = null, Action _OnFinish = null, bool _Instant = false)
    {
        var shoe = _Shoe;
        var action = new BaccaratDealerShuffleAction(m_Bcc, shoe, m_DealerCardHand,
            () => {
                _OnStart?.Invoke();
            },
            () =>
            {

                m_Bcc.TableSetup.BaccaratGameShoose.Reset(shoe, _Instant);
                WaitForDecision();
                _OnFinish?.Invoke();
            }
            , _Instant);

        DealerActionPool.Add(action);

    }

    /// <summary>
    /// Deals the specified cards.
    /// </summary>
    public void Deal(BaccaratCardPlaceInfo[] _DealCards, int _YellowCardIndex = -1,
                     Action _OnStart = null, Action _OnFinish = null, Action<Card> _OnFinishDealCard = null,
                     bool _Instant = false)
    {

        // The start wrapper forwards _OnStart on every call. It resets the discard box and shoe
        // display, plus the yellow card number when a yellow card is held, only on the first call.
        var reseted = false;
        Action start = delegate
        {
            _OnStart?.Invoke();

            if (!reseted)
            {
                m_Bcc.TableSetup.DiscardCardsBox.Reset((m_Bcc.Session.Table as BaccaratTableInfo).Shoe, _DealCards.Length);
                m_Bcc.TableSetup.BaccaratGameShoose.Reset((m_Bcc.Session.Table as BaccaratTableInfo).Shoe);
                if (m_DealerCardHand.YellowCard != null)
                {
                    m_Bcc.TableSetup.BaccaratGameShoose.ResetYellowCardNumber();
                }

                reseted = true;
            }
        };


        // An empty deal still goes through the dealer pool, so start and _OnFinish run in queue
        // order rather than immediately.
        if (_DealCards.Length == 0)
        {
            DealerWait(delegate
            {
                start();
                _OnFinish?.Invoke();
            });

            return;
        }

        // dealCount counts the queued deal steps. Each finish callback decrements it, and
        // _OnFinish runs from whichever one brings it to zero. bCount and bDealCount record
        // whether a bank or player third card was queued, for the yellow card arithmetic.
        var dealCount = 0;
        var bCount = 0;
        var bDealCount = 0;
        var cards = new List<BaccaratCardPlaceInfo>();

        BaccaratCardPlaceInfo dealB = null;
        BaccaratCardPlaceInfo cardInfo = null;

        // Splits the request into initial cards, a bank third card and a player third card. If
        // more than one third card exists for the same side, the last one is kept.
        for (var i = 0; i < _DealCards.Length; i++)
        {
            var card = _DealCards[i];
            if (!card.IsThirdCard())
            {
                cards.Add(card);
                continue;
            }

            if (card.PlaceType == BaccaratCardPlaceInfo.CardOwner.BANK)
            {
                dealB = card;
                continue;
            }

            if (card.PlaceType == BaccaratCardPlaceInfo.CardOwner.PLAYER)
            {
                cardInfo = card;
            }
        }

        // Exactly four initial cards are dealt together, with the yellow card handled inside that
        // action. Any other count of initial cards is not dealt here.
        if (cards.Count == 4)
        {
            dealCount++;
            Deal4CardsWithYellow(cards.ToArray(), _YellowCardIndex, start, delegate
            {

                dealCount--;
                WaitForDecision();
                if (_OnFinish != null && dealCount <= 0)
                {
                    _OnFinish();
                }
            }, _OnFinishDealCard, _Instant);
        }

        // dealer thinks but no action - we need to deal yellow card;
        else if (_YellowCardIndex == 0)
        {
            // yellow card first in a hand - need to deal it in player place 6
            dealCount++;
            // Only reached when there are not four initial cards and the yellow card index is 0,
            // so the yellow card is dealt on its own.
            DealYellowCard(
                start,
                       delegate
                       {
                           dealCount--;
                           WaitForDecision();
                           if (_OnFinish != null && dealCount <= 0)
                           {
                               _OnFinish();
                           }
                       },
                       _Instant);
        }

        if (dealB != null)
        {
            dealCount++;
            bCount++;
            // Bank third card. Its start uses _OnStart directly, so the one-time reset in start
            // does not run from this step.
            DealB(dealB, delegate
            {
                _OnStart?.Invoke();
            }, delegate
            {
                dealCount--;
                WaitForDecision();
                if (_OnFinish != null && dealCount <= 0)
                {
                    _OnFinish();
                }
            }, _OnFinishDealCard, _Instant);

            // yellow card is a 3rd card in a hand - so dealt with new card
            if ((_YellowCardIndex - bCount - cards.Count) == 1)
            {
                dealCount++;
                DealYellowCard(delegate
                {
                    _OnStart?.Invoke();
                }
                , delegate
                {
                    dealCount--;
                    WaitForDecision();
                    if (_OnFinish != null && dealCount <= 0)
                    {
                        _OnFinish();
                    }
                }
                , _Instant);
            }

        }

        // The player third card is queued after the bank third card and any yellow card queued
        // with it.
        if (cardInfo != null)
        {
            bDealCount++;
            dealCount++;
            DealP(cardInfo, delegate
            {
                _OnStart?.Invoke();
            }, delegate
            {
                dealCount--;
                WaitForDecision();
                if (_OnFinish != null && dealCount <= 0)
                {
                    _OnFinish();
                }
            }, _OnFinishDealCard, _Instant);

            // yellow card is a 3rd card in a hand - so dealt with new card
            if ((_YellowCardIndex - bCount - bDealCount - cards.Count) == 1)
            {
                dealCount++;
                DealYellowCard(
                    start,
                    delegate
                    {
                        dealCount--;
                        WaitForDecision();
                        if (_OnFinish != null && dealCount <= 0)
                        {
                            _OnFinish();
                        }
                    },
                    _Instant);
            }

        }
    }


    public virtual void WaitForCellAndPlayerActionsDone()
    {
        // Queues a step that receives this animator and has no completion callback.
        DealerActionPool.Add(new BaccaratDealerWaitCellAndPlayerActionsDone(this, null));
    }

    public virtual void Deal4CardsWithYellow(BaccaratCardPlaceInfo[] _Cards, int _YellowCardIndex = -1,
        Action _OnStart = null, Action _OnFinish = null, Action<Card> _OnFinishDealCard = null, bool _Instant = false)
    {
        // Deals the four opening cards as a single dealer action. Its finish queues a non-instant
        // decision pause before _OnFinish.
        var action = new BaccaratDealer4CardsWithYellowCardsAction(m_Bcc, _Cards, _YellowCardIndex, m_DealerCardHand, _OnStart, () => {
            WaitForDecision(false);
            _OnFinish?.Invoke();
        }, _OnFinishDealCard, _Instant);

        DealerActionPool.Add(action);
    }

    public virtual void DealP(BaccaratCardPlaceInfo _NewCard, Action _OnStart = null, Action _OnFinish = null, Action<Card> _OnFinishDealCard = null, bool _Instant = false)
    {
        // Player third-card action. Like DealB and DealYellowCard, its finish queues a decision
        // pause and then calls the caller's finish.
        var action = new BaccaratDealerPDealAction(m_Bcc, _NewCard, _OnStart,
                                                    () => {
                                                        WaitForDecision();
                                                        _OnFinish?.Invoke();
                                                    }, _OnFinishDealCard, _Instant);

        DealerActionPool.Add(action);
    }

    public virtual void DealYellowCard(Action _OnStart, Action _OnFinish, bool _Instant = false)
    {
        // The action is always created with false for its last argument, whatever _Instant is.
        var action = new BaccaratDealYellowCardAction(m_Bcc, m_DealerCardHand, _OnStart,
                                                        () => {
                                                            WaitForDecision();
                                                            _OnFinish?.Invoke();
                                                        }
                                                        , false);

        DealerActionPool.Add(action);
    }

    public virtual void DealB(BaccaratCardPlaceInfo _NewCard, Action _OnStart = null,
                              Action _OnFinish = null, Action<Card> _OnFinishDealCard = null, bool _Instant = false)
    {
        var action = new BaccaratDealerBDealAction(m_Bcc, _NewCard, _OnStart,
                                                    () => {
                                                        WaitForDecision();
                                                        _OnFinish?.Invoke();
                                                    }, _OnFinishDealCard, _Instant);

        DealerActionPool.Add(action);
    }

    /// <summary>
    /// Collects the stack.
    /// </summary>
    /// <returns>The stack.</returns>
    /// <param name="_Player">_ player.</param>
    /// <param name="_Stack">_ stack.</param>
    /// <param name="_Instant">If set to <c>true</c> _ instant.</param>
    public void CollectStack(PlayerBaccarat _Player, TableChipStack _Stack, bool _Instant)
    {
        // With no animation wanted, or a player who has left, the stack is utilised on the spot
        // instead of being moved.
        if (_Instant || !_Player.InGame())
        {
            _Stack.Utilize();
            return;
        }

        // Moves the stack to the player's tray on the dealer pool. The same tray is passed for
        // both tray arguments.
        var action = new BaccaratPlayerCollectChipsAction(_Player,
            _Stack, m_Bcc.GetPlayerTray(_Player.PlaceIndex),
            m_Bcc.GetPlayerTray(_Player.PlaceIndex), null, null, _Instant);

        DealerActionPool.Add(action);
    }


    /// <summary>
    /// Runs in a dealer callback. It creates one chip of the given type at _From and animates it
    /// into the player's tray on that player's own pool.
    /// </summary>
    public void MoveFakeChipInTray(PlayerBaccarat _Player, ChipType _ChipType, Vector3 _From)
    {
        DealerWait(delegate
        {
            if (!_Player.InGame())
            {
                return;
            }

            // Player pools exist only for seats 0..4, so other indices are ignored.
            if (_Player.PlaceIndex < 0 || _Player.PlaceIndex > 4)
            {
                return;
            }

            var chip = m_Bcc.ChipStore.CreateChip(_Player, _ChipType, false);
            chip.transform.position = _From;
            var ts = new TableChipStack();
            ts.Add(chip);
            var action = new BaccaratPlayerCollectChipsAction(_Player, ts,
                m_Bcc.GetPlayerTray(_Player.PlaceIndex),
                m_Bcc.GetPlayerTray(_Player.PlaceIndex), null, null, false);

            m_PlayerPoolList[_Player.PlaceIndex].Add(action);
        });
    }

    public void UpdateBet(PlayerBaccarat _Player, List<BccCellType> _CellTypes, bool _Instant)
    {
        DealerWait(delegate
        {
            // The action type depends on whether the player is a manual player. Both are queued on
            // the player's pool once the dealer pool reaches this callback. Unlike UpdateAllBets,
            // no seat range check is made here.
            if (_Player is PlayerManualBaccarat)
            {
                var action = new BaccaratManualUpdateBetsAction(m_Bcc, _Player, _CellTypes, _Instant);
                m_PlayerPoolList[_Player.PlaceIndex].Add(action);
            }
            else
            {
                var action = new BaccaratHumanUpdateBetsAction(_Player, m_Bcc, _CellTypes, _Instant);
                m_PlayerPoolList[_Player.PlaceIndex].Add(action);
            }
        });

    }

    public void UpdateAllBets(PlayerBaccarat _Player, bool _Instant, Action _OnFinish = null)
    {
        DealerWait(delegate
        {
            if (!_Player.InGame())
            {
                return;
            }

            if (_Player.PlaceIndex < 0 || _Player.PlaceIndex > 4)
            {
                return;
            }

            // Refreshes the five bet cells for this seat.
            var cells = new List<BccCellType>()
            {
                BccCellType.PLAYER, BccCellType.BANK, BccCellType.TIE, BccCellType.PLAYERPAIR, BccCellType.BANKPAIR
            };

            if (_Player is PlayerManualBaccarat)
            {
                var action = new BaccaratManualUpdateBetsAction(m_Bcc, _Player, cells, _Instant);
                m_PlayerPoolList[_Player.PlaceIndex].Add(action);
            }
            else
            {
                var action = new BaccaratHumanUpdateBetsAction(_Player, m_Bcc, cells, _Instant);
                m_PlayerPoolList[_Player.PlaceIndex].Add(action);
            }

            // Queued on the same player pool after the update, so _OnFinish runs once that pool
            // has finished the update action.
            if (_OnFinish != null)
            {
                var a = new BaccaratDealerCallback(() => {
                    _OnFinish();
                });
                m_PlayerPoolList[_Player.PlaceIndex].Add(a);
            }

        });

    }



    /// <summary>
    /// Waits until cell and player actions are done, then queues the reposition. Both go to
    /// m_DealerPool directly, not through the overridable DealerActionPool.
    /// </summary>
    public void RepositionPlayers(int _AccountPlace, Action _Start = null, Action _Finish = null, Action _StartMoving = null, bool _Instant = false)
    {
        var doneAction = new BaccaratDealerWaitCellAndPlayerActionsDone(this, () => {
            var action = new GUIPlayersRepositionAction(m_Bcc, _AccountPlace, _Start, _Finish, _StartMoving, _Instant);
            m_DealerPool.Add(action);
        });

        m_DealerPool.Add(doneAction);
    }

    /// <summary>
    /// Returns true if any of the five player pools, or any cell pool of places 0..4, has a current
    /// action. It stops at the first one found.
    /// </summary>
    public bool HasCellOrPlayerActions()
    {
        for (var i = 0; i < 5; i++)
        {

            if (m_PlayerPoolList[i].Current != null)
            {
                return true;
            }
        }

        for (var i = 0; i < 5; i++)
        {
            var place = m_Bcc.GUITabloControl.GetCells(i);
            for (var j = 0; j < place.Count; j++)
            {
                var pool = place[j].ActionPool;
                if (pool.Current != null)
                {
                    return true;
                }
            }

        }

        return false;
    }

    /// <summary>
    /// Indices outside 0..4 log a warning and count as no action.
    /// </summary>
    public bool HasPlayerAction(int _PlaceIndex)
    {
        if (_PlaceIndex >= 5 || _PlaceIndex < 0)
        {
            Print.LogWarning("Invalid player place index: " + _PlaceIndex);
            return false;
        }

        return m_PlayerPoolList[_PlaceIndex].Current != null;
    }

    #endregion

    #region Dealing

    /// <summary>
    /// Bounds are checked against the avatars actually found, so a seat whose node was missing
    /// yields null or a shifted entry.
    /// </summary>
    public PlayerHands GetPlayerHands(int _Index)
    {
        if (_Index < 0 || _Index > m_PlayerAvatars.Count - 1)
        {
            return null;
        }
        else
        {
            return m_PlayerAvatars[_Index];
        }
    }

    public delegate TableChipStack GetChipStackDelegate();

    #endregion

    /// <summary>
    /// Drops everything in flight. It resets the dealer pool, dealer and avatars, queues an instant
    /// decision pause on the emptied pool, removes dealt and yellow cards, clears places 0..4 and
    /// their trays, then resets the card store and the win, status and score displays.
    /// </summary>
    public virtual void HardReset()
    {
        DealerActionPool.Reset();
        Dealer.Reset();
        for (var i = 0; i < m_PlayerAvatars.Count; i++)
        {
            m_PlayerAvatars[i].Reset();
        }

        WaitForDecision(true);

        m_DealerCardHand.ClearCards();
        m_DealerCardHand.UtilizeYellowCard();

        for (var i = 0; i < 5; i++)
        {
            var pla = GetPlace(i);
            if (pla != null)
            {
                ClearPlace(pla, pla.PlaceIndex);
            }
        }

        m_CardStore.HardReset();

        m_Bcc.GUITabloControl.ResetWinCells();

        m_Bcc.HandStatus.ResetState(true);

        m_Bcc.HandScores.ShowLogo(true);
    }

    public Vector3 TopOrigin()
    {
        return new Vector3(0f, 0f, -2.86f);
    }

    /// <summary>
    /// Finishes and clears this place's cell animations, chips and player pool, but leaves the
    /// player's tray untouched.
    /// </summary>
    public void ResetPlace(PlayerBase _Player)
    {
        var place = GetPlace(_Player);
        ResetChipPlace(place);
    }

    public void ClearCards()
    {
        m_DealerCardHand.ClearCards();
    }

    /// <summary>
    /// Clearing cards waits until the collect action has finished, because finish runs from its
    /// completion. The start callback is left empty.
    /// </summary>
    public void Reset(Action _OnFinish)
    {
        // clear cards at end of timer (after shoe gatheres) if it is possible
        Action finish = delegate
        {
            m_DealerCardHand.ClearCards();
            WaitForDecision(true);
            _OnFinish?.Invoke();
        };
        CollectCards(delegate
        {
        },
        delegate
        {
            finish();
        });
    }

    /// <summary>
    /// Ignores null players and seats outside 0..4. Otherwise it clears the place and tray, then
    /// refreshes the tray for this player.
    /// </summary>
    public void RegisterPlayer(PlayerBaccarat _Player)
    {
        if (_Player == null)
        {
            return;
        }

        if (_Player.PlaceIndex < 0 || _Player.PlaceIndex > 4)
        {
            return;
        }

        ClearPlace(GetPlace(_Player));

        m_Bcc.GetPlayerTray(_Player.PlaceIndex).Refresh(_Player, true);
    }

    /// <summary>
    /// Clears the place and tray without refreshing, and without the seat range check done in
    /// RegisterPlayer.
    /// </summary>
    public void UnregisterPlayer(PlayerBaccarat _Player)
    {
        if (_Player == null)
        {
            return;
        }

        ClearPlace(GetPlace(_Player));
    }

    #region internal methods

    private void ShowMoneyChanged(PlayerBase _Player, double _Money)
    {
        // Amounts under 0.01 in absolute value are ignored, for example 0.004, as are changes for
        // players no longer in the game. Otherwise the player's money is updated even if no view
        // exists.
        if (System.Math.Abs(_Money) < 0.01 || !_Player.InGame())
        {
            return;
        }

        _Player.Money += _Money;

        var playerview = m_Bcc.GUIPlayersAnim.GetPlayerView(_Player.PlaceIndex);
        if (playerview.IsNotNULL())
        {
            playerview.ShowMoneyChanged(_Money);
        }
    }

    private void ClearPlace(Place _Place)
    {
        ClearPlace(_Place, _Place.PlaceIndex);
    }

    private void ClearPlace(Place _Place, int _PlaceIndex)
    {
        ResetChipPlace(_Place);
        m_Bcc.GetPlayerTray(_PlaceIndex).Clear();
    }

    /// <summary>
    /// Returns the first bet matching the cell, or 0. For example, with no TIE bet, a TIE payout is
    /// treated entirely as deposit.
    /// </summary>
    private double GetCellAmount(BccCellType _CellType, BaccaratBetInfo[] _Bets)
    {
        foreach (var b in _Bets)
        {
            if (b.CellType == _CellType)
            {
                return b.Amount;
            }
        }

        return 0;

    }

    /// <summary>
    /// Two passes over the cells: every cell pool is reset first, so no running animation touches a
    /// cell while the second pass clears it. The seat's player pool is reset last.
    /// </summary>
    private void ResetChipPlace(Place _Place)
    {
        var cells = m_Bcc.GetCells(_Place.PlaceIndex);
        for (var i = 0; i < cells.Count; i++)
        {
            var cell = cells[i];

            // immediately finish all cell animations on finish (if it could not finished) 
            if (cell.ActionPool != null)
            {
                cell.ActionPool.Reset();
            }
        }

        for (var i = 0; i < cells.Count; i++)
        {
            var cell = cells[i];
            cell.Clear();
        }

        // immediately finish all player actions on finish (if it could not finished) 
        m_PlayerPoolList[_Place.PlaceIndex].Reset();
    }

    #endregion

    #region Player Place Status

    /// <summary>
    /// Lightweight handle for one seat. It keeps no cell state of its own and forwards every call
    /// to the game with its place index.
    /// </summary>
    public class Place
    {
        private Baccarat m_Bcc;
        public int PlaceIndex;

        public Place(Baccarat _Bcc, int _PlaceIndex)
        {
            m_Bcc = _Bcc;
            PlaceIndex = _PlaceIndex;
        }

        public BaccaratCell GetCell(BccCellType _CellType)
        {
            return m_Bcc.GetCell(_CellType, PlaceIndex);
        }

        public List<BaccaratCell> GetCells()
        {
            return m_Bcc.GetCells(PlaceIndex);
        }

        /// <summary>
        /// Only cells that have an action pool are touched: each one is cleared and then its pool
        /// component is destroyed immediately.
        /// </summary>
        public void Uninitialize()
        {
            var cells = m_Bcc.GetCells(PlaceIndex);
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                if (cell.ActionPool != null)
                {
                    cell.Clear();
                    DestroyImmediate(cell.ActionPool);
                }
            }
        }
    }

    #endregion


}
