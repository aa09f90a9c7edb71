/*
 * Shows a modal collection window with an upper-case title row and a UIPlayerCollections panel
 * below it. The same close action removes the dialog, whether it is triggered from the frame or
 * from inside the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#pragma warning disable 108

public class UIDialogCollection
{
    public static void  Instantiate()
    {
        UIDialogModal dialog = null;
        Action close = () =>
            {
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };
        // Width is the viewport width less 40, capped at 1090: a 1000-wide viewport gives 960, and
        // a 1280-wide one gives 1090.
        dialog = UIDialogModal.Instantiate(ID, new UISize(Mathf.Min(UICamera.viewPort.width - 40, 1090), 577), 
            _DialogRect => UIWindowFrame.Create(null, "window_collection", _DialogRect,
                (_Frame, _FrameRect) =>
                {
                    UIText.Create(_Frame, "title", new Rect(_FrameRect.x, _FrameRect.y, _FrameRect.width, 48), Language.Get("COLLECTION").ToUpperInvariant(), UIRender.GetStyle("dialog_title_cond"));
                    // The panel takes the frame rect less 62 at the top and 7 at the bottom,
                    // leaving room for the 48-high title.
                    UIPlayerCollections.Create(_Frame, "collections", new RectOffset(0, 0, 62, 7).Remove(_FrameRect), close);
                    return _FrameRect;
                }, close));
    }

    public static string    ID { get { return "UIDialogCollection"; } }
}
