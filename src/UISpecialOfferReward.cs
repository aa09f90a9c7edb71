using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Popup with the offer icon on the left 60% of the width and a column of reward rows on the right
/// 40%.
/// </summary>
public class UISpecialOfferReward : UIBonusPopup
{
	private string m_ButtonText;

	private Reward m_Rewards;

	private bool m_ShowButton;

	private UIStyle m_Icon;

	private float m_Scale;

	public static UISpecialOfferReward Create(UINode _Group, string _ID, Rect _Rect, float _Scale, string _TitleText, UIStyle _Icon, Reward _Rewards, string _ButtonText, bool _ShowButton, System.Action _Close)
	{
		UISpecialOfferReward uISpecialOfferReward = UITools.CreateObject<UISpecialOfferReward>(_Group, _ID);
		uISpecialOfferReward.Create(_Rect, _Scale, _TitleText, _Icon, _Rewards, _ButtonText, _ShowButton, _Close);
		return uISpecialOfferReward;
	}

	private void Create(Rect _Rect, float _Scale, string _TitleText, UIStyle _Icon, Reward _Rewards, string _ButtonText, bool _ShowButton, System.Action _Close)
	{
		m_Rewards = _Rewards;
		m_ButtonText = _ButtonText;
		m_ShowButton = _ShowButton;
		m_Icon = _Icon;
		m_Scale = _Scale;
		// The fields are set before the base Create, which is expected to call CreateContent and
		// read them.
		Create(_Rect, _TitleText, null, null, _Close);
	}

