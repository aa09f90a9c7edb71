using System;

/// <summary>
/// One displayed symbol of a UIString: a character, a surrogate pair, or an emoji sequence merged
/// into one hunk, with the rich-text font data (colour) it was written with. Hunks compare by
/// their text and emoji style.
/// </summary>
public class CharHunk : IEquatable<CharHunk>
{
	private readonly string m_Hunk;
	private readonly UIStyle.FontData m_FontData;
	private readonly string m_EmojiStyle;
	private readonly int m_Code;
	private readonly int m_FirstCode;

	public CharHunk(char _Character, UIStyle.FontData _FontData) : this(_Character.ToString(), _FontData, UIString.GetEmojiStyle(_Character))
	{
	}

	public CharHunk(string _Hunk, UIStyle.FontData _FontData, string _EmojiStyle)
	{
		m_Hunk = _Hunk ?? string.Empty;
		m_FontData = _FontData;
		m_EmojiStyle = string.IsNullOrEmpty(_EmojiStyle) ? null : _EmojiStyle;
		m_Code = SingleCodePoint(m_Hunk);
		m_FirstCode = m_Hunk.Length == 0 ? 0 : (m_Hunk.Length > 1 && char.IsSurrogatePair(m_Hunk[0], m_Hunk[1]) ? char.ConvertToUtf32(m_Hunk[0], m_Hunk[1]) : m_Hunk[0]);
	}

	public string Hunk
	{
		get { return m_Hunk; }
	}

	public UIStyle.FontData FontData
	{
		get { return m_FontData; }
	}

	public string EmojiStyle
	{
		get { return m_EmojiStyle; }
	}

	public bool IsEmoji
	{
		get { return m_EmojiStyle != null; }
	}

	/// <summary>
	/// Kana, CJK ideographs, CJK punctuation and full-width forms: text in these scripts may break
	/// between any two symbols, so each is a word of its own.
	/// </summary>
	public bool IsGlyph
	{
		get
		{
			int c = m_FirstCode;
			return (c >= 0x3000 && c <= 0x30FF) || (c >= 0x3400 && c <= 0x4DBF) || (c >= 0x4E00 && c <= 0x9FFF) ||
				(c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFF00 && c <= 0xFFEF) || (c >= 0x20000 && c <= 0x2FA1F);
		}
	}

	public bool IsVariationSelector
	{
		get { return (m_Code >= 0xFE00 && m_Code <= 0xFE0F) || (m_Code >= 0xE0100 && m_Code <= 0xE01EF); }
	}

	public CharHunkDirection Direction
	{
		get
		{
			if (m_FirstCode == 0 || IsEmoji)
			{
				return CharHunkDirection.LeftToRight;
			}
			// A letter joined with its marks takes the letter's direction.
			if (UIString.IsRightToLeft(m_FirstCode))
			{
				return CharHunkDirection.RightToLeft;
			}
			if (UIString.IsPairedSign(m_Code))
			{
				return CharHunkDirection.Paired;
			}
			if (UIString.IsWeak(m_Code))
			{
				return CharHunkDirection.Weak;
			}
			if (UIString.IsNeutral(m_Code))
			{
				return CharHunkDirection.Neutral;
			}
			return CharHunkDirection.LeftToRight;
		}
	}

	/// <summary>
	/// A hunk of another character written with the same font data.
	/// </summary>
	public CharHunk Clone(char _Character)
	{
		return new CharHunk(_Character, m_FontData);
	}

	/// <summary>
	/// The code point of a hunk that holds exactly one, else 0 (a merged sequence).
	/// </summary>
	public int ToInt32()
	{
		return m_Code;
	}

	public bool Equals(CharHunk _Other)
	{
		return !ReferenceEquals(_Other, null) && m_Hunk == _Other.m_Hunk && m_EmojiStyle == _Other.m_EmojiStyle;
	}

	public override bool Equals(object _Object)
	{
		return Equals(_Object as CharHunk);
	}

	public override int GetHashCode()
	{
		return m_Hunk.GetHashCode();
	}

	public override string ToString()
	{
		return m_Hunk;
	}

	private static int SingleCodePoint(string _Hunk)
	{
		if (_Hunk.Length == 1 && !char.IsSurrogate(_Hunk[0]))
		{
			return _Hunk[0];
		}
		if (_Hunk.Length == 2 && char.IsSurrogatePair(_Hunk[0], _Hunk[1]))
		{
			return char.ConvertToUtf32(_Hunk[0], _Hunk[1]);
		}
		return 0;
	}
}
