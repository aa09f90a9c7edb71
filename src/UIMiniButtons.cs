/*
 * Builds a horizontally scrolling strip of casino shortcut buttons whose order learns from use.
 * Each rebuild in UpdateButtonConfig clears the strip. It then adds each button type's remote base
 * weight to a click weight kept in player prefs, drops types that are unavailable right now, and
 * passes the rest to the subclass's CreateButtonConfig, heaviest first. A click adds 2 to that
 * stored weight, so the new order appears on the next rebuild. A rebuild runs on remote-config
 * updates, after the bonus flow, or on enable if it was deferred while the object was inactive.
 * Update rotates the strip to the next page after an idle timeout and runs the per-frame checks
 * registered during the rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;



/// <summary>
/// Subclasses supply CreateButtonConfig, which receives the descriptors in display order; nothing
/// in this class assigns m_Buttons, though ChangeGame and ShowButton read it.
/// </summary>
public abstract class UIMiniButtons : UINode
{
    protected UIDraggable m_MiniButtons;
    protected float m_ButtonSize;
    /// <summary>
    /// Default spacing, replaced by the _Margin passed to Create.
    /// </summary>
    protected float m_Margin = 10f;

    private const string MINIBUTTON_WEIGHT_KEY = "MINIBUTTON_WEIGHT_";
    private const float PAGE_MARGIN = 5f;
    private const float DOTS_SIZE = 8f;

    /// <summary>
    /// Set when a rebuild was requested while the object was inactive; DoEnable then performs it,
    /// and the rebuild clears the flag at its start.
    /// </summary>
    private bool m_NeedToUpdate;
    /// <summary>
    /// Per-frame hooks run at the end of Update; cleared on every rebuild so checks registered by
    /// an earlier layout do not pile up.
    /// </summary>
    protected Action m_UpdateAction;

    /// <summary>
    /// Remote base weights, fetched from RemoteConfig on first access through MinibuttonBaseWeights
    /// and then reused.
    /// </summary>
    private List<MiniButtonDesc> m_ButtonBaseWeights;
    /// <summary>
    /// Buttons actually shown after the last rebuild, with their effective weights at that time;
    /// ParseLayoutToButtons removes the unavailable types.
    /// </summary>
    private List<MiniButtonDesc> m_ButtonsLayout = new List<MiniButtonDesc>();
    protected Dictionary<MiniButtonType, UICasinoButton> m_Buttons;

    public float Margin
    {
        get { return m_Margin; }
    }

    /// <summary>
    /// True when the heaviest shown button is SignIn; on equal weights the one earlier in
    /// m_ButtonsLayout wins, because OrderByDescending is stable. False when nothing is shown.
    /// </summary>
    public bool IsSigninFirst
    {
        get
        {
            var button = m_ButtonsLayout.OrderByDescending(desc => desc.Weight).FirstOrDefault();
            return button != null && button.ButtonType == MiniButtonType.SignIn;
        }
    }

    /// <summary>
    /// Once cached, the same list reference is used by every later rebuild, including those
    /// triggered by RemoteConfig.OnUpdateConfig.
    /// </summary>
    private List<MiniButtonDesc> MinibuttonBaseWeights
    {
        get
        {
            if (m_ButtonBaseWeights == null)
            {
                m_ButtonBaseWeights = RemoteConfig.MinibuttonBaseWeights;
            }
            return m_ButtonBaseWeights;
        }
    }

    /// <summary>
    /// Must run before the strip is used: it creates m_MiniButtons, which Update, DoEnable and
    /// UpdateButtonConfig dereference, and then performs the first rebuild.
    /// </summary>
    protected void Create(Rect _Rect, float _ButtonSize, float _Margin)
    {
        Create(_Rect);

        m_ButtonSize = _ButtonSize;
        m_Margin = _Margin;

        // The page-dot row is 8 units high and sits 10 (HD) or 17 units above the bottom edge. It
        // tracks the draggable strip created inline as its last argument, which scrolls only along
        // x.
        UIPageDots.Create(this, "mini_buttons_dots",
            new Rect(
                RectInLCS.x, 
                RectInLCS.yMax - (AppConfig.IS_HD ? 10 : 17),
                RectInLCS.width, 
                DOTS_SIZE),
            m_MiniButtons = UIDraggable.Create(this, "mini_buttons", RectInLCS, new Vector2(1f, 0f), UIDraggable.DraggableBehavior.Auto));
        // Clipping hides buttons scrolled outside the strip's rect.
        m_MiniButtons.EnableAttribute(UIAttributeClipping.ID, true);

        UpdateButtonConfig();
    }

    /// <summary>
    /// Tells every button the new game and whether it currently lies entirely left or right of the
    /// visible strip in world space. Example: with visible xMin 100 and xMax 500, a button spanning
    /// 520 to 600 gets true.
    /// </summary>
    public void ChangeGame(GameID _GameID)
    {
        if (m_Buttons == null)
            return;

        Rect focusedArea = m_MiniButtons.RectInWCS;
        foreach (var button in m_Buttons)
        {
            if (button.Value.IsNotNULL())
            {
                button.Value.ChangeGame(_GameID, button.Value.RectInWCS.xMax < focusedArea.xMin || button.Value.RectInWCS.xMin > focusedArea.xMax);
            }
        }
    }

    protected abstract void CreateButtonConfig(List<ButtonDesc> _Buttons);

    /// <summary>
    /// Scrolls the strip so the requested button is centred; a type with no button in m_Buttons is
    /// ignored.
    /// </summary>
    public void ShowButton(MiniButtonType _MiniButtonType)
    {
        UICasinoButton button;
        if (m_Buttons.TryGetValue(_MiniButtonType, out button))
        {
            bool childFinded = false;
            // Buttons may be nested in containers, so this walks up to the ancestor that is a
            // direct child of the scroll content, the same kind of node Update recentres on.
            UINode rootChild = button;
            while (rootChild.Parent != null && rootChild.Parent != m_MiniButtons.Movable)
            {
                childFinded = true;
                rootChild = rootChild.Parent;
            }
            if (!childFinded)
            {
                rootChild = button;
            }
            m_MiniButtons.Recenter(rootChild, false);
        }
    }

    /// <summary>
    /// Auto-rotation runs only with two or more children, and only once MinibuttonsMoveTimeout
    /// seconds have passed since the last change recorded in LastChangeTime.
    /// </summary>
    void Update()
    {
        if (m_MiniButtons.IsNotNULL() && m_MiniButtons.Movable.transform.childCount > 1 && Time.time > m_MiniButtons.LastChangeTime + RemoteConfig.MinibuttonsMoveTimeout)
        {
            UINode currentChild = m_MiniButtons.GetClosestChild(null);
            if (currentChild.IsNotNULL())
            {
                List<UINode> childs = m_MiniButtons.Movable.GetChilds();
                int childIndex = -1;
                for (int i = 0; i < childs.Count; i++)
                {
                    if (childs[i].IsEqual(currentChild))
                    {
                        childIndex = i;
                        break;
                    }
                }
                if (childIndex >= 0)
                {
                    // Advances to the next child and wraps around: with 3 children and the closest
                    // at index 2, (2 + 1) % 3 moves to index 0. Resetting LastChangeTime restarts
                    // the idle timer.
                    m_MiniButtons.Recenter(childs[(childIndex + 1) % childs.Count], false);
                    m_MiniButtons.LastChangeTime = Time.time;
                }
            }
        }

        // Runs hooks registered during the rebuild, such as the Offerwall availability poll.
        if (m_UpdateAction != null)
        {
            m_UpdateAction();
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // Subscribed here and removed in DoDestroy, so a destroyed strip no longer receives
        // config-driven rebuilds.
        RemoteConfig.OnUpdateConfig += UpdateButtonConfig;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        RemoteConfig.OnUpdateConfig -= UpdateButtonConfig;
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Performs a rebuild deferred while inactive, then resets the strip's movement and
        // recentres it.
        if (m_NeedToUpdate)
        {
            UpdateButtonConfig();
        }
        if (m_MiniButtons.IsNotNULL())
        {
            m_MiniButtons.ResetMoves();
            m_MiniButtons.Recenter(true);
        }
    }

    /// <summary>
    /// Rebuilds the whole strip. While the GameObject is inactive it only sets m_NeedToUpdate, and
    /// DoEnable carries out the rebuild later.
    /// </summary>
    private void UpdateButtonConfig()
    {
        if (!gameObject.activeSelf)
        {
            m_NeedToUpdate = true;
            return;
        }
        m_NeedToUpdate = false;

        // Hooks are cleared before rebuilding because ParseLayoutToButtons may register a fresh
        // Offerwall poll.
        m_UpdateAction = null;

        m_MiniButtons.Movable.RemoveAllNodes();

        // Effective weight = remote base weight + stored click weight; e.g. base 10 with three
        // earlier clicks (3 × 2 = 6) gives 16.
        List<MiniButtonDesc> buttonLayout = new List<MiniButtonDesc>();
        foreach (var desc in MinibuttonBaseWeights)
        {
            buttonLayout.Add(new MiniButtonDesc(desc.ButtonType, GetButtonPrefsWeight(desc.ButtonType) + desc.Weight));
        }

        if (buttonLayout.Count != 0)
        {
            // ParseLayoutToButtons also removes unavailable types from buttonLayout, so the layout
            // stored next lists only shown buttons.
            CreateButtonConfig(ParseLayoutToButtons(buttonLayout));
        }

        m_ButtonsLayout = buttonLayout;

        // Restarts the auto-rotation idle timer so the fresh strip is not rotated immediately.
        m_MiniButtons.LastChangeTime = Time.time;
        m_MiniButtons.Recenter(true);

        if (RemoteConfig.LogMinibuttonsWeights)
        {
            StatisticManager.LogUIMinibuttonWeights(GetAllMinibuttonWeights());
        }
    }

    /// <summary>
    /// Sorts a copy of the layout by weight, heaviest first, and builds a descriptor for each type
    /// whose case finds it available; otherwise desc stays null. Hidden types are removed from
    /// _Layout itself, which works because the loop walks the sorted copy.
    /// </summary>
    private List<ButtonDesc> ParseLayoutToButtons(List<MiniButtonDesc> _Layout)
    {
        List<MiniButtonDesc> buttonLayout = _Layout.OrderByDescending(_Layer => _Layer.Weight).ToList();
        List<ButtonDesc> result = new List<ButtonDesc>();
        if (buttonLayout != null)
        {
            foreach (MiniButtonDesc buttonDesc in buttonLayout)
            {
                ButtonDesc desc = null;
                switch (buttonDesc.ButtonType)
                {
                    case MiniButtonType.SignIn:
                        desc = CreateButtonDesc(MiniButtonType.SignIn, Account.instance.LoginType == AccountType.Guest ? Language.Get("MENU_BASE_SIGNIN") : Language.Get("MENU_BASE_SIGNOUT"));
                        // Each click handler adds 2 to the stored weight before logging, so the
                        // logged weights already include this click; the new order applies only on
                        // the next rebuild.
                        desc.Action = delegate ()
                        {
                            AddButtonPrefsWeight(MiniButtonType.SignIn, 2);
                            LogButtonClick(MiniButtonType.SignIn);
                            MenuUtils.TryExitFromGame();
                        };
                        break;

                    case MiniButtonType.Tutorial:
                        desc = CreateButtonDesc(MiniButtonType.Tutorial, Language.Get("MAIN_FLOATING_TUTORIAL"));
                        desc.Action = delegate ()
                        {
                            AddButtonPrefsWeight(MiniButtonType.Tutorial, 2);
                            LogButtonClick(MiniButtonType.Tutorial);
                            // The help content depends on the game active at click time, not at
                            // build time.
                            switch (Account.instance.CurrentGame)
                            {
                                case GameID.POKER:
                                    PokerTutorial.Instantiate(true, MultiviewSlot.ALL);
                                    break;
                                case GameID.OMAHA:
                                    MenuSettingsHelp.Instantiate(Account.instance.CurrentGame, MenuSettingsHelp.Type.HELP, UISettingsHelpGarbetia.PageType.HELP_CENTER, false);
                                    break;
                                case GameID.BLACKJACK:
                                    MenuSettingsHelp.Instantiate(Account.instance.CurrentGame, MenuSettingsHelp.Type.HELP, UISettingsHelpSimple.PageType.HELP, false);
                                    break;
                                case GameID.BACCARAT:
                                    MenuSettingsHelp.Instantiate(Account.instance.CurrentGame, MenuSettingsHelp.Type.HELP, UISettingsHelpSimple.PageType.HELP, false);
                                    break;
                                default:
                                    MenuSettingsHelp.Instantiate(Account.instance.CurrentGame, MenuSettingsHelp.Type.HELP, null, false);
                                    break;
                            }
                        };
                        break;

                    case MiniButtonType.Tournaments:
                        // Tournaments are never offered in HD builds.
                        if (!AppConfig.IS_HD)
                        {
                            desc = CreateButtonDesc(MiniButtonType.Tournaments, Language.Get("MAIN_FLOATING_TOURNAMENTS"));
                            desc.Action = delegate ()
                            {
                                StatisticManager.LogTournamentListOpen("mini_buttons");
                                MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT);
                                AddButtonPrefsWeight(MiniButtonType.Tournaments, 2);
                                LogButtonClick(MiniButtonType.Tournaments);
                            };
                            // Supplies the badge count; it is evaluated when called, so it
                            // reflects the current game and tournament state.
                            desc.GetUnread = delegate ()
                            {
                                GameID id = MenuTournaments.ValidateGameID(Account.instance.CurrentGame);
                                return TournamentManager.Instance.GetUnreadCount(id);
                            };
                        }
                        break;

                    case MiniButtonType.Bonus:
                        // Shown only until the bonus has been used; the finish callback marks it
                        // used and rebuilds, which drops this button.
                        if (!Account.instance.UseBonus)
                        {
                            desc = CreateButtonDesc(MiniButtonType.Bonus, Language.Get("MAIN_FLOATING_GET_BONUS"));
                            desc.Action = delegate ()
                            {
                                AddButtonPrefsWeight(MiniButtonType.Bonus, 2);
                                LogButtonClick(MiniButtonType.Bonus);
                                StartCoroutine(OpenBonus(delegate
                                {
                                    Account.instance.UseBonus = true;
                                    UpdateButtonConfig();
                                    return;
                                }));
                            };
                        }
                        break;

                    case MiniButtonType.Store:
                        desc = CreateButtonDesc(MiniButtonType.Store, Language.Get("STORE_MENU_TITLE"));
                        desc.Action = delegate ()
                        {
                            AddButtonPrefsWeight(MiniButtonType.Store, 2);
                            LogButtonClick(MiniButtonType.Store);
                            MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
                        };
                        break;

                    case MiniButtonType.Offerwall:
                        // The tab is chosen at build time and captured by the click handler; Chips
                        // takes precedence over Coins.
                        UIStore.PageType tabToOpen = GetTabToOpenOffers();
                        if (tabToOpen != UIStore.PageType.None)
                        {
                            desc = CreateButtonDesc(MiniButtonType.Offerwall, Language.Get("MAIN_FLOATING_FREE_CHIPS"));
                            desc.Action = delegate ()
                            {
                                AddButtonPrefsWeight(MiniButtonType.Offerwall, 2);
                                LogButtonClick(MiniButtonType.Offerwall);
                                // Selects the matching free item, e.g. the Chips tab gives the ID
                                // FREE_ITEM_CHIPS.
                                MenuStore.Instantiate(tabToOpen, StoreItem.SelectItemByID(string.Format("FREE_ITEM_{0}", tabToOpen.ToString().ToUpper())), null, false);
                            };
                        }
                        else
                        {
                            // With no offers the button is hidden, and a per-frame check rebuilds
                            // the strip as soon as the tab changes; that rebuild clears this hook.
                            m_UpdateAction += delegate ()
                            {
                                if (GetTabToOpenOffers() != tabToOpen)
                                {
                                    UpdateButtonConfig();
                                }
                            };
                        }
                        break;

                    case MiniButtonType.Lottery:
                        if (!RemoteConfig.LotteryUnavailable)
                        {
                            desc = CreateButtonDesc(MiniButtonType.Lottery, Language.Get("LOTTERY_MINI_BUTTON"));
                            desc.Action = delegate ()
                            {
                                AddButtonPrefsWeight(MiniButtonType.Lottery, 2);
                                LogButtonClick(MiniButtonType.Lottery);
                                UIDialogLottery.Instantiate(true);
                            };
                            desc.GetUnread = delegate ()
                            {
                                // The badge shows the ticket count, or 0 when account info is not
                                // loaded.
                                return Account.instance.Info != null ? Account.instance.Info.LotteryTicketsNum : 0;
                            };
                        }
                        break;

                    case MiniButtonType.DailyBonus:
                        // Also requires marathon data on the account.
                        if (!RemoteConfig.DailyBonusUnavailable && Account.instance.MarathonInfo != null)
                        {
                            desc = CreateButtonDesc(MiniButtonType.DailyBonus, Language.Get("DAILY_BONUS_MINI_BUTTON"));
                            desc.Action = delegate ()
                            {
                                AddButtonPrefsWeight(MiniButtonType.DailyBonus, 2);
                                LogButtonClick(MiniButtonType.DailyBonus);
                                UIDialogMarathon.Instantiate(false);
                            };
                        }
                        break;

                    case MiniButtonType.MoreGames:
                        if (UIDialogMoreApps.CanShow)
                        {
                            desc = CreateButtonDesc(MiniButtonType.MoreGames, Language.Get("MORE_GAMES_TITLE"));
                            desc.Action = delegate ()
                            {
                                AddButtonPrefsWeight(MiniButtonType.MoreGames, 2);
                                LogButtonClick(MiniButtonType.MoreGames);
                                UIDialogMoreApps.Instantiate();
                            };
                        }
                        break;
                }
                if (desc != null)
                {
                    // The type is assigned here, not in CreateButtonDesc.
                    desc.ButtonType = buttonDesc.ButtonType;
                    result.Add(desc);
                }
                else
                {
                    _Layout.Remove(buttonDesc);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the store tab for free offers: Chips if it has offers, otherwise Coins, otherwise
    /// None. It also returns None when there is no PaymentManager.
    /// </summary>
    private static UIStore.PageType GetTabToOpenOffers()
    {
        if (PaymentManager.Instance != null)
        {
            if (PaymentManager.Instance.HasOffers(StoreItem.ItemType.CHIPS))
            {
                return UIStore.PageType.Chips;
            }
            if (PaymentManager.Instance.HasOffers(StoreItem.ItemType.COINS))
            {
                return UIStore.PageType.Coins;
            }
        }
        return UIStore.PageType.None;
    }

    /// <summary>
    /// Coroutine that shows a hint dialog for 3 seconds and removes it if it still exists. It then
    /// opens a URL built from AppConfig values and the account ID, and only after that runs
    /// _Finish.
    /// </summary>
    private System.Collections.IEnumerator OpenBonus(Action _Finish)
    {
        UIDialogModal dialog = null;
        dialog = UIDialogModal.Instantiate("bonus_hint", new Rect(0f, 0f, 400f, 130f), (_DialogRect) =>
            UIWindowFrame.Create(null, "window", _DialogRect, (_Frame, _FrameRect) =>
            {
                Rect titleRect = new Rect(_FrameRect);
                titleRect.height = 20f;
                UIText.Create(_Frame, "title", titleRect, Language.Get("BONUS_HINT_TITLE"), UIRender.GetStyle("dialog_title"));

                Rect textRect = new Rect(_FrameRect);
                textRect.y += 40f;
                UIText.Create(_Frame, "text", textRect, Language.Format("BONUS_HINT_TEXT", AppConfig.LOCALIZED_TITLE_NAME), UIRender.GetStyle("dialog_message"));
                return _DialogRect;
            }, null), UIDialogModal.PropertyFlag.Recenter | UIDialogModal.PropertyFlag.CreateBackground);
        yield return new WaitForSeconds(3f);
        if (dialog.IsNotNULL())
        {
            dialog.Remove();
        }
        string url = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/a/?uid={1}&type={2}&c=none&callback={3}", new object[]
        {
            AppConfig.AUTOMATION_DOMAIN_NAME,
            Account.instance.ID,
            AppConfig.CLIENT_TYPE,
            AppConfig.DEFAULT_URL_SCHEME
        });
        Print.Log("Get bonus: " + url);
        UrlProcessor.Open(url, true, null, null, null, null);
        if (_Finish != null)
        {
            _Finish();
        }
        yield break;
    }

    /// <summary>
    /// Reports a click under its analytics name together with the current weights of all shown
    /// buttons; a type missing from the name table only logs a warning.
    /// </summary>
    private void LogButtonClick(MiniButtonType _Type)
    {
        var names = GetButtonNamesDict();
        if (!names.ContainsKey(_Type))
        {
            Print.LogWarning(string.Format("Unknown name for minibutton: {0}", _Type));
            return;
        }
        StatisticManager.LogUIMinibuttonClick(names[_Type], GetAllMinibuttonWeights());
    }

    /// <summary>
    /// Current effective weight: the remote base (0 if the type is absent from the remote list)
    /// plus the stored weight, so it includes clicks since the last rebuild.
    /// </summary>
    private int GetButtonWeight(MiniButtonType _Type)
    {
        MiniButtonDesc desc = MinibuttonBaseWeights.FirstOrDefault(_btn => _btn.ButtonType == _Type);
        int weight = desc != null ? desc.Weight : 0;
        return GetButtonPrefsWeight(_Type) + weight;
    }

    /// <summary>
    /// Maps analytics name to current weight for the buttons in the last layout only, skipping
    /// unnamed types with a warning.
    /// </summary>
    private Dictionary<string, int> GetAllMinibuttonWeights()
    {
        var result = new Dictionary<string, int>();
        var names = GetButtonNamesDict();
        foreach (var layoutButton in m_ButtonsLayout)
        {
            if (!names.ContainsKey(layoutButton.ButtonType))
            {
                Print.LogWarning(string.Format("Unknown name for minibutton: {0}", layoutButton.ButtonType));
                continue;
            }
            result.Add(names[layoutButton.ButtonType], GetButtonWeight(layoutButton.ButtonType));
        }
        return result;
    }

    /// <summary>
    /// The stored key is the prefix plus the enum name, e.g. MINIBUTTON_WEIGHT_Store.
    /// </summary>
    private static int GetButtonPrefsWeight(MiniButtonType _Type)
    {
        return PlayerPrefsController.GetInt(MINIBUTTON_WEIGHT_KEY + _Type.ToString());
    }

    /// <summary>
    /// Reads, adds and writes back the stored weight; e.g. stored 4 plus 2 becomes 6.
    /// </summary>
    private static void AddButtonPrefsWeight(MiniButtonType _Type, int _Weight)
    {
        int prefsWeight = GetButtonPrefsWeight(_Type) + _Weight;
        PlayerPrefsController.SetInt(MINIBUTTON_WEIGHT_KEY + _Type.ToString(), prefsWeight);
    }

    /// <summary>
    /// Derives three style names from the button name and the HD flag; for Store in HD they are
    /// scroll_button_store_hd, casino_store_button_hd and scroll_button_store_icon_hd. The caller
    /// fills in ButtonType and the callbacks.
    /// </summary>
    private static ButtonDesc CreateButtonDesc(MiniButtonType _Type, string _Text)
    {
        string name = GetButtonName(_Type);
        ButtonDesc buttonDesc = new ButtonDesc
        {
            Style = UIRender.GetStyle(string.Format("scroll_button_{0}{1}", name, AppConfig.IS_HD ? "_hd" : string.Empty)),
            AdditionalStyle = UIRender.GetStyle(string.Format("casino_{0}_button{1}", name, AppConfig.IS_HD ? "_hd" : string.Empty)),
            Icon = UIRender.GetStyle(string.Format("scroll_button_{0}_icon{1}", name, AppConfig.IS_HD ? "_hd" : string.Empty)),
            Text = _Text
        };

        return buttonDesc;
    }

    /// <summary>
    /// Style-name fragments that differ from the analytics names in GetButtonNamesDict (Offerwall
    /// is free_chips here, scroll_button_freechips there), so the two tables are not
    /// interchangeable. Unknown types give an empty fragment.
    /// </summary>
    private static string GetButtonName(MiniButtonType _Type)
    {
        switch (_Type)
        {
            case MiniButtonType.Bonus:
                return "get_bonus";
            case MiniButtonType.DailyBonus:
                return "daily_bonus";
            case MiniButtonType.Lottery:
                return "lottery";
            case MiniButtonType.MoreGames:
                return "more_games";
            case MiniButtonType.Offerwall:
                return "free_chips";
            case MiniButtonType.SignIn:
                return "signin";
            case MiniButtonType.Store:
                return "store";
            case MiniButtonType.Tournaments:
                return "tournaments";
            case MiniButtonType.Tutorial:
                return "tutorial";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Builds a new dictionary on each call; these are the analytics names used by LogButtonClick
    /// and GetAllMinibuttonWeights.
    /// </summary>
    private static Dictionary<MiniButtonType, string> GetButtonNamesDict()
    {
        return new Dictionary<MiniButtonType, string>
        {
            {MiniButtonType.SignIn, "scroll_button_signin"},
            {MiniButtonType.Tutorial, "scroll_button_tutorial"},
            {MiniButtonType.Tournaments, "scroll_button_tournaments"},
            {MiniButtonType.Bonus, "scroll_button_get_bonus"},
            {MiniButtonType.Store, "scroll_button_store"},
            {MiniButtonType.Offerwall, "scroll_button_freechips"},
            {MiniButtonType.Lottery, "scroll_button_lottery"},
            {MiniButtonType.DailyBonus, "scroll_button_daily_bonus"},
            {MiniButtonType.MoreGames, "scroll_button_moregames"}
        };
    }

    /// <summary>
    /// Descriptor handed to CreateButtonConfig. GetUnread is set only for Tournaments and Lottery
    /// and stays null for every other type.
    /// </summary>
    protected class ButtonDesc
    {
        public MiniButtonType ButtonType;
        public UIStyle Style;
        public UIStyle AdditionalStyle;
        public UIStyle Icon;
        public string Text;
        public Action Action;
        public Func<int> GetUnread;
    }
}
