/*
 * Implements the Facebook side of the social layer on the Facebook Unity SDK. Each protected Do*
 * method wraps one SDK call in a Deferred, and that Deferred is resolved or failed from the SDK
 * callback. Login, logout and event logging are chained on Init(), so they run only after
 * initialisation succeeds. Currency info comes from a single Graph request whose promise is cached
 * in m_CurrencyInfo and shared by later callers. Any reply that cannot be read falls back to USD
 * with a multiplier of 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Promises;
using UnityEngine;

public class FBSDKSocialManager : FBSocialManager, ISocialMobileTracker, ISocialPayment
{
    //====================================================
    // Consts
    //====================================================
    private const string FACEBOOK_API_VERSION = "v2.7";

    //====================================================
    // Fields
    //====================================================
    private Deferred<CurrencyInfo> m_CurrencyInfo;

    //====================================================
    // Properties
    //====================================================
    public override bool IsLoginValid
    {
        get { return FB.IsLoggedIn; }
    }

    //====================================================
    // ISocialPayment implementation
    //====================================================
    public Promise<CurrencyInfo> GetCurrency()
    {
        // Later calls skip this block and get the same promise back.
        if(m_CurrencyInfo == null)
        {
            // Holds the raw Graph reply captured in OnSuccess, because the Then continuation below
            // takes no argument.
            object currencyInfo = null;
            m_CurrencyInfo = GraphRequest("/me/?fields=currency", null, Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK"))
                .OnSuccess(_CurrencyInfo => currencyInfo = _CurrencyInfo)
                .Then(() =>  {
                    var result = new Deferred<CurrencyInfo>();
                    try
                    {
                        var resultDictionary = currencyInfo as IDictionary;
                        if(resultDictionary != null)
                        {
                            var currencyData = resultDictionary["currency"] as IDictionary;
                            if(currencyData != null)
                            {
                                // Missing fields fall back to defaults, and usd_exchange_inverse
                                // becomes 1 when it is absent.
                                var currencyCode = currencyData.Contains("user_currency") ? (string)currencyData["user_currency"] : string.Empty;
                                var multiplier = currencyData.Contains("usd_exchange_inverse") ? (double)currencyData["usd_exchange_inverse"] : 1;
                                // A code not listed in CurrencyInfo.Formats is thrown and ends in
                                // the catch below.
                                if(!CurrencyInfo.Formats.ContainsKey(currencyCode))
                                {
                                    throw new Exception("FacebookSocialManager: Unsupported currency code " + currencyCode);
                                }
                                result.Success(new CurrencyInfo(currencyCode, multiplier));
                            }
                            else
                            {
                                throw new Exception("FacebookSocialManager: Cant find curreny info");
                            }
                        }
                        else
                        {
                            throw new Exception("FacebookSocialManager: Cant find curreny info");
                        }
                    }
                    catch(Exception ex)
                    {
                        // Each failure in this block, including the exceptions thrown above, is
                        // logged and turned into a success with USD at multiplier 1, so this
                        // continuation itself never rejects.
                        Print.LogError("FacebookSocialManager: Cant parse currency info: " + ex.Message);
                        result.Success(new CurrencyInfo("USD", 1));
                    }
                    return result;
                });
        }
        return m_CurrencyInfo;
    }

    public Promise Pay(string _ItemID)
    {
        return null;
    }

    //====================================================
    // ISocialMobileTracker implementation
    //====================================================
    public void LogEvent(string _Event, Dictionary<string, object> _Paramters)
    {
        // The event is queued behind Init, so logging before the SDK is ready still reaches it
        // once initialisation succeeds. No value to sum is passed, only the parameters.
        Init().OnSuccess(() => FB.LogAppEvent(_Event, null, _Paramters));
    }

    public void LogPurchase(double _Amount, string _Currency)
    {
        // The SDK's LogPurchase takes a float, so the amount is narrowed.
        Init().OnSuccess(() => FB.LogPurchase((float)_Amount, _Currency));
    }
    
    //====================================================
    // Protected functions
    //====================================================
    protected override Deferred DoInit()
    {
        // Resolved only from the SDK's init callback, so everything chained on Init waits for it.
        var init = new Deferred();

        // Set before FB.Init so that the version is in place before the first Graph call.
        FB.GraphApiVersion = FACEBOOK_API_VERSION;
        FB.Init(AppConfig.FACEBOOK_APP_ID, null, true, true, true, false, true, null, "en_US", null, 
            ()=> init.Success()
        );

        return init;
    }

    protected override Deferred<string> DoLogin()
    {
        return Init().Then(() => {
            var login = new Deferred<string>();

            // An existing session resolves at once without opening the SDK login dialog.
            if(!IsLoginValid)
            {
                FB.LogInWithReadPermissions(ReadPermissions, _LoginResult => {
                    if(_LoginResult.Cancelled)
                    {
                        // A cancellation fails with the raw key USER_CANCELLED_LOGIN rather than
                        // localised text, which keeps it distinct from the localised error below.
                        login.Fail("USER_CANCELLED_LOGIN");
                    }
                    else if(!string.IsNullOrEmpty(_LoginResult.Error))
                    {
                        login.Fail(Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK"));
                    }
                    else
                    {
                        login.Success();
                    }
                });
            }
            else
            {
                login.Success();
            }

            return login;
        });
    }

    /// <summary>
    /// Polls every frame until the SDK reports logged out, then invokes the callback if one was
    /// given.
    /// </summary>
    private IEnumerator WaitFBLogout(Action _Callback)
    {
        yield return new WaitUntil(() => !FB.IsLoggedIn);
        if(_Callback != null)
        {
            _Callback();
        }
    }

    protected override Deferred<string> DoLogout()
    {
        return Init().Then(() => {
            FB.LogOut();
            var result = new Deferred<string>();
            // The returned Deferred resolves only once FB.IsLoggedIn turns false, not right after
            // LogOut.
            StartCoroutine(WaitFBLogout(result.Success));
            return result;
        });
    }

    protected override Deferred<string> DoInviteFriends(Dictionary<string, object> _Params)
    {
        var showDialog = new Deferred<string>();

        // The optional message, to and title keys map to the AppRequest arguments. A missing key
        // passes null, and to becomes a one-recipient array.
        FB.AppRequest(
            _Params.ContainsKey("message") ? (string)_Params["message"] : null,
            _Params.ContainsKey("to") ? new[] {(string)_Params["to"]} : null,
            null,
            null,
            null,
            null,
            _Params.ContainsKey("title") ? (string)_Params["title"] : null,
            _Result => {
                if(_Result.Cancelled)
                {
                    showDialog.Cancel(string.Empty);
                }
                else if(!string.IsNullOrEmpty(_Result.Error))
                {
                    showDialog.Fail(Language.Get("ERROR_INVITE_FACEBOOK"));
                }
                else if(!_Result.ResultDictionary.ContainsKey("request"))
                {
                    showDialog.Cancel(string.Empty);
                }
                else
                {
                    // Resolves with the request id from the SDK result.
                    showDialog.Success((string)_Result.ResultDictionary["request"]);
                }
            }
        );
        return showDialog;
    }

    protected override Deferred<string> DoUploadScreenshot(string _Link)
    {
        var shareScreenshot = new Deferred<string>();

        // _Link must be an absolute URI, because new Uri throws on a relative or malformed string
        // before the dialog opens.
        FB.ShareLink(new Uri(_Link), string.Empty, string.Empty, null,  _Result => {
                if(_Result.Cancelled)
                {
                    shareScreenshot.Cancel(string.Empty);
                }
                else if(!string.IsNullOrEmpty(_Result.Error))
                {
                    Print.LogError("Can't upload screenshot to Facebook " + _Result.Error);
                    // The user sees a generic localised message naming SocialName, and the SDK
                    // error goes only to the log.
                    shareScreenshot.Fail(Language.Format("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK", SocialName));
                }
                else
                {
                    shareScreenshot.Success();
                }
            }
        );
        return shareScreenshot;
    }

    protected override string GetAccessToken()
    {
        // Returns an empty string instead of null when there is no session.
        return AccessToken.CurrentAccessToken == null ? string.Empty : AccessToken.CurrentAccessToken.TokenString;
    }

    protected override Deferred<object> DoGraphRequest(string _Request, Dictionary<string, string> _Params, string _CustomError)
    {
        var getGraph = new Deferred<object>();

        FB.API(_Request, HttpMethod.GET, _Result => {
                // Cancellation, an error string or a missing result dictionary all fail with the
                // caller's _CustomError. On success the parsed dictionary is passed on as object.
                if(_Result.Cancelled || !string.IsNullOrEmpty(_Result.Error) || _Result.ResultDictionary == null)
                {
                    getGraph.Fail(_CustomError);
                }
                else
                {
                    getGraph.Success(_Result.ResultDictionary);
                }
            }, _Params
        );

        return getGraph;
    }

    protected override List<object> GetSessionPermissions()
    {
        // Permissions are boxed to object to match the base class's List<object> return type.
        return AccessToken.CurrentAccessToken.Permissions.Cast<object>().ToList();
    }

    protected override Deferred<string> DoRequestPermissions(string[] _Permissions, string _CustomError)
    {
        var getPermissions = new Deferred<string>();

        // Extra permissions are requested through the read-permission login flow, and any
        // cancellation or error fails with _CustomError.
        FB.LogInWithReadPermissions(_Permissions, _Result => {
                if(_Result.Cancelled || !string.IsNullOrEmpty(_Result.Error))
                {
                    getPermissions.Fail(_CustomError);
                }
                else
                {
                    getPermissions.Success();
                }
            });
        
        return getPermissions;
    }
}
