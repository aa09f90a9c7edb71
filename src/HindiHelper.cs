using System;

/// <summary>
/// Joins Devanagari vowel signs, nukta, virama and other dependent marks to the letter before
/// them, so a syllable is laid out as one symbol.
/// </summary>
public static class HindiHelper
{
	public static bool IsCombiningMark(int _Code)
	{
		return (_Code >= 0x0900 && _Code <= 0x0903) || (_Code >= 0x093A && _Code <= 0x094F && _Code != 0x093D) ||
			(_Code >= 0x0951 && _Code <= 0x0957) || (_Code >= 0x0962 && _Code <= 0x0963);
	}

	public static UIString Combine(UIString _Text)
	{
		return CombineMarks.Apply(_Text, IsCombiningMark);
	}
}
