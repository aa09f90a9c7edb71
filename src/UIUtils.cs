using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Class to store user interface general methods
/// </summary>
public class UIUtils
{

	#region Types

	/// <summary>
	/// Enumerate tabs
	/// </summary>
	public enum EBackroundType
	{
		Main,
		Lobby
	}

	/// <summary>
	/// Sw the prototype
	/// </summary>
	/// <param name="_Value">If set to <c>true</c> value.</param>
	public delegate bool SwitchAction(bool _Value);

	#endregion Types

	#region Constants

	#endregion Constants

	#region Methods

	/// <summary>
	/// Create the background
	/// </summary>
	/// <param name="_Group">The group node.</param>
	/// <param name="_Type">Type of background.</param>
	/// <returns></returns>
	public static UIBackground CreateBackground(UINode _Group, EBackroundType _Type)
	{
		// Any value outside Main and Lobby falls through the switch and yields null, so callers
		// must handle a null background.
		switch(_Type)
		{
		case EBackroundType.Main		: return UIBackground.Create(_Group, "background", UICamera.ScreenRect, UIRender.GetStyle("menu_background_tile"), "menu_background_spot");
		case EBackroundType.Lobby		: return UIBackground.Create(_Group, "background", UICamera.ScreenRect, UIRender.GetStyle(AppConfig.IS_HD ? "lobby_background_tile_hd" : "lobby_background_tile"), "lobby_background_spot");
		}
		return null;

	}

	/// <summary>
	/// Creates ON-OFF toggle.
	/// </summary>
	/// <returns>The toggle node.</returns>
	/// <param name="_Parent">Parent node.</param>
	/// <param name="_Rect">Rect.</param>
	/// <param name="_Enable">If value is on or off.</param>
	/// <param name="_SwitchAction">Switch action.</param>
	public static UINode CreateToggle(UINode _Parent, Rect _Rect, bool _Enable, SwitchAction _SwitchAction)
	{
		UIButton ButtonTmp;
		return CreateToggle(_Parent, _Rect, _Enable, _SwitchAction, out ButtonTmp);
	}

