/*
 * A raise screen button that calls HWUtils.PreferCustomBottomEdges with true when it becomes
 * enabled, or when its type leaves Disabled while it is active. It calls it with false on the
 * reverse changes, while the button is not of a disabled type.
 */
using UnityEngine;

public class GUIPokerRaiseScreenButton : GUIPokerScreenButton
{
    public GUIPokerRaiseScreenButton()
    {
    }

    public static GUIPokerRaiseScreenButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _ControlImageStyle = null)
    {
        GUIPokerRaiseScreenButton result = UITools.CreateObject<GUIPokerRaiseScreenButton>(_Group, _ID);
        result.Create(_Group, _ID, _Rect, GUIPokerScreenButton.ButtonType.Text, null, null, _Text, string.Empty, null, _ControlImageStyle);
        return result;
    }

    public override ButtonType CurrentType
    {
        get { return base.CurrentType; }
        set
        {
            // Only a change in disabled-ness on an active object calls HWUtils; switching between
            // two enabled types, or changing while inactive, does not.
            if (gameObject.activeSelf && IsDisabledType(CurrentType) != IsDisabledType(value))
                HWUtils.PreferCustomBottomEdges(!IsDisabledType(value));
            base.CurrentType = value;
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        if (!IsDisabledType(CurrentType))
            HWUtils.PreferCustomBottomEdges(true);
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        if (!IsDisabledType(CurrentType))
            HWUtils.PreferCustomBottomEdges(false);
    }

    private bool IsDisabledType(ButtonType _ButtonType)
    {
        // Disabled is a flag, so combined types such as Disabled | Darkened count as disabled.
        return (_ButtonType & ButtonType.Disabled) != 0;
    }
}
