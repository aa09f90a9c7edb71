/*
 * Gives each sound source the base store sets up a custom distance rolloff shaped by the
 * serialized volume curve.
 */
using UnityEngine;
public class BlackjackSoundStore : GameSoundStore
{
    [SerializeField]
    private AnimationCurve m_VolumeCurve;

    protected override void SettingSource(AudioSource _Source, SfxAsset _Asset)
    {
        base.SettingSource(_Source, _Asset);
        _Source.rolloffMode = AudioRolloffMode.Custom;
        _Source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, m_VolumeCurve);
    }
}
