/*
 * Opens the player profile, either as a modal dialog or as a menu view in the top-left slot.
 * Static fields hold a single dialog and a single menu view, which are reused. Any existing dialog
 * is removed before each open. When an avatar path is given, the image is shrunk and sent to
 * GameManager.UpdateAvatar.
 */
using System;
using UnityEngine;

public class MenuProfile : MenuBase
{
	private static UIDialogModal m_DialogInstance = null;

	private static MenuProfile m_MenuInstance = null;

	private UIProfile m_Profile = null;

	//============================================================================//

	public static void Instantiate(UIProfile.PageType _Start, string _AvatarPath = null)
	{
		// Removes any earlier dialog, so at most one profile dialog exists.
		DestroyDialog();
		try
		{
			m_DialogInstance = TryInstantiatePanel(
				(UnityEngine.Rect _Area, bool _IsDialog) =>
				{
					if (_IsDialog)
					{
						return UIDialogProfile.CreateContent(null, _Area, null, Account.instance.Info, DestroyDialog);
					}
					else
					{
						return UIProfile.Create(null, "profile", _Area, _Start, DestroyDialog);
					}
				}, UIMenuBar.MenuKind.OTHER, UIDialogProfile.DialogSize);


			// When no dialog was produced, the profile opens as a menu view, either newly created
			// or reattached from the previous instance.
			if (m_DialogInstance.IsNULL())
			{
				if (m_MenuInstance.IsNULL())
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuProfile>(MultiviewSlot.TOP_LEFT);
					m_MenuInstance.Create(_Start, _AvatarPath);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TOP_LEFT, m_MenuInstance);
					if (m_MenuInstance.m_Profile.IsNotNULL())
					{
						// The reused view switches to the requested page.
						m_MenuInstance.m_Profile.Open(_Start, true);
					}
				}
			}
		}
		catch (NullReferenceException exception)
		{
			// Null references during setup are only logged, and execution continues to the avatar
			// update.
			Print.LogException(exception);
		}

		// Runs outside the try block, so the avatar is updated even if opening the UI failed.
		if (!string.IsNullOrEmpty(_AvatarPath))
		{
			GameManager.instance.UpdateAvatar(PhotoPicker.shrinkImage(_AvatarPath, AppConfig.UPLOAD_AVATAR_SIZE, AppConfig.UPLOAD_AVATAR_SIZE));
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
			m_DialogInstance.Remove(false);
		}
		// Cleared unconditionally, so HasDialog reports false afterwards.
		m_DialogInstance = null;
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove();
		}
		m_MenuInstance = null;
	}

	protected override String Title { get { return Language.Get("PROFILE_MENU_TITLE"); } }

	protected override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.OTHER;
		}
	}

	private void Create(UIProfile.PageType _Start, string _AvatarPath)
	{
		// The base menu setup runs before the profile is attached to m_MenuNode; its back action
		// returns to the main menu.
		OnCreateMenu();

		m_Profile = UIProfile.Create(m_MenuNode, "profile", MenuUtils.STANDART_PAGES_VIEW, _Start, MenuMain.Instantiate);
	}
}
