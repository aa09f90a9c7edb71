/*
 * Places stickers on an arc around a central buy-in chips button, tracks which sticker the touch
 * is over, and sends the chosen sticker's ID through the chat callback. Create builds the
 * background, decorations, stickers and texts, and records a hover zone per sticker.
 * OnProcessEvent compares touch positions with those zones, scaling the hovered sticker up and
 * back down. SupportEvents adds TouchUp only while a sticker is hovered, so hover changes must
 * invalidate it. Update eases the displayed balance toward the account amount each frame.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIFastButtonsPanel : UINode
{
    /// <summary>
    /// Sticker nodes are placed this far along y from their arc point, while hover zones stay
    /// centred on the arc point itself.
    /// </summary>
    private const float STICKER_OFFSET = 100;

    /// <summary>
    /// Resting scale of a sticker node; hovering grows it to 1.
    /// </summary>
    private static readonly Vector3 STICKER_SCALE = new Vector3(1 / 1.5f, 1 / 1.5f, 1);
    private static readonly UISize STICKER_SIZE = new UISize(292, 292);
    private static readonly UISize HOVER_SIZE = new UISize(130, 130);
    private static readonly Vector2 BACKGROUND_SIZE = new Vector2(900, 900);

    private static readonly Color DEFAULT_COLOR = new Color32(216, 216, 216, 255);
    private static readonly Color VIP_COLOR = new Color32(255, 150, 0, 255);

    private System.Action<long> m_ChatAction;
    private System.Action m_ChipsAction;

    private long[] m_StickersIDs;

    private UINode[] m_StickerNodes;
    private Rect[] m_StickerHoverZone;

    private UIText m_BalanceText;
    private double m_DisplayBalance;

    /// <summary>
    /// Index into m_StickersIDs of the sticker under the touch, or -1 for none.
    /// </summary>
    private int m_HoveredSticker = -1;


    public static UIFastButtonsPanel Create(UINode _Group, string _ID, Vector2 _Pivot, System.Action<long> _ChatAction, System.Action _ChipsAction)
    {
        var node = UITools.CreateObject<UIFastButtonsPanel>(_Group, _ID);
        node.Create(_Pivot, _ChatAction, _ChipsAction);
        return node;
    }

    public override UIEventType SupportEvents
    {
        get
        {
            // TouchUp is requested only while a sticker is hovered, so every change between
            // hovered and none must call InvalidateSupportEvents.
            var events = base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove;
            if(m_HoveredSticker >= 0)
            {
                events |= UIEventType.TouchUp;
            }
            return events;
        }
    }

    private void Update()
    {
        var balance = GetBalance();
        if(balance == m_DisplayBalance)
        {
            return;
        }

        var diff = balance - m_DisplayBalance;
        // A gap over 5 is closed at ten times the gap per second: a gap of 1000 at deltaTime 0.016
        // moves 160 this frame. At deltaTime 0.1 or more the whole gap is taken at once, and a gap
        // of 5 or less snaps.
        if(Math.Abs(diff) > 5)
        {
            if(10 * Time.deltaTime < 1)
            {
                // The (long) cast drops the fractional part of the gap before it is scaled.
                diff = ((long)diff * 10) * Time.deltaTime;
            }
            m_DisplayBalance += diff;
        }
        else
        {
            m_DisplayBalance = balance;
        }

        if (m_BalanceText.IsNotNULL())
        {
            m_BalanceText.Text = GetBalanceText(m_DisplayBalance);
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        // Resets any sticker caught mid-animation to rest scale and clears the hover. The next
        // show then starts with nothing enlarged and TouchUp no longer requested.
        if (m_StickerNodes != null)
        {
            foreach (var node in m_StickerNodes)
            {
                if(node.IsNotNULL())
                {
                    node.StopAllCoroutines();
                    node.transform.localScale = STICKER_SCALE;
                }
            }
        }

        m_HoveredSticker = -1;
        InvalidateSupportEvents();
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        switch(_Event.Type)
        {
            case UIEventType.TouchDown:
            case UIEventType.TouchMove:
                {
                    var position = _Event.GetLocalPosition(transform);

                    // The first zone containing the touch wins, and the result is -1 when none
                    // does. Zones of stickers that failed to load stay zero-sized and never
                    // contain the touch.
                    var hovered = -1;
                    for(var i = 0; i < m_StickerHoverZone.Length; i++)
                    {
                        if(m_StickerHoverZone[i].Contains(position))
                        {
                            hovered = i;
                            break;
                        }
                    }

                    // The old sticker shrinks before the new one grows. Support events are
                    // invalidated only when moving from or to no hover, since that is all they
                    // depend on.
                    if (hovered != m_HoveredSticker)
                    {
                        if (m_HoveredSticker >= 0)
                        {
                            OnStickerHoverChanged(m_HoveredSticker, false);
                        }
                        if (hovered >= 0)
                        {
                            OnStickerHoverChanged(hovered, true);
                        }
                        var prevHover = m_HoveredSticker;

                        m_HoveredSticker = hovered;

                        if (prevHover < 0 || hovered < 0)
                        {
                            InvalidateSupportEvents();
                        }
                    }
                }
                break;
            case UIEventType.TouchUp:
                {
                    var position = _Event.GetLocalPosition(transform);

                    // Hover is cleared first, then the release point is tested against the zones,
                    // so a sticker is chosen by where the touch ends.
                    if (m_HoveredSticker >= 0)
                    {
                        OnStickerHoverChanged(m_HoveredSticker, false);
                        m_HoveredSticker = -1;
                        InvalidateSupportEvents();
                    }

                    for (var i = 0; i < m_StickerHoverZone.Length; i++)
                    {
                        if (m_StickerHoverZone[i].Contains(position))
                        {
                            OnStickerChosen(i);
                            break;
                        }
                    }
                }
                break;
        }

        base.OnProcessEvent(_Event);
    }

    private void Create(Vector2 _Pivot, System.Action<long> _ChatAction, System.Action _ChipsAction)
    {
        m_ChatAction = _ChatAction;
        m_ChipsAction = _ChipsAction;

        Create(new Rect(_Pivot, Vector2.zero));

        // The node is first created with a zero-size rect at the pivot, then given a 900x900 local
        // rect centred on it: (-450, -450, 900, 900).
        RectInLCS = new Rect(-BACKGROUND_SIZE * 0.5f, BACKGROUND_SIZE);
        var background = UIBackground.Create(this, "background", RectInLCS, UIRender.GetStyle("emoji_background"));
        background.IgnoreEvents = true;
       
        var cancel = UIImage.Create(this, "cancel", new Rect(RectInLCS.center.x - 28, RectInLCS.center.y - 28 + 11, 56, 56), UIRender.GetStyle("emoji_cancel"), false);
        cancel.IgnoreEvents = true;

        var line = UIImage.Create(this, "cancel", new Rect(RectInLCS.center.x - 408 / 2, RectInLCS.center.y + 11 + 40, 408, 1), UIRender.GetStyle("emoji_line"), false);
        line.IgnoreEvents = true;

        // Sticker order follows the manager's key enumeration. This array maps node and hover-zone
        // indices to sticker IDs.
        m_StickersIDs = StickersManager.Stickers.Keys.ToArray();

        m_StickerNodes = new UINode[m_StickersIDs.Length];
        m_StickerHoverZone = new Rect[m_StickersIDs.Length];

        // N stickers fill N + 1 arc slots, and slot N / 2 holds the buy-in button. For N = 6,
        // slots 0-2 get stickers 0-2, slot 3 gets the button, and slots 4-6 get stickers 3-5. The
        // left half is only created in reverse order.
        for (int i = m_StickersIDs.Length, j = 0; j < i + 1; j++)
        {
            if (j == i / 2)
            {
                CreateBuyinButton(j, i);
            }
            else
            {
                var index = j < i / 2 ? i / 2 - j - 1 : j;
                CreateSticker(index, i, j <= i / 2 ? index : index - 1);
            }
        }

        UIText.Create(this, "text", new Rect(-250, -134, 500, 114), Language.Get("FAST_PANEL_MAIN_TEXT").ToUpperInvariant(), UIRender.GetStyle("fast_panel_main_text"), false);
        // m_DisplayBalance starts at the real balance, so Update has nothing to animate at first.
        m_BalanceText = UIText.Create(this, "balance_text", new Rect(-250, 93, 500, 46), GetBalanceText(m_DisplayBalance = GetBalance()), UIRender.GetStyle("fast_panel_balance_text"), false);
    }

    private double GetBalance()
    {
        // With no table manager the balance is 0; otherwise it is the account amount for the
        // tables being played.
        return TableManager.Instance == null ? 0 : Account.instance.GetAmount(TableManager.Instance.GetPlayingTables().ToArray());
    }

    private string GetBalanceText(double _Balance)
    {
        string format = Language.Format("DIALOG_CHIPS_BALANCE", Utility.ToDisplayCurrencyString(_Balance));
        return (format ?? string.Empty).ToUpperInvariant();
    }

    private void CreateSticker(int _Index, int _NumStickers, int _StickerIndex)
    {
        // A missing sticker leaves its node null and its hover zone zero-sized, so it cannot be
        // hovered or chosen.
        var sticker = StickersManager.GetSticker(m_StickersIDs[_StickerIndex]);
        if (sticker == null)
        {
            return;
        }

        var pos = GetPositionByIndex(_Index, _NumStickers);
        var node = UINode.Create(this, "image_node", new Rect(pos.x, pos.y + STICKER_OFFSET, 0, 0));
        node.transform.localScale = STICKER_SCALE;

        // The image hangs from the node's origin: it spans y from -296 to -4, is centred on x, and
        // is shrunk by the node's 1/1.5 scale.
        var image = UIWebImage.Create(node, "sticker_button",
                                        new Rect(-0.5f * STICKER_SIZE.width, -STICKER_SIZE.height - 4, STICKER_SIZE.width, STICKER_SIZE.height),
                                        AtlasManager.instance.PrefetchGenericImage(sticker.Preview), null, true, _ScaleMode: UIScaleMode.ScaleToFit);
        image.IgnoreEvents = true;
        m_StickerNodes[_StickerIndex] = node;
        m_StickerHoverZone[_StickerIndex] = new Rect(pos.x - 0.5f * HOVER_SIZE.width, pos.y - 0.5f * HOVER_SIZE.height, HOVER_SIZE.width, HOVER_SIZE.height);
    }

    private void CreateBuyinButton(int _Index, int _NumStickers)
    {
        var pos = GetPositionByIndex(_Index, _NumStickers);

        var style = UIRender.GetStyle("fast_panel_addchips_button");
        UIText.Create(this, "buyin_title", new Rect(pos.x - 90, pos.y + style.SpriteSize.height / 2 - 3, 180, 30), Language.Get("DIALOG_CHIPS_BUYINGAME_TITLE").ToUpperInvariant(), UIRender.GetStyle("fast_panel_buyin_text"), false);
        var button = UIButton.Create(this, "add_chips_button", new Rect(pos.x - style.SpriteSize.width / 2, pos.y - style.SpriteSize.height / 2 - 11, style.SpriteSize.width, style.SpriteSize.height), string.Empty, style, () => 
        {
            if (m_ChipsAction != null)
            {
                m_ChipsAction();
            }
        });
        button.TouchOffset = new RectOffs(-30, 30, -30, 30);
        // Without a chips action, the button takes no input and shows the BlockRage state.
        button.IgnoreEvents = m_ChipsAction == null;
        button.State = m_ChipsAction == null ? UIStyleStateType.BlockRage : UIStyleStateType.Normal;
    }

    private Vector2 GetPositionByIndex(int _Index, int _NumStickers)
    {
        // Slot indices 0..N spread evenly over 3.534292 radians, starting at -0.19634955, on a
        // radius of 337 with y negated and both coordinates floored. Slot 0 lands at (330, 65).
        // For even N, slot N / 2 sits at angle about 1.571, near (0, -337), which is the middle of
        // the arc.
        var step = 3.534292f / _NumStickers;
        return new Vector2(Mathf.Floor(337 * Mathf.Cos(-0.19634955f + step * _Index)), Mathf.Floor(-337 * Mathf.Sin(-0.19634955f + step * _Index)));
    }

    private void OnStickerHoverChanged(int _Index, bool _Hovered)
    {
        var node = m_StickerNodes[_Index];
        // Missing or inactive nodes are skipped because coroutines cannot run on them. Stopping
        // the node's coroutines first keeps a grow and a shrink from fighting over the scale.
        if(node.IsNULL() || !node.gameObject.activeInHierarchy)
        {
            return;
        }

        node.StopAllCoroutines();

        if (_Hovered)
        {
            SoundManager.instance.PlaySfx2D("FastPanelStickerSelect");
            node.StartCoroutine(Coroutines.ScaleEaseOutElastic(node.transform, STICKER_SCALE, Vector3.one, 0.3f));
        }
        else
        {
            // Shrinking starts from the current scale, so a sticker left mid-grow returns
            // smoothly.
            node.StartCoroutine(Coroutines.ScaleLerp(node.transform, node.transform.localScale, STICKER_SCALE, 0.3f));
        }
    }

    private void OnStickerChosen(int _Index)
    {
        // The chosen sticker is reset to rest scale without animation before its ID is reported.
        var node = m_StickerNodes[_Index];
        if (node.IsNotNULL())
        {
            node.StopAllCoroutines();
            node.transform.localScale = STICKER_SCALE;
        }

        if (m_ChatAction != null)
        {
            m_ChatAction(m_StickersIDs[_Index]);
        }
    }

    private class UIBackground : UIImage
    {
        /// <summary>
        /// Bit tested on the force-suffix value: suffix 5 has it (5 &amp; 4 = 4) and gets the VIP
        /// colour, while suffix 3 does not.
        /// </summary>
        private const int VIP_SUFFIX_FLAG = 4;

        private Color m_CircleColor;

        public static UIBackground Create(UINode _Group, string _ID, Rect _Rect, UIStyle _BackStyle)
        {
            var node = UITools.CreateObject<UIBackground>(_Group, _ID);
            node.Create(_Rect, UIStyleStateType.Normal, false, _BackStyle, true, false);
            return node;
        }

        private bool HasSprite
        {
            get { return Sprite != null && Sprite.Valid; }
        }

        private bool HasMaterial
        {
            get { return m_MaterialDescr != null && m_MaterialDescr.Material != null; }
        }

        private Color CircleColor
        {
            get
            {
                var suffix = GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
                return VipManager.instance.VipSkinEnabled || suffix != null && ((int)suffix.Suffix & VIP_SUFFIX_FLAG) != 0 ? VIP_COLOR : DEFAULT_COLOR;
            }
        }

        /// <summary>
        /// Each render pushes the rect's centre and size, the atlas texture and the circle colour
        /// to the shader, so a change of VIP state shows on the next frame.
        /// </summary>
        protected override void OnWillRenderObject()
        {
            base.OnWillRenderObject();

            if (this.IsNotNULL() && HasSprite && HasMaterial)
            {
                m_MaterialDescr.Material.SetVector("_MeshRect", new Vector4(RectInLCS.center.x, RectInLCS.center.y, RectInLCS.width, RectInLCS.height));
                m_MaterialDescr.Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
                m_MaterialDescr.Material.SetColor("_CircleColor", CircleColor);
            }
        }

        protected override UIMaterial LoadMaterial()
        {
            // The material is created from the shader that LoadShader finds by name.
            return new UISpecialMaterial(_Material => new Material(LoadShader(_Material, _Material.ForceBlendMode)), LoadShader, GetAttributes(), false);
        }

        private Shader LoadShader(UIMaterial _Material, bool _Force)
        {
            return Shader.Find("UI/FastButtonsPanel");
        }
    }
}
