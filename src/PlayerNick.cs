/*
 * Checks player nicknames and supplies the guest nick. Check rejects blank nicks and nicks
 * containing a forbidden word, shows an error dialog, logs the message key and returns false.
 */
using UnityEngine;

public static class PlayerNick
{
	private const string DEFAULT_GUEST_NICK = "Guest";

    private static readonly string[] FORBIDDEN_NICK_WORDS =
    {
        "\""
    };

	private static string m_Default;
	public static string Default
	{
		// The guest nick is computed on first access and then cached.
		get { return m_Default ?? (m_Default = GetGuestNick()); }
	}

	public static bool IsDefault(string _Nick)
	{
		// Matches without regard to case, so "GUEST" counts as the default.
		return string.Equals(_Nick, DEFAULT_GUEST_NICK, System.StringComparison.OrdinalIgnoreCase) || string.Equals(_Nick, Default, System.StringComparison.OrdinalIgnoreCase);
	}

	public static bool Check(string _Nick)
	{
		// Trim is called on the nick itself, so a null nick throws here. A nick of only whitespace
		// counts as empty.
		if (string.IsNullOrEmpty(_Nick.Trim()))
		{
			CreateErrorDialog();
			return false;
		}

        foreach (var forbiddenWord in FORBIDDEN_NICK_WORDS)
        {
            if (_Nick.ToLower().Contains(forbiddenWord.ToLower()))
            {
				CreateErrorDialog();
				return false;
            }
        }

		return true;
	}

	private static void CreateErrorDialog()
	{
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("PROFILE_NICK_UNAVAIBLE_TITLE"), Language.Get("PROFILE_NICK_UNAVAIBLE_MSG"), true, UIDialog.BehaviourType.HideIfHidden, false);
		StatisticManager.LogErrorMessage("PROFILE_NICK_UNAVAIBLE_MSG");
	}

	private static string GetGuestNick()
	{
		return DEFAULT_GUEST_NICK;
	}
}
