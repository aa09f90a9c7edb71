/*
 * Builds the general settings panel: a vertical list of rows for voice and effect volume,
 * multiview, language, several account toggles, the VIP skin and vibration and speech options,
 * then card settings for some games. Each control writes straight to the SoundManager, Account,
 * VipManager or GameManager singletons. Create stores m_GameID before CreateView because the
 * layout delegate reads it to choose the card section. DoEnable resets scrolling, re-applies the
 * level gate on the multiview controls and subscribes UpdateVipButton to VipManager.OnVipEnable;
 * DoDisable removes that subscription, so the VIP toggle is rebuilt only while the panel is
 * enabled.
 */
using System;
using UnityEngine;

public class UISettingsGeneral : UINode
{
	/// <summary>
	/// Static, so every instance shares it; it is filled through the out parameter of CreateToggle,
	/// and MultiviewToggle returns the button of whichever panel built its multiview row last.
	/// </summary>
	private static UIButton m_TurnMultiviewOnButton;

	/// <summary>
	/// Set only when the list overflows the layout area, so it stays null otherwise and DoEnable
	/// checks it before use.
	/// </summary>
	private UIDraggable m_ScrollView;

	/// <summary>
	/// Created only when AppConfig.SUPPORT_MULTIVIEW is set; UpdateMultiviewButton dims it and
	/// blocks its input below the required level.
	/// </summary>
	private UINode m_Multiview;

	private UIText m_MultiviewRestrictionText;

	private UIButton m_MultiviewHelpButton;

	private UINode m_VipNode;

	/// <summary>
	/// Holds the VIP toggle's position; exists only when AppConfig.SUPPORT_VIP is set, and
	/// UpdateVipButton does nothing without it.
	/// </summary>
	private UINode m_VipNodePlaceholder;

	private GameID m_GameID;

	/// <summary>
	/// Null until a panel with multiview support has been built.
	/// </summary>
	public static UIButton MultiviewToggle
	{
		get
		{
			return m_TurnMultiviewOnButton;
		}
	}

	public static UISettingsGeneral Create(UINode _Parent, string _ID, Rect _Rect, GameID _GameID)
	{
		UISettingsGeneral uISettingsGeneral = UITools.CreateObject<UISettingsGeneral>(_Parent, _ID);
		uISettingsGeneral.Create(_Rect, _GameID);
		return uISettingsGeneral;
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// The scroll view exists only when the list was taller than the area, hence the null
		// check.
		if (ExtensionUINode.IsNotNULL(m_ScrollView))
		{
			m_ScrollView.ResetMoves();
		}
		UpdateMultiviewButton();
		// Subscribed here and removed in DoDisable; the direct call that follows syncs the toggle
		// even if no event fires.
		VipManager.instance.OnVipEnable += UpdateVipButton;
		UpdateVipButton();
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		VipManager.instance.OnVipEnable -= UpdateVipButton;
	}

	private void Create(Rect _Rect, GameID _GameID)
	{
		Create(_Rect);
		m_GameID = _GameID;
		CreateView();
	}

