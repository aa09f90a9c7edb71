using UnityEngine;

/// <summary>
/// The card settings of Texas hold'em: hints over a two-card sample hand.
/// </summary>
public class UISettingsCardTexas : UISettingsCard
{
	public static UISettingsCardTexas Create(UINode _Group, string _ID, Rect _Rect)
	{
		var view = UITools.CreateObject<UISettingsCardTexas>(_Group, _ID);
		view.Create(_Rect);
		return view;
	}

	protected override PokerSettings Settings
	{
		get { return TexasSettings.Instance; }
	}

	protected override string SampleStyle
	{
		get { return "settings_card_hints_texas"; }
	}
}
