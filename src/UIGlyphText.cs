/*
 * Shows a string as a row of UIImage children, one per text hunk, each styled from a dictionary
 * filled from a charset when the node is created. UpdateText grows a reusable list of images,
 * hides them all and then shows and styles one for each symbol that has a style. AlignText
 * measures the visible images, works out one scale factor, optionally shrinks the row to fit, and
 * places the images by the alignment pivot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 此物件可以顯示符號
/// </summary>
[UIPool.PoolType()]
public class UIGlyphText : UICustomText
{
    /// <summary>
    /// 間距
    /// </summary>
    private float m_Spacing;
        
    /// <summary>
    /// 字元
    /// </summary>
    private Dictionary<string, UIStyle> m_Styles;

    /// <summary>
    /// 字元列表
    /// </summary>
    private List<UIImage> m_Images;

    /// <summary>
    /// 縮放 後比:前比
    /// </summary>
    private float m_Scale;

    /// <summary>
    /// 縮放係數
    /// </summary>
    private float m_ScaleFactor;

    /// <summary>
    /// 縮放結果
    /// </summary>
    public float Scale { get { return m_Scale; } }

    /// <summary>
    /// 創造唯一編號的物件
    /// </summary>
    public static UIGlyphText Create(UINode _Group, string _ID, Rect _Rect, string _Text, bool _Fit, TextAnchor _Alignment, Func<string, UIStyle> _GetCharacter, string _Charset, float _Spacing = 0, float _ScaleFactor = 1)
    {
        UIGlyphText _Self = UITools.CreateObject<UIGlyphText>(_Group, _ID);
        _Self.Create(_Rect, _Text, _Fit, _Alignment, _GetCharacter, _Charset, _Spacing, _ScaleFactor);
        return _Self;
    }

    /// <summary>
    /// 字元列表
    /// </summary>
    public List<UIImage> Glyhps { get { return m_Images; } }

    /// <summary>
    /// 設定符號風格
    /// </summary>
    public void SetStyles(Func<string, UIStyle> _GetStyle)
    {
        // Only symbols already in the dictionary are restyled; the callback cannot add new ones.
        if (m_Styles == null || _GetStyle == null)
        {
            return;
        }
        foreach (string _Symbol in m_Styles.Keys.ToArray())
        {
            m_Styles[_Symbol] = _GetStyle(_Symbol);
        }
        UpdateText();
        AlignText();
    }

    /// <summary>
    /// 創造物件
    /// </summary>
    protected void Create(Rect _Rect, string _Text, bool _Fit, TextAnchor _Alignment, Func<string, UIStyle> _GetCharacter, string _Charset, float _Spacing, float _ScaleFactor)
    {
        // 配置字元結構
        m_Styles = new Dictionary<string, UIStyle>();
        if (_GetCharacter != null)
        {
            // The charset is split with UIString, so keys match the hunks that RenderedText
            // produces; a repeated hunk just overwrites its entry.
            UIString _Symbol = new UIString(_Charset);
            foreach (CharHunk _Char in _Symbol)
            {
                m_Styles[_Char.Hunk] = _GetCharacter(_Char.Hunk);
            }
        }

        // 初始化參數
        m_Spacing = _Spacing;
        // Kept as a reciprocal because sizes are later divided by it: a factor of 2 gives 0.5, and
        // 0 or a negative value is clamped to 0.001, which gives 1000.
        m_ScaleFactor = 1 / Mathf.Max(0.001f, _ScaleFactor);

        // 建立字母
        m_Images = new List<UIImage>();

        // 建立物件
        Create(_Rect, _Text, _Fit, _Alignment);
        // Sets the optimize strategy, then updates and aligns again after the base Create.
        OptimizeStrategy = UIOptimizeStrategy.Parallel;
        UpdateText();
        AlignText();
    }

    /// <summary>
    /// 更新文字
    /// </summary>
    protected override void UpdateText()
    {
        if (m_Images == null || m_Styles == null)
        {
            return;
        }

        // 隱藏所有字母
        foreach (UIImage _Image in m_Images)
        {
            // Every image is hidden first, so images beyond the current text length stay hidden
            // but are kept for reuse.
            if (_Image.IsNotNULL())
            {
                _Image.gameObject.SetActive(false);
            }
        }

        // 沒有文字
        if (string.IsNullOrEmpty(Text))
        {
            return;
        }

        // 建立字母
        int _Gap = RenderedText.Length - m_Images.Count;
        for (int i = 0; i < _Gap; ++i)
        {
            UIImage _Image = UIImage.Create(this, "symbol", new Rect(), UIStyle.none, false);
            _Image.gameObject.SetActive(false);
            m_Images.Add(_Image);
        }

        // 更換字母
        for (int i = 0; i < RenderedText.Length; ++i)
        {
            string _Symbol = RenderedText[i].Hunk;
            // A symbol with no style leaves its image hidden, so AlignText gives it no space.
            if (!m_Styles.ContainsKey(_Symbol))
            {
                continue;
            }
            UIStyle _Style = m_Styles[_Symbol];
            Rect _Rect = new Rect(Vector2.zero, _Style.SpriteSize);
            if (i >= m_Images.Count || m_Images[i].IsNULL())
            {
                return;
            }
            UIImage _Image = m_Images[i];
            _Image.Rect = _Rect;
            _Image.ImageStyle = _Style;
            _Image.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 校準文字排列
    /// </summary>
    protected override void AlignText()
    {
        if (m_Images == null || m_Images.Count == 0)
        {
            return;
        }

        // 計算大小
        float _Width = m_Spacing * (m_Images.Count(_Image => _Image.IsNotNULL() && _Image.gameObject.activeSelf) - 1);
        float _Height = 0;
        foreach (UIImage _Image in m_Images)
        {
            if (_Image.IsNULL() || !_Image.gameObject.activeSelf)
            {
                continue;
            }
            // Each visible image is measured with its style padding added.
            Rect _Rect = _Image.ImageStyle.AddPaddingToRect(_Image.RectInLCS, UIStyleStateType.Normal);
            _Width += _Rect.width;
            _Height = Mathf.Max(_Height, _Rect.height);
        }

        // 計算縮放
        m_Scale = m_ScaleFactor;
        if (Fit)
        {
            m_Scale = Mathf.Max(m_Scale, _Width / RectInLCS.width, _Height / RectInLCS.height);
        }
        _Width /= m_Scale;
        _Height /= m_Scale;
        float _Spacing = m_Spacing / m_Scale;

        // 劃分對齊所在
        Vector2 _VerAlign = Alignment.GetPivot();
        // The block's top-left corner comes from the alignment pivot: a rectangle at x 0, 200
        // wide, with content 100 wide and pivot x 0.5 gives 50.
        Vector2 _Outer = new Vector2(RectInLCS.x + (RectInLCS.width - _Width) * _VerAlign.x, RectInLCS.y + (RectInLCS.height - _Height) * _VerAlign.y);
        
        // 放置字母
        foreach (UIImage _Image in m_Images)
        {
            if (_Image.IsNULL() || !_Image.gameObject.activeSelf)
            {
                continue;
            }
            RectOffset _Padding = _Image.ImageStyle.Padding;
            // Shorter glyphs are shifted within the row height by the same vertical pivot as the
            // block.
            float _VerShift = (_Height - _Image.RectInLCS.height / m_Scale) * _VerAlign.y;
            _Image.Rect = new Rect(_Outer.x + _Padding.left / m_Scale, _Outer.y + _VerShift + _Padding.top / m_Scale, _Image.RectInLCS.width / m_Scale, _Image.RectInLCS.height / m_Scale);
            // Moves the pen by the image width read after assignment, plus scaled horizontal
            // padding and scaled spacing.
            _Outer.x += _Image.RectInLCS.width + _Padding.horizontal / m_Scale + _Spacing;
        }
    }
}
