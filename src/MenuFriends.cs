/*
 * Opens the friends screen in one of two forms. If TryInstantiatePanel returns a dialog, it is
 * kept in m_DialogInstance. Otherwise a single MenuFriends view is created in the top-left
 * multiview slot, or reused there, and opened at the requested page and player.
 */
using UnityEngine;


/// <summary>
/// A menu which allows user to show friends and their information: level, avatar etc.
/// </summary>
public class MenuFriends : MenuBase
{
	private static UIDialogModal m_DialogInstance;
	private static MenuFriends m_MenuInstance;

	public static void Preload()
	{
		// Builds or reattaches the view without making it active, since !_Preload is passed to the
		// attach call.
		MenuFriends.Instantiate(UIFriends.PageType.Friends, null, true);
	}

	public static void Instantiate()
	{
		MenuFriends.Instantiate(UIFriends.PageType.Friends, null);
	}

	public static void Instantiate(UIFriends.PageType _Start, PlayerInfo _Player = null, bool _Preload = false)
	{
		// Closes any earlier friends dialog before a new one is requested.
		DestroyDialog();

		CreateContent create = (_DialogRect, _IsDialog) =>
		{
			return UIFriends.Create(
				null,
				"friends",
				_DialogRect,
				_Start,
				DestroyDialog,
				_Player);
		};

		try
		{
			m_DialogInstance = TryInstantiatePanel(create, UIMenuBar.MenuKind.FRIENDS);

			// A null dialog means the panel route did not apply, so the full view is used instead.
			// An existing view is reattached and reopened at the requested page.
			if (m_DialogInstance.IsNULL())
			{
				if (m_MenuInstance.IsNULL())
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuFriends>(MultiviewSlot.TOP_LEFT, !_Preload);
					m_MenuInstance.Create(_Start, _Player, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TOP_LEFT, m_MenuInstance, !_Preload);
					if (m_MenuInstance.m_Friends.IsNotNULL())
					{
						m_MenuInstance.m_Friends.Open(_Start, _Player, true);
					}
				}
			}
		}
		catch (System.NullReferenceException exc)
		{
			Print.LogException(exc);
		}
	}

	public static bool HasDialog()
	{
		return m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (m_DialogInstance.IsNotNULL())
		{
			m_DialogInstance.Remove();
		}
		m_DialogInstance = null;
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove(-1f);
		}
		m_MenuInstance = null;
	}

	private UIFriends m_Friends;

	protected override string Title
	{
		get
		{
			return Language.Get("FRIENDS_MENU_TITLE");
		}
	}

	protected override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.FRIENDS;
		}
	}

	void Create(UIFriends.PageType _Start, PlayerInfo _Player, bool _Preload)
	{
		OnCreateMenu();
		// In the full view, the close callback opens the main menu instead of closing a dialog.
		m_Friends = UIFriends.Create(m_MenuNode, "friends", MenuUtils.STANDART_PAGES_VIEW, _Start, MenuMain.Instantiate, _Player, _Preload);
	}
}
