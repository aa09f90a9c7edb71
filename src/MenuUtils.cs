/*
 * Static menu helpers: layout rectangles, creating and attaching views to multiview slots, and the
 * standard exit, quit and login-error dialogs. Views are created through UITools.CreateObject,
 * named after slot and type, then attached through MultiviewManager. When multiview is off for the
 * account, the slot is forced to TOP_LEFT, except in DetachAllAndAttachNew.
 */
using System;
using Network.Packets;
using UnityEngine;

public static class MenuUtils
{
	public static Rect FULLSCREEN_PAGE_VIEW_SD
	{
		get
		{
			// The top 20 units, or 84 in the HD variant, are left out of the full viewport.
			return new Rect(0f, 20f, UICamera.viewPort.width, UICamera.viewPort.height - 20f);
		}
	}

	public static Rect FULLSCREEN_PAGE_VIEW_HD
	{
		get
		{
			return new Rect(0f, 84f, UICamera.viewPort.width, UICamera.viewPort.height - 84f);
		}
	}

	public static Rect STANDART_PAGES_VIEW
	{
		get
		{
			// The 514-high area keeps a 22-unit margin on each side. Its top moves down by half of
			// any height above 640. For example, height 800 gives y = 104 + 80 = 184, while 640 or
			// less gives 104.
			return new Rect(22f, 104f + Mathf.Max(0f, UICamera.height - 640f) * 0.5f, UICamera.width - 44f, 514f);
		}
	}

	public static string CreateViewName(MultiviewSlot _Slot, Type _Type)
	{
		// For example, slot TOP_LEFT and a view type give "[TOP_LEFT] " followed by the type's
		// full name.
		return string.Format("[{0}] {1}", _Slot, _Type);
	}

	private static T CreateView<T>(MultiviewSlot _Slot) where T : UINode
	{
		return UITools.CreateObject<T>(null, CreateViewName(_Slot, typeof(T)));
	}

	public static T CreateAndAttachView<T>(MultiviewSlot _Slot, bool _Switch = true) where T : UINode
	{
		if (!Account.instance.EnableMultiview)
		{
			_Slot = MultiviewSlot.TOP_LEFT;
		}
		// The new view is attached as a MultiviewNode, and that node is cast back to T for the
		// return.
		MultiviewNode multiviewNode = CreateView<T>(_Slot) as MultiviewNode;
		MultiviewManager.Instance.AttachViewToSlot(_Slot, multiviewNode);
		if (_Switch)
		{
			MultiviewManager.Instance.SwitchToView(_Slot);
		}
		return multiviewNode as T;
	}

	/// <summary>
	/// Clears every slot before attaching, ignores the multiview setting and always switches to the
	/// new slot.
	/// </summary>
	public static T DetachAllAndAttachNew<T>(MultiviewSlot _Slot) where T : UINode
	{
		MultiviewManager.Instance.DetachAllViews();
		T view = CreateView<T>(_Slot);
		MultiviewManager.Instance.AttachViewToSlot(_Slot, view as MultiviewNode);
		MultiviewManager.Instance.SwitchToView(_Slot);
		return view;
	}

	public static void AttachView(MultiviewSlot _Slot, MultiviewNode _View, bool _Switch = true)
	{
		if (!Account.instance.EnableMultiview)
		{
			_Slot = MultiviewSlot.TOP_LEFT;
		}
		MultiviewManager.Instance.AttachViewToSlot(_Slot, _View);
		if (_Switch)
		{
			MultiviewManager.Instance.SwitchToView(_Slot);
		}
	}

