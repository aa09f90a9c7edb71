using UnityEngine;
using System;

/// <summary>
/// A plugin to send out SMS messages.
/// </summary>
public class SmsProviderPlugin
{
    /// <summary>
    /// Determines whether the sms composer is available.
    /// </summary>
    public static bool IsSMSComposerAvailable()
    {
        // Like ShowSMSComposer, this has a platform check.
        if (Application.platform != RuntimePlatform.Android)
            return false;

        return m_SmsProvider.Call<bool>("isSMSComposerAvailable");
    }

    /// <summary>
    /// Shows the sms composer to send out an SMS message.
    /// </summary>
    /// <param name="_Body">The content of the message.</param>
    public static void ShowSMSComposer(string _Body)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        ShowSMSComposer(_Body, null);
    }

    /// <summary>
    /// Shows the sms composer to send out an SMS message to the recipients.
    /// </summary>
    /// <param name="_Body">The content of the message</param>
    /// <param name="_Recipients">The recipients of the message.</param>
    public static void ShowSMSComposer(string _Body, string [] _Recipients)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        string recipients = String.Empty;

        // With null or empty recipients, an empty string is sent. For {"1","2"} the result is
        // "smsto:1;2;", including the trailing semicolon.
        if ((_Recipients != null) && (_Recipients.Length > 0))
        {
            recipients = "smsto:";
            foreach (string r in _Recipients)
            {
                recipients += r + ";";
            }
        }
        m_SmsProvider.Call("showSMSComposer", recipients, _Body);
    }

    static AndroidJavaObject	m_SmsProvider	= null;
    /// <summary>
    /// Runs on first use of any member on every platform and creates the Java object on Android.
    /// </summary>
    static SmsProviderPlugin()
    {
        if (Application.platform == RuntimePlatform.Android)
            m_SmsProvider		= new AndroidJavaObject("com.casino.service.SmsProvider");
    }
}
