/*
 * Groups one seat's avatar transform, chip tray and bet-zone configuration. The constructor builds
 * the zone configuration from the five named children of the bet-zone transform.
 */
using UnityEngine;

public class PlayerPlaceConfig
{
    // 自分の目の前の配置
    public Transform AvatarPlace { get; private set; }
    //チップをベットするたまり場の配置
    public PlayerChipTray TrayPlace { get; private set; }

    // BetZone
    public BccBetZonesConfig BetZone { get; private set; }
    
    public PlayerPlaceConfig(PlayerChipTray _TrayPlace, Transform _AvatarPlace, Transform _BetZone)
    {
        AvatarPlace = _AvatarPlace;
        TrayPlace = _TrayPlace;

        InitBetZone(_BetZone);
    }

    /// <summary>
    /// _BetZone must be non-null. A missing child is passed on as null, and the children go to
    /// BccBetZonesConfig in the order TIE, B, BP, P, PP.
    /// </summary>
    void InitBetZone(Transform _BetZone)
    {
        Transform tieTrans = _BetZone.Find("TIE");
        Transform BTrans = _BetZone.Find("B");
        Transform BPTrans = _BetZone.Find("BP");
        Transform PTrans = _BetZone.Find("P");
        Transform PPTrans = _BetZone.Find("PP");

        BetZone = new BccBetZonesConfig(tieTrans, BTrans, BPTrans, PTrans, PPTrans);
    }
}
