using UnityEngine;

/// <summary>
/// The card settings of a poker game in the general settings: the card hints switch of the game's
/// settings and, under it, a sample hand showing what the hints look like.
/// </summary>
public abstract class UISettingsCard : UINode
{
	#region Constants
	private const float ROW_HEIGHT = 68f;
	#endregion

	#region Properties
	/// <summary>
	/// The settings of the game the page is for; null before the game's settings are loaded.
	/// </summary>
	protected abstract PokerSettings Settings { get; }

	/// <summary>
	/// The picture of the sample hand.
	/// </summary>
	protected abstract string SampleStyle { get; }
	#endregion

	#region Protected methods
	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		Rect area = RectInLCS;
		PokerSettings settings = Settings;

		UIText.Create(this, "hints_label", new Rect(0f, 10f, 254f, ROW_HEIGHT), Language.Get("SETTINGS_CARD_HINTS", false, "Card hints"), UIRender.GetStyle("settings_param_label"));
		UIUtils.CreateToggle(this, new Rect(area.width - 144f - 328f, 21f, 144f, 44f), settings != null && settings.EnableCardHints, delegate(bool _Value)
		{
			// Without loaded settings the switch can't be kept, so it does not move.
			PokerSettings current = Settings;
			if (current == null)
				return false;
			current.EnableCardHints = _Value;
			return true;
		});

		UIImage.Create(this, "sample", new Rect(0f, ROW_HEIGHT + 10f, area.width, Mathf.Max(0f, area.height - ROW_HEIGHT - 10f)), UIRender.GetStyle(SampleStyle));
	}
	#endregion
}
