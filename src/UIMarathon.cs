/*
 * Builds the daily bonus marathon dialog: a title, a description, a row of prize items with
 * separators, and an optional sticker showing the bonus modifier and its expiration. Create sizes
 * the node from the prize count and the viewport width, and creates one SoundStore that every item
 * shares. It then logs a show statistic and either sends the claim request at once or starts a
 * coroutine that waits until the prize becomes available, then logs, claims and rebuilds the items
 * and sticker. Item callbacks close the dialog through m_CloseDialog. DoDestroy logs how the
 * dialog was closed and, for an auto-opened dialog, resumes the popup queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UIMarathon : UINode
{
    /// <summary>
    /// Passed to the hide statistic in DoDestroy; Close is 1, so Claim is 2.
    /// </summary>
    public enum CloseType
    {
        Close = 1,
        Claim,
    }

    private const float TITLE_HEIGHT           = 50f;
    private const float TITLE_WIDHT            = 620f;
    private const float DESCRIPTION_HEIGHT     = 28f;
    private const float DESCRIPTION_WIDTH      = 620f;
    private const float STICKER_WIDTH          = 170f;
    private const float STICKER_HEIGHT         = 170f;
    private const float STICKER_MODIF_POS_Y    = 40f;
    private const float STICKER_MODIF_WIDTH    = 140f;
    private const float STICKER_MODIF_HEIGHT   = 50f;
    private const float STICKER_EXP_POS_Y      = 95f;
    private const float STICKER_EXP_WIDTH      = 105f;
    private const float STICKER_EXP_HEIGHT     = 21f;
    private const float STICKER_EXP1_POS_Y     = 90f;
    private const float STICKER_EXP1_WIDTH     = 112f;
    private const float STICKER_EXP1_HEIGHT    = 21f;
    private const float STICKER_EXP2_POS_Y     = 111f;
    private const float STICKER_EXP2_WIDTH     = 78f;
    private const float STICKER_EXP2_HEIGHT    = 21f;
    private const string STICKER_EXP_TEXT_KEY  = "DAILY_BONUS_MARAPHON_BONUS_UNTIL";
    
    /// <summary>
    /// Becomes true only in OnClaimAnimationFinished, which makes DoDestroy report CloseType.Claim
    /// instead of Close.
    /// </summary>
    private bool m_ClaimButtonPressed = false;
    private bool m_IsAutoOpenedDialog;
    
    /// <summary>
    /// Kept so AttachAttribute can swap the separator style later; the loop there skips entries
    /// whose images no longer exist.
    /// </summary>
    private List<UIImage> m_Separators = new List<UIImage>();

    private UINode      m_Items         = null;
    private UINode      m_Sticker       = null;
    private SoundStore  m_SoundStore    = null;
    /// <summary>
    /// May be null; every call site checks before invoking it.
    /// </summary>
    private Action      m_CloseDialog   = null;

    public bool SoundEnabled
    {
        get
        {
            return m_SoundStore.Enabled;
        }
        set
        {
            m_SoundStore.Enabled = value;
        }
    }

    float TitlePosX
    {
        get
        {
            // 310 is half of TITLE_WIDHT (620), so the title box is centred on the dialog.
            return RectInLCS.center.x - 310f;
        }
    }

    float TitlePosY
    {
        get
        {
            return 7f;
        }
    }

    float DescriptionPosX
    {
        get
        {
            return RectInLCS.center.x - 310f;
        }
    }

    float DescriptionPosY
    {
        get
        {
            return 60f;
        }
    }

    float StickerPosX
    {
        get
        {
            // The sticker is 170 wide, so its right edge lands 35 units past the dialog's right
            // edge.
            return RectInLCS.xMax + 35f - STICKER_WIDTH;
        }
    }

    float StickerPosY
    {
        get
        {
            // Raises the sticker 40 units above the dialog's top edge.
            return RectInLCS.yMin - STICKER_MODIF_POS_Y;
        }
    }

    int PrizesCount
    {
        get
        {
            return Account.instance.MarathonInfo.Prizes.Length;
        }
    }

    int ItemsCount
    {
        get
        {
            // A viewport at least 1130 wide fits 5 items, otherwise 4, never more than there are
            // prizes; for example, 3 prizes on a wide viewport give 3 items.
            int MaxItemsInDialog = UICamera.viewPort.width >= 1130f ? 5 : 4;
            return Mathf.Min(MaxItemsInDialog, PrizesCount);
        }
    }

    float ItemsWidth
    {
        get
        {
            // Each item is 207 wide, plus 4 for the outer separator margins; 5 items give 1039,
            // and Width adds 27 to make 1066.
            return 207f * ItemsCount + 4;
        }
    }

    float ItemsHeight
    {
        get
        {
            return 404f;
        }
    }

    float ItemsPosX
    {
        get
        {
            // Centres the items strip horizontally in the dialog.
            return RectInLCS.center.x - ItemsWidth / 2;
        }
    }

    float ItemsPosY
    {
        get
        {
            return 99f;
        }
    }

    float Width
    {
        get
        {
            return ItemsWidth + 27;
        }
    }

    float Height
    {
        get
        {
            return 530;
        }
    }

    UIStyle TitleStyle
    {
        get
        {
            return UIRender.GetStyle("daily_bonus_title");
        }
    }

    UIStyle DescriptionStyle
    {
        get
        {
            return UIRender.GetStyle("daily_bonus_description");
        }
    }

    UIStyle ItemsSeparatorStyle
    {
        get
        {
            return this.HasVipSuffix()
                ? UIRender.GetStyle("daily_bonus_items_separator_vip")
                : UIRender.GetStyle("daily_bonus_items_separator");
        }
    }

    UIStyle StickerStyle
    {
        get
        {
            return UIRender.GetStyle("daily_bonus_sticker");
        }
    }

    UIStyle StickerModifierStyle
    {
        get
        {
            return UIRender.GetStyle("daily_bonus_sticker_modifier");
        }
    }

    UIStyle StickerExpirationStyle
    {
        get
        {
            return UIRender.GetStyle("daily_bonus_sticker_expiration");
        }
    }

    string TitleText
    {
        get
        {
            return Language.Get("DAILY_BONUS_MARAPHON_DAILY_BONUS").ToUpperInvariant();
        }
    }

    string DescriptionText
    {
        get
        {
            return Language.Get("DAILY_BONUS_MARAPHON_DESCRIPTION").ToUpperInvariant();
        }
    }

    string StickerModifierText
    {
        get
        {
            return string.Format("x{0}", Account.instance.MarathonInfo.BonusModifier);
        }
    }

    string StickerExpirationText
    {
		get
		{
            var formattedDate = Account.instance.MarathonInfo.BonusExpirationTime.ToString(CultureManager.ShortDatePattern);
			return Language.Format(STICKER_EXP_TEXT_KEY, formattedDate).ToUpperInvariant();
		}
    }

    bool ShowSticker
    {
        get
        {
            return Account.instance.MarathonInfo.ShowSticker;
        }
    }

    public static UIMarathon Create(UINode _Group, string _ID, Rect _Rect, bool _IsAutoOpenedDialog, Action _CloseDialog)
    {
        UIMarathon marathon = UITools.CreateObject<UIMarathon>(_Group, _ID);

        marathon.Create(_Rect, _IsAutoOpenedDialog, _CloseDialog);

        return marathon;
    }

    void Create(Rect _Rect, bool _IsAutoOpenedDialog, Action _CloseDialog)
    {
        m_CloseDialog = _CloseDialog;
        m_IsAutoOpenedDialog = _IsAutoOpenedDialog;

        // Only x and y come from the caller; the size is computed from MarathonInfo and the
        // viewport, so the account's marathon data must exist before Create runs.
        base.Create(new Rect(_Rect.x, _Rect.y, Width, Height));

        // Must exist before the items are built, because CreateItemsInner passes it to each item.
        m_SoundStore = UITools.InstantiateObject<SoundStore>(this, "sound_store", "DailyBonusSoundStore");
        m_SoundStore.Initialize(null, MultiviewSlot.ALL);

        UIText.Create(this, "text", new Rect(TitlePosX, TitlePosY, TITLE_WIDHT, TITLE_HEIGHT), TitleText, TitleStyle);
        UIText.Create(this, "description", new Rect(DescriptionPosX, DescriptionPosY, DESCRIPTION_WIDTH, DESCRIPTION_HEIGHT), DescriptionText, DescriptionStyle);

        CreateItemsAndSticker();

        LogDailyBonus3Show();

        // Runs after the show log, so the logged prizedNow and deltaUntilNextClaim reflect the
        // state before this claim.
        ClaimBonus();
    }

    protected override void DoDestroy()
    {
        StatisticManager.LogDailyBonus3Hide(m_ClaimButtonPressed ? CloseType.Claim : CloseType.Close);

        // Resets the static shown flag whether or not the bonus was claimed.
        MarathonInfo.IsShown = false;

        if (m_IsAutoOpenedDialog)
        {
            // Only a dialog opened automatically resumes the queued popup dialogs.
            MenuMain.ShowPopupDialogs(false, Account.instance.EnableNotificaitonInfo.CanShowAfterDailyBonus);
        }

        base.DoDestroy();
    }

    void CreateItemsAndSticker()
    {
        CreateItems();
        CreateSticker();
    }

    void CreateSticker()
    {
        // Removes the previous sticker so a rebuild from the coroutine does not stack a second
        // one.
        if (m_Sticker.IsNotNULL())
        {
            m_Sticker.Remove();
        }

        if (!ShowSticker)
        {
            return;
        }

        m_Sticker = UIImage.Create(
            this, "sticker", new Rect(StickerPosX, StickerPosY, STICKER_WIDTH, STICKER_HEIGHT), StickerStyle);
        UIText.Create(
            m_Sticker,
            "modifier",
            new Rect((m_Sticker.RectInLCS.center.x - 70), STICKER_MODIF_POS_Y, STICKER_MODIF_WIDTH, STICKER_MODIF_HEIGHT),
            StickerModifierText,
            StickerModifierStyle);

        // Splits the localized text on newlines and drops empty pieces; one line and two lines get
        // different layouts, and any other count only logs a warning and shows no expiration text.
        var formattedDateLines = StickerExpirationText.Split(
                new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        var style = StickerExpirationStyle;

        if (formattedDateLines.Length == 1)
        {
            UIText.Create(
                m_Sticker,
                "expiration_line",
                new Rect(m_Sticker.RectInLCS.center.x - 52.5f, STICKER_EXP_POS_Y, STICKER_EXP_WIDTH, STICKER_EXP_HEIGHT),
                formattedDateLines[0], 
                style);
        }
        else if (formattedDateLines.Length == 2)
        {
            // Each line is fitted to its own box, then both take the smaller font size so they
            // match; fits of 14 and 12 leave both lines at 12.
            var style1 = style.GetFitStyle(formattedDateLines[0], STICKER_EXP1_WIDTH, STICKER_EXP1_HEIGHT);
            style1.Alignment = TextAnchor.LowerCenter;

            var style2 = style.GetFitStyle(formattedDateLines[1], STICKER_EXP2_WIDTH, STICKER_EXP2_HEIGHT);
            style2.Alignment = TextAnchor.UpperCenter;

            style1.FontSize = style2.FontSize = Mathf.Min(style1.FontSize, style2.FontSize);

            // The offsets 56 and 39 are half of 112 and 78, which centres each line.
            UIText.Create(
                m_Sticker,
                "expiration_line1",
                new Rect(m_Sticker.RectInLCS.center.x - 56, STICKER_EXP1_POS_Y, STICKER_EXP1_WIDTH, STICKER_EXP1_HEIGHT),
                formattedDateLines[0],
                style1);

            UIText.Create(
                m_Sticker,
                "expiration_line2",
                new Rect(m_Sticker.RectInLCS.center.x - 39, STICKER_EXP2_POS_Y, STICKER_EXP2_WIDTH, STICKER_EXP2_HEIGHT),
                formattedDateLines[1],
                style2);
        }
        else
        {
            Print.LogWarning("Incorrect text by key: " + STICKER_EXP_TEXT_KEY);
        }
    }

    void CreateItems()
    {
        if (m_Items.IsNotNULL())
        {
            // Drops the previous item row before the new one is built.
            m_Items.Remove();
        }

        m_Items = UINode.Create(this, "items", new Rect(ItemsPosX, ItemsPosY, ItemsWidth, ItemsHeight));

        // CreateItemsInner is passed as a callback; it receives a rect and builds the content node
        // inside it.
        UIUtils.CreateInnerFrame(m_Items, m_Items.RectInLCS, CreateItemsInner);
    }

    void CreateItemsInner(Rect _Rect)
    {
        UINode content = UINode.Create(m_Items, "content", _Rect);
        content.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        float posX = 0;
        var count = ItemsCount;
        for (int i = 0; i < count; ++i)
        {
            UIMarathonItem.Create(
                content, string.Format("item_{0}", i), new Rect(posX, 0, 207f, 400f), 
                _PrizeIndex: i,
                _SoundStore: m_SoundStore,
                _OnClaimFinished: OnClaimAnimationFinished,
                _OnTimerExpired: TimerExpiredAction);

            // Every item except the first gets a 4-wide separator centred on its left boundary;
            // the second item at posX 207 gets one spanning x 205 to 209.
            if (i > 0)
            {
                m_Separators.Add(
                    UIImage.Create(content, string.Format("separator_{0}", i), new Rect(posX - 2, -2, 4, 400f), ItemsSeparatorStyle));
            }

            posX += 207f;
        }
    }

    void OnClaimAnimationFinished()
    {
        // Set before the close callback runs, so a destroy triggered by it logs Claim.
        m_ClaimButtonPressed = true;
        if (m_CloseDialog != null)
        {
            m_CloseDialog();
        }
    }

    void ClaimBonus()
    {
        // Account data is replaced only when the response carries info; the error path also calls
        // this, so a failed response that carries info still updates it.
        Action<MarathonInfo> claimed = (_Info) =>
        {
            if (_Info != null)
            {
                Account.instance.MarathonInfo = _Info;
            }
        };

        //если можно забрать, то забираем
        if (Account.instance.MarathonInfo.IsPrizeAvailable)
        {
            // Both the success and the error callback route through claimed, so the outcome
            // differs only in the log line.
            GameClient.instance.Send(new Network.Packets.ClaimDailyBonus(
                false,
                p =>
                {
                    Print.Log("Daily bonus claimed successed");
                    claimed(p);
                },
                (p, _Error) =>
                {
                    Print.LogError("Couldn't claim daily bonus: " + _Error);
                    claimed(p);
                }));
        }
        else
        {
            // The prize is not yet available, so the coroutine waits for it.
            StartCoroutine(CheckAvailabilityRoutine());
        }
    }

    IEnumerator CheckAvailabilityRoutine()
    {
        float seconds = (float)Account.instance.MarathonInfo.TimeBeforeAvailable.TotalSeconds;
        // If no time remains but the prize is still unavailable, the routine ends without claiming
        // and nothing retries.
        if (seconds <= 0.0f)
        {
            yield break;
        }

        // After the wait, polls once per frame until the server data reports the prize as
        // available.
        yield return new WaitForSeconds(seconds);

        //до тех пор, пока прайс не станет доступным
        while (!Account.instance.MarathonInfo.IsPrizeAvailable)
        {
            yield return null;
        }

        // Repeats the open sequence, then rebuilds the items and sticker so they show the new
        // state.
        LogDailyBonus3Show();

        ClaimBonus();

        CreateItemsAndSticker();
    }

    void LogDailyBonus3Show()
    {
        var origin = Account.instance.MarathonInfo;
        // Copies the first ItemsCount prizes, which are the ones visible in the dialog; ItemsCount
        // depends on the viewport, so the array can be shorter than Prizes.
        var generatedPrizes = new MarathonPrize[ItemsCount];

        for (var i = 0; i < ItemsCount; ++i)
        {
            generatedPrizes[i] = origin.Prizes[i];
        }

        StatisticManager.LogDailyBonus3Show(
            m_IsAutoOpenedDialog,
            prizes: generatedPrizes,
            prizedNow: origin.IsPrizeAvailable ? origin.Prizes[origin.CurrentLevelPrizeIndex] : null,
            deltaUntilNextClaim: origin.IsPrizeAvailable ? TimeSpan.FromHours(23) : origin.TimeBeforeAvailable);
    }

    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);

        // Only a force-suffix attribute triggers a restyle, because ItemsSeparatorStyle picks the
        // VIP or the plain style from HasVipSuffix.
        if (_Attribute is UIAttributeForceSuffix)
        {
            foreach (UIImage separator in m_Separators)
            {
                if (separator.IsNotNULL())
                {
                    separator.ImageStyle = ItemsSeparatorStyle;
                }
            }
        }
    }

    void TimerExpiredAction()
    {
        // Closes this dialog first, then creates another marathon dialog through UIDialogMarathon.
        if (m_CloseDialog != null)
        {
            m_CloseDialog();
        }

        UIDialogMarathon.Instantiate(true);
    }
}
