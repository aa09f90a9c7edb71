using UnityEngine;

/// <summary>
/// The card settings of Omaha: hints over a four-card sample hand.
/// </summary>
public class UISettingsCardOmaha : UISettingsCard
{
	public static UISettingsCardOmaha Create(UINode _Group, string _ID, Rect _Rect)
	{
		var view = UITools.CreateObject<UISettingsCardOmaha>(_Group, _ID);
		view.Create(_Rect);
		return view;
	}

	protected override PokerSettings Settings
	{
		get { return OmahaSettings.Instance; }
	}

	protected override string SampleStyle
	{
		get { return "settings_card_hints_omaha"; }
	}
}
