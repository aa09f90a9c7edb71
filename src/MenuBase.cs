/*
 * Gives menu screens their shared behaviour: creation over the full viewport, Escape handling,
 * showing and hiding with the multiview, and a menu bar, which is either the shared HD bar or a
 * per-menu SD bar. Its static helpers keep one modal panel for all menus. TryInstantiatePanel
 * closes any open panel, then either opens a dialog in the right form for HD or SD or returns
 * null, which tells the caller to open a full menu view instead.
 */
using UnityEngine;

/// <summary>
/// Base menu.
/// </summary>
public abstract class MenuBase : MultiviewNode
{
	/// <summary>
	/// Represents a method delegate which is used when creating menu content
	/// </summary>
	/// <param name="_Rect">_Rect.</param>
	protected delegate UINode CreateContent(Rect _Rect, bool _IsDialog);

	protected UIMenuBar m_MenuBar;
	protected UINode m_MenuNode;

	/// <summary>
	/// Panel is a shorthand to dialog
	/// </summary>
	private static UIDialogModal m_DialogPanel;

	/// <summary>
	/// The panel field is static, so this closes whatever menu panel is open, whichever subclass
	/// opened it.
	/// </summary>
	protected static void RemovePanel()
	{
		if (m_DialogPanel.IsNotNULL())
		{
			m_DialogPanel.Remove();
		}
		m_DialogPanel = null;
	}

	protected static UIDialogModal TryInstantiatePanel(CreateContent _CreateContent, UIMenuBar.MenuKind _MenuKind, UISize? _DialogSize = null)
	{
		RemovePanel();
		if (AppConfig.IS_HD)
		{
			MenuBarHD menubar = MenuBarHD.Instance;
			UINode pointerT = null;
			if (menubar.IsNotNULL() && menubar.Buttons.ContainsKey(_MenuKind))
			{
				pointerT = menubar.Buttons[_MenuKind];
			}
			// The requested size only sets the dialog height; the width is fixed at 1136 unscaled
			// units.
			float dialogHeight = (_DialogSize.HasValue ? _DialogSize.Value : UIDialogModal.DEFAULT_SIZE).height;
			if (pointerT.IsNotNULL())
			{
				// The HD dialog is drawn at 0.75 scale, so 1136 wide becomes 852 on screen, and
				// positions are divided by 0.75 to land at the intended screen point. Example: on
				// a 1920-wide camera with the button centred at 1740, contentWidth is 1068,
				// fakeTarget about 967.9, and the dialog x about 1290.5.
				float contentWidth = UICamera.width - 852;
				float targetX = pointerT.RectInWCS.center.x;
				float fakeTarget = targetX * (contentWidth / UICamera.width);
				UIStyle arrowStyle = UIRender.GetStyle("dialog_arrow");
				var arrowSize = arrowStyle.SpriteSize;
				Rect r = new Rect(
					fakeTarget / 0.75f,
					MenuBarHD.ViewHeight / 0.75f + arrowSize.height,
					1136f,
					dialogHeight);
				m_DialogPanel = UIDialogModal.Instantiate(
					"MENU_BAR_DIALOG",
					r,
					_DialogRect =>
					{
						var data = UINode.Create(null, "data", new Rect(0, 0, 0, 0));
						UIWindowFrame.Create(data, "window_dialog", new Rect (_DialogRect.x, _DialogRect.y, _DialogRect.width, _DialogRect.height + 15),
							(_Frame, _FrameRect) =>
							{
								UINode content = _CreateContent(_FrameRect, false);
								_Frame.LinkChild(content);
								return content.Rect;
							}, null, new RectOffset(0, 0, 9, 0), false);
						// The arrow is centred on the button's screen x (targetX / 0.75 before
						// scaling) and sits right above the dialog's top edge. The dialog's y
						// leaves room for it under the bar.
						UIImage.Create(data, "dialog_arrow", Rect.MinMaxRect(
							targetX / 0.75f - (arrowSize.width / 2f),
							_DialogRect.yMin - arrowSize.height,
							targetX / 0.75f + (arrowSize.width / 2f),
							_DialogRect.yMin),
						arrowStyle);
						data.ApplyBoundChildRectToSelf();
						return data;
					},
					UIDialogModal.PropertyFlag.IsModal,
					UIDialog.BehaviourType.Nothing,
					UIPriority.MenuPanel);


				m_DialogPanel.transform.localScale = new Vector3(0.75f, 0.75f, 1);
				m_DialogPanel.EnableAttribute(UIAttributeMoving.ID, true);

				System.Action<GameID> onChangeGame = (GameID _GameID) =>
				{
					RemovePanel();
				};
				// A game change closes the anchored panel. The OnRemove handler clears the static
				// field and detaches this handler, so removal by any path cleans up.
				Account.instance.CurrentGameChanged += onChangeGame;

				m_DialogPanel.OnRemove += (UINode _Node) =>
				{
					m_DialogPanel = null;
					Account.instance.CurrentGameChanged -= onChangeGame;
				};
			}
			else
			{
				// Without a matching bar button, the panel is centred horizontally using the
				// scaled width of 852. It is placed one third of the way down the free vertical
				// space.
				m_DialogPanel = UIDialogModal.Instantiate(
					"MENU_BAR_DIALOG",
					new Rect((UICamera.width - 852) / 2,
						(UICamera.height - dialogHeight * 0.75f) / 3,
						1136,
						dialogHeight),
					_Rect =>
					{
						var dialog = _CreateContent(_Rect, false);
						dialog.transform.localScale = new Vector3(0.75f, 0.75f, 1);
						return dialog;
					},
						UIDialogModal.PropertyFlag.IsModal | UIDialogModal.PropertyFlag.IsMovable,
						UIDialog.BehaviourType.HideIfHidden,
						UIPriority.Dialog);
			}
		}
		else if (MultiviewManager.Instance.CurrentView is Table && false == Account.instance.EnableMultiview)
		{
			if (_CreateContent != null)
			{
				m_DialogPanel = UIDialogModal.Instantiate(
					"MENU_BAR_DIALOG",
					MultiviewManager.Instance.CurrentView,
					_DialogSize.HasValue ? _DialogSize.Value : UIDialogModal.DEFAULT_SIZE,
					_Rect => _CreateContent(_Rect, true));
			}
		}

		return m_DialogPanel;
	}

