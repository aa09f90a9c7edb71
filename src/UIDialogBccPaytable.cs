/*
 * Shows the baccarat payout table as a modal dialog and keeps one instance. A repeat call
 * re-enables the existing dialog unless it has been removed, in which case a new one is built
 * around UIBccPayTableContent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIDialogBccPaytable
{
    static UIDialogBccPaytable m_Instance;

    UIDialogModal m_Dialog;

    public static string ID { get { return "UIDialogPayoutTable"; } }

    public static UIDialogModal Instantiate(Baccarat _Table)
    {
        if (m_Instance != null)
        {
            if (m_Instance.m_Dialog.IsNULL())
            {
                m_Instance = null;
            }
            else
            {
                m_Instance.m_Dialog.Disable(true);
                m_Instance.m_Dialog.Enable();
                return m_Instance.m_Dialog;
            }
        }

        m_Instance = new UIDialogBccPaytable();



        UIDialogModal dialog = null;

        // The delegate reads dialog when it runs, after the assignment below, so it removes the
        // dialog created here.
        System.Action close = delegate ()
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        // The first size value is viewport width minus 50 and the second is that over 1.5, capped
        // at viewport height minus 50 while keeping the ratio. For example, 1280 by 720 gives 1230
        // by 820, capped to 1005 by 670.
        float _height = UICamera.viewPort.width - 50;
        float _width = _height / 1.5f;

        if (_width > UICamera.viewPort.height - 50)
        {
            _width = UICamera.viewPort.height - 50;
            _height = _width * 1.5f;
        }

        UISize size = new UISize(_height, _width);


        dialog = UIDialogModal.Instantiate(ID, _Table.IsNotNULL() ? _Table : null, size, delegate (Rect _DialogRect)
        {
            return UITabletFrame.Create(null, "Window_BccStat", _DialogRect, delegate (UINode _Frame, Rect _FrameRect)
            {
                UIBccPayTableContent content = UIBccPayTableContent.Create(_Frame, "pay_table_content",
                    _FrameRect, _Table);

                return content.Rect;
            }, close);
        });

        m_Instance.m_Dialog = dialog;

        return dialog;
    }
}
