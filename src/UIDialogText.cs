/*
 * Builds modal text dialogs. Each overload fills in defaults, such as a 740 by 100 size, a single
 * OK button or dialog priority, and forwards to the full Instantiate. That method wraps a text
 * page in a window frame inside a UIDialogModal. It hands the page and the frame one shared close
 * action, which runs the caller's callback and then removes the dialog.
 */
using System;
using UnityEngine;
public static class UIDialogText
{
	private const bool CANCLOSE_DEFAULT = true;

	private const bool CANAUTOHIDE_DEFAULT = false;

	private const UIPriority PRIORITY_DEFAULT = UIPriority.Dialog;

	private const UIDialog.BehaviourType BEHAVIOUR_DEFAULT = UIDialog.BehaviourType.HideIfHidden;

	public static UIDialogModal Instantiate(string _ID, UISize _Size, string _Title, string _Message, UIContentButton[] _Buttons, bool _CanClose = true, UIPriority _Priority = UIPriority.Dialog, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, bool _CanAutoHide = false, Action _Close = null)
	{
		UIDialogModal dialog = null;
		// The dialog variable is captured here but is only assigned when UIDialogModal.Instantiate
		// returns, so the null check keeps Remove from being called before the dialog exists.
		Action close = delegate
		{
			if (_Close != null)
				_Close();
			if (dialog.IsNotNULL())
				dialog.Remove(false);
		};
		// When auto-hide is requested it is passed as this predicate, which always returns true;
		// otherwise null is passed.
		Func<bool> func = () => true;
		dialog = UIDialogModal.Instantiate(_ID, _Size, delegate(Rect _DialogRect)
		{
			UIWindowFrame.CreateContentMethod arg12 = delegate(UINode _Frame, Rect _FrameRect)
			{
				UITextPage uITextPage = UITextPage.Create(_Frame, "text_page", _FrameRect, UIContentStyle.Modal, _Title, _Message, _Buttons, close);
				return uITextPage.Rect;
			};
			// The frame gets the close action only when the dialog can be closed, and null
			// otherwise.
			return UIWindowFrame.Create(null, "window", _DialogRect, arg12, _CanClose ? close : null);
		}, _CanClose, null, _Priority, _BehaviourType, _CanAutoHide ? func : null, 3f);
		return dialog;
	}

	/// <summary>
	/// Same as the full method with the 740 by 100 default size and no close callback.
	/// </summary>
	public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UIContentButton[] _Buttons, bool _CanClose = true, UIPriority _Priority = UIPriority.Dialog, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, bool _CanAutoHide = false)
	{
		UISize size = new UISize(740f, 100f);
		return Instantiate(_ID, size, _Title, _Message, _Buttons, _CanClose, _Priority, _BehaviourType, _CanAutoHide);
	}

	public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, Action _Delegate, bool _CanClose = true, bool _CanAutoHide = false)
	{
		// One OK button, labelled from the language table, that runs the caller's delegate.
		UIContentButton[] buttons = new UIContentButton[1] {
			new UIContentButton
			{
				Text = Language.Get("GENERAL_OK"),
				Delegate = _Delegate
			}
		};
		return Instantiate(_ID, new UISize(740f, 100f), _Title, _Message, buttons, _CanClose, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, _CanAutoHide);
	}

	public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, bool _CanClose = true, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, bool _CanAutoHide = false)
	{
		UIContentButton[] buttons = new UIContentButton[1] {
			new UIContentButton
			{
				Text = Language.Get("GENERAL_OK")
			}
		};
		return Instantiate(_ID, new UISize(740f, 100f), _Title, _Message, buttons, _CanClose, UIPriority.Dialog, _BehaviourType, _CanAutoHide);
	}

	public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UISize _Size, bool _CanClose = true, bool _CanAutoHide = false)
	{
		UIContentButton[] buttons = new UIContentButton[1] {
			new UIContentButton
			{
				Text = Language.Get("GENERAL_OK")
			}
		};
		return Instantiate(_ID, _Size, _Title, _Message, buttons, _CanClose, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, _CanAutoHide);
	}

	public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UIContentButton[] _Buttons, UIPriority _Priority, bool _CanClose = true, bool _CanAutoHide = false)
	{
		UISize size = new UISize(740f, 100f);
		// Unlike the other overloads, this one passes BehaviourType.Nothing rather than
		// HideIfHidden.
		return Instantiate(_ID, size, _Title, _Message, _Buttons, _CanClose, _Priority, UIDialog.BehaviourType.Nothing, _CanAutoHide);
	}
}
