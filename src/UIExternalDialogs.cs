/*
 * Builds modal dialogs that each wrap a content widget in a window frame: a gift shop, an invite,
 * a language list, a login reward account switch, a lottery, a marathon and a special marathon
 * offer. Most of them declare a null dialog local, capture it in a close lambda and then assign it
 * from UIDialogModal.Instantiate, so the content's callbacks can dismiss the dialog that holds
 * them. The lottery and marathon dialogs first show a processing overlay and send a GameClient
 * request, then build the dialog from the response or error callback. The gift shop keeps one
 * static instance that is reconfigured rather than rebuilt while its dialog exists, and ties its
 * visibility to a holder node through Observe and Unobserve.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Network.Packets;

/// <summary>
/// Keeps a single shop dialog; its close path only disables it, so a later Instantiate can
/// re-enable it with new targets and callbacks.
/// </summary>
public class UIDialogGiftsShop: INodeObservable
{
    static private UIDialogGiftsShop m_Instance;

    private UIDialogModal     m_Dialog;
    private UIGiftsShop       m_Shop;
    /// <summary>
    /// Holder node this instance observes; when the holder is destroyed, OnDestroyObserver hides
    /// the dialog.
    /// </summary>
    private UINodeObserver    m_Holder;
    /// <summary>
    /// Per-opening callbacks, replaced on each reuse so only the latest caller receives results.
    /// </summary>
    private System.Action<Gift>   m_Success;
    private System.Action<bool>   m_Failed;

    public static string ID
    {
        get
        {
            return "UIDialogGiftsShop";
        }
    }

    /// <summary>
    /// With _IsOnlyInitializing the dialog is created or updated but left hidden.
    /// </summary>
    public static void Instantiate(UINodeObserver _Holder, PlayerInfo[] _Targets, System.Action<Gift> _Success = null, System.Action<bool> _Failed = null,
        bool _IsOnlyInitializing = false)
    {
        if (m_Instance != null)
        {
            // A destroyed dialog node makes the cached instance stale, so it is dropped and a new
            // one is built below.
            if (m_Instance.m_Dialog.IsNULL())
            {
                m_Instance = null;
            }
            else
            {
                // Hidden before reconfiguring, so when only initializing it stays hidden after the
                // update.
                m_Instance.m_Dialog.Disable(true);
                m_Instance.m_Success = _Success;
                m_Instance.m_Failed = _Failed;

                m_Instance.m_Shop.Targets = _Targets;
                m_Instance.m_Shop.Holder = _Holder;

                m_Instance.SetHolder(_Holder);

                if (!_IsOnlyInitializing)
                {
                    m_Instance.m_Dialog.Enable();
                }

                return;
            }
        }

        // Declared before close so the lambda captures the variable, which is assigned only after
        // UIDialogModal.Instantiate returns; close checks IsNotNULL in case it runs before that.
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Disable(false);
            }
        };

        // The instance must exist before the dialog is built, because the builder lambda writes
        // m_Instance.m_Shop and the shop callbacks call into m_Instance.
        m_Instance = new UIDialogGiftsShop()
        {
            m_Success   = _Success,
            m_Failed    = _Failed
        };

        // Width is the camera width minus 40, and height is capped at 580: a camera 700 high gives
        // min(580, 640) = 580, and one 500 high gives 440.
        dialog = UIDialogModal.Instantiate(ID, new UISize(UICamera.width - 40.0f, Mathf.Min(580.0f, UICamera.height - 60.0f)), (Rect _DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, Rect _FrameRect) =>
            {
                m_Instance.m_Shop = UIGiftsShop.Create(_Frame, "shop", _FrameRect, _Targets, (Gift _Gift) =>
                {
                    // The success callback reads m_Instance when it runs, so after a reuse the
                    // gift goes to the most recently supplied callback.
                    m_Instance.Success(_Gift);

                    close();
                }, (bool _OpenStore) =>
                {
                    m_Instance.Failed(_OpenStore);

                    // A failure closes the dialog only when the store is to be opened; otherwise
                    // the shop stays on screen.
                    if (_OpenStore)
                    {
                        close();
                    }
                }, _Holder);

                return m_Instance.m_Shop.Rect;
            }, close);
        });

        m_Instance.m_Dialog = dialog;

        m_Instance.SetHolder(_Holder);

        // A newly built dialog is hidden at once through close, which disables it without removing
        // it, so the next Instantiate finds it and only re-enables it.
        if (_IsOnlyInitializing)
        {
            close();
        }
    }

    /// <summary>
    /// Removes the dialog node but leaves m_Instance set; Instantiate discards the instance once
    /// its dialog tests IsNULL.
    /// </summary>
    public static void DestroyInstance()
    {
        if (m_Instance != null)
        {
            m_Instance.Dispose();
        }
    }

    #region INodeObservable
    /// <summary>
    /// Hides rather than removes, so the instance remains reusable.
    /// </summary>
    public void OnDestroyObserver()
    {
        if (m_Dialog.IsNotNULL())
        {
            m_Dialog.Disable(false);
        }
    }
    #endregion

    private void Success(Gift _Property)
    {
        if (m_Success != null)
        {
            m_Success(_Property);
        }
    }

    private void Failed(bool _OpenStore)
    {
        if (m_Failed != null)
        {
            m_Failed(_OpenStore);
        }
    }

    /// <summary>
    /// Remove(true) deletes the node, unlike the close lambda, which only disables it.
    /// </summary>
    void Dispose()
    {
        if (m_Dialog.IsNotNULL())
        {
            m_Dialog.Remove(true);
        }
    }

    /// <summary>
    /// The old holder is unobserved before the new one is observed, so at most one holder notifies
    /// this instance; a null holder leaves it unobserved.
    /// </summary>
    void SetHolder(UINodeObserver _Holder)
    {
        if (m_Holder != null)
        {
            m_Holder.Unobserve(this);
        }

        m_Holder = _Holder;

        if (m_Holder != null)
        {
            m_Holder.Observe(this);
        }
    }
}

public class UIDialogInvite
{
    static private System.Action m_DisablingActionAtClosingDialog = null;

    /// <summary>
    /// Loads the invite list and opens the entry whose Name matches; if nothing matches or loading
    /// fails, the friends menu opens on its Invite page.
    /// </summary>
    public static void Instantiate(string _Name)
    {
        InviteManager.LoadInviteInfo((List<InviteInfo> _Info) =>
        {
            var dialog = default(UIDialogModal);

            // The loop does not stop at a match, so every entry with that name creates a dialog
            // and the last one is kept in dialog.
            foreach(var info in _Info)
            {
                if (info.Name == _Name)
                {
                    dialog = Instantiate(info);
                }
            }
            
            if (dialog.IsNULL())
            {
                MenuFriends.Instantiate(UIFriends.PageType.Invite);
            }
        }, 
        () =>
        {
            MenuFriends.Instantiate(UIFriends.PageType.Invite);
        });
    }
        
    /// <summary>
    /// Close removes the dialog, so each call builds a fresh one.
    /// </summary>
    public static UIDialogModal Instantiate(InviteInfo _Info)
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        dialog = UIDialogModal.Instantiate(UIInvite.ID, new UISize(918.0f, 578.0f), (Rect _DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, Rect _FrameRect) => 
            {
                var invite = UIInvite.Create(_Frame, "avatar", _FrameRect, _Info);
                
                return invite.Rect;
            }, close);
        });

        return dialog;
    }
}

public class UIDialogLanguageList
{
    public static void Instantiate()
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        // HD uses a fixed 900 by 600; otherwise the viewport size minus 60 in each dimension. The
        // list receives close so it can dismiss itself.
        dialog = UIDialogModal.Instantiate(UILanguageList.ID, AppConfig.IS_HD? new UISize(900.0f, 600.0f) : new UISize(UICamera.viewPort.width - 60.0f, UICamera.viewPort.height  - 60.0f), (Rect _DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, Rect _FrameRect) => 
            {
                var list = UILanguageList.Create(_Frame, "list", _FrameRect, close);

                return list.Rect;
            }, close);
        });
    }
}

public class UIDialogLoginRewardSwitchAccount
{
    public static string ID
    {
        get
        {
            return "UIDialogLoginRewardSwitchAccount";
        }
    }

    public static UIDialogModal Instantiate(PlayerInfo _SwithAccount, System.Action _OnSwitchAction)
    {
        UIDialogModal dialog = null;

        Action closeAction = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        // Logged on every call, before the dialog is built.
        StatisticManager.LogSocialLoginRewardDialogExistsShown();

        dialog = UIDialogModal.Instantiate(UIDialogSocialLoginReward.ID, new UISize(724.0f, 450.0f), (Rect _DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window_frame", _DialogRect, (UINode _Frame, Rect _FrameRect) => 
            {
                var reward = UILoginRewardSwitchAccount.Create(_Frame, "login_reward_switch_account_content", _FrameRect, _SwithAccount, closeAction, _OnSwitchAction);

                return reward.Rect;
            }, null, UIRender.GetStyle("dialog_login_reward_bg"), false, false);
        }, false);

        return dialog;
    }
}

public class UIDialogLottery
{
    private static Action<LotteryDesc> m_DisablingActionAtClosingDialog = null;
    private static Action<UINode> m_DisablingActionAtRemovingDialog = null;

    /// <summary>
    /// On success the dialog is built from the returned LotteryDesc; on error it is built with a
    /// null lottery only when _ShowWhenNoTickets is set, and otherwise nothing is shown.
    /// </summary>
    public static void Instantiate(bool _ShowWhenNoTickets)
    {
        UIProcessing.Instantiate();

        Action<LotteryDesc> createDialog = (LotteryDesc _Lottery) => 
        {
            Vector2 size = UIFancyWindow.StandardSize;
            // In HD both dimensions shrink to three quarters, so a standard width of 800 becomes
            // 600.
            if (AppConfig.IS_HD)
            {
                size *= 0.75f;
            }

            UIDialogModal dialog = null;
            Action close = () =>
            {
                if (dialog.IsNotNULL())
                {
                    dialog.Remove(false);
                }
            };

            // Unused assets are released before the dialog loads its content, and again when it is
            // removed.
            Resources.UnloadUnusedAssets();

            dialog = UIDialogModal.Instantiate("LotteriDialog", new UISize(size.x, size.y), (Rect _DialogRect) =>
            {
                // The pivot is shifted right by half the dialog width and holds the frame; it is
                // returned as the dialog content and also handed to UILottery.
                var pivot = UINode.Create(null, "dialog_pivot", new Rect(_DialogRect.width * 0.5f, 0.0f,
                    _DialogRect.width, _DialogRect.height), true);

                UIWindowFrame.Create(pivot, "window", pivot.RectInLCS, (UINode _Frame, Rect _FrameRect) =>
                {
                    return UILottery.Instantiate(_Frame, "Lottery", _FrameRect, _Lottery, close, pivot).Rect;
                }, close, new RectOffset(0, 0, 0, 0), UIRender.GetStyle("fancy_dialog_bg"), true, UIRender.GetStyle("fancy_dialog_bg_pattern"));

                return pivot;
            });

            dialog.OnRemove += (UINode _Node)=>
            {
                Resources.UnloadUnusedAssets();
            };
        };

        GameClient.instance.Send(new SeeLotteryTicket((LotteryDesc _Lottery) =>
        {
            // The overlay is destroyed first in both branches, so it never stays up over the
            // dialog or after an error.
            UIProcessing.DestroyInstance();

            createDialog(_Lottery);
        },
        (string _Error) => 
        {
            UIProcessing.DestroyInstance();

            Print.LogError(string.Format("Error see lottery ticket: {0}", _Error));

            if (_ShowWhenNoTickets)
            {
                createDialog(null);
            }
        }));
    }
}

public class UIDialogMarathon
{
    private static string ID
    {
        get
        {
            return "UIDialogMarathon";
        }
    }

    public static void Instantiate(bool _IsAutoOpenedDialog = true)
    {
        UIProcessing.Instantiate();

        // Marked shown before the request, so the flag is set even if the request fails.
        MarathonInfo.IsShown = true;

        GameClient.instance.Send(new SeeDailyBonus((MarathonInfo r) =>
        {
            Account.instance.MarathonInfo = r;
            UIProcessing.DestroyInstance();

            CreateDialog(_IsAutoOpenedDialog);
        }, (string _Error) => 
        {
            // On error the dialog is still built; only the update of Account.instance.MarathonInfo
            // is skipped.
            UIProcessing.DestroyInstance();

            CreateDialog(_IsAutoOpenedDialog);

            Print.LogError("See daily bonus error: " + _Error);
        }));
    }

    static private void CreateDialog(bool _IsAutoOpenedDialog)
    {
        UIDialogModal dialog = null;
        UIMarathon marathon = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        dialog = UIDialogModal.Instantiate(ID, new UISize(0.0f, 0.0f), (Rect _Rect) =>
        {
            return UIWindowFrame.Create(null, "windowFrame", _Rect, (UINode _Group, Rect _FrameRect) =>
            {
                marathon = UIMarathon.Create(_Group, "marathon", _FrameRect, _IsAutoOpenedDialog, close);

                return marathon.Rect;

            }, close);
        });

        // Sound is muted while the dialog is hidden and restored when it is shown; marathon is
        // null-checked because it is assigned only when the builder runs.
        dialog.OnHide += () =>
        {
            if (marathon.IsNotNULL())
            {
                marathon.SoundEnabled = false;
            }
        };

        dialog.OnShow += () =>
        {
            if (marathon.IsNotNULL())
            {
                marathon.SoundEnabled = true;
            }
        };
    }
}

public class UIDialogMarathonSpecial
{
    public static void Instantiate()
    {
        // Without a marathon bonus no dialog is created.
        if (PaymentManager.Instance.MarathonBonus == null)
        {
            return;
        }

        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        float scale = UIDialogModal.DEFAULT_SCALE;

        // Size is the scaled content plus fixed padding: at scale 1 that is 900 + 46 = 946 wide
        // and 482 + 90 = 572 high.
        dialog = UIDialogModal.Instantiate("UIDialogMarathonSpecial", new UISize(scale * 900.0f + 30.0f + 16.0f, 
            scale * 482.0f + 30.0f + 60.0f), (Rect _DialogRect) =>
        {
            var frame = UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, Rect _FrameRect) => 
            {
                return UIMarathonSpecial.Create(_Frame, "personal_offer", _FrameRect, PaymentManager.Instance.MarathonBonus, scale, close).Rect;
            },
            null, UIWindowFrame.STANDARD_PADDING, UIUtils.GetWindowFrameStyle(true), UIRender.GetStyle("dialog_background"), UIStyle.none, UIStyle.none);

            // The close button is added separately because the frame itself gets a null close
            // action.
            CreateDialogFrameButtonClose(frame, frame.RectInLCS, UIUtils.GetWindowFrameStyle(true), close);

            return frame;
        });
    }

    static private void CreateDialogFrameButtonClose(UINode _Group, Rect _Rect, UIStyle _Frame, Action _CloseAction)
    {
        Rect rect = _Frame.RemovePaddingFromRect(_Rect, UIStyleStateType.Normal);
        Vector2 size = AppConfig.IS_HD ? new Vector2(50.0f, 50.0f) : new Vector2(100.0f, 100.0f);
        Vector2 offset = new Vector2(20.0f, 20.0f);

        // The button straddles the padded frame's top-right corner: with the HD size 50 and offset
        // 20, x runs from xMax - 20 to xMax + 45 and y from yMax - 45 to yMax + 45.
        Rect buttonRect =  Rect.MinMaxRect(rect.xMax - offset.x, rect.yMax - size.y / 2.0f - offset.y,
                                           rect.xMax + size.x / 2.0f + offset.x, rect.yMax + size.y / 2.0f + offset.y);

        UIStyle buttonStyle = new UIStyle(UIRender.GetStyle("marathon_dialog_button_close"));
        // Content is shifted left by a quarter of the button size, 12.5 in HD and 25 otherwise.
        buttonStyle.ContentOffset = new Vector2(buttonStyle.ContentOffset.x - size.x / 4.0f, buttonStyle.ContentOffset.y);

        if (_Group.IsNotNULL())
        {
            // The group's touch area grows by half the button size plus the offset, 45 in HD and
            // 70 otherwise, matching how far the button extends past the frame edge.
            _Group.TouchOffset = _Group.TouchOffset.EnlargeAround(new RectOffs(0, size.x / 2.0f + offset.x, 0, size.y / 2.0f + offset.y));
        }

        UIButton.Create(_Group, "button_close", buttonRect, string.Empty, buttonStyle, _CloseAction, UIButtonHoverModificator.AppearingEffect);
    }
}
