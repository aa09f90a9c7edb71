using UnityEngine;

/// <summary>
/// The three-card poker lobby's tile for creating a private table; the button takes its size from the sprite.
/// </summary>
public class UIThreeCardPokerPrivateView : UIBasePrivateView
{
	public override bool LinkToList
	{
		get { return true; }
	}

	private UIStyle Style
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_new_tcpoker_hd") : UIRender.GetStyle("lobby_table_new_tcpoker"); }
	}

	public static UIThreeCardPokerPrivateView Create(UINode _List, string _ID, System.Action _Action)
	{
		UIThreeCardPokerPrivateView view = UITools.CreateObject<UIThreeCardPokerPrivateView>(_List, _ID);
		view.Create(_Action);
		return view;
	}

	private void Create(System.Action _Action)
	{
		Create(new Rect(0f, 0f, Style.SpriteSize.width, Style.SpriteSize.height));
		UIButton.Create(this, "button", RectInLCS, Language.Get("TCPOKER_LOBBY_CREATE_PRIVATE_TABLE"), Style, _Action);
	}
}
