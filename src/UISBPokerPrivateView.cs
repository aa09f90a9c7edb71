using UnityEngine;

/// <summary>
/// The SB poker lobby's tile for creating a private table; the button takes its size from the sprite.
/// </summary>
public class UISBPokerPrivateView : UIBasePrivateView
{
	public override bool LinkToList
	{
		get { return true; }
	}

	private UIStyle Style
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_new_sbpoker_hd") : UIRender.GetStyle("lobby_table_new_sbpoker"); }
	}

	public static UISBPokerPrivateView Create(UINode _List, string _ID, System.Action _Action)
	{
		UISBPokerPrivateView view = UITools.CreateObject<UISBPokerPrivateView>(_List, _ID);
		view.Create(_Action);
		return view;
	}

	private void Create(System.Action _Action)
	{
		Create(new Rect(0f, 0f, Style.SpriteSize.width, Style.SpriteSize.height));
		UIButton.Create(this, "button", RectInLCS, Language.Get("SBPOKER_LOBBY_CREATE_PRIVATE_TABLE"), Style, _Action);
	}
}
