/*
 * Resolves a list of cell hash keys into Cell objects through a Roulette. Keys the roulette cannot
 * find are dropped. An optional set of tap-view objects is stored with the cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class Anonce : MonoBehaviour
{
    public GameObject[] m_TapViews;

    public Cell[] Cells { get; private set; }

    public void Initialize(Roulette _Roulette, ulong[] _Cells, GameObject[] _TapViews = null)
    {
        List<Cell> list = new List<Cell>();
        foreach (ulong cell in _Cells)
        {
            Cell c = _Roulette.FindCellByTypes(cell);
            if (c != null)
            {
                list.Add(c);
            }
        }

        Cells = list.ToArray();
        // This is overwritten on every call, so calling without _TapViews clears any views
        // assigned in the inspector.
        m_TapViews = _TapViews;
    }
}
