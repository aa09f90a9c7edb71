/*
 * Runs a two-stage pick bonus. CreateView sets the starting payout and builds the background, the
 * two stage sub-bonuses and the foreground. The first stage is seeded from BonusArgs and the
 * second with a fresh random seed. CreateContent runs a coroutine that builds three info panels
 * (attempts, rules, payout), opens the rules panel, shows the first stage, then opens the other
 * two panels before the base content creation runs. The first stage's callback swaps in the second
 * stage, and the second's callback finishes the bonus. Claimed rewards add to Payout, and each
 * stage's opening greys one attempt icon.
 */
using System.Collections;

using UnityEngine;
using System.Linq;


public class UISlotsBonusUnicornBonus : UISlotsBonus
{
    private const float INFO_PANEL_HEIGHT = 85.0f;

    private UISlotsBonusUnicornBonusStage m_FirstStage;
    private UISlotsBonusUnicornBonusStage m_SecondStage;

    /// <summary>
    /// These are the two attempt icons, indexed by stage. The attempts panel delegate fills them,
    /// and the stages' ItemsOpenedAction greys them.
    /// </summary>
    private readonly UIGrayscaleImage[] m_StageImages = new UIGrayscaleImage[2];

    private long m_Payout;
    private int m_Fails;

    private UISlotsAmount m_PayoutLabel;


    public UISlotsBonusUnicornBonus()    { }


    private long Payout
    {
        get { return this.m_Payout; }
        // The label may not exist yet when Payout is assigned. When the payout panel builds the
        // label later, it starts from the current Payout.
        set
        {
            this.m_Payout = value;
            if(this.m_PayoutLabel.IsNotNULL())
            {
                this.m_PayoutLabel.SetAmount(m_Payout);
            }
        }
    }

    private SlotsUnicornBonusRoundEventArgs UnicornBonusArgs
    {
        // This yields null if BonusArgs is not the unicorn type. CreateFirstStage and
        // CreateSecondStage read the reward lists through it.
        get { return this.BonusArgs as SlotsUnicornBonusRoundEventArgs ; }
    }


    public override void CreateContent(UINode _Group, System.Action _OnContentCreated = null)
    {
        // The base CreateContent is deferred until the coroutine has built and opened the info
        // panels.
        StartCoroutine(CreateContentCoroutine(delegate()
        {
            base.CreateContent(_Group, _OnContentCreated);
        }));
    }

    protected override void CreateView()
    {
        this.Payout = this.BonusArgs.InitialPayout;
        int firstStageSeed = this.BonusArgs.Seed;
        // The second stage's seed does not come from BonusArgs, so its layout is independent of
        // the first stage's seed.
        int secondStageSeed = Random.Range(int.MinValue, int.MaxValue);

        OptimizeStrategy = UIOptimizeStrategy.Follow;
        
        this.CreateBackground();

        this.CreateFirstStage(firstStageSeed);
        this.CreateSecondStage(secondStageSeed);

        this.CreateForeground();
    }

    private IEnumerator CreateContentCoroutine(System.Action _OnContentCreated)
    {
        // Panels sit 25 units below the HD top menu bar, or 25 below the top when not HD.
        float verticalOffset = (AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0f) + 25f;
        Rect rect = UICamera.ScreenRectOffset.Remove(this.RectInLCS);

        // First stage
        UISlotsBonusInfoUnicornBonus attempts = UISlotsBonusInfoUnicornBonus.Create(
            this, "attempts",
            new Rect(rect.x + 5.0f, rect.y + verticalOffset, 250.0f, INFO_PANEL_HEIGHT),
            delegate(UINode _Node, Rect _Rect)
            {
                // Attempts label
                var rulesStyle = UIRender.GetStyle("slots_unicorn_kingdom_bonus_rules_bottom");

                UIText.Create(
                    _Node, "rules_label",
                    new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f),
                    Language.Get("SLOTS_BONUS_ATTEMPTS_LEFT"),
                    rulesStyle);

                // Item icon
                var iconStyle = UIRender.GetStyle("slots_unicorn_kingdom_bonus_attempt");
                // The icons take the lower 60% of the area, below the 40% label. Their width
                // follows the sprite's aspect.
                float iconHeight = _Rect.height * 0.6f;
                float iconWidth = iconHeight * iconStyle.SpriteSize.Aspect;
                // The two icons sit side by side and meet at the horizontal centre.
                m_StageImages[0] = UIGrayscaleImage.Create(_Node, "icon_1", new Rect(_Rect.center.x - iconWidth, _Rect.y + _Rect.height * 0.4f, iconWidth, iconHeight), iconStyle, 1f);
                m_StageImages[1] = UIGrayscaleImage.Create(_Node, "icon_2", new Rect(_Rect.center.x, _Rect.y + _Rect.height * 0.4f, iconWidth, iconHeight), iconStyle, 1f);
            }, 1f, 0.3f);

