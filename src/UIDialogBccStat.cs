/*
 * Keeps at most one stat dialog alive through a static instance. Instantiate reuses an open dialog
 * by disabling it, passing the new table and stat to its content and enabling it again. Without
 * one it builds a modal whose tablet frame hosts UIBccStatContent. CanShow and CanHide give the
 * auto-open and auto-close conditions, and Hide removes the dialog and clears the instance.
 */
using System;

using UnityEngine;
public class UIDialogBccStat
{
	private static UIDialogBccStat m_Instance;

	private UIDialogModal m_Dialog;
	private UIBccStatContent m_Content;

    private static bool m_AutoOpen;

    public static string ID => "UIDialogBccStat";

    
    public static UIDialogModal Instantiate(BaccaratStatInfo _Stat, Baccarat _Table, bool _AutoOpen = true)
    {
        m_AutoOpen = _AutoOpen;

        // An instance whose dialog is gone is dropped, and a new one is built below.
        if (m_Instance != null)
        {
            if (m_Instance.m_Dialog.IsNULL())
            {
                m_Instance = null;
            }
            else
            {
                m_Instance.m_Dialog.Disable(true);
                m_Instance.m_Content.UpdateTable(_Table, _Stat);
                m_Instance.m_Dialog.Enable();
                return m_Instance.m_Dialog;
            }
        }

        m_Instance = new UIDialogBccStat();

        Action _Close = Hide;

        // Viewport width minus 50 at a 3:2 ratio, with height capped at the smaller of viewport
        // height minus 50 and 550: 1280×720 gives 1230×820, reduced to 825×550.
        float _Width = UICamera.viewPort.width - 50;
        float _Ratio = 1.5f;
        float _Height = _Width / _Ratio;

        if (_Height > Mathf.Min(UICamera.viewPort.height - 50, 550))
        {
            _Height = Mathf.Min(UICamera.viewPort.height - 50, 550);
            _Width = _Height * _Ratio;
        }

        UISize _DialogSize = new UISize(_Width, _Height);

        UIDialogModal _Dialog = UIDialogModal.Instantiate(ID, _Table.IsNotNULL() ? _Table : null, _DialogSize, delegate (Rect _DialogRect)
        {
            return UITabletFrame.Create(null, "Window_BccStat", _DialogRect, delegate (UINode _Frame, Rect _FrameRect)
            {
                m_Instance.m_Content = UIBccStatContent.Create(_Frame, "bcc_stst_content", _FrameRect, _Table, _Stat);
                return m_Instance.m_Content.Rect;
            }, _Close);
        }, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.Nothing, null, 3);

        m_Instance.m_Dialog = _Dialog;
        m_AutoOpen = _AutoOpen;

        return _Dialog;
    }


    public static bool AutoOpen { get { return m_AutoOpen; } }


    public static bool CanShow(Baccarat _Bcc)
    {
        if (_Bcc.IsNULL() || _Bcc.Session.IsNULL() || _Bcc.Settings.IsNULL())
        {
            return false;
        }

        // Only with auto-show on, the round in Bets and GameWasInProcess set.
        if ((_Bcc.Settings !=null && _Bcc.Settings.AutoShowStatEnabled) && (_Bcc.Session.Table as BaccaratTableInfo).Round == BaccaratTableInfo.RoundType.Bets && _Bcc.Session.GameWasInProcess)
        {
            return true;
        }

        return false;
    }

    public static bool CanHide(Baccarat _Bcc)
    {
        if (_Bcc.IsNULL() || (_Bcc.Session.IsNULL() && m_Instance != null))
        {
            return true;
        }

        // Closes an auto-opened dialog for a non-spectator once the countdown reaches half a
        // positive timeout with more than one player: timeout 20 closes it from 10.
        if (m_AutoOpen && _Bcc.Settings.AutoShowStatEnabled && !_Bcc.Spectate &&  _Bcc.ManualPlayer.Countdown <= _Bcc.ManualPlayer.Timeout * 0.5f && _Bcc.Players.Length > 1 && _Bcc.ManualPlayer.Timeout > 0)
        {
            return true;
        }
        return false;
    }

    public static bool Shown()
    {
        return m_Instance != null && m_Instance.m_Dialog.IsNotNULL();
    }


    /// <summary>
    /// Also the close action given to the frame.
    /// </summary>
    public static void Hide()
    {

        if (m_Instance != null && m_Instance.m_Dialog.IsNotNULL())
        {
            m_Instance.m_Dialog.Remove(false);
            m_Instance = null;
        }
    }
}
