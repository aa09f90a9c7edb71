/*
 * Wraps the five bet-zone transforms in configs stored by cell type, so each zone's config is
 * found by its BccCellType key.
 */
using System.Collections.Generic;
using UnityEngine;

public class BccBetZonesConfig
{
    /// <summary>
    /// Public and mutable; the constructor fills exactly the five cell types.
    /// </summary>
    public Dictionary<BccCellType, BccBetZoneConfig> Cells = new Dictionary<BccCellType, BccBetZoneConfig>();

    public BccBetZonesConfig(Transform _Tie, Transform _Bank, Transform _BankPair, Transform _Player, Transform _PlayerPair)
    {
        Cells.Add(BccCellType.TIE, new BccBetZoneConfig(_Tie));
        Cells.Add(BccCellType.BANK, new BccBetZoneConfig(_Bank));
        Cells.Add(BccCellType.BANKPAIR, new BccBetZoneConfig(_BankPair));
        Cells.Add(BccCellType.PLAYER, new BccBetZoneConfig(_Player));
        Cells.Add(BccCellType.PLAYERPAIR, new BccBetZoneConfig(_PlayerPair));
    }
}
