using System;
using UnityEngine;

/// <summary>
/// The day header between messages of a conversation: the day in the language's short date
/// pattern, centred in a row. A rect of zero height takes the row's own height.
/// </summary>
public class UIDateTimeView : UINode
{
	#region Constants
	public const float HEIGHT = 40f;
	#endregion

	#region Fields
	private UIText m_Text;
	#endregion

	#region Properties
	public UIText Text
	{
		get { return m_Text; }
	}
	#endregion

	#region Static methods
	public static UIDateTimeView Create(UINode _Parent, string _ID, Rect _Rect, DateTime _Date)
	{
		var view = CreateObject<UIDateTimeView>(_Parent, _ID);
		view.Create(_Rect, _Date);
		return view;
	}

	/// <summary>
	/// The day of a date as the header shows it; two dates of one day give the same string.
	/// </summary>
	public static string ConvertToString(DateTime _Date)
	{
		return _Date.ToString(CultureManager.ShortDatePattern);
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, DateTime _Date)
	{
		if (_Rect.height <= 0f)
		{
			_Rect.height = HEIGHT;
		}

		base.Create(_Rect);

		m_Text = UIText.Create(this, "text", RectInLCS, ConvertToString(_Date), UIRender.GetStyle("messages_date_time"));
	}
	#endregion
}
