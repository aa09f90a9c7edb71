/*
 * Builds one clickable wish tile for the genie bonus and plays its reveal and payout steps. The
 * static factory lays out a hidden button, a hidden inactive image, a hidden payout label and an
 * idle effect. Show makes the button clickable once its scale animation ends. Claim or Open then
 * fill the payout label from the reward and run their routine on the button and the payout pivot.
 */
using UnityEngine;

public class UISlotsGenieWishItem : UISlotsBonusItem
{
    private int                 m_Index = 0;
    private UIButton            m_ActiveNode = null;
    private UINode              m_InactiveNode = null;
    private UINode              m_PayoutPivot = null;
    private UIGlyphText         m_PayoutLabel = null;
    private UISlotsFX           m_IdleFX = null;

    // POPULARS
    public static UISlotsGenieWishItem  Create(UINode _Group, string _ID, Rect _Rect, int _Index, System.Action _Action)
    {
        UISlotsGenieWishItem    instance = UITools.CreateObject<UISlotsGenieWishItem>(_Group, _ID);

        instance.Create(_Rect, _Index, _Action);
        return instance;
    }

    // GETTERS
    private UIStyle ActiveStyle { get { return (UIRender.GetStyle(string.Format("slots_genies_bonus_item_{0}_active", m_Index + 1))); } }
    /// <summary>
    /// Both style names use m_Index + 1, so index 0 reads the styles ending in _1. Both therefore
    /// depend on m_Index having been set.
    /// </summary>
    private UIStyle InactiveStyle { get { return (UIRender.GetStyle(string.Format("slots_genies_bonus_item_{0}_inactive", m_Index + 1))); } }

    // INHERITANCE
    public override void Show(float _Delay = 0.0f)
    {
        if (m_ActiveNode.IsNotNULL())
            m_ActiveNode.gameObject.SetActive(true);

        // Clicks are re-enabled only in the completion callback, so the button cannot be pressed
        // while it is still scaling in.
        var routine = SlotsBonusItemScaleAnimator.AnimateRoutine(m_ActiveNode, _Delay, 0.45f, () => { if (m_ActiveNode.IsNotNULL()) m_ActiveNode.IgnoreEvents = false; });
        // Unity cannot start a coroutine on an inactive object, so in that case the animation is
        // skipped and clicks are enabled at once.
        if (gameObject.activeInHierarchy)
            StartCoroutine(routine);
        else if (m_ActiveNode.IsNotNULL())
            m_ActiveNode.IgnoreEvents = false;
    }

    public override void Claim(SlotsRewardInfo _SlotsRewardInfo)
    {
        CreateSelectFX(this, Vector2.zero);
        if (m_InactiveNode.IsNotNULL()) m_InactiveNode.gameObject.SetActive(true);
        if (m_PayoutLabel.IsNotNULL())
        {
            m_PayoutLabel.gameObject.SetActive(true);
            m_PayoutLabel.Text = GetRewardLabel(_SlotsRewardInfo);
        }
        if (m_IdleFX.IsNotNULL())
            StartCoroutine(FXScaleRoutine(m_IdleFX, 1f, 0.0f, 0.15f));
        // Claim reveals the inactive image and plays the select effect, which Open does not; Open
        // instead blocks clicks and uses the inactive glyph style.
        StartCoroutine(ClaimRoutine(m_ActiveNode, m_PayoutPivot));
    }

    public override void Open(SlotsRewardInfo _SlotsRewardInfo)
    {
        // Clicks are blocked here, while Claim leaves the button's event state as it was.
        if (m_ActiveNode.IsNotNULL()) m_ActiveNode.IgnoreEvents = true;
        if (m_PayoutLabel.IsNotNULL())
        {
            m_PayoutLabel.gameObject.SetActive(true);
            m_PayoutLabel.SetStyles(GetInactiveGlyph);
            m_PayoutLabel.Text = GetRewardLabel(_SlotsRewardInfo);
        }
        if (m_IdleFX.IsNotNULL())
            StartCoroutine(FXScaleRoutine(m_IdleFX, 1f, 0.0f, 0.15f));
        StartCoroutine(OpenRoutine(m_ActiveNode, m_PayoutPivot));
    }