	private void CreateView()
	{
		// The frame leaves 17 px free at the bottom of the panel.
		Rect rectInLCS = new Rect(0f, 0f, base.RectInLCS.width, base.RectInLCS.height - 17f);
		UIUtils.CreateInnerFrame(this, rectInLCS, delegate(Rect _layoutArea)
		{
			// The list starts at zero height and grows as rows are appended; it has no parent
			// until it is linked to the scroll view or to this node at the end.
			UINode uINode = UILinkedList.Create(null, "settings_list", new Rect(0f, 0f, 740f, 0f), UILinkedList.Direction.Vertical);
			UINode.Create(uINode, "empty", new Rect(0f, 0f, 740f, 30f));
			if (AppConfig.GAMES_ID.Contains(GameID.ROULETTE))
			{
				UINode voiceRow = UINode.Create(uINode, "voice_volume", new Rect(42f, 0f, _layoutArea.xMax - 42f, 68f));
				Rect voiceLabelRect = new Rect(0f, 0f, 254f, 68f);
				// Right-aligned against the layout edge: with xMax 800 the slider area starts at
				// 800 - 540 - 42 = 218 and is 486 px wide.
				Rect voiceSliderRect = new Rect(_layoutArea.xMax - 540f - 42f, 14f, 486f, 38f);
				UIText.Create(voiceRow, "voice_label", voiceLabelRect, Language.Get("SETTINGS_GENERAL_VOICE_VOLUME"), UIRender.GetStyle("settings_param_label"));
				// Each intermediate change sets the volume; OnChangeCompleted sets it again and
				// plays a sample so the user hears the final level.
				UISlider uISlider = CreateSlider(voiceRow, voiceSliderRect, delegate(double _Value)
				{
					SoundManager.instance.VoiceVol = (float)_Value;
				}, SoundManager.instance.VoiceVol);
				uISlider.OnChangeCompleted = delegate(double _Value)
				{
					SoundManager.instance.VoiceVol = (float)_Value;
					SoundManager.instance.PlayVoiceByName("VoiceSettingsSample");
				};
			}
			UINode slider = UINode.Create(uINode, "effect_volume", new Rect(42f, 0f, _layoutArea.xMax - 42f, 68f));
			Rect effectLabelRect = new Rect(0f, 0f, 254f, 68f);
			// With xMax 800 this gives x = 800 - 580 = 220.
			Rect rect = new Rect(_layoutArea.xMax - 52f - 486f - 42f, 14f, 486f, 39f);
			UIText.Create(slider, "effect_label", effectLabelRect, Language.Get("SETTINGS_GENERAL_EFFECT_VOLUME"), UIRender.GetStyle("settings_param_label"));
			UISlider effectSlider = CreateSlider(slider, rect, delegate(double _Value)
			{
				SoundManager.instance.EffectVol = (float)_Value;
			}, SoundManager.instance.EffectVol);
			effectSlider.OnChangeCompleted = delegate(double _Value)
			{
				SoundManager.instance.EffectVol = (float)_Value;
				SoundManager.instance.PlaySfx2D("SoundSettingsSample");
			};
			if (AppConfig.SUPPORT_MULTIVIEW)
			{
				UINode multiviewRow = UINode.Create(uINode, "screen_toggle", new Rect(42f, 0f, _layoutArea.xMax - 42f, 68f));
				Rect multiviewLabelRect = new Rect(0f, 0f, 254f, 68f);
				Rect multiviewToggleRect = new Rect(_layoutArea.xMax - 370f - 42f, 10f, 144f, 44f);
				UIText.Create(multiviewRow, "enable_multiple_screens_label", multiviewLabelRect, Language.Get("SETTINGS_GENERAL_MULTI_SCREENS_ENABLE"), UIRender.GetStyle("settings_param_label"));
				// While any table is in play the callback shows a dialog, logs the error and
				// returns false; otherwise it saves the choice and restarts the app, since the
				// setting is applied through that restart.
				m_Multiview = UIUtils.CreateToggle(multiviewRow, multiviewToggleRect, Account.instance.EnableMultiview, delegate(bool _Value)
				{
					if (TableManager.Instance.HasPlayingTables())
					{
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR_LEAVE_TABLE_TITLE"), Language.Get("ERROR_LEAVE_TABLE_BODY"));
						StatisticManager.LogErrorMessage("ERROR_LEAVE_TABLE_BODY");
						return false;
					}
					Account.instance.EnableMultiview = _Value;
					GameManager.instance.RestartApp();
					return true;
				}, out m_TurnMultiviewOnButton);
				// Placed 10 px right of the toggle, at xMax - 258, with its width capped at the
				// space left before xMax.
				Rect restrictionRect = new Rect(_layoutArea.xMax - 370f - 42f + 144f + 10f, 10f, 210f, 44f);
				restrictionRect.width = Mathf.Min(restrictionRect.width, _layoutArea.xMax - restrictionRect.x);
				m_MultiviewRestrictionText = UIText.Create(multiviewRow, "multiple_Screen_restriction_label", restrictionRect, Language.Get("MULTIVIEW_RESTRICTION_LABEL"), UIRender.GetStyle("settings_level_restriction"));
				float helpGap = 30f;
				// The help button starts 30 px right of the toggle and stops 30 px short of xMax -
				// 42: with xMax 800 the toggle ends at 532, so helpX = 562 and the width is 800 -
				// 42 - 562 - 30 = 166. It covers the same space as the restriction text;
				// UpdateMultiviewButton shows only one of the two.
				float helpX = multiviewToggleRect.xMax + helpGap;
				Rect helpRect = new Rect(helpX, multiviewToggleRect.y, _layoutArea.xMax - 42f - helpX - helpGap, 44f);
				m_MultiviewHelpButton = UIButton.Create(multiviewRow, "button_ok", helpRect, true, true, false, Language.Get("MULTI_TUTORIAL_HELP_BUTTON"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial), new Action(delegate
				{
					// Starting the tutorial is refused while a table is in play.
					if (TableManager.Instance.HasPlayingTables())
					{
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("MULTI_TUTORIAL_CANT_START_TUTORIAL"), Language.Get("ERROR_LEAVE_TABLE_BODY"));
						StatisticManager.LogErrorMessage("MULTI_TUTORIAL_CANT_START_TUTORIAL");
					}
					else
					{
						UIMultiviewTutorial.Create();
					}
				}), UIButtonHoverModificator.AppearingEffect);
				// Applies the level gate as soon as the controls exist, not only on the next
				// enable.
				UpdateMultiviewButton();
			}
			UINode languageRow = UINode.Create(uINode, "language_selector", new Rect(42f, 0f, _layoutArea.xMax - 42f, 68f));
			Rect languageLabelRect = new Rect(0f, 0f, 254f, 68f);
			// The current language name is right-aligned in the 150 px just left of the select
			// button.
			Rect languageNameRect = new Rect(_layoutArea.xMax - 540f - 42f, 0f, 150f, 68f);
			Rect languageButtonRect = new Rect(_layoutArea.xMax - 370f - 42f, 10f, 290f, 48f);
			UIText.Create(languageRow, "language_label", languageLabelRect, Language.Get("SETTINGS_GENERAL_LANGUAGE"), UIRender.GetStyle("settings_param_label"));
			UIStyle uIStyle = new UIStyle(UIRender.GetStyle("settings_param_label"));
			uIStyle.Alignment = TextAnchor.MiddleRight;
			UIText.Create(languageRow, "language_text", languageNameRect, Language.GetLocalizedName(Language.Current), uIStyle);
			UIButton.Create(languageRow, "button_language", languageButtonRect, true, false, false, Language.Get("LANGUAGE_SELECT"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial), delegate
			{
				// The language list opens only when no table is in play.
				if (TableManager.Instance.HasPlayingTables())
				{
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR_LEAVE_TABLE_TITLE"), Language.Get("ERROR_LEAVE_TABLE_BODY"));
					StatisticManager.LogErrorMessage("ERROR_LEAVE_TABLE_BODY");
				}
				else
				{
					UIDialogLanguageList.Instantiate();
				}
			}, UIButtonHoverModificator.AppearingEffect);
			// Mathf.Max(68, 44) gives a 68 px row; the label sits 10 px down and the 44 px toggle
			// 21 px down, so the toggle ends at 65.
			UINode blockChatRow = UINode.Create(uINode, "chat_block", new Rect(42f, 0f, _layoutArea.xMax - 42f, Mathf.Max(68f, 44f)));
			Rect blockChatLabelRect = new Rect(0f, 10f, 254f, 68f);
			Rect blockChatToggleRect = new Rect(_layoutArea.xMax - 370f - 42f, 21f, 144f, 44f);
			UIText.Create(blockChatRow, "enable_gift_label", blockChatLabelRect, Language.Get("SETTINGS_GENERAL_BLOCK_CHAT"), UIRender.GetStyle("settings_param_label"));
			UIUtils.CreateToggle(blockChatRow, blockChatToggleRect, Account.instance.EnableBlockChat, delegate(bool _Value)
			{
				Account.instance.EnableBlockChat = _Value;
				return true;
			});
			UINode friendsStatusesRow = UINode.Create(uINode, "friends_statuses", new Rect(42f, 0f, _layoutArea.xMax - 42f, Mathf.Max(68f, 44f)));
			Rect friendsStatusesLabelRect = new Rect(0f, 10f, 254f, 68f);
			Rect friendsStatusesToggleRect = new Rect(_layoutArea.xMax - 370f - 42f, 21f, 144f, 44f);
			UIText.Create(friendsStatusesRow, "enable_friend_statuses_label", friendsStatusesLabelRect, Language.Get("SETTINGS_FRIENDS_STATUSES_ENABLE"), UIRender.GetStyle("settings_param_label"));
			UIUtils.CreateToggle(friendsStatusesRow, friendsStatusesToggleRect, Account.instance.EnableFriendsOnlineStatuses, delegate(bool _Value)
			{
				Account.instance.EnableFriendsOnlineStatuses = _Value;
				return true;
			});
			UINode giftsRow = UINode.Create(uINode, "gift_enabled", new Rect(42f, 0f, _layoutArea.xMax - 42f, Mathf.Max(68f, 44f)));
			Rect giftsLabelRect = new Rect(0f, 10f, 254f, 68f);
			Rect giftsToggleRect = new Rect(_layoutArea.xMax - 370f - 42f, 21f, 144f, 44f);
			UIText.Create(giftsRow, "enablegift_label", giftsLabelRect, Language.Get("SETTINGS_GIFTS_GIFT_ENABLE"), UIRender.GetStyle("settings_param_label"));
			UIUtils.CreateToggle(giftsRow, giftsToggleRect, Account.instance.EnableGifts, delegate(bool _Value)
			{
				Account.instance.EnableGifts = _Value;
				return true;
			});
			if (AppConfig.SUPPORT_VIP)
			{
				// This row only reserves a placeholder; UpdateVipButton builds the toggle inside
				// it so it can be rebuilt when VIP status changes.
				UINode vipSkinRow = UINode.Create(uINode, "vip_skin_enabled", new Rect(42f, 0f, _layoutArea.xMax - 42f, Mathf.Max(68f, 44f)));
				Rect vipSkinLabelRect = new Rect(0f, 10f, 254f, 68f);
				Rect vipPlaceholderRect = new Rect(_layoutArea.xMax - 370f - 42f, 21f, 144f, 44f);
				UIText.Create(vipSkinRow, "enablevipskin_label", vipSkinLabelRect, Language.Get("SETTINGS_VIP_SKIN_ENABLE"), UIRender.GetStyle("settings_param_label"));
				m_VipNodePlaceholder = UINode.Create(vipSkinRow, "vip_placeholder", vipPlaceholderRect);
				UpdateVipButton();
			}
			// The vibration row is added only when the device reports vibration support.
			if (SystemInfo.supportsVibration)
			{
				UINode vibrationRow = UINode.Create(uINode, "chat_block", new Rect(42f, 0f, _layoutArea.xMax - 42f, Mathf.Max(68f, 44f)));
				Rect vibrationLabelRect = new Rect(0f, 10f, 254f, 68f);
				Rect vibrationToggleRect = new Rect(_layoutArea.xMax - 370f - 42f, 21f, 144f, 44f);
				UIText.Create(vibrationRow, "enable_gift_label", vibrationLabelRect, Language.Get("SETTINGS_GENERAL_VIBRATION"), UIRender.GetStyle("settings_param_label"));
				UIUtils.CreateToggle(vibrationRow, vibrationToggleRect, Account.instance.EnableVibration, delegate(bool _Value)
				{
					Account.instance.EnableVibration = _Value;
					return true;
				});
			}
			// The null check comes first, so IsAvailable is never called on a missing instance.
			if (SpeechManager.instance != null && SpeechManager.instance.IsAvailable())
			{
				UINode speechRow = UINode.Create(uINode, "voise_enabled", new Rect(42f, 0f, _layoutArea.xMax - 42f, Mathf.Max(68f, 44f)));
				Rect speechLabelRect = new Rect(0f, 10f, 254f, 68f);
				Rect speechToggleRect = new Rect(_layoutArea.xMax - 370f - 42f, 21f, 144f, 44f);
				UIText.Create(speechRow, "vr_toggle_label", speechLabelRect, Language.Get("SETTINGS_VOICE_RECOGNITION_ENABLE"), UIRender.GetStyle("settings_param_label"));
				UIUtils.CreateToggle(speechRow, speechToggleRect, Account.instance.EnableSpeechKit, delegate(bool _Value)
				{
					Account.instance.EnableSpeechKit = _Value;
					return true;
				});
			}
			UINode declineRequestsRow = UINode.Create(uINode, "decline_friends_requests", new Rect(42f, 0f, _layoutArea.xMax - 42f, Mathf.Max(68f, 44f)));
			Rect declineRequestsLabelRect = new Rect(0f, 10f, 254f, 68f);
			Rect declineRequestsToggleRect = new Rect(_layoutArea.xMax - 370f - 42f, 21f, 144f, 44f);
			UIText.Create(declineRequestsRow, "decline_friends_requests", declineRequestsLabelRect, Language.Get("SETTINGS_DECLINE_FRIENDS_REQUESTS"), UIRender.GetStyle("settings_param_label"));
			UIUtils.CreateToggle(declineRequestsRow, declineRequestsToggleRect, Account.instance.DeclineFriendsRequests, delegate(bool _Value)
			{
				Account.instance.DeclineFriendsRequests = _Value;
				return true;
			});
			// The default GameID gets the Texas card settings and OMAHA the Omaha ones, each
			// placed between two 40 px spacers around a separator; every other game gets a 30 px
			// spacer instead.
			if (m_GameID == default(GameID) || m_GameID == GameID.OMAHA)
			{
				UINode.Create(uINode, "space", new Rect(42f, 0f, _layoutArea.xMax - 42f, 40f));
				UIImage.Create(uINode, "separator", new Rect(42f, 0f, _layoutArea.xMax - 42f - 42f, 2f), UIStyleStateType.Normal, false, UIRender.GetStyle("settings_separator"), true);
				UINode.Create(uINode, "space", new Rect(42f, 0f, _layoutArea.xMax - 42f, 40f));
				if (m_GameID == default(GameID))
				{
					UISettingsCardTexas.Create(uINode, "cards", new Rect(42f, 0f, _layoutArea.xMax - 42f - 42f, 256f));
				}
				if (m_GameID == GameID.OMAHA)
				{
					UISettingsCardOmaha.Create(uINode, "cards", new Rect(42f, 0f, _layoutArea.xMax - 42f - 42f, 324f));
				}
			}
			else
			{
				UINode.Create(uINode, "empty", new Rect(0f, 0f, _layoutArea.xMax - 42f, 30f));
			}
			// Scrolling is used only when the list overflows the area by more than 60 px. With an
			// area of 500 and a list of 550, 490 is not more than 500, so the list is centered
			// with an offset of (500 - 550) * 0.5 = -25.
			if (uINode.RectInLCS.height - 60f > _layoutArea.height)
			{
				// The draggable fills the area 4 px down, and clipping hides rows scrolled outside
				// it.
				m_ScrollView = UIDraggable.Create(this, "settings_draggable", new Rect(0f, 4f, _layoutArea.width, _layoutArea.height), new Vector2(0f, 1f), UIDraggable.DraggableBehavior.None);
				m_ScrollView.LinkChild(uINode);
				m_ScrollView.EnableAttribute(UIAttributeClipping.ID, true);
				m_ScrollView.Movable = uINode;
			}
			else
			{
				LinkChild(uINode);
				uINode.Offset = new Vector2(0f, (_layoutArea.height - uINode.RectInLCS.height) * 0.5f);
			}
		});
	}

	/// <summary>
	/// Builds a volume slider inside _Rect: a holder inset from the rect, end caps and check images
	/// just outside it, a track image, and a fill image sized to the value. The UISlider covers the
	/// holder with a 0 to 1 range; each change goes to _OnChange first and then resizes the fill.
	/// </summary>
	private UISlider CreateSlider(UINode _BaseNode, Rect _Rect, Action<double> _OnChange, float _DefaultValue)
	{
		// For a 486 px rect the holder starts 40 px in and is 486 - 79 = 407 px wide.
		UINode uINode = UINode.Create(_BaseNode, "slider_holder", new Rect(_Rect.x + 14f + 26f, _Rect.y, _Rect.width - 29f - 50f, _Rect.height));
		UIImage.Create(uINode, "slider_left", new Rect(-14f, 0f, 14f, 38f), UIRender.GetStyle("settings_volume_slider_left"));
		UIImage.Create(uINode, "check_left", new Rect(-38f, 0f, 24f, 38f), UIRender.GetStyle("settings_volume_slider_check"));
		UIImage.Create(uINode, "slider_right", new Rect(uINode.RectInLCS.xMax - 3f, 0f, 15f, 38f), UIRender.GetStyle("settings_volume_slider_right"));
		UIImage.Create(uINode, "check_right", new Rect(uINode.RectInLCS.xMax + 15f, 0f, 24f, 38f), UIRender.GetStyle("settings_volume_slider_check"));
		UIImage.Create(uINode, "slider_image", new Rect(0f, 0f, uINode.RectInLCS.width, uINode.RectInLCS.height), UIRender.GetStyle("settings_volume_slider"));
		// The fill starts at -14 over the left cap and is (width - 50) * value wide: 486 px at 0.5
		// gives 218. The 12 px bar is centered on a 38 px rect at y = 13.
		UIImage fullSlider = UIImage.Create(uINode, "slider_full", new Rect(-14f, (_Rect.height - 12f) * 0.5f, (_Rect.width - 50f) * _DefaultValue, 12f), UIRender.GetStyle("settings_volume_slider_progress"));
		UpdateClipping(fullSlider, _Rect, _DefaultValue);
		UISlider result = UISlider.Create(uINode, "slider", uINode.RectInLCS, _DefaultValue, 0.0, 1.0, UIRender.GetStyle("settings_volume_slider_none"), UIRender.GetStyle("settings_volume_thumb"), delegate(double _Value)
		{
			if (_OnChange != null)
			{
				_OnChange(_Value);
			}
			UpdateClipping(fullSlider, _Rect, _Value);
		}, SliderLayout.Horizontal);
		uINode.ApplyBoundChildRectToSelf();
		return result;
	}

	private void UpdateClipping(UINode _Node, Rect _Rect, double _Value)
	{
		// At zero the fill is hidden rather than given zero width.
		if (_Value == 0.0)
		{
			_Node.gameObject.SetActive(false);
			return;
		}
		_Node.gameObject.SetActive(true);
		Rect rect = _Node.Rect;
		// Same formula as the initial fill: at 0.25 on a 486 px rect the width is 436 * 0.25 =
		// 109.
		rect.width = (_Rect.width - 50f) * (float)_Value;
		_Node.Rect = rect;
	}

	private void UpdateMultiviewButton()
	{
		// Compares the player's level against the remotely configured minimum. Each control is
		// checked for null, since the multiview row may not exist and DoEnable can run this as
		// well.
		bool levelAllowsMultiview = Account.instance.Info.Level >= RemoteConfig.MultiscreenLevelRestriction;
		if (ExtensionUINode.IsNotNULL(m_Multiview))
		{
			// Below the level the toggle is half transparent and ignores input, the restriction
			// text is shown and the help button hidden; at or above it the reverse.
			m_Multiview.SetAlpha((!levelAllowsMultiview) ? 0.5f : 1f);
			m_Multiview.IgnoreEvents = !levelAllowsMultiview;
		}
		if (ExtensionUINode.IsNotNULL(m_MultiviewRestrictionText))
		{
			m_MultiviewRestrictionText.gameObject.SetActive(!levelAllowsMultiview);
		}
		if (ExtensionUINode.IsNotNULL(m_MultiviewHelpButton))
		{
			m_MultiviewHelpButton.gameObject.SetActive(levelAllowsMultiview);
		}
	}

	/// <summary>
	/// Rebuilds the VIP toggle from current state on every call; it is dimmed and ignores input
	/// while VIP is not enabled. Its callback ignores the new value and calls SwitchVipSkin.
	/// </summary>
	private void UpdateVipButton()
	{
		if (ExtensionUINode.IsNULL(m_VipNodePlaceholder))
		{
			return;
		}
		bool vipEnabled = VipManager.instance.VipEnabled;
		if (ExtensionUINode.IsNotNULL(m_VipNode))
		{
			// The old toggle is removed first, so repeated calls from DoEnable and the VIP event
			// do not stack toggles.
			m_VipNode.Remove();
		}
		m_VipNode = UIUtils.CreateToggle(m_VipNodePlaceholder, m_VipNodePlaceholder.RectInLCS, VipManager.instance.VipSkinEnabled, delegate
		{
			GameManager.instance.SwitchVipSkin();
			return true;
		});
		m_VipNode.SetAlpha((!vipEnabled) ? 0.5f : 1f);
		m_VipNode.IgnoreEvents = !vipEnabled;
	}
}
