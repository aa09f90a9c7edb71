/*
 * Builds a bonus popup with a turquoise banner and a framed content area, and leaves the content
 * itself to subclasses through CreateContent. Create stores the title and help texts first, then
 * builds the banner and inner content through the lambdas below, which read those texts. The
 * banner holds an optional countdown clock from GetTimer and a help button when help text is
 * given; the button logs a click and opens a tooltip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class UIBonusPopup : UIDialogNotificationContent
{
    private string m_TitleText;
    private string m_HelpTitleText;
    private string m_HelpDescriptionText;

    protected override Action<Rect> CreateBannerNode
    {
        get
        {
            return _Rect =>
            {
                // Widens the touch area around the popup to cover the banner above it.
                TouchOffset = new RectOffs(0f, 20f, -60f, 0f);

                UINode _BannerNode = UINode.Create(this, "banner", _Rect, false);

                UIImage.Create(_BannerNode, "banner_l", new Rect(0f, 0f, _BannerNode.Rect.width / 2f, _BannerNode.Rect.height),
                    UIRender.GetStyle("popup_banner_turquoise_l"));

                UIImage.Create(_BannerNode, "banner_r", new Rect(_BannerNode.Rect.width / 2f, 0f, _BannerNode.Rect.width / 2f, _BannerNode.Rect.height),
                    UIRender.GetStyle("popup_banner_turquoise_r"));

                var _TextStyle = UIRender.GetStyle("popup_banner_text");

                float _LabelX, _LabelW;

                var _Timer = GetTimer();
                // A timer pushes the title right of the clock, and the title width is capped by
                // its text width.
                if (_Timer != null)
                {
                    var _Clock = UIClock.Create(_BannerNode, "timer", new Rect(80f, 24f, 158f, 46f),
                        new UISize(24f, 48f), _Timer, UIRender.GetStyle("collection_days_expired_label"),
                        (string)null, (UIStyle)null, (UIStyle)null, UIClock.THREE_DAYS_TIMER);
                    _LabelX = _Clock.Rect.xMax + 24f;
                    // Leaves room for the 124-unit right margin (where the help button goes) plus
                    // 10 units of spacing.
                    _LabelW = Mathf.Min(_TextStyle.CalcWidth(m_TitleText), _BannerNode.Rect.width - _LabelX - 124f - 10f);
                }
                else
                {
                    // With no clock, the title gets equal 124-unit margins on both sides.
                    _LabelX = 124f;
                    _LabelW = _BannerNode.Rect.width - 248f;
                }

                // With the 122-high banner from Create, the title's top is (122 - 32) / 3 + 2 =
                // 32.
                UIText.Create(_BannerNode, "banner_text", new Rect(_LabelX, (_BannerNode.Rect.height - 32f) / 3f + 2f,
                    _LabelW, 32f),  m_TitleText, _TextStyle, false);

                // The help button only appears when a help title is set.
                if (!string.IsNullOrEmpty(m_HelpTitleText))
                {
                    UIImage.Create(_BannerNode, "help_button_image", new Rect(_BannerNode.Rect.width - 124f, 23f, 49f, 49f),
                        UIRender.GetStyle("help_icon2"));

                    UIButton _Button = null; // hack for closure
                    _Button = UIButton.Create(_BannerNode, "button_info", new Rect(_BannerNode.Rect.width - 124f + 4f, 28f, 40f, 40f),
                                              "", null, () =>
                    {
                        StatisticManager.LogUIButtonClick("bonus_popup_info", new Dictionary<string, object> { { "camp", GetNameForStatistic() } });
                        CreateTooltip(_Button, new Rect(346f, -40f, 700f, 600f));
                    });
                }
            };
        }
    }

    private void CreateTooltip(UINode _Parent, Rect _Rect)
    {
        UITip.Instantiate(_Rect, m_HelpTitleText, UIRender.GetStyle("tournaments_window_text_header"), m_HelpDescriptionText,
            UIRender.GetStyle("tournaments_window_text_body"), UITip.ArrowAlignment.Top, _Parent, false);
    }

    protected override Func<Rect, Rect> CreateInnerContentNode
    {
        get
        {
            return _Rect =>
            {
                UINode _Node = UINode.Create(this, "root", _Rect);

                // Background rect is derived from the node's rect with a 4-unit offset on each
                // side.
                Rect _BackgroundRect = new RectOffset(-4, -4, -4, -4).Add(_Node.RectInLCS);
                UIImage.Create(_Node, "background", _BackgroundRect, UIRender.GetStyle("offers_popup_background"));

                CreateContent(_Node);
                
                // Drawn after the content so it sits above it; it ignores events so input can
                // reach the content.
                UIImage.Create(_Node, "inner_frame", _Node.RectInLCS, UIRender.GetStyle("menu_inner_frame")).IgnoreEvents = true;
                
                return _Node.Rect;
            };
        }
    }

    protected abstract void CreateContent(UINode _Node);

    protected override Func<Rect, Rect> CreateTextsNode { get { return null; } }
    protected override Func<Rect, Rect> CreateButtonsNode { get { return null; } }
    
    /// <summary>
    /// Texts must be stored before the banner lambda runs, since it reads them.
    /// </summary>
    protected void Create(Rect _Rect, string _TitleText, string _HelpTitleText, string _HelpDescriptionText, Action _Close)
    {        
        Create(_Rect);

        m_TitleText = _TitleText;
        m_HelpTitleText = _HelpTitleText;
        m_HelpDescriptionText = _HelpDescriptionText;
        
        m_Close = _Close;

        if (CreateBannerNode != null)
        {
            // Banner reaches 87 units past each side and 46 above, so an 800-wide popup gets a
            // 974-wide banner.
            Rect _BannerRect = new Rect(-87f, -46f, _Rect.width + 174f, 122f);
            CreateBannerNode(_BannerRect);
        }
        
        if (CreateInnerContentNode != null)
        {
            // Content is inset 8 units at each side, 54 from the top and 6 from the bottom.
            Rect _ContentRect = new Rect(8f, 54f, _Rect.width - 16f, _Rect.height - 60f);
            CreateInnerContentNode(_ContentRect);
        }
    }

    /// <summary>
    /// Subclasses return a timer source to show the clock; null leaves the banner without one.
    /// </summary>
    protected virtual Func<TimeSpan> GetTimer()
    {
        return null;
    }

    /// <summary>
    /// Value sent as the campaign field when the help button click is logged.
    /// </summary>
    protected virtual string GetNameForStatistic()
    {
        return null;
    }
}
