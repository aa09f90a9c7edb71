/*
 * Shows a small notification that slides into view when EventSink reports a friend coming online,
 * then slides back out. The handler builds the node, moves it one node-height away from its
 * resting offset and runs MoveCoroutine toward 0. Update polls m_TimeToHide and calls
 * HideNotification three seconds later, and the slide-out ends in Reset, which removes the node.
 * Tapping the notification opens the friends menu and hides it early. Once a notification is
 * shown, further events are ignored for LOCK_TIME seconds.
 */
using Network;
using System;
using System.Collections;
using UnityEngine;

public class FriendOnlineManager : UINode
{
    const float MOVING_TIME = 0.3f;
    const float LOCK_TIME = 15f;
    const float SHOW_TIME = 3f;

    public static FriendOnlineManager Instance;

    UINode m_Notification;

    Coroutine m_ShowCoroutine;
    Coroutine m_HideCoroutine;

    /// <summary>
    /// The Time.time at which Update hides the notification, or null when no hide is scheduled.
    /// </summary>
    float? m_TimeToHide;

    /// <summary>
    /// The Time.time before which new friend-online events are ignored. It is set to LOCK_TIME
    /// seconds after each notification is created.
    /// </summary>
    float m_LockTime;

    static FriendOnlineManager()
    {
        PluginUtility.CreateSinglton<FriendOnlineManager>();
    }

    protected override void DoAwake()
    {
        Instance = this;

        EventSink.FriendOnline += EventSinkFriendOnline;

        base.DoAwake();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        EventSink.FriendOnline -= EventSinkFriendOnline;

        Instance = null;
    }

    void Update()
    {
        if (m_TimeToHide != null && Time.time > m_TimeToHide)
            HideNotification();
    }

    public void Init()
    {
        UIRender.RegisterGroup(this, new Rect(0, 0, UICamera.width, 200), UIPriority.Popup);
    }

    public void Reset()
    {
        StopAllCoroutines();
        m_ShowCoroutine = m_HideCoroutine = null;

        if (m_Notification.IsNotNULL())
            m_Notification.Remove(-1);
        m_Notification = null;

        m_TimeToHide = null;
    }

    private void EventSinkFriendOnline(FriendOnlineEventArgs _Args)
    {
        // Nothing is shown when the account turns online statuses off, during the lock window, or
        // on non-HD devices while the multiview slot is TOP_LEFT.
        if (!Account.instance.EnableFriendsOnlineStatuses || Time.time < m_LockTime)
            return;

        if (!AppConfig.IS_HD && MultiviewManager.Instance.CurrentSlot == MultiviewSlot.TOP_LEFT)
            return;

        m_Notification = UIFriendOnlineNotification.Create(this, "notification_friend_online",
            AppConfig.IS_HD ? new Rect(10, 0, 148, 42) : new Rect(12, 0, 206, 58),
            _Args.Player, () =>
            {
                MenuFriends.Instantiate(UIFriends.PageType.Friends, null, false);
                HideNotification();
            });

        m_LockTime = Time.time + LOCK_TIME;

        // The node starts one full height away from offset 0, and ShowNotification slides it from
        // there to 0 over MOVING_TIME.
        m_Notification.Offset = new Vector2(m_Notification.Offset.x, -m_Notification.Rect.height);

        StopAllCoroutines();
        ShowNotification();
    }

    void ShowNotification()
    {
        if (m_Notification.IsNULL())
            return;

        m_ShowCoroutine = StartCoroutine(MoveCoroutine(m_Notification, m_Notification.Offset.y, 0, MOVING_TIME));

        m_TimeToHide = Time.time + SHOW_TIME;
    }

    void HideNotification()
    {
        // This is cleared first so Update stops calling it every frame. m_HideCoroutine then stops
        // a second call from restarting the slide-out. The slide-out starts from the current
        // offset, so an interrupted slide-in reverses from where it stopped.
        m_TimeToHide = null;

        if (m_Notification.IsNULL())
            return;

        if (m_HideCoroutine != null)
            return;

        if (m_ShowCoroutine != null)
            StopCoroutine(m_ShowCoroutine);

        m_HideCoroutine = StartCoroutine(MoveCoroutine(m_Notification, m_Notification.Offset.y, -m_Notification.Rect.height, MOVING_TIME, Reset));
    }

    IEnumerator MoveCoroutine(UINode _Node, float _From, float _To, float _Duration, Action _OnFinish = null)
    {
        // Each step sets only the vertical offset, using Mathf.Lerp, which clamps its factor to
        // the range 0 to 1. _OnFinish and _Duration are passed on to Coroutines.Update.
        return Coroutines.Update(null, (_Time) =>
        {
            _Node.Offset = new Vector2(_Node.Offset.x, Mathf.Lerp(_From, _To, _Time));
        }, _OnFinish, _Duration);
    }
}