        // Payout
        UISlotsBonusInfoUnicornBonus amount = UISlotsBonusInfoUnicornBonus.Create(
            this, "amount",
            new Rect(rect.xMax - 255.0f, rect.y + verticalOffset, 250.0f, INFO_PANEL_HEIGHT),
            delegate(UINode _Node, Rect _Rect)
            {
                var rulesStyle = UIRender.GetStyle("slots_unicorn_kingdom_bonus_rules_bottom");
                UIText.Create(
                    _Node, "rules_label",
                    new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f),
                    Language.Get("SLOTS_BONUS_YOU_WIN"),
                    rulesStyle);

                // The label starts at the current Payout. Later changes reach it through the
                // Payout setter.
                m_PayoutLabel = UISlotsAmount.Create(
                    _Node, "amount_label",
                    new Rect(_Rect.x, _Rect.y + _Rect.height * 0.4f, _Rect.width, _Rect.height * 0.6f), this.Payout, UIRender.GetStyle("slots_unicorn_kingdom_bonus_rules_top"));
            }, 1f, 0.3f);

        // Rules
        UISlotsBonusInfoUnicornBonus rules = UISlotsBonusInfoUnicornBonus.Create(
            this, "rules",
            new Rect(rect.x + 255.0f, rect.y + verticalOffset, rect.width - 510.0f, INFO_PANEL_HEIGHT),
            delegate(UINode _Node, Rect _Rect)
            {
                // The rules panel is split into a 60% rules line over a 40% hint line.
                var rulesStyle = UIRender.GetStyle("slots_unicorn_kingdom_bonus_rules_top");
                UIText.Create(
                    _Node, "rules_label",
                    new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.6f),
                    Language.Get("SLOTS_BONUS_UNICORN_RULES"),
                    rulesStyle);

                rulesStyle = UIRender.GetStyle("slots_unicorn_kingdom_bonus_rules_bottom");
                UIText.Create(
                    _Node, "rules_label",
                    new Rect(_Rect.x, _Rect.y + _Rect.height * 0.6f, _Rect.width, _Rect.height * 0.4f),
                    Language.Get("SLOTS_BONUS_UNICORN_HINT"),
                    rulesStyle);
            }, 1f, 0.3f);

        // The three panels tile the width. Attempts spans x+5 to x+255, rules spans x+255 to
        // xMax-255 (width - 510), and payout spans xMax-255 to xMax-5. All three are 85 high.
        rules.Open();
        yield return new WaitForSeconds(0.45f);

        // Only the first stage is shown here. The second stage appears through the first stage's
        // callback.
        m_FirstStage.CreateContent(null);

        yield return new WaitForSeconds(0.75f);

        // Attempts and payout open 1.2 s after the rules panel, in total.
        attempts.Open();
        amount.Open();
        
        if(_OnContentCreated != null)
        {
            _OnContentCreated();
        }
    }

    private void CreateBackground()
    {
        var screenRect = UICamera.ScreenRectOffset.Add(this.RectInLCS);

        // Background sprite
        var spritePath = "Backgrounds/unicorn_kingdom_background";
        // The background is created only if the sprite loads.
        var backgroundSprite = ResourceManager.LoadSprite(spritePath, "unicorn_bonus_background");
        if(backgroundSprite != null)
        {
            UISpriteImage.Create(this, "background", screenRect, backgroundSprite, UIScaleMode.ScaleToFillCrop, UIReflectType.None);
        }
    }

    private void CreateFirstStage(int _Seed)
    {
        // If a second stage exists, it is shown and the first stage is removed. Otherwise the
        // whole bonus finishes.
        m_FirstStage = CreateSubBonus<UISlotsBonusUnicornBonusStage>(this, "first_stage", _Seed, UnicornBonusArgs.FirstStageRewardInfos.ToArray(), () =>
        {
            if (m_SecondStage.IsNotNULL())
            {
                m_SecondStage.CreateContent(null);
                if (m_FirstStage.IsNotNULL())
                {
                    m_FirstStage.Remove();
                }
            }
            else
            {
                InvokeFinish();
            }
        });
        // The first stage hides its items after a fail, but the second stage keeps them visible.
        m_FirstStage.HideItemsAfterFail = true;
        m_FirstStage.ItemClaimedAction = OnItemClaimed;
        m_FirstStage.ItemsOpenedAction = () =>
        {
            if (this.m_StageImages != null && this.m_StageImages.Length > 0)
            {
                StartCoroutine(this.GrayscaleImageRoutine(this.m_StageImages[0]));
            }
        };
    }

    private void CreateSecondStage(int _Seed)
    {
        m_SecondStage = CreateSubBonus<UISlotsBonusUnicornBonusStage>(this, "second_stage", _Seed, UnicornBonusArgs.SecondStageRewardInfos.ToArray(), InvokeFinish);
        m_SecondStage.HideItemsAfterFail = false;
        m_SecondStage.ItemClaimedAction = OnItemClaimed;
        m_SecondStage.ItemsOpenedAction = () =>
        {
            if (this.m_StageImages != null && this.m_StageImages.Length > 1)
            {
                StartCoroutine(this.GrayscaleImageRoutine(this.m_StageImages[1]));
            }
        };
    }

    private void OnItemClaimed(SlotsRewardInfo _RewardInfo)
    {
        if (_RewardInfo == null)
        {
            return;
        }

        // Each claimed reward from either stage adds to the running total, and null rewards are
        // ignored.
        this.Payout += _RewardInfo.Payout;
    }

    private void CreateForeground()
    {
        var screenRect = UICamera.ScreenRectOffset.Add(RectInLCS);

        // Create fxs
        // Unicorn
        var unicornRect = new Rect(screenRect.x, screenRect.yMax - 500.0f, 260.0f, 500.0f);
        UISlotsFX.Create(this, "unicorn", unicornRect, "unicorn_bonus_fx");

        // Bush
        var bushStyle = UIRender.GetStyle("slots_unicorn_kingdom_bonus_bush");
        var bushSize = bushStyle.SpriteSize;
        // The bush sits at the bottom-left corner at the sprite's native size.
        var bushRect = new Rect(screenRect.x, screenRect.yMax - bushSize.height, bushSize.width, bushSize.height);
        var bushImage = UIImage.Create(this, "bush", bushRect, bushStyle);
        // IgnoreEvents keeps the bush from taking touch events.
        bushImage.IgnoreEvents = true;
    }

    private IEnumerator GrayscaleImageRoutine(UIGrayscaleImage _Image)
    {
        if (_Image.IsNULL())
        {
            // Not shown
            yield break;
        }

        var startTime = Time.time;
        var phaseDuration = 0.3f;
        while (Time.time < startTime + phaseDuration)
        {
            // The grayscale phase goes linearly from 1 to 0 over 0.3 s, one step per frame.
            _Image.Phase = Mathf.Lerp(1f, 0f, (Time.time - startTime) / phaseDuration);
            yield return null;
        }
    }
}
