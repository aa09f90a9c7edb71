/// <summary>
/// The roulette table's sounds: the game's chip sounds and the dealer's voice lines.
/// </summary>
public class RouletteSoundStore : GameSoundStore
{
	/// <summary>
	/// The dealer's voice line of a message (e.g. "BeginBets"), queued after the lines before
	/// it; silent while this table is not the one heard or its sounds are off.
	/// </summary>
	public void PlayVoice(string _MessageID)
	{
		if (!Enabled || !ShouldPlaySounds || SoundManager.instance == null)
			return;
		SoundManager.instance.PlayVoiceByName(_MessageID);
	}
}
