using System.Collections;
using UnityEngine;

/// <summary>
/// Provides GUI representation class for free spins effect.
/// </summary>
public class UISlotsFreeSpinsFX : UISlotsFX
{
    /// <summary>
    /// Large Z-order value for the effect node.
    /// </summary>
    private const int THICKNESS = 1000;

    private int m_FreeSpins;                // Free spins count.

    private UINode m_FreeSpinsPivot;        // Free spins point.
    private UIMeshText m_FreeSpinsLabel;    // Free spins label.

    // Constructors

    /// <summary>
    /// Create an instance of this class as a child of the given group.
    /// </summary>
    /// <param name="_Group">Group node.</param>
    /// <param name="_ID">Instance ID.</param>
    /// <param name="_Rect">Rectangle in parents space.</param>
    /// <param name="_ExtraFreeSpins">Free spins count to display.</param>
    public static UISlotsFreeSpinsFX Create(UINode _Group, string _ID, Rect _Rect, int _ExtraFreeSpins)
    {
        UISlotsFreeSpinsFX m = UITools.CreateObject<UISlotsFreeSpinsFX>(_Group, _ID);
        m.Create(_Rect, _ExtraFreeSpins);
        return m;
    }

    // Internal

    private void Create(Rect _Rect, int _ExtraFreeSpins)
    {
        Create(_Rect, "slots_freespins_started_fx", 1f, THICKNESS);
        m_FreeSpins = _ExtraFreeSpins;

        // The label is only created when the effect prefab exposes a free-spins node; otherwise
        // the count routine does nothing.
        SlotsFreeSpinsFX freeSpinsFX = FXNode.GetComponent<SlotsFreeSpinsFX>();
        m_FreeSpinsPivot = UITools.AttachNode<UINode>(freeSpinsFX != null ? freeSpinsFX.FreeSpinsNode : null);
        if (m_FreeSpinsPivot.IsNotNULL())
        {
            m_FreeSpinsLabel = UIMeshText.Create(m_FreeSpinsPivot, "free_spins", default(Rect), string.Empty, false, TextAnchor.MiddleCenter, (_Symbol) =>
            {
                return "Glyphs/FX/fx_glyph_" + UICustomText.GetSymbolName(_Symbol);
            }, "0123456789");
        }
    }

    protected override IEnumerator AnimationRoutine()
    {
        yield return base.AnimationRoutine();
        // The number counts up only after the base animation has started, after a further 1
        // second, over 0.5 seconds.
        yield return FreeSpinsRoutine(1f, 0.5f);
    }

    private IEnumerator FreeSpinsRoutine(float _Delay, float _Duration)
    {
        if (m_FreeSpinsLabel.IsNULL())
            yield break;

        if (_Delay > float.Epsilon)
            yield return new WaitForSeconds(_Delay);

        float time = 0f;
        while (time < _Duration)
        {
            yield return null;
            time += Time.deltaTime;
            // Rounds up so the label leaves zero on the first frame; for 10 spins at a quarter of
            // the time it shows 3.
            int freeSpins = Mathf.CeilToInt(m_FreeSpins * (time / _Duration));
            m_FreeSpinsLabel.Text = freeSpins.ToString();
        }

        // Ensures the exact final count even if the last frame overshot.
        m_FreeSpinsLabel.Text = m_FreeSpins.ToString();
    }
}