	/// <summary>
	/// Creates ON-OFF toggle.
	/// </summary>
	/// <returns>The toggle node.</returns>
	/// <param name="_Parent">Parent node.</param>
	/// <param name="_Rect">Rect.</param>
	/// <param name="_Enable">If value is on or off.</param>
	/// <param name="_SwitchAction">Switch action.</param>
	/// <param name="_OnButton">Created upper button.</param>
	public static UINode CreateToggle(UINode _Parent, Rect _Rect, bool _Enable, SwitchAction _SwitchAction, out UIButton _OnButton)
	{
		// Captured by the click closure below and flipped only when the switch action accepts the
		// new value; this local, not the caller's argument, is the toggle's live state.
		bool isToggled = _Enable;

		UIStyle toggleStyle = UIRender.GetStyle("settings_toggle");
		UINode toggleCtrlNode = UINode.Create(_Parent, "toggle.node", new UnityEngine.Rect(0, 0, _Parent.RectInLCS.width, _Parent.RectInLCS.height));

		// Copies are made so the shared "settings_toggle" style is not mutated; hovering this
		// button keeps its normal image.
		UIStyle styleDisabled = new UIStyle(toggleStyle);
		styleDisabled.StateHover.ImageName = styleDisabled.StateNormal.ImageName;

		// The active copy shows its active image in every state, so this button always looks
		// pressed.
		UIStyle styleActive = new UIStyle(toggleStyle);
		styleActive.StateHover.ImageName = styleActive.StateActive.ImageName;
		styleActive.StateNormal.ImageName = styleActive.StateActive.ImageName;

		// Both state nodes share the same rect and sit on top of each other; exactly one is active
		// at a time, which makes them read as a single switch.
		UINode enabledToggle = UINode.Create(toggleCtrlNode, "toggle.enabled.node", _Rect);
		UINode disabledToggle = UINode.Create(toggleCtrlNode, "toggle.disabled.node", _Rect);

		// One handler serves both buttons. The switch action receives the requested value and can
		// veto it by returning false, in which case neither state nor visuals change.
		Action onClick = () =>
		{
			if (_SwitchAction(!isToggled))
			{
				isToggled = !isToggled;
				
				// The nodes may already be destroyed when a late click arrives, so both the node
				// and its game object are checked before toggling.
				if (enabledToggle.IsNotNULL() && enabledToggle.gameObject != null)
				{
					enabledToggle.gameObject.SetActive(!isToggled);
				}
				
				if (disabledToggle.IsNotNULL() && disabledToggle.gameObject != null)
				{
					disabledToggle.gameObject.SetActive(isToggled);
				}
			}
		};

		// Only the button on the "enabled" node is returned through _OnButton; the button on the
		// other node is not exposed to callers.
		_OnButton = UIButton.Create(enabledToggle, "toggle.button.enable", new UnityEngine.Rect(0, 0, enabledToggle.RectInLCS.width, enabledToggle.RectInLCS.height), string.Empty, styleDisabled, onClick, UIButtonHoverModificator.DarkeningEffect);
		       UIButton.Create(disabledToggle, "toggle.button.disable", new UnityEngine.Rect(0, 0, disabledToggle.RectInLCS.width, disabledToggle.RectInLCS.height), string.Empty, styleActive, onClick, UIButtonHoverModificator.DarkeningEffect);

		       // The node named "enabled" is visible while the value is false, so it carries the
		       // OFF label, shifted right by 30 pixels; the ON label on the other node is shifted
		       // left by 30 pixels.
		       UIText ButtonText = UIText.Create(enabledToggle, "toggle_label_on", enabledToggle.RectInLCS, Language.Get("GENERAL_OFF"), UIRender.GetStyle("settings_toggle_label"));
		ButtonText.Color = Color.white;
		ButtonText.Offset = new Vector2(30, ButtonText.Offset.y);

		       UIText OnButtonText = UIText.Create(disabledToggle, "toggle_label_on", disabledToggle.RectInLCS, Language.Get("GENERAL_ON"), UIRender.GetStyle("settings_toggle_label"));
		OnButtonText.Color = Color.white;
		OnButtonText.Offset = new Vector2(-30, OnButtonText.Offset.y);

		       // Initial visibility mirrors what the click handler sets: the "enabled" node shows
		       // when off and the "disabled" node shows when on.
		       enabledToggle.gameObject.SetActive(!isToggled);
		disabledToggle.gameObject.SetActive(isToggled);

		       return toggleCtrlNode;
	}

	/// <summary>
	/// Creates border separator.
	/// </summary>
	/// <param name="_Parent">Parent.</param>
	/// <param name="_Rect">Rect.</param>
	public static void CreateVertBorderSeparator(UINode _Parent, Rect _Rect)
	{
		UIStyle StyleVert = UIRender.GetStyle("lobby_border_separator_v");

		// The width comes from the sprite, so only the position and height of _Rect are used.
		UIImage.Create(_Parent, "border_separator_v", new UnityEngine.Rect(_Rect.x, _Rect.y, StyleVert.SpriteSize.width, _Rect.height), StyleVert);
	}

	/// <summary>
	/// Create buttons vertical separator.
	/// </summary>
	/// <param name="_Parent">Parent node.</param>
	/// <param name="_Rect">Node position.</param>
	public static void CreateVertButtonSeparator(UINode _Parent, Rect _Rect)
	{
		UIStyle StyleVert = UIRender.GetStyle("lobby_button_separator_v");
		
		UIImage.Create(_Parent, "button_separator_v", new UnityEngine.Rect(_Rect.x, _Rect.y, StyleVert.SpriteSize.width, _Rect.height), StyleVert);
	}

	/// <summary>
	/// Create inner frame.
	/// </summary>
	/// <param name="_Parent">Parent node.</param>
	/// <param name="_Rect">Node position.</param>
	public static void CreateInnerFrame(UINode _Parent, Rect _Rect, Action<Rect> _Inner = null, bool _ForMultiview = false, UIStyle _CustomFrame = null, UIStyle _CustomTile = null)
	{
		// A custom frame style takes precedence, and _ForMultiview is ignored when one is given.
		UIStyle StyleFrame = _CustomFrame ?? (_ForMultiview ? UIRender.GetStyle("menu_inner_frame_multiview") : UIRender.GetStyle("menu_inner_frame"));

		// The tile and the inner content are placed inside the frame padding. For example, a
		// 200x100 rect with 10 pixels of padding on each side gives a 180x80 inner area.
		Rect padRect = StyleFrame.Padding.Remove(_Rect);
		
		UIImage.Create(_Parent, "inner_frame_background", padRect, _CustomTile ?? UIRender.GetStyle("menu_inner_tile"));

		if (_Inner != null)
		{
			// The callback runs after the background and before the frame is created, so any
			// content it adds is drawn beneath the frame border.
			_Inner.Invoke(padRect);
		}

		UIFrame.Create(_Parent, "inner_frame", _Rect, StyleFrame);
	}

