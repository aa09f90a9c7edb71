using System;
using System.Collections.Generic;

/// <summary>
/// Server message shown either as a modal OK dialog (modal style) or as a plain text page in
/// the given group.
/// </summary>
public class ServerMessageEventArgs : ServerEventArgs
{
	public ServerMessageEventArgs ()
	{
	}
	
	public ServerMessageEventArgs (bool _Offline, string _Title, string _Message, bool _Warning)
		:base(_Offline)
	{
		Message = _Message;
		Title = _Title;
		Warning = _Warning;
	}

	public string Title {
		get;
		set;
	}
	
	public string Message {
		get;
		set;
	}
	
	public bool Warning {
		get;
		set;
	}

	/// <summary>
	/// The event is deleted before any view is built, so it is consumed even if building the view
	/// fails.
	/// </summary>
	public override UINode CreateView (UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style, int _Index)
	{
		DeleteEvent (null);
		if (_Style == UIContentStyle.Modal)
		{
			UIDialogModal dialog = null;
			// Declared before the dialog exists so both the OK button and the frame close can
			// remove it; the null check covers a call before assignment.
			Action close = () =>
			{
				if (dialog.IsNotNULL())
					dialog.Remove ();
			};
			
			dialog = UIDialogModal.Instantiate (UIDialogModal.DEFAULT_ID, Account.instance.DialogHolder, new UISize (700f, 100f), _DialogRect =>
			{
				return UIWindowFrame.Create (
					null, "window", _DialogRect,
					(_Frame, _FrameRect) =>
				{
					UITextPage textContent = UITextPage.Create (
						_Frame, "content", _FrameRect, _Style,
						Title,
						Message,
						new UIContentButton []
				{
					new UIContentButton () { Text = Language.Get ("GENERAL_OK") }
				},
						close
					);
					return textContent.Rect;
				},
					close);
			}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.CloseIfHidden);
			return dialog;
		}
		// Other styles get a page in the given group with no buttons and no close action.
		return UITextPage.Create (_Group, "content", _Rect, _Style, Title, Message, null, null);
	}
}

/// <summary>
/// Carries per-game player statistics; the dictionary is stored as passed, not copied.
/// </summary>
public class StatsUpdatedEventArgs : EventArgs
{
	public StatsUpdatedEventArgs (Dictionary <GameID, PlayerStats> _Stats)
	{
		Stats = _Stats;
	}
	
	public Dictionary <GameID, PlayerStats> Stats {get;set;}
}
