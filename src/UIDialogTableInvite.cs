/*
 * Opens the table invite modal. When GameID is 0, IsSitngo is set and the weekly schedule has a
 * current entry, it returns the weekly tournament rating dialog instead. The frame's close calls
 * Remove(), while removal of the table calls Remove(true). That table handler is detached when the
 * dialog is removed.
 */
using UnityEngine;

public class UIDialogTableInvite
{
	public static string ID { get { return "UITableInvite"; } }

    public static UIDialogModal Instantiate(Table __Table)
    {
        if(__Table.GameID == 0 && __Table.IsSitngo)
        {
            var nextInfo = TournamentManager.Instance.WeeklySchedule.Current;
            if(nextInfo != null)
                return UIDialogWeeklyTournamentRating.Instantiate(nextInfo, true);
        }
        
        UIDialogModal dialog = null;
        
        System.Action animateClosing = delegate
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        // Unlike the frame's close, this handler passes true to Remove.
        System.Action<UINode> immediateClosing = delegate (UINode __Node)
        {
            if(dialog.IsNotNULL())
                dialog.Remove(true);
        };

        if(__Table.IsNotNULL())
            __Table.OnRemove += immediateClosing;

        dialog = UIDialogModal.Instantiate(ID,
            new UIDialogModal.CreateContentMethod(delegate (Rect _DialogRect)
            {
                return UIWindowFrame.Create(null, "window_invite", _DialogRect, delegate (UINode __Frame, Rect __FrameRect)
                {
                    var window = UITableInvite.Create(__Frame, "frame_invite", __FrameRect, __Table);
                    return window.Rect;
                }, animateClosing);
            }), true, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);

        // Detaching here keeps the table from calling this handler after the dialog is gone.
        dialog.OnRemove += delegate (UINode __Node)
        {
            if (__Table.IsNotNULL())
                __Table.OnRemove -= immediateClosing;
        };
        
        return dialog;
    }
}
