/*
 * Renders a row of reward strings separated by bullets. Exactly two strings can be centred on a
 * fixed-width separator. Any other count is joined into one label.
 */
using UnityEngine;
using System.Text;

public class UITournamentRewardString : UINode 
{
	private const string SEPARATOR = "•";
	private const string SEPARATOR_LONG = "  •  ";
	private const float SEPARATOR_WIDTH = 30;

	public static UITournamentRewardString Create(UINode _Group, string _ID, Rect _Rect, string[] _Strings, UIStyle _Style, bool _CenterBySeparator = true) 
	{
		var result = UITools.CreateObject<UITournamentRewardString>(_Group, _ID);
		result.Create(_Rect, _Strings, _Style, _CenterBySeparator);
		return result;
	}

	private void Create(Rect _Rect, string[] _Strings, UIStyle _Style, bool _CenterBySeparator)
	{
		base.Create(_Rect);

		// Null or empty strings, or a null style, leave an empty node.
		if (_Strings == null ||_Strings.Length <= 0 || _Style == null)
			return;

		if (_CenterBySeparator && _Strings.Length == 2)
		{
			// The two labels share what is left after the 30-wide separator. For example, width
			// 330 gives labels of 150, the bullet at 150 to 180, and the second label from 180.
			var labelWidth = (RectInLCS.width - SEPARATOR_WIDTH) / 2;

			// The first label is right-aligned and the second left-aligned, so both sit against
			// the bullet.
			var style1 = new UIStyle(_Style) { Alignment = TextAnchor.MiddleRight };
			UIText.Create(this, "reward1", new Rect(0, 0, labelWidth, RectInLCS.height), _Strings[0], style1);

			var separatorStyle = new UIStyle(_Style) { Alignment = TextAnchor.MiddleCenter };
			UIText.Create(this, "separator", new Rect(labelWidth, 0, SEPARATOR_WIDTH, RectInLCS.height), SEPARATOR, separatorStyle);

			var style2 = new UIStyle(_Style) { Alignment = TextAnchor.MiddleLeft };
			UIText.Create(this, "reward2", new Rect(labelWidth + SEPARATOR_WIDTH, 0, labelWidth, RectInLCS.height), _Strings[1], style2);
		}
		else
		{
			// For example, ["A", "B", "C"] becomes "A  •  B  •  C". A single string is shown
			// without a separator.
			var text = new StringBuilder(_Strings[0]);
			for (int i = 1; i < _Strings.Length; i++)
			{
				text.Append(SEPARATOR_LONG);
				text.Append(_Strings[i]);
			}
			UIText.Create(this, "reward", RectInLCS, text.ToString(), _Style);
		}
	}
}
