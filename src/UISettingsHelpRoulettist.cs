/*
 * Builds the roulette version of the settings/help window: Create makes the node under a parent
 * and runs the inherited setup, and the override supplies a roulette help page as the help center.
 */
using System;
using UnityEngine;


public class UISettingsHelpRoulettist : UISettingsHelpGarbetia
{
    #region CREATION

    public static UISettingsHelpRoulettist Create(UINode _Parent, string _ID, Rect _Rect,
                                                UISettingsHelp.WindowType _Type, System.Enum _Start,
                                                System.Action _CloseAction, bool _Preload, GameID _GameID)
    {
        UISettingsHelpRoulettist _new = UITools.CreateObject<UISettingsHelpRoulettist>(_Parent, _ID);
        _new.Create(_Rect, _Type, _Start, _CloseAction, _Preload, _GameID);

        return _new;
    }

    #endregion


    #region OVERRIDING

    protected override UINode CreateHelpCenter(UINode _Group, string _ID, Rect _Rect)
    {
        return UIHelpCenterRoulettePage.Create(_Group, _ID, _Rect);
    }
    #endregion
}
