/*
 * Holds text as a list of CharHunk entries, one per displayed symbol, so a surrogate pair or a
 * recognised emoji sequence takes up a single index. Text comes in through the constructors (plain
 * text, or simple <font color> rich text), through per-character Insert calls that hold a high
 * surrogate until its low half arrives, or through hunk inserts. Every checked insert ends in
 * Insert(int, CharHunk), which enforces MaxLength, merges a new hunk into the previous one when
 * the pair has an entry in the shared emoji style table, and drops variation selectors. Static
 * helpers classify code points for bidirectional layout and look up emoji styles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using UnityEngine;
using HtmlAgilityPack;


public class UIString: IEnumerable<CharHunk>
{
    /// <summary>
    /// Shared emoji style table, keyed by a single code point or by two hunk codes packed as first
    /// + (second &lt;&lt; 32); the static constructor replaces this initial empty dictionary with
    /// EmojiSettingsPrebuild.EmojiStyle.
    /// </summary>
    private static Dictionary<long, string> m_EmojiStyles = new Dictionary<long, string>();

    private List<CharHunk> m_CharHunks;
    /// <summary>
    /// Null means unbounded. Only the constructors set it, and a requested limit of zero or less is
    /// logged and treated as null.
    /// </summary>
    private readonly int? m_MaxLength;

    /// <summary>
    /// High surrogate held by Insert(int, char, FontData) until the matching low surrogate arrives
    /// at the same index, stored in m_HighSurrogateBufferIndex; null when nothing is pending.
    /// </summary>
    private char? m_HighSurrogateBuffer;
    private int m_HighSurrogateBufferIndex;

    /// <summary>
    /// Cached by GetWordExtractor and rebuilt when the text changes.
    /// </summary>
    private UIStyle.WordExtractor m_WordExtractor;

    public class Style
    {
        public Color Color;
    }

    /// <summary>
    /// Sizes the list to _Capacity independently of the limit, e.g. (16, 0) allocates 16 slots,
    /// logs a message and leaves the string unbounded.
    /// </summary>
    public UIString(int _Capacity, int? _MaxLength)
    {
        m_CharHunks = new List<CharHunk>(_Capacity);

        if(_MaxLength != null && _MaxLength <= 0)
        {
            Print.Log("MaxLength should be > 0!");
        }
        else
        {
            m_MaxLength = _MaxLength;
        }
    }

    /// <summary>
    /// Sizes the list to _MaxLength when one is given.
    /// </summary>
    public UIString(int? _MaxLength = null, bool _CutInitialString = true)
    {
        if(_MaxLength != null)
        {
            m_CharHunks = new List<CharHunk>(_MaxLength.Value);
        }
        else
        {
            m_CharHunks = new List<CharHunk>();
        }

        if (_MaxLength != null && _MaxLength <= 0)
        {
            Print.Log("MaxLength should be > 0!");
        }
        else
        {
            m_MaxLength = _MaxLength;
        }
    }

    /// <summary>
    /// Runs the (_MaxLength, _CutInitialString) constructor for the limit, then replaces its list
    /// with one sized to _String. With _RichText only top-level nodes are read: a &lt;font&gt; node
    /// with a color attribute gives its InnerText that color, and any other node's InnerText is
    /// appended with null FontData. A parse exception is logged, and whatever was appended before
    /// it stays.
    /// </summary>
    public UIString(string _String, int? _MaxLength = null, bool _CutInitialString = true, bool _RichText = false) : this(_MaxLength, _CutInitialString)
    {
        m_CharHunks = new List<CharHunk>(_String != null ? _String.Length : 0);

        if(_RichText && !string.IsNullOrEmpty(_String))
        {
            try
            {
                var doc = new HtmlDocument();
                doc.Load(new System.IO.StringReader(_String));

                if(doc.DocumentNode != null)
                {
                    foreach(var node in doc.DocumentNode.ChildNodes)
                    {
                        UIStyle.FontData fontData = null;
                        if(node.Name == "font" && node.Attributes.Contains("color"))
                        {
                            fontData = new UIStyle.FontData() { FontColor = Utility.Str2Color(node.GetAttributeValue("color", "#FFFFFFFF")) };
                        }
                        AppendString(fontData, node.InnerText);
                    }
                }
            }
            catch(Exception e)
            {
                Print.LogError("Cant parse rich text: " + _String + ", exception: " + e);
            }
        }
        else
        {
            AppendString(null, _String);
        }

        // Trims anything beyond MaxLength.
        if (_CutInitialString)
        {
            CutString();
        }
    }

    /// <summary>
    /// Adds _Hunk directly, skipping the MaxLength, emoji merge and variation selector checks that
    /// Insert applies.
    /// </summary>
    public UIString(CharHunk _Hunk, int? _MaxLength = null, bool _CutInitialString = true) : this(_MaxLength, _CutInitialString)
    {
        m_CharHunks.Add(_Hunk);
    }

    /// <summary>
    /// Copies the hunk list, the pending high surrogate and the limit; Words and the cached word
    /// extractor are not copied.
    /// </summary>
    public UIString(UIString _UIString, bool _CutInitialString = true)
    {
        m_CharHunks = new List<CharHunk>(_UIString.m_CharHunks);
        m_HighSurrogateBuffer = _UIString.m_HighSurrogateBuffer;
        m_HighSurrogateBufferIndex = _UIString.m_HighSurrogateBufferIndex;
        m_MaxLength = _UIString.m_MaxLength;

        if (_CutInitialString)
        {
            CutString();
        }
    }

    /// <summary>
    /// Wraps the hunks as given, with no MaxLength; Substring uses this.
    /// </summary>
    public UIString(CharHunk[] _Hunks)
    {
        m_CharHunks = new List<CharHunk>(_Hunks);
    }

    public static UIString CreateWithCapacity(int _Capacity)
    {
        return new UIString(_Capacity, null); 
    }

    public int Length
    {
        get
        {
            return m_CharHunks.Count;
        }
    }

    public List<CharHunk> CharHunks
    {
        get
        {
            return m_CharHunks;
        }
    }

    /// <summary>
    /// Code points that IsNeutral treats as direction-neutral; IsLeftToRight counts anything
    /// outside this list, the RTL ranges and the digits as left-to-right.
    /// </summary>
    public static int[] m_NeutralCharacters = new int[] { 32, 58 /*':'*/, 59 /* ';' */, 46/* '.' */, 44/* ',' */, 33 /* '!' */, 63 /* '?' */, 34 /* '"' */, 39 /* ''' */, 10 /* '\n' */, 45 /* '-' */, 61/* '=' */, 43/*'+'*/, 95/*'_'*/, 9/*'\t'*/, 8226 };
    /// <summary>
    /// Maps each bracket code point to its partner in both directions, e.g. 0x28 to 0x29 and 0x29
    /// to 0x28, so GetPairedSign can mirror either side. Dictionary.Add throws on a repeated key,
    /// so adding an existing code point here makes the type fail to initialise.
    /// </summary>
    public static Dictionary<int, int> m_PairedSignDic = new Dictionary<int, int>();
    static UIString()
    {
#region BiDiBrackets
        m_PairedSignDic.Add(0x2E28, 0x2E29);
        m_PairedSignDic.Add(0x2E29, 0x2E28);

        m_PairedSignDic.Add(0xAB, 0xBB);
        m_PairedSignDic.Add(0xBB, 0xAB);

        m_PairedSignDic.Add(0x2039, 0x203A);
        m_PairedSignDic.Add(0x203A, 0x2039);

        m_PairedSignDic.Add(0x207D, 0x207E);
        m_PairedSignDic.Add(0x207E, 0x207D);

        m_PairedSignDic.Add(0x208D, 0x208E);
        m_PairedSignDic.Add(0x208E, 0x208D);

        m_PairedSignDic.Add(0x2770, 0x2771);
        m_PairedSignDic.Add(0x2771, 0x2770);

        m_PairedSignDic.Add(0x2772, 0x2773);
        m_PairedSignDic.Add(0x2773, 0x2772);

        m_PairedSignDic.Add(0x2774, 0x2775);
        m_PairedSignDic.Add(0x2775, 0x2774);

        m_PairedSignDic.Add(0x2768, 0x2769);
        m_PairedSignDic.Add(0x2769, 0x2768);

        m_PairedSignDic.Add(0x276A, 0x276B);
        m_PairedSignDic.Add(0x276B, 0x276A);

        m_PairedSignDic.Add(0x276C, 0x276D);
        m_PairedSignDic.Add(0x276D, 0x276C);

        m_PairedSignDic.Add(0x276E, 0x276F);
        m_PairedSignDic.Add(0x276F, 0x276E);

        m_PairedSignDic.Add(0xFD3E, 0xFD3F);
        m_PairedSignDic.Add(0xFD3F, 0xFD3E);

        m_PairedSignDic.Add(0xFE64, 0xFE65);
        m_PairedSignDic.Add(0xFE65, 0xFE64);

        m_PairedSignDic.Add(0xFE59, 0xFE5A);
        m_PairedSignDic.Add(0xFE5A, 0xFE59);

        m_PairedSignDic.Add(0xFE5B, 0xFE5C);
        m_PairedSignDic.Add(0xFE5C, 0xFE5B);

        m_PairedSignDic.Add(0xFE5D, 0xFE5E);
        m_PairedSignDic.Add(0xFE5E, 0xFE5D);

        m_PairedSignDic.Add(0xFF60, 0xFF5F);
        m_PairedSignDic.Add(0xFF5F, 0xFF60);

        m_PairedSignDic.Add(0xFF08, 0xFF09);
        m_PairedSignDic.Add(0xFF09, 0xFF08);

        m_PairedSignDic.Add(0xFF1C, 0xFF1E);
        m_PairedSignDic.Add(0xFF1E, 0xFF1C);
#endregion

#region BiDirParenthesis
        m_PairedSignDic.Add(0x28, 0x29);
        m_PairedSignDic.Add(0x29, 0x28);

        m_PairedSignDic.Add(0x3C, 0x3E);
        m_PairedSignDic.Add(0x3E, 0x3C);

        m_PairedSignDic.Add(0x5B, 0x5D);
        m_PairedSignDic.Add(0x5D, 0x5B);

        m_PairedSignDic.Add(0x7B, 0x7D);
        m_PairedSignDic.Add(0x7D, 0x7B);

#endregion

        // Replaces the empty dictionary from the field initializer, which runs before this body.
        m_EmojiStyles = EmojiSettingsPrebuild.EmojiStyle;
    }

    public LinkedList<UIStyle.WordData> Words
    {
        get;
        set;
    }

    public int? MaxLength
    {
        get
        {
            return m_MaxLength;
        }
    }

    public static Dictionary<long, string> EmojiStyles
    {
        get
        {
            return m_EmojiStyles;
        }
    }

    public void Clear()
    {
        m_CharHunks.Clear();
    }

    /// <summary>
    /// Reuses the cached extractor while its Text equals the current ToString(); otherwise it
    /// builds a new one over this string. _FontData is applied on every call, but delimiter only
    /// takes effect when a new extractor is built. Each call builds the full string for the
    /// comparison.
    /// </summary>
    public UIStyle.WordExtractor GetWordExtractor(UIStyle.FontData _FontData, char delimiter = ' ')
    {
        if (m_WordExtractor == null || m_WordExtractor.Text != ToString())
        {
            m_WordExtractor = new UIStyle.WordExtractor(_FontData, this, delimiter);
        }
        m_WordExtractor.FontData = _FontData;
        return m_WordExtractor;
    }

    /// <summary>
    /// Inserts _String's hunks one by one at consecutive positions and returns false as soon as the
    /// limit is reached, keeping the hunks inserted so far. The position advances only when Insert
    /// actually adds a hunk. If a hunk is merged into its predecessor or dropped as a variation
    /// selector, the next hunk goes to the same index, right after the merged one, and the method
    /// can still return true.
    /// </summary>
    public bool InsertRange(int _Index, UIString _String)
    {
        if (_Index < 0 || _Index > Length)
        {
            Print.LogError("Index should be in [0,Length], not " + _Index);
            return false;
        }
        var insertIndex = _Index;
        for (int i = 0; i < _String.Length; i++)
        {
            if(MaxLength != null && MaxLength == Length)
            {
                return false;
            }
            if (Insert(insertIndex, _String.CharHunks[i]))
            {
                insertIndex++;
            }
        }
        return true;
    }

    /// <summary>
    /// Feeds in one UTF-16 unit and returns true only when a hunk was added. A high surrogate is
    /// held and the call returns false; the next call must pass the low surrogate at the same
    /// _Index, e.g. 0xD83D then 0xDE00 at index 3 insert one hunk with code 0x1F600. A different
    /// index or a non-low unit discards both the held surrogate and the current unit, and a lone
    /// low surrogate is rejected.
    /// </summary>
    public bool Insert(int _Index, char _Character, UIStyle.FontData _FontData)
    {
        if (_Index < 0)
        {
            Print.LogError("Index can't be below zero!");
            return false;
        }
        if (_Index > m_CharHunks.Count)
        {
            Print.LogError("Index is more then charHunk count!");
            return false;
        }

        if (m_HighSurrogateBuffer != null)
        {
            if (m_HighSurrogateBufferIndex != _Index)
            {
                Print.Log("Not received low surrogate for previously received high surrogate " + (int)m_HighSurrogateBuffer + " at index " + m_HighSurrogateBufferIndex);
                m_HighSurrogateBuffer = null;
                return false;
            }
            if (char.IsLowSurrogate(_Character))
            {
                if (m_HighSurrogateBufferIndex <= m_CharHunks.Count)
                {
                    // The two units form one hunk, whose emoji style is looked up by their
                    // combined code point.
                    var charHunk = new CharHunk(m_HighSurrogateBuffer + "" + _Character, _FontData, GetEmojiStyle((long)char.ConvertToUtf32((char)m_HighSurrogateBuffer, _Character)));
                    m_HighSurrogateBuffer = null;
                    return Insert(m_HighSurrogateBufferIndex, charHunk);
                }
                else
                {
                    Print.LogError("Invalid high surrogate buffer index: " + m_HighSurrogateBufferIndex);
                    return false;
                }
            }
            else
            {
                m_HighSurrogateBuffer = null;
                Print.LogError("Expected low surrogate");
                return false;
            }
        }
        else
        {
            if (char.IsHighSurrogate(_Character))
            {
                m_HighSurrogateBuffer = _Character;
                m_HighSurrogateBufferIndex = _Index;
                return false;
            }
            if (char.IsLowSurrogate(_Character))
            {
                Print.Log("Got unexpected low surrogate");
                return false;
            }
            return Insert(_Index, new CharHunk(_Character, _FontData));
        }
    }

    /// <summary>
    /// Every checked insert ends here. A full string refuses the hunk before anything else, even a
    /// merge.
    /// </summary>
    public bool Insert(int _Index, CharHunk _Hunk)
    {
        if (m_CharHunks.Count == MaxLength)
        {
            return false;
        }
        if (_Index < 0 || _Index > Length)
        {
            Print.LogError("Index should be in [0,Length], not " + _Index);
            return false;
        }
        if (_Index > 0)
        {
            var charHunk = m_CharHunks[_Index - 1];

            var i1 = charHunk.ToInt32();
            var i2 = _Hunk.ToInt32();

            // When both hunks have nonzero codes, the pair is looked up as previous + (new << 32),
            // e.g. previous 0x41 and new 0x42 give key 0x4200000041. A hit replaces the previous
            // hunk with one holding both texts, the previous FontData and the pair's style, and
            // returns false because the count did not grow.
            if (i1 != 0 && i2 != 0)
            {
                var emojiStyle = GetEmojiStyle(i1 + ((long)i2 << 32));
                if (!string.IsNullOrEmpty(emojiStyle))
                {
                    m_CharHunks[_Index - 1] = new CharHunk(charHunk.Hunk + _Hunk.Hunk, charHunk.FontData, emojiStyle);
                    return false;
                }
            }
        }
        // Reached only when no merge happened, so a variation selector that pairs with its
        // predecessor stays inside the merged hunk and any other one is discarded.
        if (_Hunk.IsVariationSelector)
        {
            return false;
        }
        m_CharHunks.Insert(_Index, _Hunk);
        return true;
    }

    /// <summary>
    /// The hunk gets no emoji style of its own; char.ConvertFromUtf32 throws for values beyond the
    /// Unicode range or inside the surrogate range.
    /// </summary>
    public bool Append(int _Value, UIStyle.FontData _FontData)
    {
        return Append(new CharHunk(char.ConvertFromUtf32(_Value), _FontData, null));
    }

    public bool Append(CharHunk _Hunk)
    {
        return Insert(m_CharHunks.Count, _Hunk);
    }

    /// <summary>
    /// Adds the other string's hunks directly, without the MaxLength, merge or variation selector
    /// checks; Prepend(UIString) does the same at the front.
    /// </summary>
    public void Append(UIString _Other)
    {
        m_CharHunks.AddRange(_Other.m_CharHunks);
    }

    public bool Prepend(CharHunk _Hunk)
    {
        return Insert(0, _Hunk);
    }

    public void Prepend(UIString _Other)
    {
        m_CharHunks.InsertRange(0, _Other.m_CharHunks);
    }

    public UIString Substring(int _Index)
    {
        return Substring(_Index, Length - _Index);
    }

    /// <summary>
    /// Copies _Length hunks starting at _Index into a new unbounded string; List.CopyTo throws if
    /// the range runs past the end.
    /// </summary>
    public UIString Substring(int _Index, int _Length)
    {
        var hunks = new CharHunk[_Length];
        m_CharHunks.CopyTo(_Index, hunks, 0, _Length);
        return new UIString(hunks);
    }

    /// <summary>
    /// A hunk matches when its first UTF-16 unit equals _Char, whatever follows inside it. Empty
    /// pieces are kept: "a,b," split on ',' gives "a", "b" and "".
    /// </summary>
    public UIString[] Split(char _Char)
    {
        List<UIString> list = new List<UIString>();
        int start = 0;
        for(int i = 0; i < m_CharHunks.Count; i++)
        {
            if (m_CharHunks[i].Hunk[0] == _Char)
            {
                list.Add(Substring(start, i - start));
                start = i + 1;
            }
        }
        list.Add(Substring(start, m_CharHunks.Count - start));

        return list.ToArray();
    }

    /// <summary>
    /// Gives the same pieces as Split in reverse order: "a,b" yields "b" then "a".
    /// </summary>
    public UIString[] SplitRevert(char _Char)
    {
        List<UIString> list = new List<UIString>();
        int start = 0;
        for (int i = 0; i < m_CharHunks.Count; i++)
        {
            if (m_CharHunks[i].Hunk[0] == _Char)
            {
                list.Insert(0, Substring(start, i - start));
                start = i + 1;
            }
        }
        list.Insert(0, Substring(start, m_CharHunks.Count - start));

        return list.ToArray();
    }

    public bool AppendRange(UIString _String)
    {
        return InsertRange(Length, _String);
    }

    public void Remove(int _Index)
    {
        if (_Index < 0)
        {
            Print.LogError("Index should be >= 0!");
            return;
        }
        if (_Index >= Length)
        {
            Print.LogError("Index should be < Length!");
            return;
        }
        m_CharHunks.RemoveAt(_Index);
    }

    /// <summary>
    /// Concatenates hunk texts in order, so merged emoji sequences come back as their original
    /// units.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();

        foreach(var hunk in m_CharHunks)
        {
            builder.Append(hunk.Hunk);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Skips hunks whose IsEmoji is set.
    /// </summary>
    public string ToStringWithoutEmoji()
    {
        var builder = new StringBuilder();

        foreach (var hunk in m_CharHunks)
        {
            if (!hunk.IsEmoji)
            {
                builder.Append(hunk.Hunk);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Reverses the hunk order but keeps each hunk's text intact, so surrogate pairs stay valid.
    /// Prepend inserts at index 0, where no emoji merge is tried, and the result has no MaxLength.
    /// </summary>
    public UIString Revert()
    {
        var result = new UIString();
        foreach(var ch in this)
        {
            result.Prepend(ch);
        }
        return result;
    }

    /// <summary>
    /// Walks the hunks from the start, or from the end with _TruncateBeginning, adding up _FontData
    /// widths until the next hunk would pass _maxWidth. The first hunk is always kept, even if it
    /// is wider than the limit. For widths 5, 5, 5 and a limit of 12, two hunks fit (10) and the
    /// third would make 15, so it stops there; with _TruncateBeginning the last two are kept, in
    /// their original order.
    /// </summary>
    public UIString Truncate(UIStyle.FontData _FontData, float _maxWidth, bool _TruncateBeginning = false)
    {
        var result = new UIString();


        float width = 0;
        bool first = true;

        bool ends = false;
        int start = _TruncateBeginning ? m_CharHunks.Count - 1 : 0;
        int step = _TruncateBeginning ? -1 : 1;

        for(int i = start; !ends && i >= 0 && i < m_CharHunks.Count; i += step)
        {
            var charWidth = _FontData.GetCharacterWidth(m_CharHunks[i]);
            if(first || width + charWidth <= _maxWidth)
            {
                if (_TruncateBeginning)
                {
                    result.Prepend(m_CharHunks[i]);
                }
                else
                {
                    result.Append(m_CharHunks[i]);
                }
                width += charWidth;
                first = false;
            }
            else
            {
                ends = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Swaps each adjacent low-then-high surrogate pair into high-then-low order and copies
    /// well-formed pairs and other units unchanged, e.g. DE00 D83D becomes D83D DE00.
    /// </summary>
    public static string FixString(string _Input)
    {
        var builder = new StringBuilder();
        for (int i = 0; i < _Input.Length; i++)
        {
            if (i < _Input.Length - 1)
            {
                if (char.IsLowSurrogate(_Input[i]) && char.IsHighSurrogate(_Input[i + 1]))
                {
                    builder.Append(_Input[i + 1]);
                    builder.Append(_Input[i]);
                    i++;
                    continue;
                }
                if (char.IsLowSurrogate(_Input[i + 1]) && char.IsHighSurrogate(_Input[i]))
                {
                    builder.Append(_Input[i]);
                    builder.Append(_Input[i + 1]);
                    i++;
                    continue;
                }
            }
            builder.Append(_Input[i]);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Writes each UTF-16 unit as uppercase hex without padding, separated by spaces: "Ab" gives
    /// "41 62".
    /// </summary>
    public static string ToHexString(string _Input)
    {
        var result = string.Empty;
        for(var i = 0; i < _Input.Length; i++)
        {
            result += ((int)_Input[i]).ToString("X");
            if(i != _Input.Length - 1)
            {
                result += " ";
            }
        }
        return result;
    }

    public static string GetEmojiStyle(char _Character)
    {
        return GetEmojiStyle((long)_Character);
    }

    /// <summary>
    /// Returns null when the code, or the packed pair code, has no entry.
    /// </summary>
    public static string GetEmojiStyle(long _CharacterCode)
    {
        string result = null;
        m_EmojiStyles.TryGetValue(_CharacterCode, out result);
        return result;
    }

    /// <summary>
    /// The setter replaces a hunk without the checks that Insert applies.
    /// </summary>
    public CharHunk this[int index]
    {
        get
        {
            return m_CharHunks[index];
        }
        set
        {
            m_CharHunks[index] = value;
        }
    }

    /// <summary>
    /// Runs the Persian pass first and hands its result to the Hindi pass, returning what the Hindi
    /// pass returns.
    /// </summary>
    public UIString CombineSymbols()
    {
        var uiString = this;

        // واو واو و like side or upper side symbol combine
        uiString = PersianHelper.Combine(uiString);

        // ा, ी like down side symbol  combine
        uiString = HindiHelper.Combine(uiString);

        return uiString;
    }

    /// <summary>
    /// Bounds are exclusive: 1434 is in the first range and 1433 is not.
    /// </summary>
    public static bool IsRightToLeft(int _Ent)
    {
        return (_Ent > 1433 && _Ent < 1632) || (_Ent > 1641 && _Ent < 1776) ||
               (_Ent > 1785 && _Ent < 1792) || (_Ent > 65129 && _Ent < 65280) ||
               (_Ent > 64329 && _Ent < 65022) || (_Ent > 1865 && _Ent < 1920);
    }

    /// <summary>
    /// Only the ASCII digits '0' to '9' count as weak.
    /// </summary>
    public static bool IsWeak(int _Ent)
    {
        return _Ent >= 48 && _Ent <= 57;
    }

    public static bool IsPairedSign(int _Ent)
    {
        return m_PairedSignDic.ContainsKey(_Ent);
    }

    /// <summary>
    /// Throws KeyNotFoundException for a code point with no pair, so check IsPairedSign first.
    /// </summary>
    public static int GetPairedSign(int _Ent)
    {
        return m_PairedSignDic[_Ent];
    }

    public static bool IsNeutral(int _Ent)
    {
        foreach (var neutralChar in m_NeutralCharacters)
        {
            if (neutralChar == _Ent)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Brackets, letters and any code point outside the listed sets count as left-to-right.
    /// </summary>
    public static bool IsLeftToRight(int _Ent)
    {
        return !IsRightToLeft(_Ent) && !IsWeak(_Ent) && !IsNeutral(_Ent);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    IEnumerator<CharHunk> IEnumerable<CharHunk>.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Returning List's struct enumerator lets foreach avoid boxing; changing the list during
    /// enumeration throws.
    /// </summary>
    public List<CharHunk>.Enumerator GetEnumerator()
    {
        return m_CharHunks.GetEnumerator();
    }

    /// <summary>
    /// Copies _Str1 along with its MaxLength, then appends _Str2 through Insert, so hunks past the
    /// limit are dropped and the first hunk of _Str2 may merge with the last hunk of _Str1.
    /// </summary>
    public static UIString operator +(UIString _Str1, UIString _Str2)
    {
        var result = new UIString(_Str1);
        foreach (var hunk in _Str2)
        {
            result.Append(hunk);
        }
        return result;
    }

    /// <summary>
    /// Compares only the lengths and each hunk's ToInt32 code, so FontData and emoji style are
    /// ignored; a null argument gives false.
    /// </summary>
    public bool IsEqualTo(UIString _Obj)
    {
        UIString str = _Obj;

        if (this == null || str == null)
        {
            return false;
        }
        else if (Length != str.Length)
        {
            return false;
        }
        else
        {
            for (int i = 0; i < Length; ++i)
            {
                if (this[i].ToInt32() != str[i].ToInt32())
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Splits _String into code points with ReadSymbol and appends one hunk per code point,
    /// carrying its text span and single code point emoji style; units that ReadSymbol rejects are
    /// skipped. The standing-in-place check breaks the loop if ReadSymbol ever fails to advance e.
    /// </summary>
    private void AppendString(UIStyle.FontData _FontData, string _String)
    {
        if (string.IsNullOrEmpty(_String))
        {
            return;
        }

        int e = 0;
        while (e < _String.Length)
        {
            int index = e;
            var character = ReadSymbol(_String, ref e);
            if (character != null)
            {
                Append(new CharHunk(_String.Substring(index, e - index), _FontData, GetEmojiStyle((long)character)));
            }

            if (index == e)
            {
                Print.LogError("We're standing in place!");
                break;
            }
        }
    }

    /// <summary>
    /// Drops the tail beyond MaxLength: with MaxLength 3 and Length 5, two hunks are removed
    /// starting at index 3.
    /// </summary>
    private void CutString()
    {
        if (MaxLength.HasValue && Length > MaxLength)
        {
            this.m_CharHunks.RemoveRange(this.MaxLength.Value, this.Length - this.MaxLength.Value);
        }
    }

    /// <summary>
    /// Reads one code point at _Index and moves past it: one unit for a BMP character, two for a
    /// surrogate pair. Returns null for a high surrogate at the end, a high surrogate not followed
    /// by a low one, or a lone low surrogate; _Index still moves past the units it read.
    /// </summary>
    private static int? ReadSymbol(string _Input, ref int _Index)
    {
        if (_Index >= _Input.Length)
        {
            Print.LogError("Index our of bounds!");
            return null;
        }

        var start = _Input[_Index++];

        if (char.IsHighSurrogate(start))
        {
            if (_Index == _Input.Length)
            {
                Print.LogWarning("Expected low surrogate after: " + ((int)start).ToString("X") + " got EOL instead");
                return null;
            }
            var end = _Input[_Index++];

            if (!char.IsLowSurrogate(end))
            {
                Print.LogWarning("Expected low surrogate after: " + ((int)start).ToString("X") + " Instead got this: " + ((int)end).ToString("X") + " Index: " + _Index);
                return null;
            }

            return char.ConvertToUtf32(start, end);
        }
        else if (char.IsLowSurrogate(start))
        {
            Print.LogWarning("Unexpected low surrogate: " + ((int)start).ToString("X") + " Index: " + _Index);
            return null;
        }
        else
        {
            return (int)start;
        }
    }
}
