/*
 * Builds notification dialogs on top of UIDialogModal. Each overload wraps its arguments into a
 * content factory and ends in the string-ID overload, which supplies a default 756x530 size. The
 * content is a window frame inside a pivot node centred on its own origin, and AnimateShow fades
 * and pops that pivot in. A single close action, guarded to run once, is handed to the content,
 * the frame and the dialog's Return.
 */
using System;
using UnityEngine;

public static class UIDialogNotification
{
	private static string ID { get { return "UIDialogNotification"; } }

	public static UIDialogModal Instantiate<TContent>(string _ID, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, System.Action _ShowAction = null, System.Action _Return = null, Func<bool> _CanAutoHideResolver = null, UINodeObserver _Holder = null, UISize? _DefaultSize = null)
		where TContent : UIDialogNotificationContent
	{
		// Uses the content type's generic Create as the factory, under the caller's ID.
		Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> _CreateContent = UIDialogNotificationContent.Create<TContent>;
		return Instantiate(_ID, _CreateContent, _BehaviourType, _ShowAction, _Return, _CanAutoHideResolver, _Holder, _DefaultSize);
	}

	public static UIDialogModal Instantiate<TContent>(UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, System.Action _ShowAction = null, System.Action _Return = null, Func<bool> _CanAutoHideResolver = null, UINodeObserver _Holder = null, UISize? _DefaultSize = null)
		where TContent : UIDialogNotificationContent
	{
		Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> _CreateContent = UIDialogNotificationContent.Create<TContent>;
		// Same as above, but under the shared notification ID.
		return Instantiate(ID, _CreateContent, _BehaviourType, _ShowAction, _Return, _CanAutoHideResolver, _Holder, _DefaultSize);
	}

	public static UIDialogModal Instantiate(UIDialogNotificationContent.BannerColor _BannerColor, string _Title, string _Subtitle = null, Func<UINode, Rect, Action, Rect> _CreateInnerFrame = null, Func<UINode, Rect, Rect> _CreateTexts = null, Func<Action, UIContentButton[]> _Buttons = null, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, System.Action _ShowAction = null, System.Action _Return = null, Func<bool> _CanAutoHideResolver = null, UINodeObserver _Holder = null, UISize? _DefaultSize = null)
	{
		// Captures the banner, texts and builders for the default notification layout; _Return
		// becomes the close callback.
		Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> _CreateContent = (_Group, _ID, _Rect, _Close) => UIDialogNotificationDefault.Create(_Group, _ID, _Rect, _Close, _BannerColor, _Title, _Subtitle, _CreateInnerFrame, _CreateTexts, _Buttons);
		return Instantiate(_CreateContent, _BehaviourType, _ShowAction, _Return, _CanAutoHideResolver, _Holder, _DefaultSize);
	}

	public static UIDialogModal Instantiate(Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> _CreateContent, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, System.Action _ShowAction = null, System.Action _Close = null, Func<bool> _CanAutoHideResolver = null, UINodeObserver _Holder = null, UISize? _DefaultSize = null)
	{
		return Instantiate(ID, _CreateContent, _BehaviourType, _ShowAction, _Close, _CanAutoHideResolver, _Holder, _DefaultSize);
	}

	public static UIDialogModal Instantiate(string _ID, Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> _CreateContent, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, System.Action _ShowAction = null, System.Action _Close = null, Func<bool> _CanAutoHideResolver = null, UINodeObserver _Holder = null, UISize? _DefaultSize = null)
	{
		UIDialogModal dialog = null;
		bool closed = false;

		// Shared close: runs the caller's callback, then removes the dialog; it is also passed as
		// Return, so it may be called again on destroy, where it does nothing.
		System.Action close = () =>
		{
			if (closed)
				return;
			closed = true;

			if (_Close != null)
				_Close();

			if (dialog.IsNotNULL())
				dialog.Remove();

			dialog = null;
		};

		dialog = UIDialogModal.Instantiate(
			_ID: _ID,
			_Holder: _Holder,
			_DefSize: _DefaultSize != null ? _DefaultSize.Value : new UISize(756f, 530f),
			_CreateContent: (_DialogRect) =>
			{
				// The pivot starts with the dialog's size and its x at half the dialog width; its
				// colour attribute is what AnimateShow tints.
				var pivot = UINode.Create(null, "dialog_pivot", new Rect(0.5f * _DialogRect.width, 0f, _DialogRect.width, _DialogRect.height));
				pivot.EnableAttribute(UIAttributeColor.ID);

				var content = UIWindowFrame.Create(pivot, "Window_NotificationDialog", pivot.RectInLCS, (_Frame, _FrameRect) => _CreateContent != null ? _CreateContent(_Frame, "content", _FrameRect, close).Rect : _FrameRect, close);
				// Re-centres the pivot's local rect on its origin using the frame's size. A
				// 756x530 frame gives (-378, -265, 756, 530), so scaling the pivot's transform
				// grows it from the middle.
				pivot.RectInLCS = new Rect(content.RectInLCS.size * -0.5f, content.RectInLCS.size);
				// The window was built at the pivot's old local rect; it follows the re-centred one,
				// so the dialog lies on its pivot and taps on it fall inside it.
				content.Rect = pivot.RectInLCS;

				// Runs on the pivot, so the animation belongs to that node.
				pivot.StartCoroutine(AnimateShow(pivot));

				return pivot;
			},
			_BehaviourType: _BehaviourType,
			_ShowAction: _ShowAction,
			_Return: close,
			_CanAutoHideResolver: _CanAutoHideResolver);

		return dialog;
	}

	private static System.Collections.IEnumerator AnimateShow(UINode _Node)
	{
		// Starts at 10% alpha and waits 0.1 s. It then runs a 0.3 s colour lerp to opaque
		// alongside the scale, which goes from 0.1 to 1.05 over two thirds of 0.16 s (about 0.107
		// s) and then settles elastically to 1.0 over 0.3 s.
		Color _StartTintColor = new Color(1f, 1f, 1f, 0.1f);
		UIAttributeColor _TintColor = (_Node.GetAttribute(UIAttributeColor.ID)) as UIAttributeColor;
		_TintColor.Value = _StartTintColor;

		const float _ScaleDelayTime = 0.1f;

		yield return new WaitForSeconds(_ScaleDelayTime);

		//start color animation
		_Node.StartCoroutine(Coroutines.AttributeColorLerp(_TintColor, _StartTintColor, new Color(1f, 1f, 1f, 1f), 0.3f));

		//start scale animation
		const float scaleTime = 0.16f;
		yield return _Node.StartCoroutine(Coroutines.ScaleLerp(_Node.transform, new Vector2(0.1f, 0.1f), new Vector2(1.05f, 1.05f), (2.0f / 3.0f) * scaleTime));

		// Stops if the node was destroyed during the first scale step.
		if (_Node.IsNULL())
			yield break;

		yield return _Node.StartCoroutine(Coroutines.ScaleEaseOutElastic(_Node.transform, new Vector2(1.05f, 1.05f), new Vector2(1.00f, 1.00f), 0.3f));
	}
}
