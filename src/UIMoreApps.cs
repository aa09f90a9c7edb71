/*
 * Builds a more-games panel inside a resizable node: a title, a horizontally draggable row of game
 * banners in an inner frame, and an optional description. Create lays the banners out left to
 * right, which fixes the row's content width. CalculateContentRect then picks the panel width from
 * that width and the screen width. Each banner shows artwork, an icon, a title and an optional new
 * flag, and can be clicked to open its game unless that game is the running app.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMoreApps : UINode
{
    private IEnumerable<GameInfo> m_Games;
    private UIDraggable m_ItemsView;

    /// <summary>
    /// Fixed banner artwork size, 232 by 376; the layout step and the element width are derived
    /// from it.
    /// </summary>
    private Rect BannerRect
    {
        get { return new Rect(0, 0, 232, 376); }
    }

    public static UIMoreApps Create(UINode _Group, string _ID, Rect _Rect, IEnumerable<GameInfo> _Games)
    {
        UIMoreApps node = UITools.CreateObject<UIMoreApps>(_Group, _ID);
        node.Create(_Rect, _Games);
        return node;
    }

    /// <summary>
    /// The builder delegate assigns m_ItemsView and advances xOffset; the size calculation at the
    /// end reads m_ItemsView, so that delegate has to have run before it.
    /// </summary>
    private void Create(Rect _Rect, IEnumerable<GameInfo> _Games)
    {
        Create(_Rect);
        m_Games = _Games;

        float xOffset = 0;

        UIResizableNode resizableNode = UIResizableNode.Create(
            this,
            "resizable_node",
            RectInLCS,
            delegate(UINode _Group)
            {
                UIText.Create
                (
                    _Group,
                    "title",
                    new Rect(RectInLCS.x + 50, RectInLCS.y, RectInLCS.width - 50 - 50, 36),
                    Language.Get("MORE_GAMES_DIALOG_TITLE").ToUpperInvariant(),
                    UIRender.GetStyle("more_games_dialog_title")
                );

                // RectOffset.Remove with negative left and right widens the rect by 4 on each side
                // and trims 50 from top and bottom, leaving room for the title and description.
                Rect itemsPlace = new RectOffset(-4, -4, 50, 50).Remove(RectInLCS);
                UIUtils.CreateInnerFrame(_Group, itemsPlace, delegate(Rect _Area)
                {
                    m_ItemsView = UIDraggable.Create(_Group, "group_item", _Area, new Vector2(1, 0), UIDraggable.DraggableBehavior.None);
                    m_ItemsView.EnableAttribute(UIAttributeClipping.ID, true);

                    foreach (GameInfo gameInfo in m_Games)
                    {
                        // Each slot is 276 by 394: the banner plus 22 units of padding on each
                        // side horizontally and 18 on top. The banner sits at (22, 18) inside it.
                        UINode bannerNode = UINode.Create(m_ItemsView.Movable, "banner_node",
                            new Rect(xOffset, 0, BannerRect.width + 44, BannerRect.height + 18), false);
                        CreateGameBanner(
                            bannerNode,
                            new Rect(22, 18, BannerRect.width, BannerRect.height),
                            gameInfo
                        );

                        // The step is 276 - 22 + 4 = 258, so slots overlap and banners end up 26
                        // units apart: the first spans 22 to 254, the second 280 to 512.
                        xOffset += bannerNode.RectInLCS.width - 22 + 4;
                    }

                    // Grows the scroll content to enclose all banners, so dragging is bounded by
                    // the actual row width.
                    m_ItemsView.Movable.ApplyBoundChildRectToSelf();
                    m_ItemsView.RestrictWithinBounds();
                });


                if (RemoteConfig.ShowMoreGamesDescription)
                    UIText.Create
                    (
                        _Group,
                        "bottom_desc",
                        new Rect(RectInLCS.x + 15, RectInLCS.height - 45, RectInLCS.width - 54, 48),
                        Language.Get("MORE_GAMES_DIALOG_DESCRIPTION"),
                        UIRender.GetStyle("more_games_dialog_description")
                    );
            }
        );

        // Element width is 232 + 22 + 4 = 258, matching the step between banners.
        RectInLCS = CalculateContentRect(m_ItemsView.Movable.RectInLCS.width, BannerRect.width + 22 + 4);
        resizableNode.RectInLCS = RectInLCS;
    }

    /// <summary>
    /// Uses the full content width if it fits the viewport (screen width minus 80) or spans at most
    /// the rounded element count capped at 3. Otherwise it uses the viewport width, narrowed so a
    /// partly visible last banner shows exactly three quarters. Height is always 522.
    /// </summary>
    private Rect CalculateContentRect(float _Width, float _ElementWidth)
    {
        float viewportWidth = UICamera.viewPort.width - 80;
        const float contentHeight = 522;

        if (_Width <= viewportWidth + 0.001f)
        {
            return new Rect(RectInLCS.x, RectInLCS.y, _Width, contentHeight);
        }

        int elementsCount = Mathf.Min(Mathf.RoundToInt(_Width / _ElementWidth), 3);
        float maxAllowedWidth = elementsCount * _ElementWidth;
        if (_Width <= maxAllowedWidth + 0.001f)
        {
            return new Rect(RectInLCS.x, RectInLCS.y, _Width, contentHeight);
        }

        // Fraction of a banner left over at the viewport's right edge. Example: viewport 1000
        // gives 1000 / 258 = 3.876 and a fraction of 0.876, so the width becomes 1000 - 258 ×
        // 0.126 ≈ 967.5, i.e. 3.75 banners. With 900 the fraction is 0.488, below 0.75, and the
        // full 900 is used.
        float viewportPartialElementModule = viewportWidth / _ElementWidth - Mathf.Floor(viewportWidth / _ElementWidth);
        const float visiblePartThreshold = 0.75f;
        if (viewportPartialElementModule < visiblePartThreshold || viewportPartialElementModule > 0.99f)
        {
            return new Rect(RectInLCS.x, RectInLCS.y, viewportWidth, contentHeight);
        }

        return new Rect(RectInLCS.x, RectInLCS.y,
            viewportWidth - _ElementWidth * (viewportPartialElementModule - visiblePartThreshold), contentHeight);
    }

    private void CreateGameBanner(UINode _Group, Rect _Rect, GameInfo _GameInfo)
    {
        UIStyle gameIcon = AtlasManager.instance.PrefetchGameIcon(_GameInfo.IconID);
        UIStyle gameBanner = AtlasManager.instance.PrefetchGameBanner(_GameInfo.IconID);
        UIStyle gameTitle = UIRender.GetStyle("more_games_game_title");
        UIStyle frame = UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame");

        UINode bannerNode = UINode.Create(_Group, "banner_" + _GameInfo.ID, _Rect, false);

        // Dark translucent backdrop (RGB 16/255, alpha 0.5) behind the artwork.
        UIImage.Create(
            bannerNode,
            "bg_solid",
            bannerNode.RectInLCS,
            UIRender.GetStyle("white_pattern"),
            false
        ).Color = new Color(16 / 255f, 16 / 255f, 16 / 255f, 0.5f);

        // Artwork with a sprite request is created as a UIWebImage, otherwise as a static image; a
        // missing style is skipped.
        if (gameBanner != null)
        {
            Rect bannerImageRect = bannerNode.RectInLCS;

            if (gameBanner.StateNormal.SpriteRequest != null)
            {
                UIWebImage.Create(bannerNode, "banner_image", bannerImageRect, gameBanner, false);
            }
            else
            {
                UIImage.Create(bannerNode, "banner_image", bannerImageRect, gameBanner, false);
            }
        }

        Rect gameIconRect = new Rect(14, 12, 68, 68);
        if (gameIcon != null)
        {
            if (gameIcon.StateNormal.SpriteRequest != null)
            {
                UIWebImage.Create(bannerNode, "game_icon", gameIconRect, gameIcon, false);
            }
            else
            {
                UIImage.Create(bannerNode, "game_icon", gameIconRect, gameIcon, false);
            }
        }

        UIText.Create
        (
            bannerNode,
            "title",
            new Rect(gameIconRect.xMax + 5, gameIconRect.y, 140, 42),
            _GameInfo.Title.ToUpperInvariant(),
            gameTitle
        );

        if (_GameInfo.New)
        {
            UIStyle newFlagStyle = UIRender.GetStyle("more_games_new_flag");
            // The flag starts 5 units left of the banner so it overhangs the edge; its height
            // follows the style's sprite.
            UILabel.Create
            (
                bannerNode,
                "new_flag",
                new Rect(bannerNode.RectInLCS.x - 5, gameIconRect.yMax + 16, 102, newFlagStyle.SpriteSize.height),
                Language.Get("MORE_GAMES_NEW_GAME_LABEL"),
                newFlagStyle
            );
        }


        // No open-game buttons are created for the app that is already running. An invisible
        // button covers the whole banner, and a centred play button sits 11 units above the
        // bottom; both call the same action.
        if (AppConfig.APP_ID != _GameInfo.ID)
        {
            Action action = () => ExternalApp.OpenApp(_GameInfo.ID, ExternalApp.Location.MORE_GAMES);
            UIButton.Create
            (
                bannerNode,
                "button",
                bannerNode.RectInLCS,
                string.Empty,
                UIStyle.none,
                action,
                UIButtonHoverModificator.AppearingEffect
            );

            const float playButtonWidth = 176;
            const float playButtonHeight = 64;
            UIButton.Create
            (
                bannerNode,
                "play_label",
                new Rect((_Rect.width - playButtonWidth) * .5f, _Rect.height - playButtonHeight - 11f, playButtonWidth, playButtonHeight),
                Language.Get("MOREGAMES_BANNER_PLAY_BUTTON").ToUpperInvariant(),
                UIRender.GetStyle("more_games_play_button"),
                action,
                UIButtonHoverModificator.BelowTextAppearingEffect
            );
        }

        // Created last, with the style's padding added around the banner rect.
        Rect frameRect = frame.AddPaddingToRect(bannerNode.RectInLCS, UIStyleStateType.Normal);
        UIFrame.Create(bannerNode, "frame", frameRect, frame);
    }
}
