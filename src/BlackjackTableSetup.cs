/*
 * Finds the blackjack table's scene anchors by child name when Init runs and exposes them as
 * properties for placing cards, chips, avatars and labels; the anchor properties stay null until
 * then. Each of the three seats becomes a PlayerPlaceConfig holding HandPlaceConfig slots for
 * one-hand and two-hand layouts, and GetHand picks a slot from a hand's position among the current
 * hands. Init also builds the dealer trays and starts the discard box empty and the card shoe
 * full.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ChipsSystem;
using Object = UnityEngine.Object;

public class BlackjackTableSetup : MonoBehaviour
{
    public class HandPlaceConfig
    {
        /// <summary>
        /// Each anchor is looked up by child name; Transform.Find returns null for a missing child,
        /// so StackPlaces starts with three entries, some possibly null.
        /// </summary>
        public HandPlaceConfig(Transform _HandRoot)
        {
            HandRoot = _HandRoot;
            StackPlaces = new List<Transform>();
            StackPlaces.Add(_HandRoot.Find("StackPlace0"));
            StackPlaces.Add(_HandRoot.Find("StackPlace1"));
            StackPlaces.Add(_HandRoot.Find("StackPlace2"));
            CardPlace = _HandRoot.Find("CardsPlace");
            ScoresPlace = _HandRoot.Find("HandStatusPlace");
        }

        public Transform HandRoot { get; private set; }
        public Transform CardPlace { get; private set; }
        public List<Transform> StackPlaces { get; private set; }
        public Transform ScoresPlace { get; private set; }
    }

    public class PlayerPlaceConfig
    {
        public PlayerPlaceConfig(PlayerChipTray _TrayPlace, Transform _HandsRoot, Transform _BetPlace, Transform _AvatarPlace,
            Transform _Insurance, Transform _InsurancePay, Transform _BetsZone, Transform _StackValue)
        {
            StackValue = _StackValue;
            TrayPlace = _TrayPlace;
            BetPlace = _BetPlace;
            BetsZone = _BetsZone;
            HandUp = _HandsRoot.Find("CardsPlace");
            // Hands[n - 1] holds the layout for n hands: Hands[0] has the single slot from
            // Hands1/Hand0, and Hands[1] has the two slots from Hands2/Hand0 and Hands2/Hand1.
            Hands = new HandPlaceConfig[2][];
            for (int i = 1; i <= 2; i++)
            {
                Hands[i - 1] = new HandPlaceConfig[i];
                Transform hands = _HandsRoot.Find("Hands" + i);
                for (int j = 0; j < i; j++)
                    Hands[i - 1][j] = new HandPlaceConfig(hands.Find("Hand" + j));
            }
            Insurance = _Insurance;
            InsurancePay = _InsurancePay;
            AvatarPlace = _AvatarPlace;
        }

        public Transform Insurance { get; private set; }
        public Transform InsurancePay { get; private set; }

        public PlayerChipTray TrayPlace { get; private set; }

        public HandPlaceConfig[][] Hands { get; private set; }

        public Transform BetPlace { get; private set; }

        public Transform AvatarPlace { get; private set; }

        public Transform HandUp { get; private set; }

        public Transform BetsZone { get; private set; }

        public Transform StackValue { get; private set; }

        /// <summary>
        /// Finds the position of the hand numbered _Id in _Ids and returns that slot of the layout
        /// for _Ids.Length hands; for example, numbers {4, 7} with _Id 7 give Hands[1][1]. With no
        /// match or an empty array, the single-hand slot Hands[0][0] is returned. _Ids may hold at
        /// most two entries, as Hands only has layouts for one and two hands.
        /// </summary>
        public HandPlaceConfig GetHand(int _Id, params BlackjackHandInfo[] _Ids)
        {
            for (int i = 0; i < _Ids.Length; i++)
                if (_Ids[i].Number == _Id)
                    return (Hands[_Ids.Length - 1][i]);

            return (Hands[0][0]);
        }

        /// <summary>
        /// Same lookup as above, for plain hand numbers instead of BlackjackHandInfo.
        /// </summary>
        public HandPlaceConfig GetHand(int _Id, params int[] _Ids)
        {
            for (int i = 0; i < _Ids.Length; i++)
                if (_Ids[i] == _Id)
                    return (Hands[_Ids.Length - 1][i]);

            return (Hands[0][0]);
        }
    }

    public List<PlayerPlaceConfig> PlayerPlaces { get; private set; }
    public DealerTrayCollection DealerTrays { get; private set; }
    public Transform DealersHand { get; private set; }
    public Transform Deck { get; private set; }
    public Transform DeckBox { get; private set; }
    public Transform PyaoutWinPlace { get; private set; }
    public List<Transform> LosePlaces { get; private set; }
    public Transform InsurancePlace { get; private set; }
    public Transform DealerCardUpPoint { get; private set; }
    public Transform Shoose { get; private set; }
    public Transform UpPlayerPoint { get; private set; }
    public Transform DealerScoresPlace { get; private set; }
    public TrayMaster TrayMaster { get; private set; }
    public float PlaneY { get { return 2.781f; } }
    public int DealerTrayMaxHeight { get { return 36; } }
    public DiscardCardsBox DiscardCardsBox { get; private set; }
    public GameShoose CardsGameShoose { get; private set; }


    /// <summary>
    /// Seat and dealer tray setup runs first, then the remaining anchors are found under this
    /// table. DealerCardUpPoint and UpPlayerPoint are instead children of the GUI camera of _BJ,
    /// which must already be set.
    /// </summary>
    public void Init(Blackjack _BJ)
    {
        InitPlayerPlaces();
        InitDealerTrays();

        PyaoutWinPlace = transform.Find("PyaoutWinPlace");
        InsurancePlace = transform.Find("InsurancePlace");
        Shoose = transform.Find("Shoose");
        TrayMaster = transform.Find("PlayersTray").gameObject.GetComponent<TrayMaster>();
        DealersHand = transform.Find("DealersHand").Find("DealerCardBottomPoint");
        DealerCardUpPoint = _BJ.GUICamera.transform.Find("DealerCardUpPoint");
        UpPlayerPoint = _BJ.GUICamera.transform.Find("UpCardPoint");
        DealerScoresPlace = transform.Find("DealersHand").Find("HandStatusPlace");
        Deck = transform.Find("Deck");
        DeckBox = transform.Find("DeckBox");
        // LosePlaces starts empty, and nothing in this class adds to it.
        LosePlaces = new List<Transform>();
        DiscardCardsBox = transform.Find("DiscardBox").gameObject.GetComponent<DiscardCardsBox>();
        CardsGameShoose = transform.Find("CardsShoose").gameObject.GetComponent<GameShoose>();
        // The discard box starts with an empty shoe state and the card shoe with a full one.
        DiscardCardsBox.Init(ShoeInfo.Empty());
        CardsGameShoose.Init(ShoeInfo.Full());
    }

    private void InitDealerTrays()
    {
        TrayPositions _tp = transform.Find("DealersTray").GetComponent<TrayPositions>();
        // Built from the TrayPositions on the DealersTray child and given DealerTrayMaxHeight.
        DealerTrays = new DealerTrayCollection(_tp, DealerTrayMaxHeight);
    }

    private void InitPlayerPlaces()
    {
        PlayerPlaces = new List<PlayerPlaceConfig>();
        // Three seats, indices 0 to 2, each read from the PlayerPlacesConfig child named by its
        // index.
        for (int i = 0; i < 3; i++)
            PlayerPlaces.Add(InitPlayerPlace(i));
    }

    private PlayerPlaceConfig InitPlayerPlace(int _Index)
    {
        Transform _place = transform.Find("PlayerPlacesConfig").Find(_Index.ToString());
        PlayerPlaceConfig _pp = new PlayerPlaceConfig(
            _place.Find("TrayPlace").GetComponent<PlayerChipTray>(),
            _place.Find("HandsRoot"),
            _place.Find("BetPlace"),
            _place.Find("AvatarPlace"),
            _place.Find("Insurance"),
            _place.Find("InsurancePay"),
            _place.Find("BetZone"),
            _place.Find("StackValue")
            );
        return _pp;
    }

}
