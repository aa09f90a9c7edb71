/*
 * Resolves named child transforms of the table root into typed references for the rest of the
 * baccarat scene. Nothing is resolved until Init is called with the Baccarat instance, so every
 * property reads null before that. Init looks up fixed child names, then builds five player
 * places, the dealer trays, the bet-cell balloon points and the card slots, and gives the table's
 * shoe to the discard box and the game shoe. OnDestroy forwards to those two components once they
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaccaratTableSetup : MonoBehaviour
{
    public DealerTrayCollection DealerTrays { get; private set; }

    public List<PlayerPlaceConfig> PlayerPlaces { get; private set; }

    public Dictionary<BccCellType, Transform> BalloonPoints { get; private set; }

    public Dictionary<int, Transform> CardPlaces { get; private set; }

    public Transform YellowCardPlace { get; private set; }

    public Baccarat Bcc { get; private set; }

    public ChipsSystem.TrayMaster PlayersTrayMaster { get; private set; }

    public Transform Shoose { get; private set; }

    public Transform Deck { get; private set; }

    public Transform DeckBox { get; private set; }

    public Transform DealersPlace { get; private set; }

    public Transform DealersScoresPlace { get; private set; }

    public Transform DealerScoreLeft { get; private set; }

    public Transform DealerScoreRight { get; private set; }

    public Transform DealerScoreCenter { get; private set; }

    public Transform TutorialShadow { get; private set; }

    public Transform CardRoot { get; private set; }

    public float PlaneY
    {
        get
        {
            return 2.781f;
        }
    }

    public Transform DealersSoundPoint { get; private set; }

    /// <summary>
    /// Passed as the height limit when the dealer tray collection is built.
    /// </summary>
    public int DealerTrayMaxHeight
    {
        get
        {
            return 28;
        }
    }

    public DiscardCardsBox DiscardCardsBox { get; private set; }

    public GameShoose BaccaratGameShoose { get; private set; }

    public void Init(Baccarat _Bcc)
    {
        Bcc = _Bcc;
        // Lookups use exact child names; a name that is not found leaves its property null.
        Shoose = transform.Find("Shoose");
        PlayersTrayMaster = transform.Find("PlayersTray").gameObject.GetComponent<ChipsSystem.TrayMaster>();
        Deck = transform.Find("Deck");
        DeckBox = transform.Find("DeckBox");
        DealersPlace = transform.Find("DealersPlace");
        // These children are searched under DealersPlace, not under the table root.
        DealersScoresPlace = DealersPlace.Find("ScoresPlace");
        CardRoot = DealersPlace.Find("CardRoot");
        DealerScoreCenter = DealersPlace.Find("BannerCenter");
        DealerScoreLeft = DealersPlace.Find("BannerLeft");
        DealerScoreRight = DealersPlace.Find("BannerRight");
        TutorialShadow = transform.Find("TutorialShadow");
        DealersSoundPoint = transform.Find("DealersSoundPoint");
        DiscardCardsBox = transform.Find("DiscardBox").gameObject.GetComponent<DiscardCardsBox>();
        BaccaratGameShoose = transform.Find("BccShoose").gameObject.GetComponent<GameShoose>();
        InitPlayerPlaces();
        InitDealerTrays();
        InitBalloonPoints();
        InitCardPlaces();
        // Requires the session's table to be a BaccaratTableInfo; the cast throws for any other
        // table type.
        DiscardCardsBox.Init(((BaccaratTableInfo)_Bcc.Session.Table).Shoe);
        BaccaratGameShoose.Init(((BaccaratTableInfo)_Bcc.Session.Table).Shoe);
    }

    private void InitDealerTrays()
    {
        var trayPositions = transform.Find("DealersTray").GetComponent<TrayPositions>();
        DealerTrays = new DealerTrayCollection(trayPositions, DealerTrayMaxHeight);
    }

    private void InitPlayerPlaces()
    {
        PlayerPlaces = new List<PlayerPlaceConfig>();
        // Five places are read from children named "0" through "4" under PlayerPlacesConfig.
        for (var i = 0; i < 5; i++)
        {
            PlayerPlaces.Add(InitPlayerPlace(i));
        }
    }

    private PlayerPlaceConfig InitPlayerPlace(int _Index)
    {
        var placeConfig = base.transform.Find("PlayerPlacesConfig").Find(_Index.ToString());
        if (placeConfig == null)
        {
            Print.LogError("[BaccaratTableStup] config for place " + _Index + " not found");
        }
        // Each place combines its chip tray component, avatar anchor and bet zone from fixed child
        // names.
        return new PlayerPlaceConfig(placeConfig.Find("TrayPlace").GetComponent<PlayerChipTray>(), placeConfig.Find("BccAvatarPlace"), placeConfig.Find("BetZone"));
    }

    private void InitBalloonPoints()
    {
        BalloonPoints = new Dictionary<BccCellType, Transform>();
        var balloonPointsRoot = base.transform.Find("BalloonPoints");
        if (balloonPointsRoot == null)
        {
            Print.LogError("[BaccaratTableStup] config for balloon points not found");
        }
        // Each cell type gets the child of the same name; a missing child is stored as a null
        // value.
        BalloonPoints.Add(BccCellType.TIE, balloonPointsRoot.Find("TIE"));
        BalloonPoints.Add(BccCellType.BANK, balloonPointsRoot.Find("BANK"));
        BalloonPoints.Add(BccCellType.BANKPAIR, balloonPointsRoot.Find("BANKPAIR"));
        BalloonPoints.Add(BccCellType.PLAYER, balloonPointsRoot.Find("PLAYER"));
        BalloonPoints.Add(BccCellType.PLAYERPAIR, balloonPointsRoot.Find("PLAYERPAIR"));
    }

    private void InitCardPlaces()
    {
        CardPlaces = new Dictionary<int, Transform>();
        var cardPlacesRoot = base.transform.Find("CardPlaces");
        // Runs seven times: i from 0 to 2 gives Card_PLAYER_01 to 03, i from 3 to 5 gives
        // Card_BANK_01 to 03, and i = 6 gives Card_BANK_01 again, so keys 3 and 6 share one
        // transform.
        for (var i = 0; i <= 3 * 2; i++)
        {
            var cardOwner = i < 3 ? BaccaratCardPlaceInfo.CardOwner.PLAYER : BaccaratCardPlaceInfo.CardOwner.BANK;
            var placeName = string.Format("Card_{0}_0{1}", cardOwner, i % 3 + 1);
            var cardPlace = cardPlacesRoot.Find(placeName);
            if (cardPlace == null)
            {
                Print.LogError("[BaccaratTableStup] does not found " + placeName);
            }
            // A missing slot is still stored as a null entry, which the dealer card hand's
            // GetCardPlace treats the same as a missing key.
            CardPlaces[i] = cardPlace;
        }
        var yellowCardPlace = cardPlacesRoot.Find("Card_YELLOW");
        if (yellowCardPlace == null)
        {
            Print.LogError("[BaccaratTableStup] Card_YELLOW does not found ");
        }
        YellowCardPlace = yellowCardPlace;
    }

    private void OnDestroy()
    {
        // These checks cover destruction before Init, when neither component has been assigned.
        if (DiscardCardsBox != null)
        {
            DiscardCardsBox.OnDestroy();
        }
        if (BaccaratGameShoose != null)
        {
            BaccaratGameShoose.OnDestroy();
        }
    }
}
