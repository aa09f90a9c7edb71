/// <summary>
/// Best-hand display for a player's best win: the value is the amount as currency text, with a chip
/// icon picked from the amount. The factory creates the object, then the private Create caches the
/// player and BestWinInApp, builds the base with a localized title, adds a web image inset by the
/// text height and sets its icon. Each frame Update compares BestWinInApp with the cache and, on a
/// change, rewrites the text and icon. SetAmount requests a new image only when the icon name
/// differs from the last one, so wins that map to the same icon fetch nothing.
/// </summary>
public class UIPlayerProfileChipsBestHand : UIPlayerProfileBestHand {
	public static UIPlayerProfileChipsBestHand Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, PlayerInfo _Player, float _TextHeight) {
		UIPlayerProfileChipsBestHand uIPlayerProfileChipsBestHand = UITools.CreateObject<UIPlayerProfileChipsBestHand>(_Group, _ID);
		uIPlayerProfileChipsBestHand.Create(_Rect, _Player, _TextHeight);
		return uIPlayerProfileChipsBestHand;
	}

	void Update() {
		if (m_Player == null) {
			return;
		}
		if (m_BestWin == m_Player.BestWinInApp) {
			return;
		}
		m_BestWin = m_Player.BestWinInApp;
		SetValue(GetBestWinText(m_BestWin));
		SetAmount(m_BestWin);
	}

	private void Create(UnityEngine.Rect _Rect, PlayerInfo _Player, float _TextHeight) {
		m_Player = _Player;
		m_BestWin = _Player.BestWinInApp;
		Create(_Rect, Language.Get("BEST_AMOUNT_2"), _TextHeight, GetBestWinText(m_BestWin), UIRender.GetStyle("profile_best_win"));
		m_AmountImage = UIWebImage.Create(this, "image", new RectOffs(0f, 0f, m_TextHeight - 7f, -m_TextHeight - 7f).Add(RectInLCS), UIStyle.none, false, true, UIScaleMode.ScaleToFit, UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN_FADE_OUT);
		SetAmount(m_BestWin);
	}

	private void SetAmount(long _Amount) {
		if (!ExtensionUINode.IsNotNULL(m_AmountImage)) {
			return;
		}
		string iconByAmount = ChipUtilis.GetIconByAmount(_Amount);
		if (!(m_AmountIcon == iconByAmount)) {
			m_AmountImage.ImageRequest = AtlasManager.instance.PrefetchNotificationIcon(m_AmountIcon = iconByAmount, true);
			Print.LogWarning("UIPlayerProfileChipsBestHand: Update amount icon");
		}
	}

	private string GetBestWinText(long _BestWin) {
		return Utility.ToDisplayCurrencyString(_BestWin, false, false, true, true, false);
	}

	private string			m_AmountIcon;
	private UIWebImage		m_AmountImage;
	private PlayerInfo		m_Player;
	private long			m_BestWin;
}
