using UnityEngine;

/// <summary>
/// A text field whose text wraps: Return starts a new line, and the field grows in height with
/// its lines, within its MaxArea.
/// </summary>
[UIPool.PoolType]
public class UIMultilineTextField : UITextField
{
	public static new UIMultilineTextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _CheckFocus = true, UIKeyboardType _KeyboardType = UIKeyboardType.Message, bool _ClearButton = false, bool _Secure = false)
	{
		UIMultilineTextField field = UITools.CreateObject<UIMultilineTextField>(_Group, _ID);
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _CheckFocus, _KeyboardType, _ClearButton);
		return field;
	}

	protected override void OnEnter()
	{
		InsertText("\n");
	}

	/// <summary>
	/// Keeps the width and sets the height to the wrapped text, at least one line and at most the
	/// MaxArea's height.
	/// </summary>
	protected override void UpdateLabel()
	{
		base.UpdateLabel();

		if (Label.IsNULL() || TextStyle == null || TextStyle.Font == null)
		{
			return;
		}

		Rect rect = RectInLCS;
		float lineHeight = TextStyle.CalcLineHeight() + TextStyle.Padding.vertical;
		float height = TextStyle.CalcScreenHeight(Label.Text, rect.width - TextStyle.Padding.horizontal);
		height = Mathf.Clamp(height, lineHeight, Mathf.Max(lineHeight, MaxArea.height));
		if (!Mathf.Approximately(height, rect.height))
		{
			RectInLCS = new Rect(rect.x, rect.y, rect.width, height);
		}
	}
}
