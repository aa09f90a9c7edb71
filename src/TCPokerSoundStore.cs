/*
 * Game sound store with named shortcuts for 2D and 3D effects; every source it sets up gets a
 * custom rolloff from m_VolumeCurve and does not play on awake.
 */
using UnityEngine;

public class TCPokerSoundStore : GameSoundStore
{
    /// <summary>
    /// Set in the inspector; used as the custom rolloff curve of every configured source.
    /// </summary>
    [SerializeField] private AnimationCurve m_VolumeCurve;

    public void SimpleWinSound()
    {
        PlaySfx2D("SimpleWin");
    }

    public void ChipsComeSound()
    {
        PlaySfx2D("ChipsCome");
    }

    public void PlayerTurnSound()
    {
        PlaySfx2D("PlayerTurn");
    }

    public void CollectOneCardSound(GameObject _Source)
    {
        PlaySfx3D(_Source, "CollectOneCard");
    }

    /// <summary>
    /// Base settings apply first, then these override the rolloff mode, the rolloff curve and
    /// playOnAwake.
    /// </summary>
    protected override void SettingSource(AudioSource _Source, SfxAsset _Asset)
    {
        base.SettingSource(_Source, _Asset);

        _Source.rolloffMode = AudioRolloffMode.Custom;
        _Source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, m_VolumeCurve);
        _Source.playOnAwake = false;
    }
}
