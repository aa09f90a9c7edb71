using UnityEngine;

/// <summary>
/// A hold'em table that shows a recorded hand: it starts from the desk state of the hand and its
/// ReplayPlayer raises the hand's events again, which only this table takes (they are marked as
/// replayed). The replay panel steps through the recorder's hands.
/// </summary>
public class PokerReplay : PokerEventBased
{
	private const float FADE_TIME = 0.3f;

	private static readonly MultiviewSlot[] SLOTS_ORDER =
	{
		MultiviewSlot.BOTTOM_RIGHT, MultiviewSlot.BOTTOM_LEFT, MultiviewSlot.TOP_RIGHT, MultiviewSlot.TOP_LEFT
	};

	private MultiviewSlot m_ReturnSlot;

	public ReplayPlayer Player { get; private set; }

	public ReplayRecorder Recorder { get; private set; }

	public override bool Replay
	{
		get { return true; }
	}

	/// <summary>
	/// A replay is only left: it has no seat to stand up from or sit out of.
	/// </summary>
	protected override System.Collections.Generic.List<UIMenu.ButtonConfig> MenuButtonConfigs
	{
		get
		{
			return new System.Collections.Generic.List<UIMenu.ButtonConfig>
			{
				new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => Close(true))
			};
		}
	}

	/// <summary>
	/// Opens the hand in a slot of its own (the one an open replay holds, else one without a
	/// table), with multiview off too, so the table stays; nothing opens for a missing hand.
	/// Closing it goes back to the view it was opened from.
	/// </summary>
	public static PokerReplay Instantiate(GameID _GameID, Replay _Replay, ReplayRecorder _Recorder, bool _Play = true)
	{
		if (_Replay == null || _Recorder == null)
		{
			return null;
		}

		PokerReplay open = MultiviewManager.Instance.CurrentView as PokerReplay;
		MultiviewSlot slot = GetSlot(_Recorder);
		PokerReplay table = UITools.CreateObject<PokerReplay>(null, MenuUtils.CreateViewName(slot, typeof(PokerReplay)));
		table.m_ReturnSlot = open.IsNotNULL() ? open.m_ReturnSlot : MultiviewManager.Instance.CurrentSlot;
		MultiviewManager.Instance.AttachViewToSlot(slot, table);
		MultiviewManager.Instance.SwitchToView(slot);
		table.Create(_GameID, _Replay, _Recorder, _Play);
		return table;
	}

	private static MultiviewSlot GetSlot(ReplayRecorder _Recorder)
	{
		foreach (MultiviewSlot slot in SLOTS_ORDER)
		{
			if (MultiviewManager.Instance.GetViewInSlot(slot) is PokerReplay)
			{
				return slot;
			}
		}

		foreach (MultiviewSlot slot in SLOTS_ORDER)
		{
			if (!(MultiviewManager.Instance.GetViewInSlot(slot) is Table))
			{
				return slot;
			}
		}

		MultiviewSlot? recorded = _Recorder.Table.IsNotNULL() ? MultiviewManager.Instance.GetSlotByView(_Recorder.Table) : null;
		return recorded == MultiviewSlot.BOTTOM_RIGHT ? MultiviewSlot.BOTTOM_LEFT : MultiviewSlot.BOTTOM_RIGHT;
	}

	private void Create(GameID _GameID, Replay _Replay, ReplayRecorder _Recorder, bool _Play)
	{
		Recorder = _Recorder;
		Initialize(_GameID, new Session(_Replay.Table, true, null, false, null), _Replay.State, false);

		Player = gameObject.AddComponent<ReplayPlayer>();
		Player.Init(this, _Replay);
		GUIPokerScreenPanelReplay.Create(m_RootForScreenPanel, RectInLCS, this);

		UpdateTable(true);
		if (ManualPlayer != null)
		{
			// As at the live table: the account's seat waits for its cards, so the hand's private
			// cards are dealt to it.
			ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
		}
		if (_Play)
		{
			Player.Play();
		}
	}

	/// <summary>
	/// Playback stops and the view goes, at once (back to the view it was opened from) or fading
	/// out; a view that takes the slot meanwhile cuts the fade short.
	/// </summary>
	public void Close(bool _Instant)
	{
		Player.Pause();
		if (_Instant)
		{
			MultiviewSlot? slot = MultiviewManager.Instance.GetSlotByView(this);
			if (slot != null)
			{
				MultiviewManager.Instance.DetachViewFromSlot(slot.Value);
				MultiviewManager.Instance.SwitchToView(m_ReturnSlot);
				return;
			}
		}
		Remove(_Instant ? -1f : FADE_TIME);
	}

	/// <summary>
	/// The session is let go first: the replay shares the desk ID with the live table, whose
	/// event queue must stay.
	/// </summary>
	public override void OnDetachView()
	{
		if (Player.IsNotNULL())
		{
			Player.Pause();
		}
		Session = null;
		base.OnDetachView();
	}
}
