/*
 * A table cell for one seat and one bet type. Init wires in the zone transforms, the chip store, a
 * highlight renderer and an action pool. Highlight runs a coroutine that fades the highlight
 * colour toward a target, with a shortcut that skips redundant requests. The chip target positions
 * stack upward from the zone's bet point by one chip width per chip already present. Hash is a
 * bitmask built from every bet type in ALLCELLTYPES.
 */
using UnityEngine;
using System.Collections;
using GameActions;

public class BaccaratCell : BaseCell, IChipTo, IChipFrom
{
    public enum HighlightType
    {
        NONE,
        RED,
        BLUE,
        GREEN
    }

    /// <summary>
    /// Lists five cell types, and GetHashForCellTypes builds a bitmask from this list.
    /// </summary>
    public static readonly BccCellType[] ALLCELLTYPES = new BccCellType[] { BccCellType.BANK, BccCellType.BANKPAIR, BccCellType.PLAYER, BccCellType.PLAYERPAIR, BccCellType.TIE };

    private Baccarat m_Bcc;
    
    /** コンフィグ **/
    private BccBetZoneConfig m_Config;
    private Renderer m_HilightRenderer;
    /** ハイライトの管理 **/
    HighlightType m_Highlight;
    /// <summary>
    /// The fade coroutine that is running; it is cleared when the coroutine finishes.
    /// </summary>
    IEnumerator m_SpellRoutine;
    /// <summary>
    /// Records whether the running fade was instant, so a repeat request differing only in this
    /// flag restarts the fade.
    /// </summary>
    bool m_InstantRoutine;

    // コンフィグ情報から取得するプロパティ
    public Transform ExtendHit { get { return m_Config.ExtendHit; } }
    public Transform NormalHit { get { return m_Config.NormalHit; } }

    /// <summary>
    /// Gets the bet type of the Cell
    /// </summary>
       
    public BccCellType CellType { get; protected set; }

    /// <summary>
    /// Gets the place index of the Cell
    /// </summary>
    public int PlaceIndex { get; protected set; }

    public GameActionsPool ActionPool { get; set; } 

    public Vector3 GetBetPosition()
    {
        return m_Config.BetPoint.position;
    }
    public Vector3 GetWinPosition()
    {
        return m_Config.WinPoint.position;
    }

    /// <summary>
    /// m_Config.Hilight must be non-null, because GetComponent is called on it.
    /// </summary>
    public void Init(Baccarat _Bcc, ChipStoreBaccarat _ChipStore, int _PlaceIndex, BccCellType _CellType, BccBetZoneConfig _Config, BetMinMax _BetMaxMin)
    {
        m_Bcc = _Bcc;
        PlaceIndex = _PlaceIndex;
        CellType = _CellType;
        m_Config = _Config;
        base.Init(_BetMaxMin, _ChipStore, _ChipStore, 0);

        // Highlight
        m_HilightRenderer = m_Config.Hilight.GetComponent<Renderer>();
        // Every call adds another GameActionsPool component to the shared Baccarat object, one per
        // initialised cell.
        ActionPool = _Bcc.gameObject.AddComponent<GameActionsPool>();
        
        // ハイライト
        if (m_HilightRenderer != null)
        {
            m_HilightRenderer.enabled = false;
            // Until a highlight is requested m_Highlight is NONE, so the renderer starts with
            // transparent white.
            m_HilightRenderer.material.color = GetHighlightColorByType(m_Highlight);
        }

        Hash = GetHashForCellTypes(ALLCELLTYPES);

        // 一般チップのみ表示を行う
        ShowGeneralChips();
    }

    public override Vector3 GetCellPos()
    {
        return m_Config.BetPoint.position;
    }

    protected override float GetBaseY()
    {
        return 2.7996f;
    }

    /**
     * 整数をテーブルタイプに変換
     */ 
    public static BccCellType IntToType(int _Number)
    {
        // Only 0 to 4 are converted by cast; anything else becomes UNKNOWN.
        if (_Number >= 0 && _Number <= 4)
            return (BccCellType)_Number;

        return BccCellType.UNKNOWN;
    }

    /** 
     * テーブルタイプを整数に変化
     * */
    public static int TypeToInt(BccCellType _Type)
    {
        return (int)_Type;
    }

    /// <summary>
    /// 同じ配置で互換性のあるセルかどうか
    /// </summary>
    /// <param name="_Cell">Cell.</param>
    public bool IsCompatible(BaccaratCell _Cell)
    {
        // Cells at different places are never compatible, whatever their types.
        if (_Cell == null
        || _Cell.PlaceIndex != PlaceIndex)
        {
            return false;
        }
        return BaccaratPlayerInfo.IsCompatible(_Cell.CellType, CellType);
    }