	/// <summary>
	/// Create help.
	/// </summary>
	/// <param name="_Parent">Parent node.</param>
	/// <param name="_Rect">Node position.</param>
	public static void CreateHelp(UINode _Parent, Rect _Rect, string _Text, Action _Action = null, UIStyle _TextStyle = null)
	{
		if (_TextStyle == null)
			_TextStyle = UIRender.GetStyle("help_tips");

		// The 38x38 icon is centred vertically within _Rect. Text starts 46 pixels in, leaving 8
		// pixels between the icon and the text.
		Rect HelpRect = new Rect(_Rect.x, _Rect.y + (_Rect.height - 38f) / 2f, 38f, 38f);
		Rect TextRect = new Rect(_Rect.x + 46f /* icon + margin */, _Rect.y, _Rect.width - 46f /* icon + margin */, _Rect.height);
				
		UIImage.Create(_Parent, "help", HelpRect, UIRender.GetStyle("help_icon"));
		UIText.Create(_Parent, "help_tips", TextRect, _Text, _TextStyle);

		if (_Action != null)
		{
			UIStyle StyleButton = new UIStyle(UIRender.GetStyle("help_support_button"));
			// The content is shifted left so that it lines up with the help icon instead of
			// sitting at the centre of the button rect.
			StyleButton.ContentOffset = new Vector2(-(_Rect.width * 0.5f - _Rect.x) - UIRender.GetStyle("help_icon").SpriteSize.width * 0.5f - 3 /* half margin */, StyleButton.ContentOffset.y);
			// This button covers the whole _Rect, on top of the icon and the text.
			UIButton.Create(_Parent, "help_button", _Rect, string.Empty, StyleButton, _Action, UIButtonHoverModificator.AppearingEffect);
		}
	}

	/// <summary>
	/// Create basic dialog frame without any controls.
	/// </summary>
	/// <returns>The dialog frame without any controls.</returns>
	/// <param name="_Group">Dialog group node.</param>
	/// <param name="_ID">Node ID.</param>
	/// <param name="_Rect">Position and size of frame.</param>
	/// <param name="_Frame">Frame style.</param>
	/// <param name="_Back">Background tile style.</param>
	/// <param name="_Rays">Rays style.</param>
	/// <param name="_Tile">Tile style.</param>
	public static Rect CreateDialogFrame(UINode _Group, string _ID, Rect _Rect, UIStyle _Frame, UIStyle _Back, UIStyle _Rays, UIStyle _Tile)
	{
		// This value is assigned inside the resize callback, so it holds the frame rect only if
		// UIResizableNode.Create runs that callback before returning; otherwise an empty rect is
		// returned.
		Rect frameRect = new Rect();

		UIResizableNode.Create(_Group, "ResizableNode", _Rect, (_Node) =>
		{
			// Passing null or UIStyle.none skips that layer, but _Frame itself must not be null.
			if (_Back != null && _Back != UIStyle.none) UIImage.Create(_Node, "background", _Node.RectInLCS, _Back);
			if (_Tile != null && _Tile != UIStyle.none) UIImage.Create(_Node, "tile", _Node.RectInLCS, _Tile);
			if (_Rays != null && _Rays != UIStyle.none) UIRays.Create(_Node, "rays", _Node.RectInLCS);
			frameRect = UIFrame.Create(_Node, "frame", _Frame.AddPaddingToRect(_Node.RectInLCS), _Frame).Rect;
		});

		return frameRect;
	}

