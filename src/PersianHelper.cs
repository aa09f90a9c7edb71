using System;

/// <summary>
/// Joins Arabic-script combining marks (harakat, shadda, superscript alef, ...) to the letter
/// before them, so a letter and its marks are laid out as one symbol.
/// </summary>
public static class PersianHelper
{
	public static bool IsCombiningMark(int _Code)
	{
		return (_Code >= 0x0610 && _Code <= 0x061A) || (_Code >= 0x064B && _Code <= 0x065F) || _Code == 0x0670 ||
			(_Code >= 0x06D6 && _Code <= 0x06DC) || (_Code >= 0x06DF && _Code <= 0x06E4) || (_Code >= 0x06E7 && _Code <= 0x06E8) ||
			(_Code >= 0x06EA && _Code <= 0x06ED);
	}

	public static UIString Combine(UIString _Text)
	{
		return CombineMarks.Apply(_Text, IsCombiningMark);
	}
}

/// <summary>
/// Joins each mark to the symbol before it.
/// </summary>
internal static class CombineMarks
{
	/// <summary>
	/// Returns the same string when nothing joins; a mark at the start stays on its own.
	/// </summary>
	public static UIString Apply(UIString _Text, Func<int, bool> _IsMark)
	{
		if (_Text == null || _Text.Length < 2)
		{
			return _Text;
		}

		bool any = false;
		for (int i = 1; i < _Text.Length && !any; i++)
		{
			any = _IsMark(_Text[i].ToInt32());
		}
		if (!any)
		{
			return _Text;
		}

		UIString result = new UIString(_Text.MaxLength);
		CharHunk previous = null;
		foreach (CharHunk hunk in _Text)
		{
			if (previous != null && !previous.IsEmoji && _IsMark(hunk.ToInt32()))
			{
				previous = new CharHunk(previous.Hunk + hunk.Hunk, previous.FontData, null);
				continue;
			}
			if (previous != null)
			{
				result.CharHunks.Add(previous);
			}
			previous = hunk;
		}
		result.CharHunks.Add(previous);

		return result;
	}
}
