/*
 * Shows a player's avatar as a web image, with an optional text overlay and grey dimming while the
 * player is offline. Create caches the profile, the online state and the avatar complaint flag,
 * then requests the image style from the profile's avatar info. Update polls each pass and
 * requests a new image when the avatar string or complaint state changes. It recolours the image
 * when the online state changes, but only if online checking is on. For the local account, the
 * avatar string is read from Account.instance instead of the profile.
 */
using UnityEngine;

public abstract class UIPlayerAvatarBase : UIWebImage {

    private PlayerInfo m_Profile;
    public PlayerInfo Player {
        get {
            return m_Profile;
        }
        // Assigning the same profile again does nothing. A new profile re-requests the image and
        // resets the cached avatar and online state, which stops Update from requesting the same
        // image a second time.
        set {
            if (m_Profile == value) return;
            m_Profile = value;
            ChangeImageRequest(GetImageRequest());
            m_PrevAvatar = m_Profile != null ? m_Profile.IsAccount ? Account.instance.Info.Avatar : m_Profile.Avatar : string.Empty;
            m_OnlineStatus = !m_CheckOnline || m_Profile == null || m_Profile.Online;
            SetColor();
        }
    }

    private bool m_CheckOnline;

    private string m_PrevAvatar;
    private bool m_OnlineStatus;

    private AvatarInfo m_AvatarInfo;
    private UIText m_AvatarText;

    private bool m_HasComplaintAvatar;

    public void Create(Rect _Rect, PlayerInfo _Profile, bool _CheckOnline, UIScaleMode _Mode = UIScaleMode.ScaleToFit) {
        m_CheckOnline = _CheckOnline;
        m_Profile = _Profile;
        // The image counts as online unless checking is enabled and a non-null profile reports
        // offline, so only that case is drawn grey.
        m_OnlineStatus = !m_CheckOnline || m_Profile == null || m_Profile.Online;
        m_HasComplaintAvatar = m_Profile != null && m_Profile.HasComplaint(ComplaintManager.ComplaintType.Avatar);
        UIStyle tRequest = GetImageRequest();
        Create(_Rect, tRequest, UIRender.GetStyle("default_avatar"), false, _Mode, UIReflectType.None, FadeAnimationType.FADE_IN_FADE_OUT);
        ChangeImageRequest(tRequest);
        SetColor();
    }

    protected override void Update() {
        base.Update();
        if (m_Profile != null) {
            // The account's own avatar is read from Account.instance, so the picture follows the
            // account's changes as well as the profile's.
            if ((m_Profile.IsAccount ? Account.instance.Info.Avatar : m_Profile.Avatar) != m_PrevAvatar || m_HasComplaintAvatar != m_Profile.HasComplaint(ComplaintManager.ComplaintType.Avatar)) {
                m_PrevAvatar = m_Profile.IsAccount ? Account.instance.Info.Avatar : m_Profile.Avatar;
                m_HasComplaintAvatar = m_Profile.HasComplaint(ComplaintManager.ComplaintType.Avatar);
                ChangeImageRequest(GetImageRequest());

            }

            if (m_CheckOnline && m_Profile.Online != m_OnlineStatus) {
                m_OnlineStatus = m_Profile.Online;
                SetColor();
            }

        }
    }

    private void SetColor() {
        // An offline avatar is tinted to half brightness at full opacity.
        Color = m_OnlineStatus ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    private UIStyle GetImageRequest() {
        // With no profile there is no style, and m_AvatarInfo keeps its earlier value.
        if (m_Profile == null) return null;
        // This also caches m_AvatarInfo, which ChangeImageRequest reads, so it must run before
        // every ChangeImageRequest call.
        return (m_AvatarInfo = m_Profile.GetAvatarInfo()).Style;
    }

    protected override void ChangeImageRequest(UIStyle _Style) {
        base.ChangeImageRequest(_Style);
        // When the avatar info has text, it is drawn over the image: a text node is created the
        // first time and updated after that. When there is no text or no profile, any existing
        // text node is removed.
        if (m_Profile != null && !string.IsNullOrEmpty(m_AvatarInfo.Text)) {
            if (m_AvatarText.IsNULL()) {
                m_AvatarText = UIText.Create(this, "avatar_type_text", RectInLCS, m_AvatarInfo.Text, _Style);
            } else {
                m_AvatarText.Text = m_AvatarInfo.Text;
            }
        } else if(m_AvatarText.IsNotNULL()) {
            m_AvatarText.Remove();
        }
    }

}
