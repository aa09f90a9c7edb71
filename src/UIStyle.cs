/*
 * Holds the visual and text settings of a UI element and uses them to measure, wrap, fit and
 * shorten text. Wrapping runs through SplitText. It builds a FontData from the style's font fields
 * and requests the glyphs. It then asks the text for a WordExtractor that cuts it into measured
 * WordData, and a LineBuilder packs those words greedily into lines no wider than the available
 * width. CalcSize takes the widest line and multiplies line height by line count, GetFitStyle
 * shrinks a copy's font size from that size, and ShortenText trims the lines to a height. Glyph
 * metrics are queried at FontSizePP and divided by UICamera.pixelSize, so widths come back in UI
 * units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UIStyle
{
	#region Static helpers

	#region Members

	#region Public

	/// <summary>
	/// Shared default instance; IsNullOrNone compares against it by reference, and since its fields
	/// are public, any change to it is seen by every holder.
	/// </summary>
	public static readonly UIStyle none = new UIStyle();

	#endregion

	#endregion

	#region Structs / classes

	/// <summary>
	/// Greedy line packer: the current line lives in m_LineWords with its summed width in
	/// m_LineWidth, and finished lines go to m_Lines. Process must run before GetResult, because
	/// m_Lines stays null until then.
	/// </summary>
	private class LineBuilder
	{
		#region Members

		#region Private

		private float m_AvailableWidth;
		private TextManager m_TextManager;
		private LinkedList<WordData>	m_LineWords;
		private LinkedList<UIString>	m_Lines;
		private float		m_LineWidth;
		private bool		m_NewLineWasExplicit;

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// _AvailableWidth is in the same units as WordData.Width. The TextManager singleton is
		/// cached for the line-break character rules in LineBreakIsPossible.
		/// </summary>
		public LineBuilder(float _AvailableWidth)
		{
			m_AvailableWidth = _AvailableWidth;
			m_TextManager	= TextManager.instance;
		}

		#endregion

		#region Methods

		#region Public

		/// <summary>
		/// Resets all state, so one builder can be reused. Every word is appended in order, and the
		/// unfinished last line is flushed at the end; empty input yields zero lines.
		/// </summary>
		public void Process(ICollection<WordData> _Words, bool _BreakLongWords)
		{
			m_LineWords	= new LinkedList<WordData>();
			m_Lines		= new LinkedList<UIString>();
			m_LineWidth	= 0;

			foreach (WordData wordData in _Words)
			{
				AppendWord(wordData, _BreakLongWords);
			}

			if (m_LineWords.Count != 0)
			{
				AddLineToTheResult(GetLineStringAndResetLine(null));
			}
		}

		public UIString[] GetResult()
		{
			UIString[] result = new UIString[m_Lines.Count];
			m_Lines.CopyTo(result, 0);

			return result;
		}

		#endregion

		#region Private

		private void AddLineToTheResult(UIString _Value)
		{
			m_Lines.AddLast(_Value);
		}

		/// <summary>
		/// A word flagged FromNewLine first flushes a non-empty current line. The width test allows
		/// UICamera.pixelSize of slack: with an available width of 100, pixelSize 2 and a line at
		/// 60, a word of 41 gives 101 &lt;= 102 and still fits.
		/// </summary>
		private void AppendWord(WordData _Word, bool _BreakLongWords)
		{
			m_NewLineWasExplicit = false;

			if (_Word.FromNewLine)
			{
				if (m_LineWords.Count != 0)
				{
					AddLineToTheResult(GetLineStringAndResetLine(null));
				}
				else if (m_NewLineWasExplicit)
				{
					AddLineToTheResult(new UIString(CreateWhiteSpaceString()));
				}

				m_NewLineWasExplicit = true;
			}

			if (m_LineWidth + _Word.Width > m_AvailableWidth + UICamera.pixelSize)
			{
				// The word alone is too wide. It goes straight to the result rather than into
				// m_LineWords, so the next word starts on a fresh line with width 0.
				if (m_LineWords.Count == 0)
				{
					if (_BreakLongWords)
					{
						WordData TempWord = new WordData(_Word);

						while (true)
						{
							// TruncateByWidth leaves the fitting prefix in TempWord and returns
							// the rest. With an available width of 50 and 12 characters of width
							// 10, the lines come out as 50, 50 and 20. Stopping on an empty
							// remainder keeps a single character wider than the line from looping
							// forever.
							WordData NextWord = TempWord.TruncateByWidth(m_AvailableWidth);
							AddLineToTheResult(TempWord.Word);

							if (NextWord.Width <= m_AvailableWidth || NextWord.Word.Length == 0)
							{
								AddLineToTheResult(NextWord.Word);
								break;
							}

							TempWord = NextWord;
						}
					}
					else
					{
						AddLineToTheResult(_Word.Word);
					}
				}
				else
				{
					// Flushes the line up to the chosen break word, or all of it on null, then
					// retries this word against the shorter line. Each flush removes at least one
					// word, so the recursion ends once the word fits or the line is empty.
					LinkedListNode<WordData> lineBreakNode = SearchAppropriateWordForLineBreak(_Word.Word);
					AddLineToTheResult(GetLineStringAndResetLine(lineBreakNode));
					AppendWord(_Word, _BreakLongWords);
				}
			}
			else
			{
				AppendWordToLine(_Word);
			}
		}

		private void AppendWordToLine(WordData _Word)
		{
			m_LineWords.AddLast(_Word);
			m_LineWidth += _Word.Width;
		}

		/// <summary>
		/// With a null border, the whole line is joined and cleared. Otherwise the words from First
		/// through the border form the output, and the words after it become the new current line
		/// with their width summed again. The border must be a node of m_LineWords other than
		/// First, which SearchAppropriateWordForLineBreak ensures. Words are joined with no
		/// separator because spaces arrive as words of their own.
		/// </summary>
		private UIString GetLineStringAndResetLine(LinkedListNode<WordData> _BorderNode)
		{
			UIString result = new UIString();

			if (_BorderNode == null)
			{
				foreach (WordData wordData in m_LineWords)
				{
					result.AppendRange(wordData.Word);
				}

				m_LineWords.Clear();
				m_LineWidth = 0;
			}
			else
			{
				LinkedListNode<WordData> currentNode = m_LineWords.First;

				do
				{
					result.AppendRange(currentNode.Value.Word);
					currentNode = currentNode.Next;
				} while (currentNode != _BorderNode);

				result.AppendRange(_BorderNode.Value.Word);

				LinkedList<WordData> newLineWords = new LinkedList<WordData>();
				m_LineWidth = 0f;
				currentNode = currentNode.Next;

				while (currentNode != null)
				{
					var value = currentNode.Value;
					newLineWords.AddLast(new LinkedListNode<WordData>(currentNode.Value));
					m_LineWidth += value.Width;
					currentNode = currentNode.Next;
				}

				m_LineWords = newLineWords;
			}

			return result;
		}

		/// <summary>
		/// Returns null, which flushes the whole line, when a break between the last word and the
		/// incoming word is allowed or when the line has fewer than two words. Otherwise it walks
		/// back over adjacent pairs and returns the left word of the first pair that may be split.
		/// A match at First, or no match at all, also gives null. For example, if TextManager
		/// forbade '(' at a line end, the line "A", " ", "(" before "B" would break after " " and
		/// carry "(" over.
		/// </summary>
		private LinkedListNode<WordData> SearchAppropriateWordForLineBreak(UIString _EntryWord)
		{
			if (LineBreakIsPossible(m_LineWords.Last.Value.Word, _EntryWord) || m_LineWords.Count < 2)
			{
				return null;
			}

			LinkedListNode<WordData> lastNode = m_LineWords.Last;
			for (LinkedListNode<WordData> currentNode = lastNode.Previous;
				currentNode != null;
				currentNode = currentNode.Previous)
			{
				if (LineBreakIsPossible(currentNode.Value.Word, lastNode.Value.Word))
				{
					return currentNode == m_LineWords.First ? null : currentNode;
				}
				lastNode = lastNode.Previous;
			}

			return null;
		}

		/// <summary>
		/// Checks the final character of the left word against the line-end rule and the first
		/// character of the right word against the line-start rule. Both words must be non-empty or
		/// the indexing throws.
		/// </summary>
		private bool LineBreakIsPossible(UIString _LastWordOnTheCurrentLine, UIString _FirstWordOnTheNextLine)
		{
			char firstCharSymbolAtTheLastWordOfCurrentLine	= _LastWordOnTheCurrentLine.ToString()[_LastWordOnTheCurrentLine.Length - 1];
			char lastCharSymbolOfFirstWordOnTheNextLine	= _FirstWordOnTheNextLine.ToString()[0];

			bool oneOfWordsBordersPermittedInLineEnd	= ! m_TextManager.IsNotPermittedInTheLineEnd(firstCharSymbolAtTheLastWordOfCurrentLine);
			bool secondOfWordsBordersPermittedInLineStart	= ! m_TextManager.IsNotPermittedInTheLineStart(lastCharSymbolOfFirstWordOnTheNextLine);

			return oneOfWordsBordersPermittedInLineEnd && secondOfWordsBordersPermittedInLineStart;
		}		

		#endregion

		#endregion	
	}

	/// <summary>
	/// All the work happens in the constructor. Each delimiter, glyph or emoji hunk becomes a
	/// one-hunk word of its own, and runs of other hunks are joined into words. A '\n' hunk adds no
	/// word but marks the next word FromNewLine, so "ab cd\nef" gives "ab", " ", "cd" and a flagged
	/// "ef". The word-end test comes first, so a '\n' delimiter makes newlines words instead.
	/// </summary>
	public class WordExtractor
	{
		#region Members

		#region Private		

		private UIString m_CurrentWord;
		private LinkedList<WordData>	m_Words;
		private FontData				m_FontData;
		private bool					m_NewLine;

		#endregion

		#region Public

		public readonly string Text;

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Setting a different FontData measures every extracted word again. In the constructor
		/// m_Words is still null, so the value is only stored.
		/// </summary>
		public FontData FontData
		{
			get { return m_FontData; }
			set
			{
				if (m_FontData == value)
				{
					return;
				}

				m_FontData = value;

				if (m_Words != null)
				{
					foreach (WordData WordData in m_Words)
					{
						WordData.SetFontData(m_FontData);
					}
				}
			}
		}

		#endregion

		#region Constructors

		public WordExtractor(FontData _FontData, UIString _Text, char delimiter = ' ')
		{
			FontData	= _FontData;
			Text		= _Text.ToString();
			m_Words		= new LinkedList<WordData>();
			m_CurrentWord = new UIString();

			foreach (var charHunk in _Text)
			{
				// A single-character hunk equal to the delimiter ends the word; glyph and emoji
				// hunks do so whatever their text.
				bool TempIsWordEnd	= (charHunk.Hunk.Length == 1 && charHunk.Hunk[0] == delimiter) || charHunk.IsGlyph || charHunk.IsEmoji;
				bool TempIsNewLine	= charHunk.Hunk.Length == 1 && charHunk.Hunk[0] == '\n';
				bool tempDoWordBreak	= TempIsWordEnd || TempIsNewLine;

				if (tempDoWordBreak)
				{
					AddCurrentWordAndReset();
				}

				if (TempIsWordEnd)
				{
					AddWord(new UIString(charHunk));
				}
				else if (TempIsNewLine)
				{
					m_NewLine = true;
				}
				else
				{
					AppendHunk(charHunk);
				}	
			}

			AddCurrentWordAndReset();
		}

		#endregion

		#region Methods

		#region Public		

		/// <summary>
		/// Returns the live list, so a later FontData assignment changes the widths of words a
		/// caller already holds.
		/// </summary>
		public ICollection<WordData> GetResult()
		{
			return m_Words;
		}

		#endregion

		#region Private

		private void AddCurrentWordAndReset()
		{
			if (m_CurrentWord.Length > 0)
			{
				AddWord(m_CurrentWord);
				m_CurrentWord = new UIString();
			}
		}

		private void AddWord(UIString _Word)
		{
			// Consumes the pending newline flag, so only the first word after a '\n' carries it.
			m_Words.AddLast(new WordData(_Word, this.FontData, m_NewLine));
			m_NewLine = false;
		}

		private void AppendHunk(CharHunk _Hunk)
		{
			m_CurrentWord.Append(_Hunk);
		}

		#endregion

		#endregion
	}

	/// <summary>
	/// A piece of text plus its width, measured as the sum of FontData.GetCharacterWidth over its
	/// hunks.
	/// </summary>
	public class WordData
	{
		#region Members

		#region Public

		[NonSerialized]
		public UIString Word;

		public float Width;
		public FontData	FontData;
		public bool FromNewLine;

		#endregion

		#endregion

		#region Constructors

		public WordData()
		{
		}

		// copy contructor
		public WordData(WordData _Word)
		{
			Word	= _Word.Word;
			FontData	= null;
			Width	= _Word.Width;
			FromNewLine	= _Word.FromNewLine;
			SetFontData(_Word.FontData);
		}

		public WordData(UIString _Word, FontData _FontData, bool _FromNewLine = false)
		{
			Word	= _Word;
			FontData	= null;
			Width	= 0f;
			FromNewLine	= _FromNewLine;
			SetFontData(_FontData);
		}

		#endregion

		#region Methods

		#region Public

		/// <summary>
		/// Both FontData and Word must be non-null, since every hunk of Word is measured through
		/// FontData.
		/// </summary>
		public void SetFontData(FontData _FontData)
		{
			FontData = _FontData;

			float TempWidth = 0;

			foreach (CharHunk ch in Word)
			{
				TempWidth += FontData.GetCharacterWidth(ch);
			}

			Width = TempWidth;
		}

		/// <summary>
		/// True only when the whole word's text is exactly one '\n'.
		/// </summary>
		public bool IsNewLine()
		{
			return Word.ToString() == "\n";
		}

		/// <summary>
		/// SetFontData is never called here, so FontData stays null and Width stays 0.
		/// </summary>
		public static WordData CreateNewLineInstance()
		{
			WordData result = new WordData();
			result.Word	= new UIString(CreateNewLineString());
			return result;
		}

		/// <summary>
		/// Keeps the leading characters that fit within maxWidth in this word and returns the rest
		/// as a new WordData. The remainder's width is the old Width minus the kept width, not a
		/// new measurement.
		/// </summary>
		public WordData TruncateByWidth(float maxWidth)
		{
			UIString resultWord = new UIString();
			UIString nextWord = new UIString();
			float resultWidth = 0f;
			bool isNextWordStarted = true;
			bool wordAddingEnded = false;

			foreach (CharHunk charHunk in Word.CharHunks)
			{
				float charWidth = FontData.GetCharacterWidth(charHunk);

				// The first character is always kept, even if it alone exceeds maxWidth. After the
				// first rejection, wordAddingEnded sends every later character to the remainder,
				// so the split is one contiguous cut.
				if (!(!isNextWordStarted && resultWidth + charWidth > maxWidth) && !wordAddingEnded)
				{
					resultWord.Append(charHunk);
					resultWidth += charWidth;
					isNextWordStarted = false;
				}
				else
				{
					wordAddingEnded = true;
					nextWord.Append(charHunk);
				}
			}

			WordData nextWordData = new WordData();	
			nextWordData.Word = nextWord;
			nextWordData.Width = Width - resultWidth;
			nextWordData.FontData = this.FontData;

			Word = resultWord;
			Width = resultWidth;

			return nextWordData;
		}

		#endregion

		#endregion
	}

	/// <summary>
	/// Measurement bundle: emoji width uses FontSize, while glyph queries use FontSizePP and
	/// FontStyle.
	/// </summary>
	public class FontData
	{
		#region Members

		#region Public

		public Font Font;
		public int FontSize;
		public int FontSizePP;
		public FontStyle FontStyle;
		public Color FontColor;

		#endregion		

		#endregion

		#region Constructors

		public FontData()
		{
			FontColor = Color.white;
		}

		public FontData(Font _Font, int _FontSize, int _FontSizePP, FontStyle _FontStyle)
		{
			Font	= _Font;
			FontSize	= _FontSize;
			FontSizePP	= _FontSizePP;
			FontStyle	= _FontStyle;
			FontColor	= Color.white;
		}

		#endregion

		#region Methods

		#region Public

		/// <summary>
		/// Rasterizes emoji and font characters at FontSizePP and FontStyle. Unity's
		/// Font.GetCharacterInfo fails for characters not yet in the texture, so this must run
		/// before measuring, as SplitText does.
		/// </summary>
		public void RequestSymbols(UIString _Text)
		{
			Emoji.instance.RequestSymbolsIntexture(_Text);
			Font.RequestCharactersInTexture(_Text.ToStringWithoutEmoji(), FontSizePP, FontStyle);
		}

		/// <summary>
		/// An emoji counts as FontSize wide; any other hunk is the sum of its characters' widths.
		/// </summary>
		public float GetCharacterWidth(CharHunk _Value)
		{
			if (_Value.IsEmoji)
			{
				return FontSize;
			}

			float result = 0;
			string hunk = _Value.Hunk;

			for (int i = 0; i < hunk.Length; i++)
			{
				char ch = hunk[i];
				result += GetCharacterWidth(ch);
			}

			return result;
		}

		public float GetCharacterWidth(char _Value)
		{
			return GetCharacterWidth(Font, FontSizePP, FontStyle, _Value);
		}

		public bool GetCharacterInfo(char _Value, out CharacterInfo _Info)
		{
			return GetCharacterInfo(Font, FontSizePP, FontStyle, _Value, out _Info);
		}

		#endregion

		#region Static

		/// <summary>
		/// A character missing from the font texture measures 0. The advance is divided by
		/// pixelSize, so an advance of 24 at pixelSize 2 gives 12.
		/// </summary>
		public static float GetCharacterWidth(Font _Font, int _FontSize, FontStyle _FontStyle, char _Value)
		{
			CharacterInfo info;

			if (!GetCharacterInfo(_Font, _FontSize, _FontStyle, _Value, out info))
			{
				return 0f;
			}

			return info.advance / UICamera.pixelSize;
		}

		public static bool GetCharacterInfo(Font _Font, int _FontSize, FontStyle _FontStyle, char _Value, out CharacterInfo _Info)
		{
			return _Font.GetCharacterInfo(_Value, out _Info, _FontSize, _FontStyle);
		}

		#endregion

		#endregion
	}

	public enum WrapStyles
	{
		None,		// Text is not wrapped when it exceeds width of the label.
		Wrap,		// Text is wrapped at the nearest space before the exceeding width.
		WrapAndBreak	// Text is wrapped. Words that exceeds width of the label, will be broken. 
	}

	public enum HideStyles
	{
		None,		// Text is visible in full.
		Hide,		// If the height of text exceeds the label's height, the line that doesn't fit completely is not displayed.
		Shorten		// Similar to the previous mode, but the visible "..." is added to the end of the last line.
	}

	#endregion

	#region Methods

	private static string CreateNewLineString()
	{
		return "\n";
	}

	private static string CreateWhiteSpaceString()
	{
		return " ";
	}

	#endregion

	#endregion

	#region Members

	#region Public

	public string Name;

	public UIStyleState StateNormal;
	public UIStyleState StateActive;
	public UIStyleState StateHover;
	public UIStyleState StateFocused;

	public Font		Font;
	public int		FontSize;
	public int		FontSizeMinimum;
	public FontStyle	FontStyle;
	public TextAnchor	Alignment;
	public WrapStyles	WrapStyle;
	public HideStyles	HideStyle;
	public bool		FitText;
	public bool		RichText;
	public bool		PixelPerfect;
	public UITextEffect	TextEffect;
	public Vector2		ContentOffset;
	public RectOffset	Border		= new RectOffset();
	public RectOffset	Padding		= new RectOffset();	// offset for label
	public RectOffset	Overflow	= new RectOffset();
	public Color		FontColor	= Color.white;
	public Color		ShadowColor	= new Color(0, 0, 0, 0.5f);
	public Vector2		ShadowOffset	= new Vector2(0, 1);
	public string		ClickSfx;

	#endregion

	#region Private

	/// <summary>
	/// Cache filled by the FontMetrics property; NonSerialized keeps it out of serialized data.
	/// </summary>
	[NonSerialized]
	private FontMetrics Metrics = null;

	#endregion

	#endregion

	#region Properties

	/// <summary>
	/// Built on the first access that has a non-null Font and reused after that; it stays null
	/// while Font is null.
	/// </summary>
	public FontMetrics FontMetrics
	{
		get
		{
			if (Metrics == null && Font != null)
			{
				Metrics = UIRender.GetFontMetrics(Font);
			}

			return Metrics;
		}
	}

	/// <summary>
	/// Font size in screen pixels, rounded up: FontSize 13 at pixelSize 1.5 gives ceil(19.5) = 20.
	/// </summary>
	public int		FontSizePP { get { return Mathf.CeilToInt(FontSize * UICamera.pixelSize); } }
	/// <summary>
	/// A null state logs an error naming the style and yields a default UISize.
	/// </summary>
	public UISize	SpriteSize { get { return GetStateScreenSize(StateNormal, "Sprite"); } }
	public UISize	ActiveSize { get { return GetStateScreenSize(StateActive, "Active"); } }
	public UISize	HoverSize { get { return GetStateScreenSize(StateHover, "Hover"); } }
	
	#endregion

	#region Constructors

	public UIStyle()
	{
		StateNormal	= new UIStyleState();
		StateHover	= new UIStyleState();
		StateActive	= new UIStyleState();
		StateFocused	= new UIStyleState();
	}

	/// <summary>
	/// The RectOffsets and all four states are copied into new objects, so editing the copy leaves
	/// the source alone. A null source gives the same empty states as the default constructor.
	/// </summary>
	public UIStyle(UIStyle _Style)
	{
		if (_Style != null)
		{
			Name		= _Style.Name;
			Border		= new RectOffset(_Style.Border.left, _Style.Border.right, _Style.Border.top, _Style.Border.bottom);
			Padding		= new RectOffset(_Style.Padding.left, _Style.Padding.right, _Style.Padding.top, _Style.Padding.bottom);
			Overflow	= new RectOffset(_Style.Overflow.left, _Style.Overflow.right, _Style.Overflow.top, _Style.Overflow.bottom);
			FontColor	= _Style.FontColor;
			Font		= _Style.Font;
			FontSize	= _Style.FontSize;
			FontSizeMinimum	= _Style.FontSizeMinimum;
			FontStyle	= _Style.FontStyle;
			Alignment	= _Style.Alignment;
			WrapStyle	= _Style.WrapStyle;
			HideStyle	= _Style.HideStyle;
			FitText		= _Style.FitText;
			RichText	= _Style.RichText;
			TextEffect	= _Style.TextEffect;
			ShadowColor	= _Style.ShadowColor;
			ShadowOffset	= _Style.ShadowOffset;
			ContentOffset	= _Style.ContentOffset;
			ClickSfx	= _Style.ClickSfx;
			PixelPerfect = _Style.PixelPerfect;

			StateNormal	= new UIStyleState(_Style.StateNormal);
			StateHover	= new UIStyleState(_Style.StateHover);
			StateActive	= new UIStyleState(_Style.StateActive);
			StateFocused	= new UIStyleState(_Style.StateFocused);
		}
		else
		{
			StateNormal		= new UIStyleState();
			StateHover		= new UIStyleState();
			StateActive		= new UIStyleState();
			StateFocused	= new UIStyleState();
		}
	}

	#endregion

	#region Methods

	#region Public

	/// <summary>
	/// These getters use FindState, so any type other than Hover, Active, Idle or Focused gets the
	/// fallback value shown.
	/// </summary>
	public string GetSpriteName(UIStyleStateType _StyleType)
	{
		UIStyleState state = FindState(_StyleType);
		return state != null ? state.ImageName : string.Empty;
	}

	public UISize GetSpriteSize(UIStyleStateType _StyleType = UIStyleStateType.Normal, UISuffix _Suffix = UISuffix.None)
	{
		UIStyleState state = FindState(_StyleType);
		return state != null ? state.GetScreenSize(Overflow, PixelPerfect, _Suffix) : new UISize(0f, 0f);
	}

	public UnityEngine.Color GetColorMask(UIStyleStateType _StyleType)
	{
		UIStyleState state = FindState(_StyleType);
		return state != null ? state.ColorMask : Color.white;
	}

	public UIReflectType GetReflectType(UIStyleStateType _StyleType)
	{
		UIStyleState state = FindState(_StyleType);
		return state != null ? state.ReflectType : UIReflectType.None;
	}

	public UIScaleMode GetScaleMode(UIStyleStateType _StyleType)
	{
		UIStyleState state = FindState(_StyleType);
		return state != null ? state.ScaleMode : UIScaleMode.StretchToFill;
	}

	/// <summary>
	/// Unlike the getters above, GetState falls back to StateNormal instead of null.
	/// </summary>
	public UIStyleState GetStyleState(UIStyleStateType _StyleType) { return GetState(_StyleType); }

	/// <summary>
	/// Yields one state per enum value. Idle and any value not handled by GetState both map to
	/// StateNormal, so it can appear more than once.
	/// </summary>
	public System.Collections.Generic.IEnumerable<UIStyleState> GetAllStates()
	{
		foreach (UIStyleStateType styleStateType in Enum.GetValues(typeof (UIStyleStateType)))
		{
			yield return GetStyleState(styleStateType);
		}
	}

	#region packing / unpacking padding

	/// <summary>
	/// In pixel-perfect mode the padding is scaled by the chosen state's scale.
	/// </summary>
	public Rect AddPaddingToRect(Rect _Rect, UIStyleStateType _StyleType = UIStyleStateType.Normal)
	{
		if (PixelPerfect)
		{
			return UIUtils.AddOffsetPixelPerfect(Padding, _Rect, GetState(_StyleType).Scale());
		}
		else
		{
			return Padding.Add(_Rect);
		}
	}

	public Rect RemovePaddingFromRect(Rect _Rect, UIStyleStateType _StyleType = UIStyleStateType.Normal)
	{
		if (PixelPerfect)
		{
			return UIUtils.RemoveOffsetPixelPerfect(Padding, _Rect, GetState(_StyleType).Scale());
		}
		else
		{
			return Padding.Remove(_Rect);
		}
	}

	#endregion

	#region TEXT

	public float CalcWidth(UIString _Text)
	{
		return _Text == null ? 0 : CalcWidth(new[] {_Text});
	}

	public float CalcWidth(UIString[] _Text)
	{
		return CalcSize(_Text).x;
	}

	public float CalcHeight(UIString[] _Text, float _Width)
	{
		return CalcSize(_Text).y;
	}

	public float CalcWidth(string _Text)
	{
		return CalcSize(_Text).x;
	}

	public float CalcHeight(string _Text, float _Width, bool _Fitting = true)
	{
		return CalcSize(_Text, _Width, _Fitting).y;
	}

	/// <summary>
	/// When fitting applies, the text is measured with a shrunk copy whose height limit is
	/// infinite, so only width drives the shrink. A width of 0 skips fitting, and SplitText then
	/// cuts only at '\n'.
	/// </summary>
	public Vector2 CalcSize(UIString _Text, float _Width = 0, bool _Fitting = true)
	{
		var style = this;

		if (_Fitting && FitText && _Width != 0)
		{
			style = GetFitStyle(_Text, _Width, float.PositiveInfinity);
		}
		return style.CalcSize(style.SplitText(_Text, _Width));
	}

	/// <summary>
	/// Builds a UIString from the string, passing this style's RichText flag, and combines symbols
	/// before measuring.
	/// </summary>
	public Vector2 CalcSize(string _Text, float _Width = 0, bool _Fitting = true)
	{
		return CalcSize(new UIString(_Text, null, true, RichText).CombineSymbols(), _Width, _Fitting);
	}

	public UIStyle GetFitStyle(string _Text, float _Width, float _Height)
	{
		return GetFitStyle(new UIString(_Text, null, true, RichText).CombineSymbols(), _Width, _Height);
	}

	/// <summary>
	/// Keeps the fit style with the smallest font size, so every text fits: per-text sizes 18, 14
	/// and 16 give the 14 style. On ties the first one wins, and null or empty input returns this
	/// style.
	/// </summary>
	public UIStyle GetFitStyle(string[] _Text, float _Width, float _Height)
	{
		var result = this;

		if (_Text == null || _Text.Length == 0)
		{
			return result;
		}

		int tempFontSize	= int.MaxValue;
		foreach (var text in _Text)
		{
			var fitStyle = GetFitStyle(text, _Width, _Height);
			if (tempFontSize > fitStyle.FontSize)
			{
				tempFontSize = fitStyle.FontSize;
				result = fitStyle;
			}
		}

		return result;
	}

	public Vector2 CalcScreenSize(UIString _Text, float _Width = 0, bool _Fitting = true)
	{
		return CalcScreenSize(CalcSize(_Text, _Width, _Fitting));
	}

	public Vector2 CalcScreenSize(string _Text, float _Width = 0, bool _Fitting = true)
	{
		return CalcScreenSize(CalcSize(_Text, _Width, _Fitting));
	}

	public float CalcScreenWidth(string _Text)
	{
		return CalcScreenSize(CalcSize(_Text)).x;
	}

	public float CalcScreenWidth(UIString _Text)
	{
		return CalcScreenSize(CalcSize(_Text)).x;
	}

	public float CalcScreenHeight(string _Text, float _Width, bool _Fitting = true)
	{
		return CalcScreenSize(CalcSize(_Text, _Width, _Fitting)).y;
	}

	#endregion

	#region WITHOUT HTML

	/// <summary>
	/// Rounds each axis to the pixel grid: x = 10.3 at pixelSize 2 gives round(20.6) / 2 = 10.5.
	/// </summary>
	public Vector2 CalcSize(UIString[] _Text)
	{
		if (_Text.Length < 1 || Font == null)
		{
			return Vector2.zero;
		}

		var result = CalculateLinesSize(_Text);

		result.x = Mathf.Round(result.x * UICamera.pixelSize) / UICamera.pixelSize;
		result.y = Mathf.Round(result.y * UICamera.pixelSize) / UICamera.pixelSize;
		return result;
	}

	/// <summary>
	/// Adds padding on both sides of each axis to a content size.
	/// </summary>
	public Vector2 CalcScreenSize(Vector2 _Size)
	{
		return new Vector2(_Size.x + Padding.horizontal, _Size.y + Padding.vertical);
	}

	public Vector2 CalcScreenSize(UIString[] _Text)
	{
		return CalcScreenSize(CalcSize(_Text));
	}

	public float CalcScreenWidth(UIString[] _Text)
	{
		return CalcScreenSize(CalcSize(_Text)).x;
	}

	public float CalcScreenHeight(UIString[] _Text)
	{
		return CalcScreenSize(CalcSize(_Text)).y;
	}

	/// <summary>
	/// Uses the metrics' line height at FontSizePP, or FontSizePP itself without metrics, and
	/// converts back to UI units. FontSize 14 at pixelSize 2 with no metrics gives 28 / 2 = 14.
	/// </summary>
	public float CalcLineHeight()
	{
		var metrics = FontMetrics;
		float result = metrics == null ? FontSizePP : metrics.GetLineHeight(FontSizePP);
		result /= UICamera.pixelSize;
		return result;
	}

	public float GetCharacterWidth(char _Value)
	{
		return FontData.GetCharacterWidth(Font, FontSizePP, FontStyle, _Value);
	}

	public bool GetCharacterInfo(char _Value, out CharacterInfo _Info)
	{
		return FontData.GetCharacterInfo(Font, FontSizePP, FontStyle, _Value, out _Info);
	}

	/// <summary>
	/// The scale rate is the tighter of the two axis ratios: text 200x40 in 150x60 gives min(0.75,
	/// 1.5) = 0.75. FontSize 20 then becomes 15, but never less than FontSizeMinimum. The copy
	/// always has FitText off, so measuring with it does not fit again.
	/// </summary>
	public UIStyle GetFitStyle(UIString[] _Lines, float _Width, float _Height)
	{
		var textSize = CalcSize(_Lines);
		var rate = Mathf.Min(_Width / textSize.x, _Height / textSize.y);
		var freshStyle = new UIStyle(this) {FitText = false};

		if (rate < 1)
		{
			if (FontSize == 0)
			{
				throw new Exception("UI: Does not support zero font size");
			}

			freshStyle.FontSize = Mathf.Max(freshStyle.FontSizeMinimum, Mathf.FloorToInt(FontSize * rate));
		}

		return freshStyle;
	}

	public UIStyle GetFitStyle(UIString _Text, float _Width, float _Height)
	{
		var splitLines = SplitText(_Text, _Width);
		return GetFitStyle(splitLines, _Width, _Height);
	}

	/// <summary>
	/// Glyphs are requested first so measurement finds them. A non-positive width or
	/// WrapStyles.None splits only at '\n'. Past that return, WrapStyle is Wrap or WrapAndBreak, so
	/// words are split on spaces, and only WrapAndBreak cuts words too long for a line.
	/// </summary>
	public UIString[] SplitText(UIString _Text, float _AvailableWidth)
	{
		var previewData	= new FontData(Font, FontSize, FontSizePP, FontStyle);
		previewData.RequestSymbols(_Text);

		if (_AvailableWidth <= 0f || WrapStyle == WrapStyles.None)
		{
			return _Text.Split('\n');
		}

		bool tempFlag = WrapStyle == WrapStyles.Wrap || WrapStyle == WrapStyles.WrapAndBreak;
		var wordExtractor	= _Text.GetWordExtractor(previewData, tempFlag ? ' ' : '\n');
		var words			= wordExtractor.GetResult();
		var lineBuilder		= new LineBuilder(_AvailableWidth);
		lineBuilder.Process(words, WrapStyle == WrapStyles.WrapAndBreak);

		return lineBuilder.GetResult();
	}

	/// <summary>
	/// Requests the glyphs before delegating, so the width checks inside Truncate find them.
	/// </summary>
	public UIString TruncateText(UIString _Text, float _AvailableWidth)
	{
		var previewData	= new FontData(Font, FontSize, FontSizePP, FontStyle);
		previewData.RequestSymbols(_Text);

		return _Text.Truncate(previewData, _AvailableWidth);
	}

	/// <summary>
	/// Keeps floor(height / lineHeight) lines, clamped to between 1 and the line count: a line
	/// height of 20 and a height of 50 keep 2 of 5 lines. The rest of the method shortens the last
	/// kept line to the width.
	/// </summary>
	public UIString[] ShortenText(UIString[] _Text, UISize _MaxSize)
	{
		if (HideStyle == HideStyles.None || _Text == null || _Text.Length < 1)
		{
			return _Text;
		}

		var lineHeignt = CalcLineHeight();

		// Amount of text lines which can be placed inside _MaxSize.height
		var maxLinesCount = _MaxSize.height / lineHeignt;

		// floored visible lines count
		var visibleLines = Mathf.Max(Mathf.Min(Mathf.FloorToInt(maxLinesCount), _Text.Length), 1);

		// If we have less visible lines than total or last visible line is wider than _MaxSize.width -
		// we should make last line shorter
		if (_Text.Length <= visibleLines && CalcWidth(_Text[visibleLines - 1]) <= _MaxSize.width + UICamera.pixelSize)
		{
			return _Text;
		}

		var result = new UIString[visibleLines];

		for (int i = 0; i < visibleLines; i++)
		{
			result[i] = _Text[i];
		}

		var lastVisibleLine		= result[visibleLines - 1];
		var truncationOffset	= 0;

		if (HideStyle == HideStyles.Shorten)
		{
			// With the dots appended, the removal index skips the three dot characters, so
			// characters are taken from before the "...".
			truncationOffset	= 3;
			var dotString		= new UIString("...");

			RequestSymbols(dotString);
			lastVisibleLine		+= dotString;
		}

		// The length guard stops the loop once three or fewer characters remain, even if the line
		// is still too wide.
		while (CalcWidth(lastVisibleLine) > _MaxSize.width + UICamera.pixelSize && lastVisibleLine.Length > 3)
		{
			lastVisibleLine.Remove(lastVisibleLine.Length - truncationOffset - 1);
		}

		result[visibleLines - 1] = lastVisibleLine;

		return result;
	}

	/// <summary>
	/// A temporary FontData is built only to rasterize the characters at this style's size and
	/// style.
	/// </summary>
	public void RequestSymbols(UIString _Text)
	{
		var previewData	= new FontData(Font, FontSize, FontSizePP, FontStyle);
		previewData.RequestSymbols(_Text);
	}

	#endregion

	#region Static

	/// <summary>
	/// UIStyle defines no == operator, so this is a reference check against the shared none
	/// instance.
	/// </summary>
	public static bool IsNullOrNone(UIStyle _Style)
	{
		return _Style == null || _Style == none;
	}

	#endregion

	#endregion

	#endregion

	#region Methods

	#region Private

	/// <summary>
	/// Any type other than Hover, Active, Idle or Focused falls back to StateNormal.
	/// </summary>
	private UIStyleState GetState(UIStyleStateType _StyleType)
	{
		if (_StyleType == UIStyleStateType.Hover)
		{
			return StateHover;
		}
		if (_StyleType == UIStyleStateType.Active)
		{
			return StateActive;
		}
		if (_StyleType == UIStyleStateType.Idle)
		{
			return StateNormal;
		}
		if (_StyleType == UIStyleStateType.Focused)
		{
			return StateFocused;
		}
		return StateNormal;
	}

	/// <summary>
	/// Returns null for types outside the four handled here; callers turn that into their default
	/// values.
	/// </summary>
	private UIStyleState FindState(UIStyleStateType _StyleType)
	{
		switch (_StyleType)
		{
			case UIStyleStateType.Hover:
				return StateHover;
			case UIStyleStateType.Active:
				return StateActive;
			case UIStyleStateType.Idle:
				return StateNormal;
			case UIStyleStateType.Focused:
				return StateFocused;
			default:
				return null;
		}
	}

	private UISize GetStateScreenSize(UIStyleState _State, string _StateName)
	{
		if (_State == null)
		{
			Print.LogError(_StateName + " is null on style " + Name);
			return default(UISize);
		}

		return _State.GetScreenSize(Overflow, PixelPerfect, UISuffix.None);
	}

	/// <summary>
	/// Height is the line height times the line count, and width is the widest line. Emoji count as
	/// FontSize, while glyphs use their advance divided by pixelSize, matching
	/// FontData.GetCharacterWidth.
	/// </summary>
	private Vector2 CalculateLinesSize(UIString[] _Lines)
	{
		float lineHeight	= CalcLineHeight();
		var result		= new Vector2(0, lineHeight * _Lines.Length);

		for (int i = 0, imax = _Lines.Length; i < imax; i++)
		{
			float lineWidth = 0f;

			foreach (var ch in _Lines[i])
			{
				if (ch.IsEmoji)
				{
					lineWidth += FontSize;
				}
				else
				{
					foreach (var ch1 in ch.Hunk.ToCharArray())
					{
						lineWidth += GetCharacterWidth(ch1);
					}
				}
			}

			if (lineWidth > result.x)
			{
				result.x = lineWidth;
			}
		}

		return result;
	}

	#endregion

	#endregion
}