	/// <summary>
	/// Create close button for frame without any controls.
	/// </summary>
	/// <param name="_Group">Frame group node.</param>
	/// <param name="_Rect">Position and size of frame.</param>
	/// <param name="_Frame">Frame style.</param>
	/// <param name="_CloseAction">Button close action.</param>
	/// <param name="_Outer">Indication where button is placed. True - outer corner, False - inner.</param>
	/// <param name="_ButtonStyle">Style for button to use custom button style (can be null)</param>
	public static UIButton CreateDialogFrameButtonClose(UINode _Group, Rect _Rect, UIStyle _Frame, Action _CloseAction, bool _Outer = true, UIStyle _ButtonStyle = null)
	{			
		// With _Outer set, the button is centred on the corner inside the style padding; otherwise
		// it is centred on the top-right corner of _Rect.
		Rect StyleFrameRect = _Outer ? _Frame.RemovePaddingFromRect(_Rect) : _Rect;

		// The button is centred on the frame corner and extended by Padding on each side. Non-HD
		// with a corner at (500,300) gives a rect from (430,230) to (570,370).
		Vector2 CloseButtonSize = AppConfig.IS_HD ? new Vector2(50, 50) : new Vector2(100, 100);
		Vector2 Padding = new Vector2(20, 20);
		Rect ButtonRect = Rect.MinMaxRect(
		    StyleFrameRect.xMax - CloseButtonSize.x / 2.0f - Padding.x,
		    StyleFrameRect.yMax - CloseButtonSize.y / 2.0f - Padding.y,
		    StyleFrameRect.xMax + CloseButtonSize.x / 2.0f + Padding.x,
		    StyleFrameRect.yMax + CloseButtonSize.y / 2.0f + Padding.y);
		    
		if (_Group.IsNotNULL())
		{
			// The group's touch area is enlarged right and down by the same amount, so the half of
			// the button that sticks out of the frame still receives touches.
			_Group.TouchOffset = _Group.TouchOffset.EnlargeAround(new RectOffs(0f, CloseButtonSize.x / 2.0f + Padding.x, 0f, CloseButtonSize.y / 2.0f + Padding.y));
		}
		
		return UIButton.Create(_Group, "button_close", ButtonRect, string.Empty, _ButtonStyle ?? UIRender.GetStyle("dialog_button_close"), _CloseAction, UIButtonHoverModificator.AppearingEffect);
	}
	
