/*
 * Sets up the roulette sit-and-go dialog with the roulette game ID, two award places, 23-unit side
 * insets, no banner, and its own title builder.
 */
using System;

using UnityEngine;

public class UIRouletteSitnGo : UISitnGo
{
    public UIRouletteSitnGo() { }

    protected override GameID GameID { get { return GameID.ROULETTE; } }
    protected override int MaxAwardPlaces { get { return 2; } }
    protected override RectOffset ContentOffset { get { return new RectOffset(23, 23, 0, 0); } }
    
    protected override Action<Rect> CreateBannerNode { get { return null; } }

    protected override Func<Rect, Rect> CreateTitleNode { get { return CreateTitle; } }

    /// <summary>
    /// Measures the wrapped height of the uppercased title for the given width, grows the rectangle
    /// by the style padding and returns it, so the caller knows the space the title took.
    /// </summary>
    private Rect CreateTitle(Rect _Rect)
    {
        UIStyle titleStyle = UIRender.GetStyle("roulette_sitngo_categories_dialog_title");
        
        string titleText = Language.Get("ROULETTE_SITNGO_TITLE").ToUpperInvariant();
        _Rect.height = titleStyle.CalcHeight(titleText, _Rect.width, true);
        _Rect = titleStyle.Padding.Add(_Rect);

        UIText.Create(this, "title", _Rect, titleText, titleStyle, false);
        return _Rect;
    }
}
