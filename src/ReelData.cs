/*
 * Holds one reel as a string of symbol characters, read from a SYMBOLS attribute or drawn at
 * random for a slots type, plus the item infos parsed from it. Only the string is serialized;
 * Refresh rebuilds the parsed infos, and the indexer calls it lazily when they are missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Contains all base reel (column) data.
/// 
/// Warning: Do not use aliases in the namespaces, because this can damage xml-serializer.
/// </summary>
[Serializable]
public class ReelData {


    #region Variables

    private const int DEFAULT_REEL_LENGTH = 32;

    #region serialize

    [SerializeField, Multiline] private string m_Symbols;

    #endregion

    private SlotsItemInfo[] m_ItemInfos;

    #endregion


    #region Constructors

    public ReelData(XElement _Node) {
        m_Symbols = _Node.GetStrAttr("SYMBOLS", string.Empty);
        m_ItemInfos = SlotsItemInfo.ParseAll(m_Symbols);
    }

    /// <summary>
    /// A negative length becomes 0. Each position draws evenly from the type's symbols, since
    /// Unity's integer Random.Range excludes its maximum.
    /// </summary>
    public ReelData(SlotsType _SlotsType, int _Length = DEFAULT_REEL_LENGTH) {
        _Length = Mathf.Max(0, _Length);
        char[] chars = new char[_Length];
        string symbols = SlotsUtils.GetSlotsSymbols(_SlotsType, false);

        for(int j = 0; j < _Length; j++) {
            int index = Random.Range(0, symbols.Length);
            chars[j] = symbols[index];
        }

        m_Symbols = new string(chars);
        Refresh();
    }

    #endregion


    /// <summary>
    /// Reads wrap around the reel: on a 32-symbol reel, index 35 returns item 3. An empty reel
    /// returns a '\0' item.
    /// </summary>
    public SlotsItemInfo this[int _Index] {
        get {
            if(m_ItemInfos == null)
                Refresh();

            if(m_ItemInfos.Length == 0)
                return new SlotsItemInfo('\0');
        
            return m_ItemInfos[_Index % Length];
        }
    }

    public int Length {
        get { return (!string.IsNullOrEmpty(m_Symbols)) ? m_Symbols.Length : 0; }
    }


    public void Refresh() {
        m_ItemInfos = SlotsItemInfo.ParseAll(m_Symbols);
    }

    #region static

    public static ReelData[] ParseAll(IEnumerable<XElement> _Nodes) {
        return _Nodes.Select(_Node => new ReelData(_Node)).ToArray();
    }

    #endregion

}
