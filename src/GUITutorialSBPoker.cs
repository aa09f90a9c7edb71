/*
 * Drives four hints for the local player at a poker table: placing a bet, confirming bets, opening
 * combinations and making a decision. Create subscribes to table and control-bar events and
 * registers each step with a readiness check and a hand-move animation. Table events for the
 * player whose ID matches the account reach PlayerManualAdded, which subscribes to that player's
 * round events. Those handlers start or stop steps, and user actions mark steps completed.
 * Completion flags are read once from player prefs into a cache, and a completed step is never
 * restarted through TryStartStep.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUITutorialSBPoker : GUITutorialBase
{
	/// <summary>
	/// InitPrefsCache enumerates every value here, so adding a step type also gives it a stored
	/// completion flag.
	/// </summary>
	private enum TutorialStepType
	{
		BET,
		CONFIRM_BETS,
		COMBINATIONS,
		DECISION
	}

	private SBPoker m_Table;

	private PlayerManualSBPoker m_Player;

	/// <summary>
	/// Taken from the account at creation and used both to match the player in table events and to
	/// scope stored completion keys to this account.
	/// </summary>
	private ulong m_PlayerID;

	/// <summary>
	/// Filled with one entry per step type by InitPrefsCache; the getter and setter index it
	/// directly, so they throw KeyNotFoundException if used before Create has run.
	/// </summary>
	private readonly Dictionary<TutorialStepType, bool> m_PrefsCache = new Dictionary<TutorialStepType, bool>();

	public static GUITutorialSBPoker Instantiate(SBPoker _Table)
	{
		GUITutorialSBPoker tutorial = UITools.CreateObject<GUITutorialSBPoker>(_Table, "Tutorial");
		tutorial.Create(_Table);
		return tutorial;
	}

	private void Create(SBPoker _Table)
	{
		// Sets up the base tutorial over the table's rect before any step is registered.
		Create(_Table.RectInLCS);
		m_PlayerID = Account.instance.ID;
		m_Table = _Table;
		this.m_Table.PlayerAdded += OnPlayerAdded;
		this.m_Table.PlayerRemoved += OnPlayerRemoved;
		this.m_Table.PlayerCombinationUpdated += OnPlayerCombinationUpdated;
		this.m_Table.ControlBar.OnCombinationsOpened += OnControlBarCombinationsOpened;
		this.m_Table.ControlBar.OnButtonConfirmClicked += OnButtonConfirmClicked;
		this.m_Table.BaloonController.OnDecisionTipShown += OnPlayTipShown;
		// Each step pairs the shared readiness check with an animation whose target is passed as a
		// function rather than a fixed position; the BET target is the manual player's ANT cell.
		NewStep(TutorialStepType.BET, new TutorialStep(this, ShowAnimationResolver, (UINode _Group) => HandMoveAnimation(_Group, false, () => GetCellUIPosition(SBPokerBetType.ANT), 0f), null));
		// The confirm hint also waits until more than 5 seconds of real time have passed since the
		// last UI interaction.
		NewStep(TutorialStepType.CONFIRM_BETS, new TutorialStep(this, () => ShowAnimationResolver() && Time.realtimeSinceStartup - UIRender.Instance.LastInteractionTime > 5f, (UINode _Group) => HandMoveAnimation(_Group, true, () => GetNodePosition(this.m_Table.ControlBar.ConfirmButton), 1f), null));
		// Only this step has a shown-callback; it marks the step completed, so the combinations
		// hint appears once even if the button is never pressed.
		NewStep(TutorialStepType.COMBINATIONS, new TutorialStep(this, ShowAnimationResolver, (UINode _Group) => HandMoveAnimation(_Group, true, () => GetNodePosition(this.m_Table.ControlBar.CombinationButton), 1f), OnCombinationsStepShown));
		NewStep(TutorialStepType.DECISION, new TutorialStep(this, ShowAnimationResolver, (UINode _Group) => HandMoveAnimation(_Group, true, () => GetNodePosition(this.m_Table.ControlBar.BetButton), 1f), null));
		// Runs after m_PlayerID is set, because the prefs keys include it.
		InitPrefsCache();
	}

	private void InitPrefsCache()
	{
		foreach (TutorialStepType tutorialStepType in (TutorialStepType[])Enum.GetValues(typeof(TutorialStepType)))
		{
			// Add throws on a duplicate key, so this must run only once per instance.
			m_PrefsCache.Add(tutorialStepType, PlayerPrefsController.GetBool(StepTypeToKey(tutorialStepType)));
		}
	}

	private bool GetStepCompleted(TutorialStepType _StepType)
	{
		return m_PrefsCache[_StepType];
	}

	private void SetStepCompleted(TutorialStepType _StepType, bool _Completed)
	{
		// Prefs are written only when the flag actually changes, so repeated completions, such as
		// every bet change, cost nothing extra.
		if (m_PrefsCache[_StepType] != _Completed)
		{
			m_PrefsCache[_StepType] = _Completed;
			PlayerPrefsController.SetBool(StepTypeToKey(_StepType), _Completed);
		}
	}

	private string StepTypeToKey(TutorialStepType _StepType)
	{
		// For BET the key combines "SBPOKER_TUTORIAL_STEP_BET" (enum name) with the account ID
		// text, keeping flags separate per account.
		return Utility.CombineKey("SBPOKER_TUTORIAL_STEP_" + _StepType, m_PlayerID.ToString());
	}

	private void TryStartStep(TutorialStepType _StepType, float _Delay, float _RepeatRate = -1f)
	{
		// Already completed steps are skipped silently.
		if (!GetStepCompleted(_StepType))
		{
			StartStep(_StepType, _Delay, _RepeatRate);
		}
	}

	/// <summary>
	/// Shared by all four steps: hints are held back while the table chat is shown.
	/// </summary>
	private bool ShowAnimationResolver()
	{
		return !m_Table.ChatIsShown();
	}

	/// <summary>
	/// Returns zero when there is no manual player or no matching cell; otherwise the cell's world
	/// position goes through the GUI camera to a UI point and then through the table transform.
	/// </summary>
	private Vector2 GetCellUIPosition(SBPokerBetType _BetType)
	{
		if (m_Table.ManualPlayer == null)
		{
			return Vector2.zero;
		}
		SBPokerCell cell = m_Table.CellsManager.GetCell(m_Table.ManualPlayer.PlaceIndex, _BetType);
		return (cell != null) ? ((Vector2)m_Table.transform.TransformPoint(m_Table.GUICamera.WorldToUIPoint(cell.Position))) : Vector2.zero;
	}

	private void PlayerManualAdded(PlayerManualSBPoker _Player)
	{
		// OnPlayerAdded casts with as, so a matching player of another type arrives here as null
		// and is ignored.
		if (!(_Player == null))
		{
			m_Player = _Player;
			m_Player.OnRoundBetsStarted += OnRoundBetsStarted;
			m_Player.OnRoundBetsEnded += OnRoundBetsEnded;
			m_Player.OnRoundDecisionStarted += OnRoundDecisionStarted;
			m_Player.OnRoundDecisionEnded += OnRoundDecisionEnded;
			m_Player.OnPlayerBetsChanged += OnBetsChanged;
		}
	}

	/// <summary>
	/// Does nothing when no player is tracked, which lets DoDestroy call it unconditionally; hints
	/// are stopped before unsubscribing.
	/// </summary>
	private void PlayerManualRemoved()
	{
		if (!(m_Player == null))
		{
			StopAllSteps();
			m_Player.OnRoundBetsStarted -= OnRoundBetsStarted;
			m_Player.OnRoundBetsEnded -= OnRoundBetsEnded;
			m_Player.OnRoundDecisionStarted -= OnRoundDecisionStarted;
			m_Player.OnRoundDecisionEnded -= OnRoundDecisionEnded;
			m_Player.OnPlayerBetsChanged -= OnBetsChanged;
			m_Player = null;
		}
	}

	private void OnPlayerAdded(PlayerBase _Player)
	{
		// Players without Info are ignored.
		if (_Player.Info != null && _Player.Info.ID == m_PlayerID)
		{
			PlayerManualAdded(_Player as PlayerManualSBPoker);
		}
	}

	private void OnPlayerRemoved(PlayerBase _Player)
	{
		if (_Player.Info != null && _Player.Info.ID == m_PlayerID)
		{
			PlayerManualRemoved();
		}
	}

	private void OnPlayerCombinationUpdated(CardCombination _CardCombination, CardInfo[] _Cards)
	{
		// Shows the combinations hint only for a nonzero combination during a Decision1 or
		// Decision2 round; any other update cancels a pending one.
		if (_CardCombination != 0 && ExtensionUINode.IsNotNULL(m_Table) && m_Table.Round != null && (m_Table.Round.Type == SBPokerRoundEventArgs.RoundType.Decision1 || m_Table.Round.Type == SBPokerRoundEventArgs.RoundType.Decision2))
		{
			TryStartStep(TutorialStepType.COMBINATIONS, 2f);
		}
		else
		{
			StopSteps(TutorialStepType.COMBINATIONS);
		}
	}

	private void OnRoundBetsStarted()
	{
		TryStartStep(TutorialStepType.BET, 3f, 10f);
	}

	private void OnRoundBetsEnded()
	{
		// Ending the betting round cancels both bet hints, so a scheduled confirm hint cannot
		// appear afterwards.
		StopSteps(TutorialStepType.BET, TutorialStepType.CONFIRM_BETS);
	}

	private void OnRoundDecisionStarted()
	{
	}

	private void OnRoundDecisionEnded()
	{
		// The hint is stopped at the end of every decision round but counts as completed only when
		// player info records a nonzero FirstDecision; otherwise a later decision tip can offer it
		// again.
		StopSteps(TutorialStepType.DECISION);
		if (m_Player != null && m_Player.PlayerInfo != null && m_Player.PlayerInfo.FirstDecision != 0)
		{
			SetStepCompleted(TutorialStepType.DECISION, true);
		}
	}

	private void OnBetsChanged()
	{
		if (!(m_Player == null))
		{
			// Any bet change completes the BET step, whether chips were added or removed.
			StopSteps(TutorialStepType.BET);
			SetStepCompleted(TutorialStepType.BET, true);
			// Positive bets schedule the confirm hint; clearing all bets cancels it.
			if (m_Player.PlayerInfo.BetSet.HasPositiveBets())
			{
				TryStartStep(TutorialStepType.CONFIRM_BETS, 5f, 6f);
			}
			else
			{
				StopSteps(TutorialStepType.CONFIRM_BETS);
			}
		}
	}

	private void OnControlBarCombinationsOpened()
	{
		SetStepCompleted(TutorialStepType.COMBINATIONS, true);
		StopSteps(TutorialStepType.COMBINATIONS);
	}

	private void OnButtonConfirmClicked()
	{
		SetStepCompleted(TutorialStepType.CONFIRM_BETS, true);
		StopSteps(TutorialStepType.CONFIRM_BETS);
	}

	private void OnPlayTipShown()
	{
		// The decision hint is triggered by the balloon controller's decision tip, not by
		// OnRoundDecisionStarted.
		TryStartStep(TutorialStepType.DECISION, 3f, 10f);
	}

	private void OnCombinationsStepShown()
	{
		SetStepCompleted(TutorialStepType.COMBINATIONS, true);
		StopSteps(TutorialStepType.COMBINATIONS);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Removes the player subscriptions, then the table subscriptions made in Create.
		PlayerManualRemoved();
		this.m_Table.PlayerAdded -= OnPlayerAdded;
		this.m_Table.PlayerRemoved -= OnPlayerRemoved;
		this.m_Table.PlayerCombinationUpdated -= OnPlayerCombinationUpdated;
		this.m_Table.ControlBar.OnCombinationsOpened -= OnControlBarCombinationsOpened;
		this.m_Table.ControlBar.OnButtonConfirmClicked -= OnButtonConfirmClicked;
		this.m_Table.BaloonController.OnDecisionTipShown -= OnPlayTipShown;
	}
}
