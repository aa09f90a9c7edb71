/*
 * Popup buttons, each a caption with an Action, and the popup show modes.
 */
using System;

public struct PopupButton
{
    public string Caption;
    public Action Action;
}
public enum PopupShowType
{
    DEFAULT,
    PERMANENT,
    IF_HAVE_BADGE,
    NOT_CLICKABLE,
    Active,
    AppearAnimation
}
