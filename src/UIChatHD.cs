/*
 * Wraps a UIChat in an open and close cycle. OpenChat and CloseChat move to an animation state and
 * call the owner's callbacks. The owner then reports the end of each animation through
 * AnimationOpenFinished or AnimationCloseFinished to reach Opened or Closed. The text field takes
 * input only while Opened. Create subscribes to dialog and multiview notifications so the chat can
 * close and later reopen, and DoDestroy removes both subscriptions.
 */
using System;
using UnityEngine;

public class UIChatHD : UINode
{
    enum ChatState
    {
        None,
        Closed,
        AnimationOpening,
        Opened,
        AnimationClosing,
    }

    Table m_Table;

    Action<bool> m_OnOpenChat;

    Action m_OnCloseChat;
    Func<bool> m_ActiveResolver;

    /// <summary>
    /// Starts at None so the first SetState(Closed) in Create is not skipped by the same-state
    /// check.
    /// </summary>
    ChatState m_State = ChatState.None;

    /// <summary>
    /// Set when a dialog notification closes an open chat, so the next showing notification reopens
    /// it at once. It is cleared when text is sent, when the slot changes and when the chat opens.
    /// </summary>
    bool m_ShowOnRequest = false;

    public UIChat Chat { get; private set; }

    public static UIChatHD Instantiate(UINode _Group, Table _Table, string _ID, Rect _Rect, Rect _CloseRect, Action<bool> _OnOpenChat, Action _OnCloseChat, Func<bool> _ActiveResolver = null)
    {
        var go = UITools.CreateObject<UIChatHD>(_Group, _ID);
        go.Create(_Table, _Rect, _CloseRect, _OnOpenChat, _OnCloseChat, _ActiveResolver);
        return go;
    }

    public void SetTextAndOpen(string _Text)
    {
        if (Chat.IsNotNULL())
        {
            Chat.SetText(_Text);

            if (m_State == ChatState.Closed)
            {
                OpenChat(false);
            }
        }
    }

    /// <summary>
    /// Does nothing unless an opening animation is in progress, and the close handler below works
    /// the same way.
    /// </summary>
    public void AnimationOpenFinished()
    {
        if (m_State == ChatState.AnimationOpening)
        {
            SetState(ChatState.Opened);
        }
    }

    public void AnimationCloseFinished()
    {
        if (m_State == ChatState.AnimationClosing)
        {
            SetState(ChatState.Closed);
        }
    }

    void Create(Table _Table, Rect _Rect, Rect _CloseRect, Action<bool> _OnOpenChat, Action _OnCloseChat, Func<bool> _ActiveResolver)
    {
        if (DialogManager.instance != null)
        {
            DialogManager.instance.OnShowDialog += OnShow;
        }

        if (MultiviewManager.Instance != null)
        {
            MultiviewManager.Instance.OnMultiviewChanged += OnMultiviewChanged;
        }

        m_Table = _Table;
        m_OnOpenChat = _OnOpenChat;
        m_OnCloseChat = _OnCloseChat;
        m_ActiveResolver = _ActiveResolver;

        Create(_Rect);

        // A closed chat opens only when no text was sent, and an open chat closes in both cases.
        // Sent text also clears m_ShowOnRequest and goes to the table.
        Chat = UIChat.Create(this, "chat", _CloseRect, m_Table, 4f, null, null,
            (bool _TextSent, string _Text) =>
            {
                if (m_State == ChatState.Closed && !_TextSent)
                {
                    OpenChat(false);
                }
                else if (m_State == ChatState.Opened)
                {
                    CloseChat();
                }

                if (_TextSent)
                {
                    m_ShowOnRequest = false;
                    if (m_Table.IsNotNULL())
                    {
                        m_Table.SendMessageToChat(_Text);
                    }
                }
            },
            true, true, null
        );

        // Must follow the chat's creation, because SetState reads Chat.TextField.
        SetState(ChatState.Closed);
    }

    private void OnMultiviewChanged(MultiviewSlot _Slot)
    {
        // Closes the chat only when it is open and the table is in a different slot from the one
        // reported.
        if (m_Table.IsNotNULL() && m_Table.Slot != _Slot && m_State == ChatState.Opened)
        {
            m_ShowOnRequest = false;
            CloseChat();
        }
    }

    void OnShow(bool _Show)
    {
        if (_Show && m_ShowOnRequest && m_State == ChatState.Closed)
        {
            OpenChat(true);
        }
        else if (!_Show && m_State == ChatState.Opened)
        {
            m_ShowOnRequest = true;
            CloseChat();
        }
    }

    void SetState(ChatState _State)
    {
        // Repeated calls are ignored, so BeginChating runs once each time the state enters Opened.
        if (m_State == _State)
        {
            return;
        }

        m_State = _State;

        Chat.TextField.TextField.IgnoreEvents = _State != ChatState.Opened;

        if (_State == ChatState.Opened)
        {
            m_ShowOnRequest = false;
            Chat.BeginChating();
        }
    }

    void OpenChat(bool _Instant)
    {
        // When the resolver returns false, the state stays the same and m_OnOpenChat is not
        // called.
        if (m_ActiveResolver != null && !m_ActiveResolver())
        {
            return;
        }

        SetState(ChatState.AnimationOpening);

        if (m_OnOpenChat != null)
        {
            m_OnOpenChat(_Instant);
        }
    }

    void CloseChat()
    {
        SetState(ChatState.AnimationClosing);

        if (m_OnCloseChat != null)
        {
            m_OnCloseChat();
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (DialogManager.instance != null)
        {
            DialogManager.instance.OnShowDialog -= OnShow;
        }

        if (MultiviewManager.Instance != null)
        {
            MultiviewManager.Instance.OnMultiviewChanged -= OnMultiviewChanged;
        }
    }
}
