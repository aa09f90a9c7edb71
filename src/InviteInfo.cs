/*
 * Describes one friend-invite reward type and maps its name to localized text and UI styles. Only
 * the names chips, gold, vip and voice have styles; any other name gets null styles. IsSupport
 * decides separately which names are offered.
 */
using System;

/*=========================================================================================================================*/
public class InviteInfo
{
    //unique ID
    public string Name;

    //description of invite type
    public string Descr;

    //text on screen
    public string DefText;

    //max invites
    public int Max;

    //progress
    public int Progress;

    //redeem id
    public string Redeem;


    public InviteInfo()
    {

    }


    public string Text
    {
        // DefText is passed to Language.Get both as the key and as the third argument.
        get { return Language.Get(DefText, false, DefText); }
    }

    public UIStyle ButtonStyle
    {
        get
        {
            switch (Name)
            {
                case "chips":
                    return UIRender.GetStyle("friends_invite_button_chips");

                case "gold":
                    return UIRender.GetStyle("friends_invite_button_coins");

                case "vip":
                    return UIRender.GetStyle("friends_invite_button_vip");

                case "voice":
                    return UIRender.GetStyle("friends_invite_button_voice");

                default:
                    return null;
            }
        }
    }

    public UIStyle IconStyle
    {
        get
        {
            switch (Name)
            {
                case "chips":
                    // Chips is the only name with a platform-specific icon, used when
                    // AppConfig.IS_ODNOKLASSNIKI is set.
                    return UIRender.GetStyle(AppConfig.IS_ODNOKLASSNIKI ? "friends_invite_icon_chips_ok" : "friends_invite_icon_chips");

                case "gold":
                    return UIRender.GetStyle("friends_invite_icon_coins");

                case "vip":
                    return UIRender.GetStyle("friends_invite_icon_vip");

                case "voice":
                    return UIRender.GetStyle("friends_invite_icon_voice");

                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// vip follows AppConfig.SUPPORT_VIP and voice is never supported. Every other name, including
    /// unknown ones and null, counts as supported.
    /// </summary>
    public static bool IsSupport(string _Name)
    {
        switch (_Name)
        {
            case "vip":
                return AppConfig.SUPPORT_VIP;
                
            case "voice":
                return false;

            default:
                return true;
        }
    }
}
