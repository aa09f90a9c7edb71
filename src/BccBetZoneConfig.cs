/*
 * Finds a bet zone's named child transforms once. Transform.Find returns null for any child that
 * is missing, except ExtendHit, which falls back to NormalHit.
 */
using UnityEngine;

public class BccBetZoneConfig
{
    public Transform Root { get; private set; }
    public Transform Hilight { get; private set; }
    public Transform BetPoint { get; private set; }
    public Transform WinPoint { get; private set; }
    public Transform NormalHit { get; private set; }
    public Transform ExtendHit { get; private set; }

    public BccBetZoneConfig(Transform _Zone)
    {
        Root = _Zone;
        // _Zone must be non-null, because every lookup goes through Root.
        Hilight = Root.Find("hilight");
        BetPoint = Root.Find("bet_point");
        WinPoint = Root.Find("win_point");
        NormalHit = Root.Find("hit_normal");
        ExtendHit = Root.Find("hit_extend");

        if (ExtendHit == null)
        {
            ExtendHit = NormalHit;
        }
    }

}