	protected override void CreateContent(UINode _Parent)
	{
		// The 440-unit icon, scaled, is centred within the left 60% of the parent.
		UIImage.Create(_Parent, "big_pic", new Rect(0.5f * (0.6f * _Parent.Rect.width - m_Scale * 440f), 0.5f * (_Parent.Rect.height - m_Scale * 440f), m_Scale * 440f, m_Scale * 440f), m_Icon);
		if (m_Rewards == null)
		{
			// With no rewards only the icon is shown, with no button or text.
			return;
		}
		int numTypes = m_Rewards.NumTypes;
		// Four or more reward types switch to smaller rows (64 instead of 96) and a smaller top
		// margin so the column still fits.
		float num = m_Scale * ((numTypes >= 4) ? 64 : 96);
		float num2 = m_Scale * ((numTypes < 4) ? 34 : 21);
		// The block height is the top margin plus one row and a 14 gap per type, plus 90 for the
		// button or text. At scale 1 with 2 types that is 34 + 2*110 + 90 = 344.
		float num3 = num2 + (float)numTypes * (num + m_Scale * 14f) + m_Scale * 90f;
		UINode uINode = UINode.Create(_Parent, "right_block", new Rect(0.6f * _Parent.Rect.width + m_Scale * 16f, 0.5f * (_Parent.Rect.height - num3), 0.4f * _Parent.Rect.width - m_Scale * 32f, num3));
		UIImage uIImage2 = UIImage.Create(uINode, "back_shadow", new Rect(0f, 0f, uINode.Rect.width, uINode.Rect.height), UIRender.GetStyle("news_feed_welcome_bonus_background_shadow"));
		float num4 = m_Scale * ((numTypes >= 4) ? 40 : 56);
		float num5 = m_Scale * ((numTypes >= 4) ? 36 : 48);
		float num6 = num + m_Scale * 14f;
		if (m_Rewards.Chips > 0)
		{
			CreateAmountReward(uINode, Language.Get("DAILY_BONUS_CHIPS"), Utility.CashToCompactString(m_Rewards.Chips), UIRender.GetStyle("news_feed_welcome_bonus_chips_icon"), num2, num, num4, num5);
			// Each row that is drawn advances the offset by one row and gap, so absent rewards
			// leave no gaps.
			num2 += num6;
		}
		if (m_Rewards.Coins > 0)
		{
			CreateAmountReward(uINode, Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_COINS"), Utility.CashToCompactString(m_Rewards.Coins), UIRender.GetStyle("news_feed_welcome_bonus_coins_icon"), num2, num, num4, num5);
			num2 += num6;
		}
		if (m_Rewards.Tickets > 0)
		{
			CreateAmountReward(uINode, Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_TICKETS"), m_Rewards.Tickets.ToString(), UIRender.GetStyle("news_feed_welcome_bonus_tickets_icon"), num2, num, num4, num5);
			num2 += num6;
		}
		// Properties are drawn last and advance the offset only when at least one exists.
		if (CreatePropertyReward(uINode, num2, num, num4, num5))
		{
			num2 += num6;
		}
		if (m_ShowButton)
		{
			UIButton.Create(uINode, "button_go_to", new Rect((uIImage2.Rect.width - m_Scale * 260f) / 2f, num2 + m_Scale * 6f, m_Scale * 260f, m_Scale * 54f), true, false, false, m_ButtonText.ToUpperInvariant(), null, UIRender.GetStyle("tournaments_window_button_play"), delegate
			{
				if (m_Close != null)
				{
					m_Close();
				}
			}, UIButtonHoverModificator.AppearingEffect);
		}
		else
		{
			UIText.Create(uINode, "text_node", new Rect(m_Scale * 10f, num2, uIImage2.Rect.width - m_Scale * 20f, m_Scale * 72f), m_ButtonText, UIRender.GetStyle("special_offers_reward_text"));
		}
	}

	private void CreateRewardLabel(UINode _Node, string _RewardName, string _Reward, float _Offset, float _IconSize, float _LabelHeight, float _TextHeight)
	{
		Rect rect = new Rect(m_Scale * 60f, _Offset + 0.5f * (_IconSize - _LabelHeight), _Node.Rect.width - m_Scale * 60f - m_Scale * 28f, _LabelHeight);
		UIText.Create(_Node, "title_chips", new Rect(rect.x + 0.5f * _IconSize, _Offset + 0.5f * (_IconSize - _LabelHeight) - m_Scale * 25f, rect.width - 0.5f * _IconSize, m_Scale * 20f), _RewardName, UIRender.GetStyle("popup_content_titles"));
		UIImage.Create(_Node, "label_back", rect, UIRender.GetStyle("popup_content_label"));
		UIText.Create(_Node, "label_text", new Rect(rect.x + 0.5f * _IconSize + 10f * m_Scale, rect.y + 0.5f * (_LabelHeight - _TextHeight), rect.width - 0.5f * _IconSize - 20f * m_Scale, _TextHeight), _Reward, UIRender.GetStyle("popup_content_label"));
	}

	private void CreateAmountReward(UINode _Node, string _Title, string _Amount, UIStyle _Icon, float _Offset, float _IconSize, float _LabelHeight, float _TextHeight)
	{
		CreateRewardLabel(_Node, _Title, _Amount, _Offset, _IconSize, _LabelHeight, _TextHeight);
		UIImage.Create(_Node, "icon_tickets", new Rect(m_Scale * 60f - 0.5f * _IconSize, _Offset, _IconSize, _IconSize), _Icon);
	}

	private bool CreatePropertyReward(UINode _Node, float _Offset, float _IconSize, float _LabelHeight, float _TextHeight)
	{
		List<ShopItem> properties = m_Rewards.GetShopItems();
		if (properties.Count == 0)
		{
			return false;
		}
		// A single property shows its name; several show only the count, with the info button
		// listing them.
		CreateRewardLabel(_Node, Language.Get("SHOP_PROPERTY_PAGE").ToUpperInvariant(), (properties.Count == 1) ? properties[0].Name : properties.Count.ToString(), _Offset, _IconSize, _LabelHeight, _TextHeight);
		if (properties.Count > 1)
		{
			UIButton button = null;
			button = UIButton.Create(_Node, "property_info", new Rect(_Node.Rect.width - m_Scale * 57f, _Offset + 0.5f * (_IconSize - 26f), m_Scale * 26f, m_Scale * 26f), null, UIRender.GetStyle("help_icon3"), delegate
			{
				// The closure reads button after the assignment finishes, so it sees the created
				// button.
				CreateTip(properties, button);
			});
		}
		float num = m_Scale * ((properties.Count == 1) ? 0 : 3);
		float num2 = m_Scale * ((properties.Count <= 2) ? 6 : 3);
		// At most three icons are stacked, drawn from last to first so the first ends up on top.
		// Each one is shifted right and up by the step size.
		for (int num3 = Mathf.Min(properties.Count, 3) - 1; num3 >= 0; num3--)
		{
			ShopItem shopItem = properties[num3];
			Rect rect = new Rect(m_Scale * 36f - num + num2 * (float)num3, _Offset + m_Scale * 8f + num - num2 * (float)num3, m_Scale * 48f, m_Scale * 48f);
			UIStyle uIStyle = UIRender.GetStyle("property_small_frame");
			UIWebImage.Create(_Node, "reward_" + num3, rect, AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon));
			UIFrame.Create(_Node, "frame", uIStyle.AddPaddingToRect(rect), uIStyle);
		}
		return true;
	}

	private void CreateTip(List<ShopItem> _Properties, UIButton _Button)
	{
		UIStyle textStyle = UIRender.GetStyle("tip_text_default");
		// The tip is sized to its widest property name: 91 plus that width across, and 48 for the
		// header plus 74 per property down.
		float b = _Properties.Max((ShopItem _Property) => textStyle.CalcWidth(_Property.Name));
		UITip.Instantiate(new Rect(0f, 0f, 91f + b, 48f + (float)_Properties.Count * 74f), UITip.ArrowAlignment.Right, delegate(UINode _Group, Rect _GroupRect)
		{
			float num = 4f;
			UIText.Create(_Group, "help_title", new Rect(_GroupRect.x + 3f, _GroupRect.y + num, _GroupRect.width - 3f, 40f), Language.Get("SHOP_PROPERTY_PAGE").ToUpperInvariant(), UIRender.GetStyle("tournaments_window_text_header"));
			num += 48f;
			foreach (ShopItem item in _Properties)
			{
				Rect rect = new Rect(_GroupRect.x + 3f, _GroupRect.y + num, 64f, 64f);
				UIStyle uIStyle = UIRender.GetStyle("property_small_frame");
				UIWebImage.Create(_Group, "reward_icon", rect, AtlasManager.instance.PrefetchStoreItemIcon(item.Icon));
				UIFrame.Create(_Group, "frame", uIStyle.AddPaddingToRect(rect), uIStyle);
				float num2 = _GroupRect.x + 64f + 22f + 3f;
				UIText.Create(_Group, "name", new Rect(num2, _GroupRect.y + num + 21f, _GroupRect.width - num2, 22f), item.Name, textStyle);
				num += 74f;
			}
		}, _Button);
	}
}