	// Public methods and properties

	protected MenuBase()
	{
	}

	protected virtual string Title
	{
		get
		{
			return string.Empty;
		}
	}

	protected virtual UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.OTHER;
		}
	}

	/// <summary>
	/// Gets MultiviewButton from <see cref="UIMenuBar"/> if it is not <c>null</c> - else returns <c>null</c>.
	/// </summary>
	public UIMultiviewButton MultiviewButton
	{
		get
		{
			return m_MenuBar.IsNotNULL() ? m_MenuBar.MultiviewButton : null;
		}
	}

	/// <summary>
	/// Gets SettingsButton from <see cref="UIMenuBar"/> if it is not <c>null</c> - else returns <c>null</c>.
	/// </summary>
	public UIButton SettingsButton
	{
		get
		{
			return m_MenuBar.IsNotNULL() ? m_MenuBar.SettingsButton : null;
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input;
		}
	}

	private void Update()
	{
		this.OnUpdateMenu();
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		Create(UICamera.viewPort);

		Resources.UnloadUnusedAssets();

		// Resets a per-account preference to 0 each time a menu is created.
		PlayerPrefsController.SetInt("LIKE_BUTTON_DONE_KEY_" + Account.instance.ID, 0);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		Resources.UnloadUnusedAssets();
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);

		if ((_Event.Type == UIEventType.Input) && (_Event.KeyCode == KeyCode.Escape))
		{
			// Escape on a menu with no title tries to exit the app; on a titled menu it returns to
			// the main menu. The event is consumed either way.
			if (string.IsNullOrEmpty(Title))
			{
				MenuUtils.TryExitFromApp();
			}
			else
			{
				MenuMain.Instantiate();
			}

			UseEvent(_Event);
		}
	}

	protected override void OnEnableView()
	{
		base.OnEnableView();
		gameObject.SetActive(true);
		Print.Log("Activate " + Name);
	}

	protected override void OnDisableView()
	{
		base.OnDisableView();
		gameObject.SetActive(false);
		Print.Log("Deactivate " + Name);
	}

	protected virtual void OnCreateMenu()
	{
		if (AppConfig.IS_HD) UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);
		m_MenuNode = UINode.Create(this, "menu_node", RectInLCS);

		if (!AppConfig.IS_HD)
		{
			// An SD bar is created unless multiview is on and this is the messages menu; in that
			// case m_MenuBar stays null and MultiviewButton and SettingsButton return null.
			if (!Account.instance.EnableMultiview || MenuKind != UIMenuBar.MenuKind.SIGNALS)
			{
				m_MenuBar = UIMenuBarSD.Create(this, MenuKind, Title, Slot);
			}
		}
		else
		{
			m_MenuBar = MenuBarHD.Instance;
		}
	}

	protected virtual void OnUpdateMenu()
	{
	}
}
