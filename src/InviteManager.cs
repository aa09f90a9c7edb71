/*
 * Fetches the player's invite programs from the automation server and sends invites by SMS, e-mail
 * or the current social network. The public API is static, and the instance set in Awake is only
 * stored. LoadInviteInfo makes an HTTP GET and calls at most one of its two callbacks. The
 * parameterless InviteBySocial chains that load into the overload that takes a redeem value. That
 * overload picks between a friend-list dialog and a direct invite promise, depending on what the
 * active social manager implements.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InviteManager : MonoBehaviour
{
    public static InviteManager instance;
    static Action<List<InviteInfo>> m_LoadSuccessCallback;
    static Action m_LoadFailedCallback;
    static Action m_SMSAvailabilityCallback, m_EMailAvailabilityCallback, m_SocialAvailabilityCallback;

    /// <summary>
    /// The static constructor runs before the first use of any static member, so the first touch of
    /// this class triggers PluginUtility.CreateSinglton for it.
    /// </summary>
    static InviteManager()
    {
        PluginUtility.CreateSinglton<InviteManager>();
    }

    void Awake()
    {
        instance = this;
    }

    public static bool IsSupport { get { return false; } }
    public static bool IsSMSAvailable { get { return SmsProviderPlugin.IsSMSComposerAvailable(); } }
    public static bool IsEmailAvailable { get { return true; } }
    /// <summary>
    /// True only when the active SocialManager implements IFriendsInviter, the same test
    /// InviteBySocial(string) makes before doing anything.
    /// </summary>
    public static bool IsSocialAbailable { get { return SocialManager.Instance is IFriendsInviter; } }

    public static void LoadInviteInfo(Action<List<InviteInfo>> _Success, Action _Failed)
    {
        // Without account info no request is made, and _Failed runs synchronously before this
        // method returns.
        if (Account.instance.Info == null)
        {
            if (_Failed != null)
                _Failed();

            return;
        }

        var fmt = AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/invite_info.php?json=1&{1}";
        var url = string.Format(fmt, AppConfig.AUTOMATION_DOMAIN_NAME, Utility.GetRequestParams(false));

        HttpManager.GET("invite programs list", url, (HttpManager.Request www) =>
        {
            var infos = new List<InviteInfo>();
            if (string.IsNullOrEmpty(www.Error))
            {
                try
                {
                    var json = MiniJSON.Deserialize(www.Text) as IDictionary;
                    // A missing or non-list "result" also ends in a success call with an empty
                    // list.
                    var result = json["result"] as List<object>;
                    if (result != null)
                    {
                        for (int i = 0; i < result.Count; i++)
                        {
                            var prog = result[i] as IDictionary<string, object>;
                            var name = ((string)prog["name"]).ToLowerInvariant();
                            var descr = (string)prog["desc"];
                            var max = (int)Convert.ToDouble(prog["max"]);
                            var progress = int.Parse((string)prog["progress"]);
                            var text = (string)prog["text"];
                            var redeem = (string)prog["redeem"];

                            // The lower-cased name is what InviteInfo.IsSupport checks, and
                            // unsupported programs are skipped without failing the load.
                            if (!InviteInfo.IsSupport(name))
                                continue;

                            infos.Add(new InviteInfo { Name = name, Descr = descr, DefText = text, Max = max, Progress = progress, Redeem = redeem });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Print.LogError(ex.ToString());
                    infos = null;
                }
            }

            if (infos != null)
            {
                if (_Success != null)
                    _Success(infos);
            }
            else
            {
                if (_Failed != null)
                    _Failed();
            }
        }, false, true);
    }

    public static void InviteBySMS(string _Redeem)
    {
        var txt = Language.Format("FRIENDS_INVITE_DIALOG_SMS_TEXT", _Redeem, AppConfig.LOCALIZED_TITLE_NAME);
        SmsProviderPlugin.ShowSMSComposer(txt);
    }

    public static void InviteByEMail(string _Redeem)
    {
        var topic = Language.Format("FRIENDS_INVITE_DIALOG_EMAIL_TITLE", AppConfig.LOCALIZED_TITLE_NAME);
        var text = Language.Format("FRIENDS_INVITE_DIALOG_EMAIL_TEXT", _Redeem);

        HWUtils.ShowEmailComposer(null, topic, text, Utility.PrepareImageForEMailInvite());
    }

    public static void InviteBySocial(string _Redeem)
    {
        // If the active social manager is not an IFriendsInviter, this call does nothing at all.
        var social = SocialManager.Instance as IFriendsInviter;
        if (social != null)
        {
            // Friend-list managers are handed to UIDialogFriendListInvite; all others invite
            // directly through a promise while a processing overlay is shown.
            if (social is FriendListProviderSocialManager)
            {
                UIDialogFriendListInvite.Instantiate(_Redeem, social as FriendListProviderSocialManager);
            }
            else
            {
                UIProcessing.Instantiate();

                var prom = social.InviteFriends(_Redeem, null);
                prom.OnSuccess(() =>
                {
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, SocialManager.Instance.SocialName, Language.Get("FRIENDS_DIALOG_GAME_INVITE_SUCCESS"), true, UIDialog.BehaviourType.HideIfHidden, true);
                });

                prom.OnFail(() =>
                {
                    UIDialogText.Instantiate(
                        UIDialogModal.DEFAULT_ID,
                        Language.Get("ERROR"),
                        Language.Format("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK", SocialManager.Instance.SocialName),
                        true,
                        UIDialog.BehaviourType.HideIfHidden,
                        false
                    );
                    StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK");
                });

                // The overlay shown above is torn down only in this handler, not in the success or
                // fail handlers.
                prom.OnResolved(() =>
                {
                    UIProcessing.DestroyInstance();
                });
            }
        }
    }

    public static void InviteBySocial()
    {
        UIProcessing.Instantiate();
        LoadInviteInfo((List<InviteInfo> _Info) =>
        {
            UIProcessing.DestroyInstance();

            // Picks the first program whose Progress is below Max, or else the first entry; for
            // example [5/5, 2/10] gives the second and [5/5, 3/3] the first. Only an empty list,
            // such as the one a transport error produces, reaches the error branch.
            InviteInfo invInfo = _Info.Count > 0 ? _Info[0] : null;
            foreach (var info in _Info)
            {
                if (info.Progress < info.Max)
                {
                    invInfo = info;
                    break;
                }
            }

            if (invInfo != null)
            {
                InviteBySocial(invInfo.Redeem);
            }
            else
            {
                UIDialogText.Instantiate("InviteDialog", Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
                StatisticManager.LogErrorMessage("ERROR_SOCIAL_INVITE");
            }
        }, () =>
        {
            // A load failure ends the same way as the empty-list case, with the same dialog and
            // statistics key.
            UIProcessing.DestroyInstance();
            UIDialogText.Instantiate("InviteDialog", Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
            StatisticManager.LogErrorMessage("ERROR_SOCIAL_INVITE");
        });
    }
}
