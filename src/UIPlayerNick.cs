/*
 * Editable nickname field for a player, built on UIPlayerTextField. It supplies the text,
 * placeholder, length limit and style, and reacts to the edit lifecycle. A confirmed nick is
 * applied locally at once, then sent with SetNick. The reply either sets the server's nick or
 * rolls back to the previous one. Instances can also be built from JSON through the FactoryMethod
 * entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network.Packets;

[UIPool.PoolType]
public class UIPlayerNick : UIPlayerTextField
{
    private UIStyle m_Style;
    /// <summary>
    /// Optional per-instance limit; null means only AppConfig.NICK_MAX_LENGTH applies.
    /// </summary>
    private int? m_MaxLength;

    public static UIPlayerNick Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, bool _CanEdit = true, int? _MaxLength = null)
    {
        var node = UITools.CreateObject<UIPlayerNick>(_Group, _ID);
        node.Create(_Rect, _Profile, _Style, _CanEdit, _MaxLength);
        return node;
    }

    [FactoryMethod]
    public static UINode Deserialize(UITreeLoader _Loader, UINode _Parent, Dictionary<string, System.Object> _Json)
    {
        // The JSON value is unboxed as long before narrowing to int, so MaxLength must arrive as a
        // boxed long; any other boxed type would throw InvalidCastException. The player is passed
        // as null, and Text then returns an empty string.
        var maxLength = _Json.GetJson<System.Object>("MaxLength", null);

        return UIPlayerNick.Create(_Parent, _Json.GetJson<string>("Name", null), _Json.GetJsonRect("Rect", default(Rect)), null, _Json.GetStyleFromJson(_Loader.BaseUrl), _Json.GetJson<bool>("CanEdit", true), maxLength == null ? (int?)null : (int?)(int)(long)maxLength);
    }

    protected override string Text
    {
        get
        {
            return Player != null ? Player.Nick : string.Empty;
        }
    }

    protected override string Placeholder
    {
        get
        {
            return Language.Get("ENTER_NAME");
        }
    }

    protected override int MaxLength
    {
        get
        {
            // Example: _MaxLength 12 gives 12 unless NICK_MAX_LENGTH is smaller; a null _MaxLength
            // gives NICK_MAX_LENGTH.
            return Mathf.Min(m_MaxLength ?? Int32.MaxValue, AppConfig.NICK_MAX_LENGTH);
        }
    }

    protected override UIStyle TextStyle
    {
        get
        {
            return m_Style;
        }
    }

    void Create(Rect _Rect, PlayerInfo _Player, UIStyle _Style, bool _CanEdit, int? _MaxLength)
    {
        // Stored before base Create, so the overridden TextStyle and MaxLength already return
        // these values while it runs.
        m_Style = _Style;
        m_MaxLength = _MaxLength;

        Create(_Rect, _Player, _CanEdit);
    }

    protected override UINode CreateBackground()
    {
        // A read-only nick gets no background.
        return CanEdit ? base.CreateBackground() : null;
    }

    protected override void TextChanged(string _Text)
    {
        // Empty text is drawn at half opacity, as when the placeholder shows.
        LabelAlpha = string.IsNullOrEmpty(_Text) ? 0.5f : 1f;

        base.TextChanged(_Text);
    }

	protected override void EditingStarted()
	{
        StatisticManager.LogUIButtonClick("edit_nick");

        // A default nick is cleared so the user starts typing on an empty field.
        if (PlayerNick.IsDefault(Player.Nick))
        {
            LabelText = string.Empty;
        }

		base.EditingStarted();
	}

    protected override void EditingReverted(string _Text)
    {
        LabelText = Player.Nick;
        base.EditingReverted(Player.Nick);
    }

    protected override void EditingConfirmed(string _Text)
    {
        // An unchanged or invalid nick only restores the label. Otherwise the trimmed nick is
        // applied locally at once, and backup keeps the old nick for rollback.
        if (_Text != Text && PlayerNick.Check(_Text))
        {
            string backup = Player.Nick;

            Player.Nick = LabelText = _Text.TrimEnd();
            base.EditingConfirmed(_Text);

			GameClient.instance.Send(new SetNick(_Text, delegate(string _Nick) {
                // The node may be gone by the time the server replies, so each callback returns
                // early in that case.
                if (this.IsNULL())
                {
                    return;
                }

                if (Player != null)
                {
                    // On success, the server-returned nick replaces the locally applied one.
                    Player.Nick = LabelText = _Nick;
                }

                base.EditingConfirmed(_Nick);
            }, delegate(string _Error)
            {
                if (this.IsNULL())
                {
                    return;
                }

                if (Player != null)
                {
                    // On error, the old nick is restored and a bad-nick dialog is shown. The last
                    // callback restores it without a dialog.
                    Player.Nick = LabelText = backup;
                }

                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("LOGIN_ERROR_BAD_NICK"));
                StatisticManager.LogErrorMessage("LOGIN_ERROR_BAD_NICK");

                base.EditingConfirmed(_Text);
            }, delegate
            {
                if (this.IsNULL())
                {
                    return;
                }

                if (Player != null)
                {
                    Player.Nick = LabelText = backup;
                }

                base.EditingConfirmed(_Text);
            }));
        }
        else
        {
            LabelText = Player.Nick;
            base.EditingConfirmed(_Text);
        }
    }
}