    // INSTANTIATORS
    private void    Create(Rect _Rect, int _Index, System.Action _Action)
    {
        base.Create(_Rect);

        // Setup
        m_Index = _Index;

        // m_Index is assigned before these reads because ActiveStyle and InactiveStyle build their
        // names from it.
        var activeStyle = ActiveStyle;
        var inactiveStyle = InactiveStyle;

        m_InactiveNode = UIImage.Create(this, "inactive", CalcInactiveRect(_Rect.size, activeStyle, inactiveStyle), inactiveStyle, false);
        m_InactiveNode.gameObject.SetActive(false);

        var spriteSize = activeStyle.SpriteSize;
        // Dividing by the larger ratio fits the sprite inside the rect without distortion. A
        // 200x100 sprite in a 100x100 rect gives scale 2 and a 100x50 button, centred in the rect.
        float scale = Mathf.Max(spriteSize.width / RectInLCS.width, spriteSize.height / RectInLCS.height);
        var targetSize = spriteSize / scale;

        m_ActiveNode = UIButton.Create(this, "active", new Rect(RectInLCS.center - targetSize / 2.0f, targetSize), string.Empty, activeStyle, _Action, UIButtonHoverModificator.SoftDarkenColor);
        m_ActiveNode.SetShape(new UIButtonShapeMesh(CalculateVertices(targetSize)));
        // The button stays hidden and ignores clicks until Show activates it and its animation
        // finishes.
        m_ActiveNode.IgnoreEvents = true;
        m_ActiveNode.gameObject.SetActive(false);

        m_PayoutPivot = UINode.Create(this, "payout_pivot", RectInLCS, true);
        // The last argument lists the only characters given to the glyph text: digits, the point,
        // the dollar sign, suffix letters and CJK numeral characters.
        m_PayoutLabel = UIGlyphText.Create(m_PayoutPivot, "payout", m_PayoutPivot.RectInLCS, string.Empty, false, TextAnchor.MiddleCenter, GetActiveGlyph, ".1234567890$KMBTQ千萬億万亿");
        m_PayoutLabel.gameObject.SetActive(false);

        m_IdleFX = CreateIdleFX(this, Vector2.left * 5.0f);
    }

    private Vector2 []  CalculateVertices(Vector2 _TargetSize)
    {
        var spriteSize = (Vector2)ActiveStyle.SpriteSize;
        var center = _TargetSize / 2.0f;
        // The target size was derived from this same sprite's aspect ratio, so this min-ratio
        // rescale makes spriteSize equal the target size.
        var scale = Mathf.Min(_TargetSize.x / spriteSize.x, _TargetSize.y / spriteSize.y);
        spriteSize *= scale;

        // The six points outline the click area. The edge at half a height below centre runs from
        // 0.2 of the width left of centre to 0.15 right of it. The sides reach full width a
        // quarter height past centre. A 100x50 target gives (30,0), (65,0), (100,37.5), (100,50),
        // (0,50), (0,37.5).
        var 	vertices = new Vector2[6]
                {
                    new Vector2(center.x - spriteSize.x * 0.2f	, center.y - spriteSize.y * 0.5f),
                    new Vector2(center.x + spriteSize.x * 0.15f	, center.y - spriteSize.y * 0.5f),
                    new Vector2(center.x + spriteSize.x * 0.5f	, center.y + spriteSize.y * 0.25f),
                    new Vector2(center.x + spriteSize.x * 0.5f	, center.y + spriteSize.y * 0.5f),
                    new Vector2(center.x - spriteSize.x * 0.5f	, center.y + spriteSize.y * 0.5f),
                    new Vector2(center.x - spriteSize.x * 0.5f	, center.y + spriteSize.y * 0.25f)
                };
        return (vertices);
    }
}
