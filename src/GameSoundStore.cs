/*
 * Plays chip-handling sound effects in 3D, either at a world position or on a GameObject. Each
 * clip is chosen by a name built from an action prefix and, where given, a chip count. For
 * example, PlayChips(3, ...) plays PlayChips_Chips3. Voice lines go to the sound manager only
 * while ShouldPlaySounds is true.
 */
using UnityEngine;


public class GameSoundStore : SoundStore
{
	#region -------------------------------------------- Constructors

	public GameSoundStore() : base() {}

	#endregion

	public void PlayChips(int _ChipsInHandCount, Vector3 _Position)
	{
        // Position overloads play at a fixed point, while GameObject overloads pass the object
        // itself along with false.
        string name = string.Format("PlayChips_Chips{0}", _ChipsInHandCount);
		PlaySfx3D(_Position, name);
    }

    public void PlayChips(int _ChipsInHandCount, GameObject _Source)
    {
        string name = string.Format("PlayChips_Chips{0}", _ChipsInHandCount);
		PlaySfx3D(_Source, name, false);
    }

    /// <summary>
    /// The dealer's spoken line for a message: the voice clip named as the message, queued behind
    /// the voices before it, while this table plays sounds.
    /// </summary>
    public void PlayVoice(string _MessageID)
    {
        if (ShouldPlaySounds)
            SoundManager.instance.PlayVoiceByName(_MessageID);
    }

    public void ChipsInHandSound(int _ChipsInHandCount, GameObject _Source)
    {
        string name = Utility.StringFormat("ChipsInHand_InHand{0}", _ChipsInHandCount);
		PlaySfx3D(_Source, name, false);
    }

    public void ChipsInHandSound(int _ChipsInHandCount, Vector3 _Pos)
    {
        string name = Utility.StringFormat("ChipsInHand_InHand{0}", _ChipsInHandCount);
		PlaySfx3D(_Pos, name);
    }

    public void PickupChipsSound(GameObject _Source)
    {
		PlaySfx3D(_Source, "PickupChips", false);
    }

    public void PickupChipsSound(Vector3 _Position)
    {
		PlaySfx3D(_Position, "PickupChips");
    }

    /// <summary>
    /// The ChipsCountInfo value is formatted through its string form, so the clip name depends on
    /// how that type renders.
    /// </summary>
    public void ChipsFromTraySound(ChipsCountInfo _ChipsOnTableCount, GameObject _Source)
    {
        string name = string.Format("ChipsFromTray_Chips{0}", _ChipsOnTableCount);
		PlaySfx3D(_Source, name, false);
    }

    public void ChipsFromTraySound(ChipsCountInfo _ChipsOnTableCount, Vector3 _Postion)
    {
        string name = string.Format("ChipsFromTray_Chips{0}", _ChipsOnTableCount);
		PlaySfx3D(_Postion, name);
    }

    public void PutChipsInTraySound(int _ChipsInHandCount, GameObject _Source)
    {
        string name = Utility.StringFormat("ChipsInTray_Chips{0}", _ChipsInHandCount);
		PlaySfx3D(_Source, name, false);
    }

    public void PutChipsInTraySound(int _ChipsInHandCount, Vector3 _Postion)
    {
        string name = Utility.StringFormat("ChipsInTray_Chips{0}", _ChipsInHandCount);
		PlaySfx3D(_Postion, name);
    }

    /// <summary>
    /// The chip-on-chips sound has only a position overload.
    /// </summary>
    public void PutChipOnChipsSound(int _ChipsInHandCount, Vector3 _Postion)
    {
        string name = Utility.StringFormat("ChipOnChips_Chips{0}", _ChipsInHandCount);
		PlaySfx3D(_Postion, name);
    }
}
