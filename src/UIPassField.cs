using UnityEngine;

/// <summary>
/// A text field that shows a dot for each character of its text.
/// </summary>
[UIPool.PoolType]
public class UIPassField : UITextField
{
	private const char MASK = '\u2022';

	public static new UIPassField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _CheckFocus = true, UIKeyboardType _KeyboardType = UIKeyboardType.Password, bool _ClearButton = false, bool _Secure = true)
	{
		UIPassField field = UITools.CreateObject<UIPassField>(_Group, _ID);
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _CheckFocus, _KeyboardType, _ClearButton);
		return field;
	}

	protected override string DisplayText
	{
		get { return new string(MASK, Text.Length); }
	}
}