    // ハイライト表現
    public void Highlight(HighlightType _Highlight, bool _Instant, float _Time = 0.2f)
    {
        // Skips the request when the target is already current and either no fade is running or
        // the running fade has the same instant mode.
        if (_Highlight == m_Highlight && (m_SpellRoutine == null || m_InstantRoutine == _Instant))
        {
            return;
        }

        if(m_SpellRoutine != null)
        {
            StopCoroutine(m_SpellRoutine);
        }

        // Unity cannot start coroutines on inactive objects, so no fade is started then.
        if (gameObject.activeInHierarchy)
        {
            // 失敗時はIEnumeratorを持たないように
            StartCoroutine(m_SpellRoutine = SpellRoutine(_Highlight, _Instant, _Time));
        }
    }

    /// <summary>
    /// Fades the highlight colour from its current value to the target over _Time seconds, or in
    /// one step if _Instant is true, then hides the renderer once alpha reaches 0.
    /// </summary>
    IEnumerator SpellRoutine(HighlightType _Highlight, bool _Instant, float _Time)
    {
        var startTime = Time.time;
        if (m_HilightRenderer != null)
        {
            m_HilightRenderer.enabled = true;
        }

        // 即座にハイライトするように対応
        m_InstantRoutine = _Instant;
        
        if (m_HilightRenderer != null)
        {
            Color start = m_HilightRenderer.material.color;
            Color finish = GetHighlightColorByType(_Highlight);

            // 光る時
            if (m_Highlight == HighlightType.NONE)
            {
                start = new Color(finish.r, finish.g, finish.b, start.a);
            }
            // 消える時
            if (_Highlight == HighlightType.NONE)
            {
                finish = new Color(start.r, start.g, start.b, finish.a);
            }
                
            // Set before the loop, so a repeat request made during the fade sees the new target in
            // the early-return check.
            m_Highlight = _Highlight;
            // Fading to alpha 0 uses EaseInOutQuad; all other fades use EaseOutQuadFunc.
            bool useEaseOut = Mathf.Approximately(finish.a, 0);
            while (true)
            {
                // Example: with _Time 0.2 and 0.1 seconds elapsed, t is 0.5. An instant fade jumps
                // straight to 1.
                var t = _Instant ? 1 : Mathf.Clamp01((Time.time - startTime) / _Time);
                var phase = useEaseOut ? Utility.EaseInOutQuad(0, 1, t) : Utility.EaseOutQuadFunc(0, 1, t);
                // ハイライト
                if (m_HilightRenderer != null)
                {
                    m_HilightRenderer.material.color = Color.Lerp(start, finish, phase);
                }
                // The final colour is applied before the loop exits at t of 1.
                if (Mathf.Approximately(t, 1))
                {
                    break;
                }
                yield return null;
            }
        }

        if (m_HilightRenderer != null)
        {
            if (Mathf.Approximately(m_HilightRenderer.material.color.a, 0))
            {
                m_HilightRenderer.enabled = false;
            }
        }
        
        m_SpellRoutine = null;
    }
    


    protected override ulong GetCellsHash()
    {
        return GetHashForCellTypes(ALLCELLTYPES);
    }

    ulong GetHashForCellTypes(BccCellType[] _Types)
    {
        ulong hash = 0;

        if (_Types == null)
            return 0;

        foreach (var type in _Types)
        {
            // If the five types have values 0 to 4, as IntToType's range suggests, the mask is 31,
            // binary 11111.
            hash |= (ulong)(1 << TypeToInt(type));
        }

        return hash;
    }

    /**
     * Highlightタイプからカラーに変換
     */
    Color GetHighlightColorByType(HighlightType _Highlight)
    {
        // NONEの時
        var color = new Color(1, 1, 1, 0);

        switch (_Highlight)
        {
            case HighlightType.NONE:
                color = new Color(1, 1, 1, 0);
                break;
            // BLUE = 131 194 225
            case HighlightType.BLUE:
                color = Utility.CreateColor(131, 194, 225);
                break;
            // RED = 216 119 119
            case HighlightType.RED:
                color = Utility.CreateColor(216, 119, 119);
                break;
            // GREEN = 146 223 119
            case HighlightType.GREEN:
                color = Utility.CreateColor(146, 223, 119);
                break;
            default:
                break;
        }

        return color;
    }

    /// <summary>
    /// Aims at the centre of the next free chip slot. Example: with 2 chips and a chip width of
    /// 0.1, the target is 0.25 above the bet point. The player and chip type are not used.
    /// </summary>
    public Vector3 GetChipToTarget(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
    {
        // 座標は本番のチップ配置から取得する
        return m_Config.BetPoint.position + (Chips.Count + 0.5f) * Vector3.up * m_Bcc.ChipWidth();
    }

    public Quaternion GetChipToRot()
    {
        return GetInputRot();
    }

    /// <summary>
    /// Uses the same formula as GetChipToTarget, so input and target positions match.
    /// </summary>
    public Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
    {
        // 座標は本番のチップ配置から取得する
        return m_Config.BetPoint.position + (Chips.Count + 0.5f) * Vector3.up * m_Bcc.ChipWidth();
    }
}
