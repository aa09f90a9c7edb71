/*
 * Fills a bonus popup with a large offer image across the left 60 percent. The right 40 percent
 * holds a column listing the granted chips, coins, tickets and shop items, followed by either a
 * button or a line of text. The private Create stores its settings in fields before calling the
 * inherited Create, because the CreateContent override reads them. Every size is multiplied by
 * m_Scale. Each reward kind that is present adds one row and moves a running vertical offset down
 * by a shared step. When there are several shop items, a help button opens a tip that lists them
 * all.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
		Create(_Rect, _TitleText, null, null, _Close);
	}

	protected override void CreateContent(UINode _Parent)
	{
		// The image is a 440*scale square, centred inside the left 60 percent and vertically. For
		// a 1000x600 parent at scale 1 it sits at (80, 80).
		UIImage.Create(_Parent, "big_pic", new Rect(0.5f * (0.6f * _Parent.Rect.width - m_Scale * 440f), 0.5f * (_Parent.Rect.height - m_Scale * 440f), m_Scale * 440f, m_Scale * 440f), m_Icon);
		if (m_Rewards == null)
		{
			// With no rewards only the image is shown; neither the button nor the text is created.
			return;
		}
		int numTypes = m_Rewards.NumTypes;
		// Four or more reward types switch to a compact layout: 64 icons and a 21 top offset
		// instead of 96 and 34, with smaller label and text heights below.
		float iconSize = m_Scale * ((numTypes >= 4) ? 64 : 96);
		float offset = m_Scale * ((numTypes < 4) ? 34 : 21);
		// The block reserves one row of icon + 14 per type plus 90 for the button or text. At
		// scale 1 with three types this is 34 + 3*110 + 90 = 454.
		float blockHeight = offset + (float)numTypes * (iconSize + m_Scale * 14f) + m_Scale * 90f;
		// The block starts 16 past the 60 percent line, is 32 narrower than the remaining 40
		// percent, and is centred vertically.
		UINode rightBlock = UINode.Create(_Parent, "right_block", new Rect(0.6f * _Parent.Rect.width + m_Scale * 16f, 0.5f * (_Parent.Rect.height - blockHeight), 0.4f * _Parent.Rect.width - m_Scale * 32f, blockHeight));
		UIImage backShadow = UIImage.Create(rightBlock, "back_shadow", new Rect(0f, 0f, rightBlock.Rect.width, rightBlock.Rect.height), UIRender.GetStyle("news_feed_welcome_bonus_background_shadow"));
		float labelHeight = m_Scale * ((numTypes >= 4) ? 40 : 56);
		float textHeight = m_Scale * ((numTypes >= 4) ? 36 : 48);
		float rowStep = iconSize + m_Scale * 14f;
		// Rows follow a fixed order of chips, coins, tickets, then properties, and only kinds with
		// a positive amount take a row, so no gaps appear.
		if (m_Rewards.Chips > 0)
		{
			CreateAmountReward(rightBlock, Language.Get("DAILY_BONUS_CHIPS"), Utility.CashToCompactString(m_Rewards.Chips), UIRender.GetStyle("news_feed_welcome_bonus_chips_icon"), offset, iconSize, labelHeight, textHeight);
			offset += rowStep;
		}
		if (m_Rewards.Coins > 0)
		{
			CreateAmountReward(rightBlock, Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_COINS"), Utility.CashToCompactString(m_Rewards.Coins), UIRender.GetStyle("news_feed_welcome_bonus_coins_icon"), offset, iconSize, labelHeight, textHeight);
			offset += rowStep;
		}
		if (m_Rewards.Tickets > 0)
		{
			CreateAmountReward(rightBlock, Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_TICKETS"), m_Rewards.Tickets.ToString(), UIRender.GetStyle("news_feed_welcome_bonus_tickets_icon"), offset, iconSize, labelHeight, textHeight);
			offset += rowStep;
		}
		if (CreatePropertyReward(rightBlock, offset, iconSize, labelHeight, textHeight))
		{
			offset += rowStep;
		}
		if (m_ShowButton)
		{
			// The button is centred in the block, 6 below the last row, and only calls the popup's
			// close callback.
			UIButton.Create(rightBlock, "button_go_to", new Rect((backShadow.Rect.width - m_Scale * 260f) / 2f, offset + m_Scale * 6f, m_Scale * 260f, m_Scale * 54f), true, false, false, m_ButtonText.ToUpperInvariant(), null, UIRender.GetStyle("tournaments_window_button_play"), delegate
			{
				if (m_Close != null)
				{
					m_Close();
				}
			}, UIButtonHoverModificator.AppearingEffect);
		}
		else
		{
			UIText.Create(rightBlock, "text_node", new Rect(m_Scale * 10f, offset, backShadow.Rect.width - m_Scale * 20f, m_Scale * 72f), m_ButtonText, UIRender.GetStyle("special_offers_reward_text"));
		}
	}

	private void CreateRewardLabel(UINode _Node, string _RewardName, string _Reward, float _Offset, float _IconSize, float _LabelHeight, float _TextHeight)
	{
		// The label starts at 60*scale, which is the icon's centre x, so the icon covers the
		// label's left end and the text starts half an icon further right. The label is centred
		// vertically on the icon row, and the title sits 25*scale above it.
		Rect rect = new Rect(m_Scale * 60f, _Offset + 0.5f * (_IconSize - _LabelHeight), _Node.Rect.width - m_Scale * 60f - m_Scale * 28f, _LabelHeight);
		UIText.Create(_Node, "title_chips", new Rect(rect.x + 0.5f * _IconSize, _Offset + 0.5f * (_IconSize - _LabelHeight) - m_Scale * 25f, rect.width - 0.5f * _IconSize, m_Scale * 20f), _RewardName, UIRender.GetStyle("popup_content_titles"));
		UIImage.Create(_Node, "label_back", rect, UIRender.GetStyle("popup_content_label"));
		UIText.Create(_Node, "label_text", new Rect(rect.x + 0.5f * _IconSize + 10f * m_Scale, rect.y + 0.5f * (_LabelHeight - _TextHeight), rect.width - 0.5f * _IconSize - 20f * m_Scale, _TextHeight), _Reward, UIRender.GetStyle("popup_content_label"));
	}

	private void CreateAmountReward(UINode _Node, string _Title, string _Amount, UIStyle _Icon, float _Offset, float _IconSize, float _LabelHeight, float _TextHeight)
	{
		CreateRewardLabel(_Node, _Title, _Amount, _Offset, _IconSize, _LabelHeight, _TextHeight);
		// The icon is centred horizontally on x = 60*scale, which matches the label's left edge.
		UIImage.Create(_Node, "icon_tickets", new Rect(m_Scale * 60f - 0.5f * _IconSize, _Offset, _IconSize, _IconSize), _Icon);
	}

	private bool CreatePropertyReward(UINode _Node, float _Offset, float _IconSize, float _LabelHeight, float _TextHeight)
	{
		List<ShopItem> properties = m_Rewards.GetShopItems();
		if (properties.Count == 0)
		{
			return false;
		}
		// With a single item the label shows its name; with more it shows the count, and the help
		// button below offers the full list.
		CreateRewardLabel(_Node, Language.Get("SHOP_PROPERTY_PAGE").ToUpperInvariant(), (properties.Count == 1) ? properties[0].Name : properties.Count.ToString(), _Offset, _IconSize, _LabelHeight, _TextHeight);
		if (properties.Count > 1)
		{
			UIButton button = null;
			button = UIButton.Create(_Node, "property_info", new Rect(_Node.Rect.width - m_Scale * 57f, _Offset + 0.5f * (_IconSize - 26f), m_Scale * 26f, m_Scale * 26f), null, UIRender.GetStyle("help_icon3"), delegate
			{
				CreateTip(properties, button);
			});
		}
		// At most three icons are stacked diagonally, each one step further right and higher. They
		// are created from last to first. At scale 1 with three items, x is 33, 36, 39 and y is
		// offset+11, +8, +5; a single item sits at x 36, y offset+8.
		float stackShift = m_Scale * ((properties.Count == 1) ? 0 : 3);
		float step = m_Scale * ((properties.Count <= 2) ? 6 : 3);
		for (int iconIndex = Mathf.Min(properties.Count, 3) - 1; iconIndex >= 0; iconIndex--)
		{
			ShopItem shopItem = properties[iconIndex];
			Rect rect = new Rect(m_Scale * 36f - stackShift + step * (float)iconIndex, _Offset + m_Scale * 8f + stackShift - step * (float)iconIndex, m_Scale * 48f, m_Scale * 48f);
			UIStyle frameStyle = UIRender.GetStyle("property_small_frame");
			UIWebImage.Create(_Node, "reward_" + iconIndex, rect, AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon));
			UIFrame.Create(_Node, "frame", frameStyle.AddPaddingToRect(rect), frameStyle);
		}
		return true;
	}

	private void CreateTip(List<ShopItem> _Properties, UIButton _Button)
	{
		UIStyle textStyle = UIRender.GetStyle("tip_text_default");
		// The tip is 91 wider than the longest name, to fit the icon, gaps and padding. It is 48
		// high for the header plus 74 per item, so three items give 270.
		float maxNameWidth = _Properties.Max((ShopItem _Property) => textStyle.CalcWidth(_Property.Name));
		UITip.Instantiate(new Rect(0f, 0f, 91f + maxNameWidth, 48f + (float)_Properties.Count * 74f), UITip.ArrowAlignment.Right, delegate(UINode _Group, Rect _GroupRect)
		{
			float top = 4f;
			UIText.Create(_Group, "help_title", new Rect(_GroupRect.x + 3f, _GroupRect.y + top, _GroupRect.width - 3f, 40f), Language.Get("SHOP_PROPERTY_PAGE").ToUpperInvariant(), UIRender.GetStyle("tournaments_window_text_header"));
			top += 48f;
			foreach (ShopItem item in _Properties)
			{
				Rect rect = new Rect(_GroupRect.x + 3f, _GroupRect.y + top, 64f, 64f);
				UIStyle frameStyle = UIRender.GetStyle("property_small_frame");
				UIWebImage.Create(_Group, "reward_icon", rect, AtlasManager.instance.PrefetchStoreItemIcon(item.Icon));
				UIFrame.Create(_Group, "frame", frameStyle.AddPaddingToRect(rect), frameStyle);
				// Names start after 3 padding, the 64 icon and a 22 gap, and are placed 21 down to
				// line up with the icon's middle.
				float nameX = _GroupRect.x + 64f + 22f + 3f;
				UIText.Create(_Group, "name", new Rect(nameX, _GroupRect.y + top + 21f, _GroupRect.width - nameX, 22f), item.Name, textStyle);
				top += 74f;
			}
		}, _Button);
	}
}