	public static void TryExitFromGame()
	{
		// Tango builds go straight to the login menu, with no dialog and no logout.
		if (AppConfig.IS_TANGO)
		{
			MenuLogin.Instantiate(false, true);
			return;
		}
		// Guests get their own title, text and button keys. The text is formatted with the project
		// name and the social network name.
		string title = ((Account.instance.LoginType != AccountType.Guest) ? Language.Get("DIALOG_EXIT_TITLE") : Language.Get("DIALOG_EXIT_TITLE_FROM_GUEST"));
		string format = ((Account.instance.LoginType != AccountType.Guest) ? Language.Get("DIALOG_SOCIAL_EXIT_TEXT") : Language.Get("DIALOG_SOCIAL_EXIT_TEXT_FROM_GUEST"));
		string message = Utility.StringFormat(format, AppConfig.PROJECT_NAME, SocialManager.Instance.SocialName);
		string buttonText = ((Account.instance.LoginType != AccountType.Guest) ? Language.Get("DIALOG_EXIT_BUTTON") : Language.Get("DIALOG_EXIT_BUTTON_FROM_GUEST"));
		UIDialogText.Instantiate("EXIT_FROM_GAME", title, message, new UIContentButton[1]
		{
			new UIContentButton
			{
				Text = buttonText,
				Delegate = delegate
				{
					Account.instance.DoLogout(false);
					MenuLogin.Instantiate(false, true);
				},
				HotKey = KeyCode.Return
			}
		}, true);
	}

	public static void TryExitFromApp()
	{
		// Only the Yes button quits and has the Return hotkey. The No button carries no delegate.
		UIDialogText.Instantiate("EXIT_FROM_GAME", Language.Get("DIALOG_QUIT_TITLE"), Language.Get("DIALOG_QUIT_TEXT"), new UIContentButton[2]
		{
			new UIContentButton
			{
				Text = Language.Get("DIALOG_QUIT_NO"),
				Type = UIContentButton.ButtonType.Positive
			},
			new UIContentButton
			{
				Text = Language.Get("DIALOG_QUIT_YES"),
				Delegate = GameManager.ApplicationQuit,
				HotKey = KeyCode.Return
			}
		}, true);
	}

	/// <summary>
	/// Returns true only when it has shown the wrong-bundle dialog. For any other error it shows
	/// nothing and returns false.
	/// </summary>
	public static bool ShowLoginErrorDialog(Login.ErrorArgs _ErrorArgs, bool _OpenMenuLogin)
	{
		if (_ErrorArgs.IsWrongBundle)
		{
			if (_OpenMenuLogin)
			{
				MenuLogin.Instantiate(false, false);
			}
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE"), Language.Format("LOGIN_ERROR_WRONG_BUNDLE_TEXT", AppConfig.LOCALIZED_TITLE_NAME, _ErrorArgs.Required.Title), new UIContentButton[2]
			{
				new UIContentButton
				{
					Text = Language.Get("LOGIN_REGISTER_BUTTON")
				},
				new UIContentButton
				{
					Text = Language.Format("LOGIN_ERROR_WRONG_BUNDLE_BUTTON", _ErrorArgs.Required.Title),
					Type = UIContentButton.ButtonType.Positive,
					Delegate = delegate
					{
						// The positive button hands the required app and the auth token to the
						// external login, targeting the login menu.
						ExternalApp.LoginToApp(_ErrorArgs.Required, _ErrorArgs.AuthToken, ExternalApp.Location.MENU_LOGIN);
					}
				}
			}, true);
			return true;
		}
		return false;
	}

	public static string SignText()
	{
		return Account.instance.LoginType switch
		{
			AccountType.Guest => Language.Get("MENU_BASE_SIGNIN"), 
			_ => Language.Get("MENU_BASE_SIGNOUT"), 
		};
	}

	/// <summary>
	/// True only for a Table that is not a tutorial. A null node or a non-table gives false.
	/// </summary>
	public static bool IsTable(this MultiviewNode _Node)
	{
		Table table = _Node as Table;
		return table.IsNotNULL() && !table.IsTutorial;
	}

	private static bool IsTournaments(MultiviewNode _Node)
	{
		return _Node is MenuTournaments;
	}

	public static bool HasTournaments(MultiviewSlot _Slot)
	{
		MultiviewNode viewInSlot = MultiviewManager.Instance.GetViewInSlot(_Slot);
		return IsTournaments(viewInSlot);
	}
}
