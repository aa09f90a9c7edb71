using UnityEngine;

/// <summary>
/// Sounds of a slot machine, on the prefab Prefabs/SlotsSoundStore_{SlotsType}. One background
/// loop plays at a time (the machine's ambiance, the bonus game's or the free spins'), the spin and
/// win-counter loops run while the reels turn or a win counts up, and the rest are one-shots named
/// after the control or event that plays them.
/// </summary>
public class SlotsSoundStore : GameSoundStore
{
	#region -------------------------------------------- Sound names

	public const string AMBIANCE = "slots_ambiance";
	public const string BONUS = "slots_bonus";
	public const string BONUS_AMBIANCE = "slots_bonus_ambiance";
	public const string BONUS_ENTRY = "slots_bonus_entry";
	public const string OVERLAY_BONUS_ENTRY = "slots_overlay_bonus_entry";
	public const string FREE_SPINS = "slots_free_spins";
	public const string FREE_SPINS_ENTRY = "slots_free_spins_entry";
	public const string REWARD = "slots_reward";
	public const string SPIN = "slots_spin";
	public const string SPIN_ACCELERATION = "slots_spin_acceleration";
	public const string REEL_STOP = "slots_reel_stop_{0}";
	public const string REEL_STOP_SPECIAL_SYMBOL = "slots_reel_stop_special_symbol";
	public const string REEL_STOP_ACCELERATION = "slots_reel_stop_acceleration";
	public const string SYMBOL_WIN = "slots_symbol_win";
	public const string COUNTER_STOP = "slots_counter_stop";
	public const string ADD_BET_CLICK = "slots_add_bet_click";
	public const string REMOVE_BET_CLICK = "slots_remove_bet_click";
	public const string MAX_BET_CLICK = "slots_max_bet_click";
	public const string BET_LIMIT_CLICK = "slots_bet_limit_click";
	public const string SPIN_CLICK = "slots_spin_click";
	public const string STOP_CLICK = "slots_stop_click";
	public const string AUTOSPIN_CLICK = "slots_autospin_click";
	public const string PAYTABLE_CLICK = "slots_paytable_click";

	#endregion

	#region -------------------------------------------- Fields

	private AudioSource m_Background;
	private string m_BackgroundName;
	private AudioSource m_BonusEntry;
	private AudioSource m_Spin;
	private AudioSource m_CounterLoop;

	#endregion

	#region -------------------------------------------- Background

	public void PlayAmbianceSound() { PlayBackground(AMBIANCE); }

	public void PlayBonusSound() { PlayBackground(BONUS); }

	public void PlayBonusAmbianceSound() { PlayBackground(BONUS_AMBIANCE); }

	public void PlayFreeSpinsSound() { PlayBackground(FREE_SPINS); }

	/// <summary>
	/// Starts the named loop in place of the current background; the same loop keeps playing.
	/// </summary>
	private void PlayBackground(string _Name)
	{
		if (m_BackgroundName == _Name && m_Background != null && m_Background.isPlaying)
			return;
		StopLoop(ref m_Background);
		m_Background = PlayLoop(_Name);
		m_BackgroundName = m_Background != null ? _Name : null;
	}

	#endregion

	#region -------------------------------------------- Entries and rewards

	public void PlayBonusEntrySound()
	{
		StopLoop(ref m_BonusEntry);
		m_BonusEntry = PlaySfx2D(BONUS_ENTRY);
	}

	public void PlayOverlayBonusEntrySound()
	{
		StopLoop(ref m_BonusEntry);
		m_BonusEntry = PlaySfx2D(OVERLAY_BONUS_ENTRY);
	}

	public void StopBonusEntrySound() { StopLoop(ref m_BonusEntry); }

	public void PlayFreeSpinsEntrySound() { PlaySfx2D(FREE_SPINS_ENTRY); }

	public void PlayRewardSound() { PlaySfx2D(REWARD); }

	#endregion

	#region -------------------------------------------- Reels

	public void PlaySpinSound()
	{
		StopLoop(ref m_Spin);
		m_Spin = PlayLoop(SPIN);
	}

	/// <summary>
	/// The accelerated spin loop replaces the regular one until the reels stop.
	/// </summary>
	public void PlaySpinAccelerationSound()
	{
		StopLoop(ref m_Spin);
		m_Spin = PlayLoop(SPIN_ACCELERATION);
	}

	public void StopSpinSound() { StopLoop(ref m_Spin); }

	/// <summary>
	/// Each reel has its own stop sound, slots_reel_stop_0 for the first reel.
	/// </summary>
	public void PlayReelStopSound(int _ReelNumber) { PlaySfx2D(string.Format(REEL_STOP, _ReelNumber)); }

	public void PlayReelStopSpecialSymbolSound() { PlaySfx2D(REEL_STOP_SPECIAL_SYMBOL); }

	public void PlayReelStopAccelerationSound() { PlaySfx2D(REEL_STOP_ACCELERATION); }

	public void PlaySymbolWinSound() { PlaySfx2D(SYMBOL_WIN); }

	#endregion

	#region -------------------------------------------- Win counter

	public void PlaySlotsCounterLoop(string _Name)
	{
		StopLoop(ref m_CounterLoop);
		m_CounterLoop = PlayLoop(_Name);
	}

	public void PauseCounterLoop()
	{
		if (m_CounterLoop != null)
			m_CounterLoop.Pause();
	}

	public void ResumeCounterLoop()
	{
		if (m_CounterLoop != null)
			m_CounterLoop.UnPause();
	}

	public void PlaySlotsCounterStop()
	{
		StopLoop(ref m_CounterLoop);
		PlaySfx2D(COUNTER_STOP);
	}

	#endregion

	#region -------------------------------------------- Controls

	public void PlayAddBetClick() { PlaySfx2D(ADD_BET_CLICK); }

	public void PlayRemoveBetClick() { PlaySfx2D(REMOVE_BET_CLICK); }

	public void PlayMaxBetClick() { PlaySfx2D(MAX_BET_CLICK); }

	public void PlayBetLimitClick() { PlaySfx2D(BET_LIMIT_CLICK); }

	public void PlaySpinClick() { PlaySfx2D(SPIN_CLICK); }

	public void PlayStopClick() { PlaySfx2D(STOP_CLICK); }

	public void PlayAutospinClick() { PlaySfx2D(AUTOSPIN_CLICK); }

	public void PlayPaytableClick() { PlaySfx2D(PAYTABLE_CLICK); }

	#endregion

	#region -------------------------------------------- Loops

	private AudioSource PlayLoop(string _Name)
	{
		AudioSource source = PlaySfx2D(_Name);
		if (source != null)
			source.loop = true;
		return source;
	}

	private static void StopLoop(ref AudioSource _Source)
	{
		if (_Source != null)
		{
			_Source.loop = false;
			_Source.Stop();
		}
		_Source = null;
	}

	/// <summary>
	/// A disabled store goes quiet at once: the loops would otherwise keep playing.
	/// </summary>
	protected override void OnEnabledChanged(bool _Value)
	{
		base.OnEnabledChanged(_Value);
		if (!_Value)
		{
			StopLoop(ref m_Background);
			m_BackgroundName = null;
			StopLoop(ref m_BonusEntry);
			StopLoop(ref m_Spin);
			StopLoop(ref m_CounterLoop);
		}
	}

	#endregion
}
