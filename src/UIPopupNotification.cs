/*
 * Shows a notification banner made of a background, an icon, name and secondary text, an optional
 * result line with two star sprites, an optional avatar on the right, an optional timer and an
 * invisible button over everything. Create lays the parts out left to right with a running offset
 * that becomes the content width m_DefaultSize. AnimationCoroutine grows the background from the
 * parent rect width to that size and brings the content in. It can then swap to the result text,
 * and unless the config is static it waits and runs HideCoroutine. m_AnimationInProcess and
 * m_Hiding coordinate these coroutines with the tap and swipe handling.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIPopupNotification : UINode
{
	private const float MARGIN = 10f;

	/// <summary>
	/// The rect given to Create. Its width is where the intro starts and where HideCoroutine
	/// shrinks back to.
	/// </summary>
	protected Rect m_ParentRect;

	protected UIImage m_Back;
	protected UIImage m_Back2;

	private UINode m_StarsNode;
	private UIImage m_TopStar;
	private UIImage m_BottomStar;

	private UIImage m_IconImage;
	protected UINode m_IconNode;

	protected UINode m_NameText;

	private UINode m_ResultText;

	protected UINode m_Timer;

	protected UINode m_Button;

	private UINode m_AvatarNode;

	private UIWebImage m_AvatarImage;

	/// <summary>
	/// Set while HideCoroutine runs. It stops a second hide from starting and ends
	/// AnimationCoroutine's display wait.
	/// </summary>
	protected bool m_Hiding;

	/// <summary>
	/// Local x of the last TouchDown. While it is set, SupportEvents includes TouchUp so a swipe
	/// can be detected.
	/// </summary>
	private float? m_TouchPosition;

	/// <summary>
	/// True while the intro runs. OnProcessEvent ignores swipes while it is set, and HideCoroutine
	/// waits for it to clear.
	/// </summary>
	protected bool m_AnimationInProcess;

	/// <summary>
	/// Content width when the result text is shown: the offset after the icon, plus the result
	/// width, plus 10.
	/// </summary>
	private float m_ResultSize;

	/// <summary>
	/// Sum of every layout step in Create; the background is this width plus BackOffset.horizontal.
	/// </summary>
	protected float m_DefaultSize;

	protected float m_TimerOffset;

	protected float m_TimerWidth;

	private PopupNotificationConfig m_Config;

	/// <summary>
	/// The background is padded beyond the content by 12 units in SD and 8 in HD horizontally; a
	/// new offset is built on each read.
	/// </summary>
	protected RectOffset BackOffset => (!AppConfig.IS_HD) ? new RectOffset(6, 6, 6, 6) : new RectOffset(4, 4, 4, 4);

	private RectOffset InlineIconOffset => (!AppConfig.IS_HD) ? new RectOffset(1, 1, 1, 1) : new RectOffset(1, 1, 1, 2);

	public Action OnClick
	{
		private get;
		set;
	}

	/// <summary>
	/// TouchUp is requested only while a press is recorded. InvalidateSupportEvents is called
	/// whenever m_TouchPosition changes.
	/// </summary>
	public override UIEventType SupportEvents => base.SupportEvents | UIEventType.TouchDown | (m_TouchPosition.HasValue ? UIEventType.TouchUp : UIEventType.Used);

	/// <summary>
	/// An image that was never created counts as loaded, so only the images that exist must report
	/// valid.
	/// </summary>
	private bool IsImageLoaded => (ExtensionUINode.IsNULL(m_IconImage) || m_IconImage.ImageIsValid) && (ExtensionUINode.IsNULL(m_AvatarImage) || m_AvatarImage.ImageIsValid);

	protected bool InlineIcon => m_Config.ImageType == PopupNotificationConfig.IconType.INLINE_ICON || m_Config.ImageType == PopupNotificationConfig.IconType.INLINE_AVATAR;

	private bool AvatarIcon => m_Config.ImageType == PopupNotificationConfig.IconType.INLINE_AVATAR || m_Config.ImageType == PopupNotificationConfig.IconType.ROUNDED_AVATAR;

	public static UIPopupNotification Create(UINode _Parent, string _ID, Rect _Rect, PopupNotificationConfig _Config)
	{
		UIPopupNotification popupNotification = UITools.CreateObject<UIPopupNotification>(_Parent, _ID);
		popupNotification.Create(_Rect, _Config);
		return popupNotification;
	}

	/// <summary>
	/// Stage one lasts 0.3s if there is a timer or right avatar, otherwise 0.2s. It widens the
	/// background and fades it in, scales a non-inline icon from 0.65 to 1, and pops the name in
	/// from scale 2. Timer and avatar are kept transparent, then pop in over 0.3s. With a result,
	/// the content is held for 3s before being swapped for the result and a star sweep.
	/// </summary>
	public virtual IEnumerator AnimationCoroutine()
	{
		m_AnimationInProcess = true;
		if (ExtensionUINode.IsNotNULL(m_ResultText))
		{
			m_ResultText.gameObject.SetActive(value: false);
		}
		if (ExtensionUINode.IsNotNULL(m_TopStar))
		{
			m_TopStar.gameObject.SetActive(value: false);
		}
		if (ExtensionUINode.IsNotNULL(m_BottomStar))
		{
			m_BottomStar.gameObject.SetActive(value: false);
		}
		float firstStageTime = (ExtensionUINode.IsNotNULL(m_Timer) || ExtensionUINode.IsNotNULL(m_AvatarNode)) ? 0.3f : 0.2f;
		StartCoroutine(ResizeBackroundWidthCoroutine(m_ParentRect.width, m_DefaultSize, firstStageTime));
		StartCoroutine(Coroutines.ColorLerp(m_Back, new Color(1f, 1f, 1f, 0f), Color.white, firstStageTime));
		if (!InlineIcon)
		{
			StartCoroutine(Coroutines.ScaleLerp(m_IconNode.transform, new Vector2(0.65f, 0.65f), new Vector2(1f, 1f), firstStageTime));
		}
		StartCoroutine(Coroutines.ColorLerp(m_IconNode, new Color(1f, 1f, 1f, 0f), Color.white, firstStageTime));
		StartCoroutine(Coroutines.ScaleLerp(m_NameText.transform, new Vector2(2f, 2f), new Vector2(1f, 1f), firstStageTime));
		StartCoroutine(Coroutines.ColorLerp(m_NameText, new Color(1f, 1f, 1f, 0f), Color.white, firstStageTime));
		if (ExtensionUINode.IsNotNULL(m_Timer))
		{
			m_Timer.Color = new Color(1f, 1f, 1f, 0f);
		}
		if (ExtensionUINode.IsNotNULL(m_AvatarNode))
		{
			m_AvatarNode.Color = new Color(1f, 1f, 1f, 0f);
		}
		yield return new WaitForSeconds(firstStageTime);
		ApplyBoundChildRectToSelf();
		if (ExtensionUINode.IsNotNULL(m_Timer))
		{
			StartCoroutine(Coroutines.ScaleLerp(m_Timer.transform, new Vector2(2f, 2f), new Vector2(1f, 1f), 0.3f));
			StartCoroutine(Coroutines.ColorLerp(m_Timer, new Color(1f, 1f, 1f, 0f), Color.white, 0.3f));
		}
		if (ExtensionUINode.IsNotNULL(m_AvatarNode))
		{
			StartCoroutine(Coroutines.ScaleLerp(m_AvatarNode.transform, new Vector2(2f, 2f), new Vector2(1f, 1f), 0.3f));
			StartCoroutine(Coroutines.ColorLerp(m_AvatarNode, new Color(1f, 1f, 1f, 0f), Color.white, 0.3f));
		}
		if (ExtensionUINode.IsNotNULL(m_Timer) || ExtensionUINode.IsNotNULL(m_AvatarNode))
		{
			yield return new WaitForSeconds(0.3f);
		}
		if (ExtensionUINode.IsNotNULL(m_ResultText))
		{
			yield return new WaitForSeconds(3f);
			m_NameText.gameObject.SetActive(value: false);
			if (ExtensionUINode.IsNotNULL(m_AvatarNode))
			{
				m_AvatarNode.gameObject.SetActive(value: false);
			}
			if (ExtensionUINode.IsNotNULL(m_Timer))
			{
				m_Timer.gameObject.SetActive(value: false);
			}
			m_ResultText.gameObject.SetActive(value: true);
			StartCoroutine(Coroutines.ScaleLerp(m_ResultText.transform, new Vector2(2f, 2f), new Vector2(1f, 1f), 0.3f));
			StartCoroutine(Coroutines.ColorLerp(m_ResultText, new Color(1f, 1f, 1f, 0f), Color.white, 0.3f));
			// The background width has BackOffset.horizontal subtracted because the resize adds it
			// back, so both ends are content widths.
			StartCoroutine(ResizeBackroundWidthCoroutine(m_Back.Rect.width - BackOffset.horizontal, m_ResultSize, 0.3f));
			yield return new WaitForSeconds(0.3f);
			m_TopStar.gameObject.SetActive(value: true);
			m_TopStar.Color = new Color(1f, 1f, 1f, 0f);
			m_BottomStar.gameObject.SetActive(value: true);
			m_BottomStar.Color = new Color(1f, 1f, 1f, 0f);
			// Both stars travel the background's width from the top star's x in 0.6s, each fading
			// in then out over 0.3s. The bottom star trails by 0.05s, so everything ends at 0.65s,
			// the wait below.
			float x = m_TopStar.transform.localPosition.x;
			StartCoroutine(MoveCoroutine(m_TopStar.transform, x, x + m_Back.Rect.width, 0.6f));
			StartCoroutine(MoveCoroutine(m_BottomStar.transform, x, x + m_Back.Rect.width, 0.6f, 0.05f));
			StartCoroutine(Coroutines.ColorLerp(m_TopStar, new Color(1f, 1f, 1f, 0f), Color.white, 0.3f));
			StartCoroutine(Coroutines.ColorLerp(m_TopStar, Color.white, new Color(1f, 1f, 1f, 0f), 0.3f, 0.3f));
			StartCoroutine(Coroutines.ColorLerp(m_BottomStar, new Color(1f, 1f, 1f, 0f), Color.white, 0.3f, 0.05f));
			StartCoroutine(Coroutines.ColorLerp(m_BottomStar, Color.white, new Color(1f, 1f, 1f, 0f), 0.3f, 0.35000002f));
			yield return new WaitForSeconds(0.65000004f);
			ApplyBoundChildRectToSelf();
		}
		// Cleared before the display wait so swipes work while the banner is showing.
		m_AnimationInProcess = false;
		if (m_Config.Static)
		{
			yield break;
		}
		// Waits 3 seconds. If a swipe starts a hide meanwhile, it waits for that hide to finish
		// and exits instead of starting another one.
		float delayT = 0f;
		while (delayT < 3f)
		{
			if (m_Hiding)
			{
				while (m_Hiding)
				{
					yield return null;
				}
				yield break;
			}
			yield return null;
			delayT += Time.deltaTime;
		}
		yield return StartCoroutine(HideCoroutine());
	}

	/// <summary>
	/// Activates the object with its layer hidden so the images can load, polls for up to 5
	/// seconds, then restores visibility and deactivates it again. Images that never become valid
	/// end the wait after about 5 seconds anyway.
	/// </summary>
	public IEnumerator WaitUntilImageIsLoaded()
	{
		base.gameObject.SetActive(value: true);
		SetLayerVisibility(_Visible: false);
		float timeLeft = 5f;
		while (!IsImageLoaded && timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			yield return null;
		}
		SetLayerVisibility(_Visible: true);
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Gestures are ignored during the intro, but base always runs so the button still gets its
	/// events. A TouchUp more than 50 units left of the press is a swipe: a press at 300 released
	/// at 240 (60) hides the banner, while one released at 260 (40) does not.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		if (!m_AnimationInProcess)
		{
			if (_Event.Type == UIEventType.TouchDown)
			{
				m_TouchPosition = _Event.GetLocalPosition(base.transform).x;
				InvalidateSupportEvents();
			}
			else if (m_TouchPosition.HasValue && _Event.Type == UIEventType.TouchUp && m_TouchPosition.Value - _Event.GetLocalPosition(base.transform).x > 50f)
			{
				SwipeAction();
			}
		}
		base.OnProcessEvent(_Event);
	}

	/// <summary>
	/// Bound as the button's callback: the config action runs first, then OnClick, then the event
	/// type is logged.
	/// </summary>
	protected virtual void TouchAction()
	{
		if (m_Config.Action != null)
		{
			m_Config.Action();
		}
		if (OnClick != null)
		{
			OnClick();
		}
		StatisticManager.LogTableNotificationAction(m_Config.EventType);
	}

	/// <summary>
	/// Static notifications ignore swipes. Clearing the press and invalidating the events drops
	/// TouchUp until the next TouchDown.
	/// </summary>
	protected virtual void SwipeAction()
	{
		if (!m_Config.Static)
		{
			m_TouchPosition = null;
			StartCoroutine(HideCoroutine());
			ResetHotControlAndFocusControl();
			InvalidateSupportEvents();
		}
	}

	/// <summary>
	/// Waits for the intro to end, pauses 0.15s, then shrinks the background back to the parent
	/// width over 0.25s. Meanwhile the texts, timer and avatar fade over 0.1s and a non-inline icon
	/// scales down to 0.73. After 0.4s the icon fades and m_Hiding clears; the node itself is not
	/// removed.
	/// </summary>
	private IEnumerator HideCoroutine()
	{
		if (!m_Hiding)
		{
			m_Hiding = true;
			while (m_AnimationInProcess)
			{
				yield return null;
			}
			float time = 0.1f;
			yield return new WaitForSeconds(0.15f);
			StartCoroutine(ResizeBackroundWidthCoroutine(m_Back.Rect.width - BackOffset.horizontal, m_ParentRect.width, time + 0.15f));
			if (ExtensionUINode.IsNotNULL(m_AvatarNode))
			{
				StartCoroutine(Coroutines.ColorLerp(m_AvatarNode, Color.white, new Color(1f, 1f, 1f, 0f), time));
			}
			if (ExtensionUINode.IsNotNULL(m_Timer))
			{
				StartCoroutine(Coroutines.ColorLerp(m_Timer, Color.white, new Color(1f, 1f, 1f, 0f), time));
			}
			if (ExtensionUINode.IsNotNULL(m_ResultText))
			{
				StartCoroutine(Coroutines.ColorLerp(m_ResultText, Color.white, new Color(1f, 1f, 1f, 0f), time));
			}
			StartCoroutine(Coroutines.ColorLerp(m_NameText, Color.white, new Color(1f, 1f, 1f, 0f), time));
			if (!InlineIcon)
			{
				StartCoroutine(Coroutines.ScaleLerp(m_IconNode.transform, new Vector2(1f, 1f), new Vector2(0.73f, 0.73f), time));
			}
			yield return new WaitForSeconds(0.4f);
			yield return StartCoroutine(Coroutines.ColorLerp(m_IconNode, Color.white, new Color(1f, 1f, 1f, 0f), time));
			m_Hiding = false;
		}
	}

	protected IEnumerator MoveCoroutine(Transform _Transform, float _From, float _To, float _Duration, float _Delay = 0f)
	{
		return Coroutines.Update(delegate(float _Time)
		{
			// Only local x changes; the value from Coroutines.Update is the Lerp factor, which
			// Mathf.Lerp clamps to 0..1.
			_Transform.localPosition = _Transform.localPosition.SetX(Mathf.Lerp(_From, _To, _Time));
		}, _Duration, _Delay);
	}

	protected IEnumerator ResizeBackroundWidthCoroutine(float _From, float _To, float _Duration, float _Delay = 0f)
	{
		return Coroutines.Update(delegate(float _Time)
		{
			// The lerped value is a content width: both backgrounds get BackOffset.horizontal
			// added, while the button gets exactly the content width.
			m_Back.Rect = new Rect(m_Back.Rect.x, m_Back.Rect.y, Mathf.Lerp(_From, _To, _Time) + BackOffset.horizontal, m_Back.Rect.height);
			if (ExtensionUINode.IsNotNULL(m_Back2))
			{
				m_Back2.Rect = new Rect(m_Back2.Rect.x, m_Back2.Rect.y, Mathf.Lerp(_From, _To, _Time) + BackOffset.horizontal, m_Back2.Rect.height);
			}
			m_Button.Rect = new Rect(m_Button.Rect.x, m_Button.Rect.y, Mathf.Lerp(_From, _To, _Time), m_Button.Rect.height);
		}, _Duration, _Delay);
	}

	protected void Create(Rect _Rect, PopupNotificationConfig _Config)
	{
		base.Create(_Rect);
		m_ParentRect = _Rect;
		m_Config = _Config;
		m_Back = UIImage.Create(this, "back", BackOffset.Add(RectInLCS), _Config.BackgroundStyle);
		if (_Config.AdditionalBackground != null)
		{
			m_Back2 = UIImage.Create(this, "back", BackOffset.Add(RectInLCS), _Config.AdditionalBackground);
			// The extra background starts invisible and is resized together with m_Back.
			m_Back2.Alpha = 0f;
		}
		m_StarsNode = UINode.Create(this, "stars", RectInLCS, false);
		float _Offset = 0f;
		// The order matters. CreateResult gets the offset after the icon but does not advance it,
		// so the result occupies the same x as the name text it replaces. An SD layout with a
		// 70-unit icon, 150-unit text and full timer sums to 86 + 160 + 130 = 376.
		CreateIcon(ref _Offset);
		CreateResult(_Offset);
		CreateTexts(ref _Offset);
		CreateAvatarAtRight(ref _Offset);
		CreateTimer(ref _Offset);
		// The button starts with no caption or style over the whole rect and is narrowed to the
		// content width below.
		m_Button = UIButton.Create(this, "button", RectInLCS, null, null, TouchAction);
		m_DefaultSize = _Offset;
		m_Back.Rect = new Rect(m_Back.Rect.x, m_Back.Rect.y, m_DefaultSize + BackOffset.horizontal, m_Back.Rect.height);
		if (ExtensionUINode.IsNotNULL(m_Back2))
		{
			m_Back2.Rect = m_Back.Rect;
		}
		m_Button.Rect = new Rect(m_Button.Rect.x, m_Button.Rect.y, m_DefaultSize, m_Button.Rect.height);
		ApplyBoundChildRectToSelf();
		StatisticManager.LogTableNotification(_Config.EventType);
	}

	/// <summary>
	/// Inline icons are a square the height of the banner, centred on their pivot so scaling
	/// happens about the centre. Other icons use a fixed 70-unit (SD) or 58-unit (HD) square raised
	/// above a pivot placed low in the banner. The offset grows by 6 + size + 10, so a 60-unit
	/// banner with an inline icon adds 76.
	/// </summary>
	private void CreateIcon(ref float _Offset)
	{
		float iconSize;
		Rect iconRect;
		if (InlineIcon)
		{
			iconSize = RectInLCS.height;
			m_IconNode = UINode.Create(this, "icon_pivot", new Rect(_Offset + iconSize / 2f, iconSize / 2f, 0f, 0f), false);
			iconRect = new Rect((0f - iconSize) / 2f, (0f - iconSize) / 2f, iconSize, iconSize);
		}
		else
		{
			m_IconNode = UINode.Create(this, "icon_pivot", new Rect(_Offset, AppConfig.IS_HD ? 44 : 54, 0f, 0f), false);
			iconSize = ((!AppConfig.IS_HD) ? 70 : 58);
			iconRect = new Rect(6f, (!AppConfig.IS_HD) ? (-66) : (-55), iconSize, iconSize);
		}
		// Icon kinds fill m_IconImage and avatar kinds fill m_AvatarImage; the inline kinds are
		// shrunk by InlineIconOffset inside the banner-height square.
		switch (m_Config.ImageType)
		{
		case PopupNotificationConfig.IconType.ROUNDED_ICON:
			m_IconImage = UIImageMasked.Create(m_IconNode, "icon", iconRect, m_Config.Icon, "Masks/notification_icon_mask", iconRect, new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), UINotificationUtility.DefaultNotificationBgStartColor, UINotificationUtility.DefaultNotificationBgEndColor, new Color32(0, 0, 0, byte.MaxValue), new Vector2(0f, 0.035f), 0.15f, _ApplyTexelOffset: true, _KeepAspectRatio: true, _AlwaysDrawInFullSize: true);
			break;
		case PopupNotificationConfig.IconType.ROUNDED_AVATAR:
			m_AvatarImage = UIPlayerAvatarMasked.Create(m_IconNode, "icon", iconRect, m_Config.PlayerInfo, "Masks/notification_icon_mask", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), UINotificationUtility.DefaultNotificationBgStartColor, UINotificationUtility.DefaultNotificationBgEndColor, new Color32(0, 0, 0, byte.MaxValue), new Vector2(0f, 0.035f), 0.15f);
			break;
		case PopupNotificationConfig.IconType.INLINE_AVATAR:
			m_AvatarImage = UIPlayerAvatarMasked.Create(m_IconNode, "icon", InlineIconOffset.Remove(iconRect), m_Config.PlayerInfo, "Masks/notification_inline_icon_mask", Color.clear, Color.white, Color.clear, Color.clear, Color.clear, Vector2.zero, 0f);
			break;
		case PopupNotificationConfig.IconType.INLINE_ICON:
			m_IconImage = UIImageMasked.Create(m_IconNode, "icon", InlineIconOffset.Remove(iconRect), m_Config.Icon, "Masks/notification_inline_icon_mask", InlineIconOffset.Remove(iconRect), Color.clear, Color.white, Color.clear, Color.clear, Color.clear, Vector2.zero, 0f, _ApplyTexelOffset: true, _KeepAspectRatio: true, _AlwaysDrawInFullSize: true);
			break;
		default:
			m_IconImage = UIImage.Create(m_IconNode, "icon", iconRect, m_Config.Icon);
			break;
		}
		_Offset += 6f + iconSize + 10f;
	}

	/// <summary>
	/// The block is as wide as the wider of the two strings. The pivot sits at the block's centre,
	/// shifted 3 units left, and the labels node moves back by half the width and height so scaling
	/// happens about the centre. With no secondary text the name fills the height; SwapTexts puts
	/// the secondary line above the name.
	/// </summary>
	private void CreateTexts(ref float _Offset)
	{
		UIStyle nameStyle = m_Config.NameTextStyle ?? PopupNotificationConfig.NameTextStyleDefault;
		UIStyle secondaryStyle = m_Config.SecondaryTextStyle ?? PopupNotificationConfig.SecondaryTextStyleDefault;
		float textWidth = Mathf.Max(nameStyle.CalcWidth(m_Config.NameText), secondaryStyle.CalcWidth(m_Config.SecondaryText));
		m_NameText = UINode.Create(this, "name_pivot", new Rect(_Offset + 0.5f * textWidth - 3f, RectInLCS.height * 0.5f, 0f, 0f), false);
		UINode labelsNode = UINode.Create(m_NameText, "name_labels", new Rect((0f - textWidth) * 0.5f, (0f - RectInLCS.height) * 0.5f, 0f, 0f), false);
		Rect nameRect;
		Rect secondaryRect;
		if (string.IsNullOrEmpty(m_Config.SecondaryText))
		{
			nameRect = new Rect(0f, 0f, textWidth, RectInLCS.height);
			secondaryRect = default(Rect);
		}
		else if (m_Config.SwapTexts)
		{
			nameRect = ((!AppConfig.IS_HD) ? new Rect(0f, 28f, textWidth, 25f) : new Rect(0f, 24f, textWidth, 20f));
			secondaryRect = ((!AppConfig.IS_HD) ? new Rect(0f, 8f, textWidth, 20f) : new Rect(0f, 7f, textWidth, 16f));
		}
		else
		{
			nameRect = ((!AppConfig.IS_HD) ? new Rect(0f, 6f, textWidth, 25f) : new Rect(0f, 6f, textWidth, 20f));
			secondaryRect = ((!AppConfig.IS_HD) ? new Rect(0f, 31f, textWidth, 20f) : new Rect(0f, 26f, textWidth, 16f));
		}
		UIText.Create(labelsNode, "name", nameRect, m_Config.NameText, nameStyle);
		if (!string.IsNullOrEmpty(m_Config.SecondaryText))
		{
			UIText.Create(labelsNode, "secondary", secondaryRect, m_Config.SecondaryText, secondaryStyle);
		}
		_Offset += textWidth + 10f;
	}

	/// <summary>
	/// Builds the result text and two stars at the top and bottom edges, but leaves the offset
	/// unchanged. With an offset of 86 and a 120-wide result, m_ResultSize = 216.
	/// </summary>
	private void CreateResult(float _Offset)
	{
		if (!string.IsNullOrEmpty(m_Config.ResultText))
		{
			UIStyle starStyle = UIRender.GetStyle("news_feed_table_notification_lighter");
			UISize spriteSize = starStyle.SpriteSize;
			m_TopStar = UIImage.Create(m_StarsNode, "top_star", new Rect((0f - spriteSize.width) * 0.5f, (0f - spriteSize.height) * 0.5f, spriteSize.width, spriteSize.height), starStyle);
			m_BottomStar = UIImage.Create(m_StarsNode, "top_star", new Rect((0f - spriteSize.width) * 0.5f, RectInLCS.height - spriteSize.height * 0.5f, spriteSize.width, spriteSize.height), starStyle);
			UIStyle resultStyle = UIRender.GetStyle("table_notification_result_text");
			float resultWidth = resultStyle.CalcWidth(m_Config.ResultText);
			m_ResultSize = _Offset + resultWidth + 10f;
			// Height uses RectInLCS.height like the texts, so the result is centred vertically
			// on the banner.
			m_ResultText = UINode.Create(this, "result_pivot", new Rect(_Offset + 0.5f * resultWidth - 3f, RectInLCS.height * 0.5f, 0f, 0f), false);
			UIText.Create(m_ResultText, "result", new Rect((0f - resultWidth) * 0.5f, (0f - RectInLCS.height) * 0.5f, resultWidth, RectInLCS.height), m_Config.ResultText, resultStyle);
		}
	}

	private void CreateAvatarAtRight(ref float _Offset)
	{
		// Skipped when the icon is already an avatar. The avatar is a square of the banner height
		// minus 4, centred vertically, and the offset grows by the full banner height.
		if (!AvatarIcon && m_Config.PlayerInfo != null)
		{
			float margin = 2f;
			float avatarSize = RectInLCS.height - 2f * margin;
			m_AvatarNode = UINode.Create(this, "avatar_pivot", new Rect(_Offset + margin + avatarSize / 2f, RectInLCS.height / 2f, 0f, 0f), false);
			m_AvatarImage = UIPlayerAvatarMasked.Create(m_AvatarNode, "avatar", new Rect((0f - avatarSize) / 2f, (0f - avatarSize) / 2f, avatarSize, avatarSize), m_Config.PlayerInfo, "Masks/notification_right_icon_mask", Color.clear, Color.white, Color.clear, Color.clear, Color.clear, Vector2.zero, 0f);
			_Offset += avatarSize + 2f * margin;
		}
	}

	private void CreateTimer(ref float _Offset)
	{
		// Runs only when the config supplies a time source. The pivot sits at the timer block's
		// right end and the timer rect extends left from it. The width is 120 or 80 in SD and 115
		// or 76 in HD for clock or simple timer, and the offset grows by that width + 10.
		if (m_Config.GetTime != null)
		{
			m_TimerOffset = _Offset;
			float halfHeight = ((!AppConfig.IS_HD) ? 20 : 18);
			m_TimerWidth = ((!AppConfig.IS_HD) ? ((!m_Config.UseSimpleTimer) ? 120 : 80) : ((!m_Config.UseSimpleTimer) ? 115 : 76));
			m_Timer = UINode.Create(this, "timer_pivot", new Rect(_Offset + m_TimerWidth, RectInLCS.height / 2f, 0f, 0f), false);
			if (m_Config.UseSimpleTimer)
			{
				UITimer.Create(m_Timer, "timer", new Rect(0f - m_TimerWidth, 0f - halfHeight, m_TimerWidth, halfHeight * 2f), new UISize(halfHeight, halfHeight * 2f), m_Config.GetTime);
			}
			else
			{
				UIClock.Create(m_Timer, "timer", new Rect(0f - m_TimerWidth, 0f - halfHeight, m_TimerWidth, halfHeight * 2f), new UISize(halfHeight, halfHeight * 2f), m_Config.GetTime, UIRender.GetStyle("collection_days_expired_label"), null, null, null, UIClock.THREE_DAYS_TIMER);
			}
			_Offset += m_TimerWidth + 10f;
		}
	}
}