	/// <summary>
	/// Returns frame style for dialog window.
	/// </summary>
	public static UIStyle GetWindowFrameStyle(bool _CanClose = true)
	{
		return _CanClose ? UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window") : UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame");
	}		

	/// <summary>
	/// Create dialog frame.
	/// </summary>
	/// <param name="_Group">The group node.</param>
	/// <param name="_ID">Node ID.</param>
	/// <param name="_Rect">Frame position and size.</param>
	/// <param name="_Style">Frame style.</param>
	/// <param name="_Dark">If set to <c>true</c> use dark version of background</param>
	public static void CreateDialogFrame(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _Dark = false)
	{		
		CreateDialogFrame(_Group, _ID, _Rect, _Style, UIRender.GetStyle(_Dark ? "dialog_background_dark" : "dialog_background"), UIStyle.none, UIStyle.none);
	}	

	/// <summary>
	/// Create frame for squared button. 
	/// </summary>
	/// <param name="_Group">The group node.</param>
	/// <param name="_ID">Node ID.</param>
	/// <param name="_Rect">The position and size of button.</param>
	public static void CreateButtonFrame(UINode _Group, string _ID, Rect _Rect)
	{
		CreateDialogFrame(_Group, _ID, _Rect, UIRender.GetStyle(AppConfig.IS_HD ? "button_frame_shadow_hd" : "button_frame_shadow"), null, null, null);
	}

	/// <summary>
	/// Create dialog frame.
	/// </summary>
	/// <param name="_Group">The group node.</param>
	/// <param name="_ID">Node ID.</param>
	/// <param name="_Rect">Frame position and size.</param>
	public static void CreateDialogFrame(UINode _Group, string _ID, Rect _Rect)
	{
		CreateDialogFrame(_Group, _ID, _Rect, UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame"), false);
	}

	/// <summary>
	/// Create dialog window.
	/// </summary>
	/// <param name="_Group">The group node.</param>
	/// <param name="_ID">Node ID.</param>
	/// <param name="_Rect">Frame position and size.</param>
	public static void CreateDialogWindow(UINode _Group, string _ID, Rect _Rect)
	{
		CreateDialogFrame(_Group, _ID, _Rect, UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window"), false);
	}

	/// <summary>
	/// Gets the hot control game object.
	/// </summary>
	/// <returns>The hot control game object.</returns>
	public static GameObject GetHotControlObject()
	{		
		// This searches every UINode in the scene on each call, so it is expensive; it returns the
		// first node whose UniqueID matches, or null if none does.
		foreach (var obj in UnityEngine.Object.FindObjectsOfType(typeof(UINode)))
		{
			if (((UINode)obj).UniqueID == UIRender.HotControl)
			{
				return ((UINode)obj).gameObject;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Concatenate strings.
	/// </summary>
	/// <returns>The strings.</returns>
	/// <param name="_Strings">Strings.</param>
	public static string ConcatenateStrings(string[] _Strings)
	{
		if (_Strings == null || _Strings.Length == 0)
		{
			return string.Empty;
		}
		
		// Folding runs right to left, so for [a,b,c] the result is Format(a, Format(b, c)). A
		// single-element array returns that element unformatted.
		string ConcatenatedString = _Strings[_Strings.Length - 1];
		
		for (int i = _Strings.Length - 2; i >= 0; i--)
		{
			ConcatenatedString = Language.Format("GENERAL_CONCATENATOR", _Strings[i], ConcatenatedString);
		}

		return ConcatenatedString;
	}

	/// <summary>
	/// Convert point from world coordinate space (with pivot) almost to the rect world coordinate space (with pivot) (g-In relation to visual hierarchy, not in relation to transform hierarchy.)
	/// </summary>
	/// <returns>Point in the local coordinate space (with pivot).</returns>
	/// <param name="_Transform">Rect transform.</param>
	/// <param name="_Point">Point in the world coordinate space (with pivot).</param>
	public static Vector2 LCStoPCS(Transform _Transform, Vector2 _Point)
	{
		// The point is mapped to world space through this transform and then into the parent's
		// local space; a transform with no parent gets world coordinates back.
		Vector3 ParentPoint = new Vector3(_Transform.TransformPoint(_Point).x, _Transform.TransformPoint(_Point).y, _Transform.TransformPoint(_Point).z);

		if (_Transform.parent != null)
		{
			ParentPoint = _Transform.parent.InverseTransformPoint(ParentPoint);
		}

		return new UnityEngine.Vector2(ParentPoint.x, ParentPoint.y);
	}

	/// <summary>
	/// Convert point from rect world coordinate space (with pivot) to the local coordinate space (with pivot) (g – In relation to visual hierarchy, not in relation to transform hierarchy.)
	/// </summary>
	/// <returns>Point in the world coordinate space (with pivot).</returns>
	/// <param name="_Transform">Rect transform.</param>
	/// <param name="_Point">Point in the local coordinate space (with pivot)..</param>
	public static Vector2 PCStoLCS(Transform _Transform, Vector2 _Point)
	{		
		// Z is dropped to 0 before the point is converted from parent space back into this
		// transform's local space.
		Vector3 ParentPoint = new Vector3(_Point.x, _Point.y, 0);

		if (_Transform.parent != null)
		{
			ParentPoint = _Transform.parent.TransformPoint(ParentPoint);
		}

		ParentPoint = _Transform.InverseTransformPoint(ParentPoint);

		return new UnityEngine.Vector2(ParentPoint.x, ParentPoint.y);
	}

	/// <summary>
	/// Returns the chip style.
	/// </summary>
	/// <returns>The chip style.</returns>
	/// <param name="_Chip">Chip type.</param>
	/// <param name="_PixelPerfectStyle">Get style with UI pixel perfect or ne.</param>
	public static UIStyle GetChipStyle(ChipType _Chip, bool _PixelPerfectStyle)
	{
		string StyleName;

		switch (_Chip)
		{
			case ChipType.Red: 		StyleName = "menu_bets_info_chip_red";		break;
			case ChipType.Green:	StyleName = "menu_bets_info_chip_green"; 	break;
			case ChipType.Blue:		StyleName = "menu_bets_info_chip_blue"; 	break;
			case ChipType.Yellow:	StyleName = "menu_bets_info_chip_yellow"; 	break;
			case ChipType.Purple:	StyleName = "menu_bets_info_chip_purple"; 	break;
			// Unknown chip types fall back to the yellow style.
			default: 				StyleName = "menu_bets_info_chip_yellow"; 	break;
		}

		return UIRender.GetStyle(StyleName + (_PixelPerfectStyle ? "_fit" : string.Empty));
	}

	/// <summary>
	/// Apply offs to rect with UI pixel perfect depend from scale.
	/// </summary>
	/// <returns>Rect.</returns>
	/// <param name="_Offset">Offset.</param>
	/// <param name="_Rect">Base rect.</param>
	/// <param name="_Scale">Depend from.</param>
	public static Rect AddOffsetPixelPerfect(UnityEngine.RectOffset _Offset, Rect _Rect, float _Scale)
	{
		// The offsets are scaled by _Scale divided by the camera pixel size. For example, with
		// _Scale 2, a pixel size of 0.5 and a left offset of 10, the rect grows by 40 on the left.
		float Scale	  = _Scale / UICamera.pixelSize;

		float Left    = _Offset.left   * Scale;
		float Right   = _Offset.right  * Scale;
		float Top     = _Offset.top    * Scale;
		float Bottom  = _Offset.bottom * Scale;

		return Rect.MinMaxRect(_Rect.xMin - Left, _Rect.yMin - Top, _Rect.xMax + Right, _Rect.yMax + Bottom);;
	}

	/// <summary>
	/// Remove offs to rect with UI pixel perfect depend from scale.
	/// </summary>
	/// <returns>Rect.</returns>
	/// <param name="_Offset">Offset.</param>
	/// <param name="_Rect">Base rect.</param>
	/// <param name="_Scale">Depend from.</param>
	public static Rect RemoveOffsetPixelPerfect(UnityEngine.RectOffset _Offset, Rect _Rect, float _Scale)
	{
		float Scale	  = _Scale / UICamera.pixelSize;

		float Left    = _Offset.left   * Scale;
		float Right   = _Offset.right  * Scale;
		float Top     = _Offset.top    * Scale;
		float Bottom  = _Offset.bottom * Scale;

		return Rect.MinMaxRect(_Rect.xMin + Left, _Rect.yMin + Top, _Rect.xMax - Right, _Rect.yMax - Bottom);
	}

	/// <summary>
	/// Sets the active color for node.
	/// </summary>
	/// <param name="_Node">Node.</param>
	/// <param name="_Active">Is Acttive.</param>
	public static void SetActiveColor(UINode _Node, bool _Active)
	{
		_Node.Color = _Active ? Color.white : new Color(1f, 1f, 1f, 0.5f);
	}

	/// <summary>
	/// Denominations must stay in descending order because the breakdown is greedy, from the
	/// largest chip down.
	/// </summary>
	private static readonly long [] BASE_CHIPS_TYPES = { 1000000, 100000, 50000, 20000, 10000, 5000, 1000, 500, 250, 100, 50, 25, 20, 10, 5, 2, 1 };
	/// <summary>
	/// This caps how many chips of a single denomination are shown; the cap limits display only and
	/// does not carry over to smaller chips.
	/// </summary>
	private const long MAX_CHIPS_TYPES = 4;

	/// <summary>
	/// Gets style of chips from value
	/// </summary>
	/// <returns>Styles of chips</returns>
	/// <param name="_Amount">Amount.</param>
	public static List<string> GetChipStyleFromValue(long _Amount)
	{
		List<string> chipsStyleList = new List<string>();

		if(_Amount > 0)
		{
			foreach(var chipCount in BASE_CHIPS_TYPES)
			{
				if(_Amount >= chipCount)
				{
					// DivRem writes the remainder back into _Amount, and the smaller denominations
					// use that remainder. For example, 2,300,075 gives "chip_1000000" twice,
					// "chip_100000" three times, then "chip_50" and "chip_25" once each. With a
					// value of 7,000,000, only four million-chips are shown.
					long countOfChips = Math.DivRem(_Amount, chipCount, out _Amount);
					string chipStyle = "chip_" + chipCount;
					for(long curChip = 0; curChip < countOfChips && curChip < MAX_CHIPS_TYPES; curChip ++)
						chipsStyleList.Add(chipStyle);
				}
			}
		}

		return chipsStyleList;
	}

	/// <summary>
	/// Представить точку, декартова системы от левого нижнего угла к левому верхнему.
	/// </summary>
	/// <param name="_Point">внутренний экранный координат(слева снизу, x ×y) </param>
	/// <returns>экранный координат слева вверх.</returns>
	public static Vector2 GUIToScreenPoint(Vector2 _Point)
	{
		// Flips Y between a bottom-left and a top-left origin using the current screen height.
		return new Vector2(_Point.x, UICamera.GetScreenHeight() - _Point.y);
	}

	/// <summary>
	/// Create login reward sign in button.
	/// </summary>
	/// <returns>The social login button.</returns>
	/// <param name="_Root">Root.</param>
	/// <param name="_Rect">Button rect.</param>
	/// <param name="_Action">Action.</param>
	public static UIButton CreateSocialLoginButton(UINode _Root, Rect _Rect, Action _Action)
	{
		UIStyle buttonStyle = UIRender.GetStyle("social_login_reward_signin_button");

		return UIButton.Create(_Root, "sign_in_button", _Rect, null, Language.Get("MENU_BASE_SIGNIN"), _PostContentRoot =>
		{
			// A 2-pixel divider sits at x = 80, after an 80-pixel logo area, and both are shifted
			// by the style's left padding.
			Rect buttonTesRect = new Rect(80, 0, 2, _PostContentRoot.RectInLCS.height);
			Rect buttonTesPaddedRect = buttonStyle.RemovePaddingFromRect(buttonTesRect);
			UIImage.Create(_PostContentRoot, "button_tes", new Rect(80 + buttonStyle.Padding.left, buttonTesPaddedRect.y,
					2,
					buttonTesPaddedRect.height),
					UIRender.GetStyle("social_login_reward_button_tes"));

			UIImage.Create(_PostContentRoot, "social_logo", new Rect(buttonStyle.Padding.left, buttonTesPaddedRect.y, 80, buttonTesPaddedRect.height),
				UIRender.GetStyle("social_login_reward_social_logo"));
		}, true, buttonStyle, _Action, UIButtonHoverModificator.BelowTextAppearingEffect);
	}
	
	/// <summary>
	/// Create privacy policy.
	/// </summary>
	/// <param name="_Group">The group node.</param>
	/// <param name="_Rect">The position and size of button.</param>
	public static void CreatePrivacyPolicy(UINode _Group, Rect _Rect, Action<bool> _RecieveEmailsChanged)
	{
		UIStyle StylePrivacyPolicy = UIRender.GetStyle("menu_login_privacy_policy");
		string TextPrivacyPolicy = Language.Get("LOGIN_PRIVACY_BUTTON");
		float PrivacyPolicyWidth = StylePrivacyPolicy.CalcScreenWidth(TextPrivacyPolicy);
		
		// The policy link is centred horizontally on the width of its own text.
		UIButton.Create(_Group, "privacy_policy", new Rect(_Rect.width * 0.5f - PrivacyPolicyWidth * 0.5f, _Rect.yMin + 5f, 
				                                  PrivacyPolicyWidth, 20), TextPrivacyPolicy, StylePrivacyPolicy, () =>
		{
			UrlProcessor.Open(RemoteConfig.PrivacyPolicySite);
		});

		UIStyle StyleRecieveEmailsText = UIRender.GetStyle("menu_login_privacy_policy");
		string TextRecieveEmails = Language.Get("LOGIN_MAIL_OPT_OUT");
		float RecieveEmailsTextWidth = StyleRecieveEmailsText.CalcScreenWidth(TextRecieveEmails);

		// The checkbox starts checked and sits 35 pixels left of where the centred label text
		// begins.
		UIToggle.Create(_Group, "privacy_checkbox", new Rect(_Rect.width * 0.5f - RecieveEmailsTextWidth * 0.5f - 35f, _Rect.yMin + 28, 40, 40), 
		                                  true, string.Empty, UIRender.GetStyle("menu_login_privacy_checkbox"), _RecieveEmailsChanged);
		UIText.Create(_Group, "privacy_checkbox_text", new Rect(0f, _Rect.yMin + 30, _Rect.width, 20), TextRecieveEmails, StyleRecieveEmailsText);
	}

	/// <summary>
	/// Created blured image for pop ups.
	/// </summary>
	/// <param name="_Source"></param>
	/// <param name="_Iterations"></param>
	/// <param name="_MakeNoLongerReadable"></param>
	public static Texture2D BlurTexture(Texture2D _Source, int _Iterations = 6, bool _MakeNoLongerReadable = true)
	{
		Material mat = new Material(Shader.Find("UI/Blur"));

		// The output is half the source size on each axis; all blur passes run at that size.
		int width = _Source.width / 2;
		int height = _Source.height / 2;
		RenderTexture rt = RenderTexture.GetTemporary(width, height);
		// Each temporary target is released only after its replacement exists; an early return
		// leaves the current one unreleased.
		if(!rt.Create()) return null;

		DownSample4x(_Source, rt, mat);

		for (int i = 0; i < _Iterations; i++)
		{
			RenderTexture rtTempo = null;
			rtTempo = RenderTexture.GetTemporary(width, height);
			if(rtTempo.Create())
			{
				// Each pass spreads the taps further apart: 0.5, 1.1, 1.7 and so on.
				FourTapCone(rt, rtTempo, i, mat);
				RenderTexture.ReleaseTemporary(rt);
				rt = rtTempo;
			}
			else
			{
				Print.LogError("Cant create tempory render target for blur splsh");
				return null;
			}
		}

		RenderTexture.active = rt;
		// The texture is created at 1x1 and then resized to the target size before reading from
		// the active render texture.
		Texture2D dst = new Texture2D(1,1,TextureFormat.RGB24, false);
		dst.Resize(width, height);
		dst.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		dst.Apply(false, _MakeNoLongerReadable);
		RenderTexture.ReleaseTemporary(rt);

		return dst;
	}
	public static void BlurTextureNonAlloc(Texture2D _Source, int _Iterations = 6, bool _MakeNoLongerReadable = false)
	{
		if (_Source == null) return;
		Material mat = new Material(Shader.Find("UI/Blur"));

		// Runs at full source size and writes the result back into _Source, which must be readable
		// and writable for ReadPixels to succeed.
		int width = _Source.width;
		int height = _Source.height;
		RenderTexture rt = RenderTexture.GetTemporary(width, height);
		if(!rt.Create()) return;

		DownSample4x(_Source, rt, mat);

		for (int i = 0; i < _Iterations; i++)
		{
			RenderTexture rtTempo = null;
			rtTempo = RenderTexture.GetTemporary(width, height);
			if(rtTempo.Create())
			{
				FourTapCone(rt, rtTempo, i, mat);
				RenderTexture.ReleaseTemporary(rt);
				rt = rtTempo;
			}
			else
			{
				Print.LogError("Cant create tempory render target for blur splsh");
				return;
			}
		}

		RenderTexture.active = rt;
		_Source.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		_Source.Apply(false, _MakeNoLongerReadable);
		RenderTexture.ReleaseTemporary(rt);
	}

	private static void FourTapCone (RenderTexture _Source, RenderTexture _Dest, int _Iteration, Material _Material)
	{
		float off = 0.6f;
		// The tap offset grows by 0.6 with each iteration. For example, at iteration 2 it is 0.5 +
		// 1.2 = 1.7.
		float div = 0.5f + (_Iteration * off); // assumes even width & height
		Graphics.BlitMultiTap (_Source, _Dest, _Material,
		                      new Vector2 (-div, -div),
		                      new Vector2 (-div, div),
		                      new Vector2 (div, div),
		                      new Vector2 (div, -div));
	}

	private static void DownSample4x (Texture _Source, RenderTexture _Dest, Material _Material)
	{
		float off = 1.0f;
		// Four diagonal taps one texel away average the source into the smaller target.
		Graphics.BlitMultiTap (_Source, _Dest, _Material,
		                      new Vector2 (-off, -off),
		                      new Vector2 (-off, off),
		                      new Vector2 (off, off),
		                      new Vector2 (off, -off));
	}
	#endregion Methods
}
