/*
 * Reel FX set in the inspector: an effect transform and the item symbol it attaches to.
 */
using UnityEngine;

public class SlotsItemReelFX : SlotsReelFX
{
    [SerializeField] private Transform m_ItemEffect;
    [SerializeField] private char      m_ItemSymbol;

    public Transform ItemEffect { get { return m_ItemEffect; }}
    public char      ItemSymbol { get { return m_ItemSymbol; }}
}
