/*
 * Builds a panel for one achievement group with a title, a patterned background, a row of
 * achievement icons, a reward or completion line, the group description and a progress line. The
 * static Create makes the node through UITools and then runs the private Create, which lays out
 * every child in fixed coordinates from top to bottom. CreateAchievements places the icons and
 * reports back through two out values that choose the reward and progress texts. Groups from
 * another game also get a flag and a button that opens that game.
 */
using System;
using UnityEngine;
public class UIAchievementGroup : UINode
{
	private UIImage m_Background;

	private PlayerInfo m_Player;

	private AchievementGroup m_Group;

	private Action m_Close;

	private GameInfo m_GameInfo;

	public const int TITLE_HEIGHT = 72;

	public static UIAchievementGroup Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, AchievementGroup _Group, Achievement[] _Achievements, Action _Close)
	{
		UIAchievementGroup uIAchievementGroup = UITools.CreateObject<UIAchievementGroup>(_Parent, _ID);
		uIAchievementGroup.Create(_Rect, _Player, _Group, _Achievements, _Close);
		return uIAchievementGroup;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, AchievementGroup _Group, Achievement[] _Achievements, Action _Close)
	{
		Create(_Rect);
		m_Player = _Player;
		m_Group = _Group;
		m_Close = _Close;
		// m_GameInfo is read only by CreateGameFlag and CreateGameButton, which run only for
		// another game's content.
		m_GameInfo = Account.instance.GetInfoByGameID(m_Group.GID);
		UIText.Create(this, "title", new Rect(0f, 0f, RectInLCS.width, TITLE_HEIGHT), m_Group.Name.ToUpperInvariant(), UIRender.GetStyle("achievements_dialog_title"));
		m_Background = UIImage.Create(this, "background", new Rect(12f, 76f, RectInLCS.width - 24f, 196f), UIRender.GetStyle("white_pattern"));
		UpdateBackgroundColor();
		// The frame is created after the background so it draws over it. It reaches 4 past the
		// background on the left, right and top, and 2 past it at the bottom.
		UIImage.Create(this, "frame", new Rect(8f, 72f, RectInLCS.width - 16f, 202f), UIRender.GetStyle("menu_inner_frame"));
		bool isOtherGameContent = AchievementManager.Instance.IsOtherGameContent(m_Group.GID);
		if (isOtherGameContent)
		{
			CreateGameFlag();
			CreateGameButton();
		}
		// When a game button exists, the close button moves 150 right and the game button sits 150
		// left of centre.
		UIButton.Create(this, "button_close", new Rect((RectInLCS.width - 252f) / 2f + (float)(isOtherGameContent ? 150 : 0), RectInLCS.height - 54f - 4f, 252f, 54f), true, true, AppConfig.IS_HD, Language.Get("DIALOG_CHIPS_CLOSE").ToUpperInvariant(), null, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Positive), m_Close);
		Achievement _MaxAchievement;
		Achievement _CurAchievement;
		// The out arguments are passed crosswise. The local _MaxAchievement receives the
		// unachieved achievement that got a progress bar, and the local _CurAchievement receives
		// the last achieved one.
		CreateAchievements(_Group, _Achievements, out _CurAchievement, out _MaxAchievement);
		Rect descriptionRect = new Rect(0f, 288f, RectInLCS.width, 72f);
		// This branch and the next can't both run, so at most one reward line is created.
		if (m_Player.IsAccount && _MaxAchievement != null)
		{
			UIText.Create(this, "reward", new Rect(0f, 278f, RectInLCS.width, 40f), Language.Format("NOTIFICATION_QUEST_CHIPS_REWARD", _MaxAchievement.Description.RewardString).ToUpperInvariant(), UIRender.GetStyle("achievements_reward_text"));
			// The reward line takes the top 30 of the description rect, so the description moves
			// down.
			descriptionRect = new RectOffset(0, 0, 30, 0).Remove(descriptionRect);
		}
		// A null here means no icon got a progress bar, so the completed text takes the reward
		// line's place.
		if (_MaxAchievement == null)
		{
			UIText.Create(this, "reward", new Rect(0f, 278f, RectInLCS.width, 40f), Language.Get("ACHIEVEMENTS_COMPLETED").ToUpperInvariant(), UIRender.GetStyle("achievements_reward_text"));
			descriptionRect = new RectOffset(0, 0, 30, 0).Remove(descriptionRect);
		}
		UIText.Create(this, "description", descriptionRect, m_Group.Description, UIRender.GetStyle("achievements_description_text"));
		if (_MaxAchievement != null || _CurAchievement != null)
		{
			// Progress prefers the first out value and falls back to the second.
			Achievement achievement = _MaxAchievement ?? _CurAchievement;
			UIText.Create(this, "progress", new Rect(0f, descriptionRect.yMax, RectInLCS.width, 36f), Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", Utility.ToDisplayCurrencyString(achievement.Progress, false, false, true, false, false), Utility.ToDisplayCurrencyString(achievement.Description.RequiredProgress, false, false, true, false, false)), UIRender.GetStyle("achievements_progress_text"));
		}
	}

	private void UpdateBackgroundColor()
	{
		// The guard keeps this harmless when it runs while m_Background is still unassigned.
		if (m_Background.IsNotNULL())
			m_Background.Color = (this.HasVipSuffix() ? new Color32(73, 28, 98, byte.MaxValue) : new Color32(97, 23, 30, byte.MaxValue));
	}

	private void CreateAchievements(AchievementGroup _Group, Achievement[] _Achievements, out Achievement _MaxAchievement, out Achievement _CurAchievement)
	{
		_CurAchievement = null;
		_MaxAchievement = null;
		// Icons are 100 wide with a 26 gap, giving a total width of 126n - 26. For example, 3
		// icons give 352.
		float containerWidth = (float)(m_Group.Items.Length * 126 - 26);
		// The container is centred horizontally and starts at y 123, inside the background, which
		// spans y 76 to 272.
		UINode iconContainer = UINode.Create(this, "icon_container", new Rect((RectInLCS.width - containerWidth) / 2f, 123f, containerWidth, 100f));
		iconContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		Achievement[] achievements = Achievement.GetAchievements(_Group, _Achievements);
		for (int i = 0; i < achievements.Length; i++)
		{
			Achievement achievement = achievements[i];
			if (achievement == null)
				continue;
			AchievementDescr description = achievement.Description;
			if (achievement.Description == null)
				continue;
			// Each icon sits at 126 times its index in the returned array, so a skipped entry
			// leaves a gap.
			UINode parent = UIAchievementIcon.Create(iconContainer, "icon", new Rect(126 * i, 0f, 100f, 100f), description);
			if (achievement.Achieved)
			{
				// Achieved entries overwrite this value in array order, so it ends as the last
				// achieved one.
				_MaxAchievement = achievement;
				continue;
			}
			UIStyle style = UIRender.GetStyle("achievement_disable_shadow");
			UIImage.Create(parent, "shadow", style.AddPaddingToRect(parent.RectInLCS, UIStyleStateType.Normal), style);
			// Only rank 1, or the rank right after the last achieved one, gets a progress bar.
			if (description.Rank == 1 || (_MaxAchievement != null && description.Rank == _MaxAchievement.Description.Rank + 1))
			{
				_CurAchievement = achievement;
				// The bar fill is progress over required progress. For example, 30 of 120 gives
				// 0.25.
				UIProgressBar.Create(parent, "progress", new Rect(9f, 82f, 82f, 6f), (float)achievement.Progress / (float)description.RequiredProgress, 6f);
			}
		}
	}

	private void CreateGameFlag()
	{
		UIStyle style = UIRender.GetStyle("achievements_flag_game");
		Rect rect = new Rect(-14f, -2f, 205f, style.SpriteSize.height);
		UILabel.Create(this, "flag", rect, m_GameInfo.Title.ToUpperInvariant(), style);
		// The icon is a square whose side is the flag height minus the style's vertical padding.
		// It is shifted 14 right so it starts at x 0 and not at the flag's -14.
		UIWebImage.Create(this, "game_icon", new Rect(rect.x + 14f, rect.y + style.Padding.top, rect.height - style.Padding.vertical, rect.height - style.Padding.vertical), AtlasManager.instance.PrefetchGameIcon(m_GameInfo.IconID));
	}

	private void CreateGameButton()
	{
		// This button sits 150 left of centre, mirroring the close button's shift to the right.
		UIButton.Create(this, "button_game", new Rect((RectInLCS.width - 252f) / 2f - 150f, RectInLCS.height - 54f - 4f, 252f, 54f), true, true, AppConfig.IS_HD, Language.Format("PLAY_IN", m_GameInfo.Title).ToUpperInvariant(), null, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Neutral), delegate
		{
			ExternalApp.OpenGame(m_GameInfo.ID, ExternalApp.Location.ACHIEVEMENTS);
		});
	}

	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);
		// The background colour is recomputed when a forced suffix is attached, since the VIP
		// check depends on it.
		if (_Attribute is UIAttributeForceSuffix)
			UpdateBackgroundColor();
	}
}
