/*
 * Abstract base for text drawn symbol by symbol. It stores the raw string, a UIString split of it
 * into hunks, a fit flag and an alignment. Setters ignore unchanged values. A text change calls
 * the subclass's UpdateText and then AlignText, while fit and alignment changes redo only
 * AlignText. The charset constants and GetSymbolName help subclasses build and name their symbol
 * sets.
 */
using UnityEngine;

/// <summary>
/// 自定義文字輸出
/// </summary>
public abstract class UICustomText : UINode
{
    /// <summary>
    /// 數字
    /// </summary>
    public const string NUMBERS_CHARSET = "0123456789";

    /// <summary>
    /// 貨幣
    /// </summary>
    public const string CURRENCY_CHARSET = "0123456789$,";

    /// <summary>
    /// 縮寫的貨幣
    /// </summary>
    public const string SHORT_CURRENCY_CHARSET = ".1234567890$KMBTQ千萬億万亿";

    /// <summary>
    /// 文字
    /// </summary>
    [SerializeField]
    private string m_Text;
    
    /// <summary>
    /// 渲染過的文字
    /// </summary>
    private UIString m_RenderedText;
    
    /// <summary>
    /// 進行文字縮放
    /// </summary>
    private bool m_Fit;

    /// <summary>
    /// 文字對齊
    /// </summary>
    private TextAnchor m_Alignment;

    /// <summary>
    /// 文字
    /// </summary>
    public string Text
    {
        get { return m_Text; }
        set
        {
            // 確認文字是否已經改變
            if (value == m_Text)
            {
                return;
            }
            m_Text = value;
            // The split text is rebuilt before UpdateText, so the subclass reads the new hunks and
            // then lays them out.
            m_RenderedText = new UIString(m_Text);
            UpdateText();
            AlignText();
        }
    }

    /// <summary>
    /// 渲染過的文字
    /// </summary>
    public UIString RenderedText
    {
        get { return m_RenderedText; }
        set
        {
            // Goes through the Text setter, so an equal string causes no rebuild.
            Text = value.ToString();
        }
    }

    /// <summary>
    /// 進行文字縮放
    /// </summary>
    public bool Fit
    {
        get { return m_Fit; }
        set
        {
            if (value == m_Fit)
            {
                return;
            }
            m_Fit = value;
            // Fit affects only scaling, so the symbols themselves are not rebuilt.
            AlignText();
        }
    }

    /// <summary>
    /// 文字對齊
    /// </summary>
    public TextAnchor Alignment
    {
        get { return m_Alignment; }
        set
        {
            if (value == m_Alignment)
            {
                return;
            }
            m_Alignment = value;
            AlignText();
        }
    }

    /// <summary>
    /// 取得符號名稱
    /// </summary>
    public static string GetSymbolName(string _Symbol)
    {
        // Maps punctuation and CJK number units to names; each CJK name is "u" followed by that
        // character's hexadecimal code point, and any other symbol, such as "7", comes back
        // unchanged.
        switch (_Symbol)
        {
            case "$": return "dollar";
            case ",": return "comma";
            case ".": return "dot";
            case "+": return "plus";
            case "千": return "u5343";
            case "萬": return "u842c";
            case "億": return "u5104";
            case "万": return "u4e07";
            case "亿": return "u4ebf";
            default: return _Symbol;
        }
    }

	/// <summary>
	/// 建立物件
	/// </summary>
    protected void Create(Rect _Rect, string _Text, bool _Fit, TextAnchor _Alignment)
	{
		base.Create(_Rect);
        // Fields are set directly rather than through the setters, so a first value equal to the
        // default still triggers one update and one alignment.
        m_Text = _Text;
        m_RenderedText = new UIString(m_Text);
        m_Fit = _Fit;
        m_Alignment = _Alignment;
		UpdateText();
        AlignText();
	}

	/// <summary>
	/// 更新文字
	/// </summary>
	protected abstract void UpdateText();

	/// <summary>
	/// 校準文字排列
	/// </summary>
	protected abstract void AlignText();
}
