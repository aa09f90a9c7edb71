/*
 * Sets up Baccarat audio sources with a custom rolloff curve chosen from the table animator's
 * state, and offers named helpers for 2D and 3D effects. The helpers that take a name, a holder or
 * a position first filter out empty names, null holders or the zero vector before playing. The
 * fixed-name helpers call the base play methods directly.
 */
using UnityEngine;

public class BaccaratSoundStore : GameSoundStore
{
    #region SERIALIZE

    [SerializeField]
    AnimationCurve m_VolumeCurve = null;

    [SerializeField]
    AnimationCurve m_BetStateVolumeCurve = null;

    [SerializeField]
    AnimationCurve m_TableStateVolumeCurve = null;

    #endregion

    // データ：Table
    Baccarat Bcc { get { return m_Table as Baccarat; } }

    /// <summary>
    /// 音量調整
    /// </summary>
    /// <returns></returns>
    AnimationCurve GetCurve()
    {
        // Without a table or animator, or while spectating, the general curve is used. BetPlace
        // uses the bet curve, and every other state uses the table curve.
        if (ExtensionUINode.IsNULL(Bcc) || Bcc.TableAnimator == null || Bcc.TableAnimator.State == BaccaratTableSetupAnimator.TableState.Spectate)
        {
            return m_VolumeCurve;
        }
        else if (Bcc.TableAnimator.State == BaccaratTableSetupAnimator.TableState.BetPlace)
        {
            return m_BetStateVolumeCurve;
        }

        return m_TableStateVolumeCurve;
    }

    protected override void SettingSource(AudioSource _Source, SfxAsset _Asset)
    {
        base.SettingSource(_Source, _Asset);
        // Rolloff is always forced to Custom. A curve is applied only when the chosen one is
        // assigned in the inspector.
        _Source.rolloffMode = AudioRolloffMode.Custom;
        var curve = GetCurve();
        if (curve != null)
        {
            _Source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, curve);
        }
        // Set after base.SettingSource, so it overrides anything the base set for playOnAwake.
        _Source.playOnAwake = false;
    }

    public void Play2DSound(string _Name)
    {
        if (string.IsNullOrEmpty(_Name))
            return;

        PlaySfx2D(_Name);
    }

    public void Play3DSound(GameObject _SoundHolder, string _Name)
    {
        if (_SoundHolder == null)
            return;

        PlaySfx3D(_SoundHolder, _Name);
    }

    public void Play3DSound(Vector3 _Pos, string _Name)
    {
        // Vector3.zero means "no position" here, so a sound placed exactly at the world origin is
        // never played through this overload.
        if (_Pos == Vector3.zero)
            return;

        PlaySfx3D(_Pos, _Name);
    }

    public void ManualPlayerChipOnChips(ChipsCountInfo _HandDescription, Vector3 _Position)
    {
        // The chip count is appended to the name. For example, 3 chips on the table gives
        // "ManualPlayer_ChipOnChips3".
        string ManualPlayerSoundID = string.Format("ManualPlayer_ChipOnChips{0}", _HandDescription.ChipsOnTable);

        Play3DSound(_Position, ManualPlayerSoundID);

    }
    public void BetUnavilableSound()
    {
        Play2DSound("BetUnavilable");
    }

    /// <summary>
    /// The fixed-name 3D helpers call PlaySfx3D directly, without the null-holder check in
    /// Play3DSound.
    /// </summary>
    public void CollectOneCardSound(GameObject _Source)
    {
        PlaySfx3D(_Source, "CollectOneCard");
    }

    public void DeckCardSound(GameObject _Source)
    {
        PlaySfx3D(_Source, "DeckCard");
    }

    public void SimpleWinSound()
    {
        PlaySfx2D("SimpleWin");
    }

    public void ChipsComeSound()
    {
        PlaySfx2D("ChipsCome");
    }
    public void ShortClothSound(GameObject _Source)
    {
        PlaySfx3D(_Source, "ShortClothSound");
    }
    public void LongClothSound(GameObject _Source)
    {
        PlaySfx3D(_Source, "LongClothSound");
    }
    public void CreakingChairBackward(GameObject _SoundHolder)
    {
        PlaySfx3D(_SoundHolder, "CreakingChairBackward");
    }

}
