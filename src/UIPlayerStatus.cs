/*
 * Shows a player's status line, editable for the player's own account and read-only otherwise.
 * When a read-only status is empty or has a status complaint, it shows a default instead: one
 * phrase picked at random from localized texts for the games the player has launched. A confirmed
 * edit is trimmed and shown at once, then sent in a SetStatus packet. On success the status the
 * server returns is applied; the error callback and the no-argument callback both restore the
 * previous status. The label is dimmed to 0.7 alpha while the status counts as inactive.
 */
using System;
using UnityEngine;

[UIPool.PoolType]
public class UIPlayerStatus : UIPlayerTextField
{
    private float m_ArrowOffset;

    private string m_DefaultStatus;

    public static UIPlayerStatus Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, float _ArrowOffset, bool _CanEdit = true)
    {
        UIPlayerStatus node = UITools.CreateObject<UIPlayerStatus>(_Group, _ID);
        node.Create(_Rect, _Profile, _ArrowOffset, _CanEdit);
        return node;
    }

    protected override string Text
    {
        get
        {
            // Only the read-only view swaps in the default; an editable empty status is left
            // empty, so the base shows the placeholder.
            if (!CanEdit) {
                if (Player.HasComplaint(ComplaintManager.ComplaintType.Status) || string.IsNullOrEmpty(Player.Status)) {
                    return m_DefaultStatus;
                }
            }
            return Player.Status;
        }
    }
    protected override string Placeholder { get { return Language.Get("PROFILE_TELL_TEXT", false, null); } }
    protected override int MaxLength { get { return Network.Packets.SetStatus.MaxLength; } }

    protected override UIStyle TextStyle { get { return CanEdit ? UIRender.GetStyle("profile_status_text_edit") : UIRender.GetStyle("profile_status_text"); } }

    private void Create(Rect _Rect, PlayerInfo _Player, float _ArrowOffset, bool _CanEdit)
    {
        // These must be set before the base Create, because it calls CreateBackground, which reads
        // m_ArrowOffset, and it builds the label from Text.
        m_ArrowOffset = _ArrowOffset;
        UpdateDefaultStatus(_Player);

        Create(_Rect, _Player, _CanEdit);

        UpdateColor();
    }

    protected override UINode CreateBackground()
    {
        UIStyle arrowStyle = UIRender.GetStyle("profile_status_arrow");
        // The arrow sits just below the bubble's bottom edge, at the given horizontal offset.
        UIImage arrow = UIImage.Create(this, "arrow", new Rect(m_ArrowOffset, BackgroundRect.yMax, arrowStyle.SpriteSize.width, arrowStyle.SpriteSize.height), arrowStyle, false);
        arrow.Alpha = 0.5f;

        return base.CreateBackground();
    }

    protected override void TextChanged(string _Text)
    {
        LabelAlpha = CheckInactive(_Text) ? 0.7f : 1f;

        base.TextChanged(_Text);
    }

    protected override void EditingStarted()
    {
        StatisticManager.LogUIButtonClick("edit_status");
        UpdateColor();

        base.EditingStarted();
    }

    protected override void EditingReverted(string _Text)
    {
        // Discards what was typed and shows the stored status again.
        LabelText = Player.Status;
        UpdateColor();

        base.EditingReverted(Player.Status);
    }

    protected override void EditingConfirmed(string _Text)
    {
        // Unchanged text sends no packet and only restores the look.
        if (_Text == Player.Status) {
            UpdateColor();

            base.EditingConfirmed(_Text);

            return;
        }

        // Keeps the old value so the label can be rolled back if the request does not succeed.
        string backup = Player.Status;
        // Trailing whitespace is dropped, and the new text is shown before the server answers.
        Player.Status = LabelText = _Text.TrimEnd();
        
        base.EditingConfirmed(_Text);

        GameClient.instance.Send(new Network.Packets.SetStatus(Player.Status, _Status =>
        {
            // The reply can arrive after this node is gone, so each callback returns early in that
            // case.
            if (this.IsNULL()) {
                return;
            }

            if (Player != null) {
                // The server's version of the status replaces the locally trimmed one.
                Player.Status = LabelText = _Status;
            }
            UpdateColor();

            base.EditingConfirmed(_Text);
        }, _Message =>
        {
            if (this.IsNULL()) {
                return;
            }

            // The error callback restores the status held before the edit.
            if (Player != null) {
                Player.Status = LabelText = backup;
            }
            UpdateColor();

            base.EditingConfirmed(_Text);
        }, () =>
        {
            if (this.IsNULL()) {
                return;
            }

            if (Player != null) {
                Player.Status = LabelText = backup;
            }
            UpdateColor();

            base.EditingConfirmed(_Text);
        }));
    }

    private void UpdateDefaultStatus(PlayerInfo _Player)
    {
        // The default stays empty when there is no player or the player has launched none of the
        // games listed.
        m_DefaultStatus = string.Empty;
        if (_Player != null)
        {
            System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();           
            // The filter accepts every game, taken in priority order. Each launched game adds its
            // own localized key, falling back to a generic text formatted with the game title.
            foreach (GameInfo info in Account.instance.GetGames(_Info => true, GameInfo.ByPriorityAndCurAppsOrder(true)))
            {
                if (_Player.LaunchedApps.Contains(info.ID))
                {
                    string defaltValue = Language.Format("DEFAULT_STATUS_ANY", info.Title);
                    texts.Add(Language.Get("DEFAULT_STATUS_" + info.Name, true, defaltValue));
                }
            }
            if (texts.Count > 0)
            {
                // Random.Range with int bounds excludes the upper one, so the index runs from 0 to
                // Count - 1.
                m_DefaultStatus = texts[UnityEngine.Random.Range(0, texts.Count)];
            }
        }
    }

    private void UpdateColor()
    {
        LabelAlpha = CheckInactive(Player.Status) ? 0.7f : 1f;
    }

    /// <summary>
    /// An editable status is inactive only when empty. A read-only one is also inactive with no
    /// player or with a status complaint on the player.
    /// </summary>
    private bool CheckInactive(string _Status)
    {
        if (CanEdit)
        {
            return string.IsNullOrEmpty(_Status);
        }
        else
        {
            return Player == null || ComplaintManager.instance.HasComplaint(Player.ID, ComplaintManager.ComplaintType.Status) || string.IsNullOrEmpty(_Status);
        }
    }
}
