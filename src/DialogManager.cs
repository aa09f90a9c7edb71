/*
 * Tracks open UIDialogs and shows or hides them all together, with Hide delayed half a second by a
 * coroutine that Show cancels. Three replaceable resolver delegates decide, per BehaviourType,
 * whether a dialog may start, is hidden or is closed. The static defaults are installed in Start.
 * instance is set in Awake and cleared in OnDestroy, and StartResolver reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DialogManager : MonoBehaviour
{
    public static DialogManager instance;
    // Delegates -------------------------------------------
    public Func<UIDialog.BehaviourType, bool> OnStartResolver
    { get; set; }


    public Func<UIDialog.BehaviourType, bool> OnHideResolver
    { get; set; }


    public Func<UIDialog.BehaviourType, bool> OnCloseResolver
    { get; set; }


    public static bool StartResolver(UIDialog.BehaviourType _Type)
    {
        // HideIfInvisible dialogs may start only while the manager is visible; every other type
        // may start. Needs instance to be set.
        return _Type != UIDialog.BehaviourType.HideIfInvisible || instance.Visible;
    }

    public static bool CloseResolver(UIDialog.BehaviourType _Type)
    {
        return _Type == UIDialog.BehaviourType.CloseIfHidden;
    }

    public static bool HideResolver(UIDialog.BehaviourType _Type)
    {
        // Nothing and CloseIfHidden are not hidden: Nothing stays as it is and CloseIfHidden is closed
        // instead.
        return _Type != UIDialog.BehaviourType.Nothing && _Type != UIDialog.BehaviourType.CloseIfHidden;
    }

    /// <summary>
    /// Starts visible, so Show does nothing until Hide has run.
    /// </summary>
    private bool m_Visible = true;

    public event Action<bool> OnShowDialog;

    // Properties ------------------------------------------
    public bool Visible{
        get{
            return m_Visible;
        }
    }

    public bool IsAnyDialogActive
    {
        get { return m_List != null && m_List.Count > 0; }
    }

    // Variables -------------------------------------------
    private List<UIDialog> m_List = new List<UIDialog>();


    // Unity functions -------------------------------------
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Installed in Start, so code running later can replace them; when a delegate is null, the
        // ResolveFor methods fall back to their defaults.
        OnStartResolver = (Func<UIDialog.BehaviourType, bool>)StartResolver;
        OnHideResolver = (Func<UIDialog.BehaviourType, bool>)HideResolver;
        OnCloseResolver = (Func<UIDialog.BehaviourType, bool>)CloseResolver;
    }

    void OnDestroy()
    {
        instance = null;
    }


    // Methods ---------------------------------------------
    public void RemoveAt(string _ID)
    {
        if (string.IsNullOrEmpty(_ID))
            return;

        // Matches are collected first, and each one leaves m_List only when its OnRemove fires,
        // not while m_List is being enumerated.
        var list = new List<UIDialog>();
        foreach (var d in m_List)
            if (d.ID == _ID)
                list.Add(d);

        foreach (var dialog in list)
        {
            var removed = dialog;
            dialog.OnRemove += _UINode => m_List.Remove(removed);
            dialog.Remove();
        }
    }
    // API -------------------------------------------------
    public void Add(UIDialog _Dialog)
    {
        // Duplicates are ignored, so one Remove fully removes a dialog.
        if(!m_List.Contains(_Dialog))
            m_List.Add(_Dialog);
    }

    public void Remove(UIDialog _Dialog)
    {
        m_List.Remove(_Dialog);
    }

    public void Show()
    {
        if(m_Visible)
            return;

        // Cancels a pending HideCouroutine, so Hide followed by Show within 0.5 s leaves dialogs
        // shown and never raises OnShowDialog(false).
        StopAllCoroutines();
        m_Visible = true;

        // Iterates a copy so m_List can change during the Show calls without breaking the loop.
        var tempList = new List<UIDialog>(m_List);

        foreach (var dialog in tempList)
        {
            if (dialog.IsNotNULL())
                dialog.Show();
        }

        OnShowDialog?.Invoke(true);
    }

    public void Hide()
    {
        if (!m_Visible)
            return;
        m_Visible = false;

        StartCoroutine(HideCouroutine());
    }

    public bool ResolveForStart(UIDialog.BehaviourType _Type)
    {
        if (OnStartResolver != null)
            return OnStartResolver(_Type);
        // With no resolver, start is allowed and hide and close are refused.
        return true;
    }

    public bool ResolveForHide(UIDialog.BehaviourType _Type)
    {
        if (OnHideResolver != null)
            return OnHideResolver(_Type);
        return false;
    }

    public bool ResolveForClose(UIDialog.BehaviourType _Type)
    {
        if (OnCloseResolver != null)
            return OnCloseResolver(_Type);
        return false;
    }

    private IEnumerator HideCouroutine()
    {
        // Visible is already false during this delay, though dialogs stay on screen until it ends.
        yield return new WaitForSeconds(0.5f);

        var tempList = new List<UIDialog>(m_List);

        foreach (var dialog in tempList)
        {
            if (dialog.IsNotNULL())
                dialog.Hide();
        }

        OnShowDialog?.Invoke(false);
    }
}
