using UnityEngine;

// Bonus item in unicorn kingdom slots.
public class UISlotsUnicornBonusItem : UISlotsBonusObject
{
	//----------------------------------------------------------------------------------------------
	// inspector fields
	//----------------------------------------------------------------------------------------------
	[SerializeField] private Transform m_LabelRoot;

	//----------------------------------------------------------------------------------------------
	// private fields
	//----------------------------------------------------------------------------------------------	
	// since pick item mechanics differ for chloe's garden and unicorn kingdom,
	// we need to clarify how to hide item (via hide animation or just fade it)
	private bool m_HideViaFade;

	//----------------------------------------------------------------------------------------------
	// public method
	//----------------------------------------------------------------------------------------------	
	public static UISlotsUnicornBonusItem Create(UINode _Group, Rect _Rect, int _Index, System.Action _Action)
	{
		// Prefab names are one-based: index 0 loads slots_bonus_item_1.
		string prefabName = string.Format("Bonus/UnicornKingdom/slots_bonus_item_{0}", _Index + 1);

		// create instance
		UISlotsUnicornBonusItem bonus = UITools.InstantiateNode<UISlotsUnicornBonusItem>(_Group, _Rect, prefabName);
		// On a failed instantiation the null result is still returned to the caller.
		if (bonus.IsNotNULL())
		{
			bonus.Create(_Rect, TextAnchor.LowerCenter, _Action);
		}

		return bonus;
	}

	public override void Claim(SlotsRewardInfo _RewardInfo)
	{
		// Events are ignored from here on so a claimed item cannot be picked again.
		IgnoreEvents = true;

		// A null reward info counts as zero payout and plays the fail animation.
		long reward = _RewardInfo != null ? _RewardInfo.Payout : 0L;
		if (reward > 0L)
		{
			// create reward text
			if (m_LabelRoot != null)
			{
				// Reward text is skipped when no label root is assigned, but the animation still
				// plays.
				UINode labelContainer = UITools.AttachNode<UINode>(m_LabelRoot.gameObject);
				CreateRewardText(labelContainer, _RewardInfo, true);
			}

			// play success animation
			PlayAnimation("bonus_item_claim_success");
		}
		else
		{
			// play fail animation
			PlayAnimation("bonus_item_claim_fail");
		}

		// update state
		m_HideViaFade = true;
	}

	/// <summary>
	/// Revealing an item that was not picked: a paid item keeps the hide animation, an empty one is
	/// only faded.
	/// </summary>
	public override void Open(SlotsRewardInfo _RewardInfo)
	{
		IgnoreEvents = true;

		long reward = _RewardInfo != null ? _RewardInfo.Payout : 0L;
		if (reward > 0L)
		{
			// create reward text
			if (m_LabelRoot != null && _RewardInfo != null)
			{
				UINode labelContainer = UITools.AttachNode<UINode>(m_LabelRoot.gameObject);
				CreateRewardText(labelContainer, _RewardInfo, false);
			}

			// play open
			PlayAnimation("bonus_item_open");

			// update state
			m_HideViaFade = false;
		}
		else
		{
			// play fail animation
			PlayAnimation("bonus_item_open_fail");

			// update state
			m_HideViaFade = true;
		}
	}

	/// <summary>
	/// Hide runs after the delay; which animation plays depends on the last Claim or Open call.
	/// </summary>
	public void Hide(float _Delay)
	{
		// ignore incoming events
		IgnoreEvents = true;

		// play animation
		StartCoroutine(Coroutines.Delay(() =>
		{
			// since open missed choices should not play hide, just fade
			if (m_HideViaFade)
			{
				PlayAnimation("bonus_item_fade");
			}
			else
			{
				PlayAnimation("bonus_item_hide");
			}
		},
		_Delay));
	}
	
	//----------------------------------------------------------------------------------------------
	// protected/private method
	//----------------------------------------------------------------------------------------------
	protected override void Create(Rect _Rect, TextAnchor _Alignment, System.Action _Action)
	{
		// create container
		base.Create(_Rect, _Alignment, _Action);

		// relative coordinates
		RectInLCS = new Rect(-_Rect.width / 2f, -_Rect.height / 2f, _Rect.width, _Rect.height);
	}

	private UIGlyphText CreateRewardText(UINode _Group, SlotsRewardInfo _RewardInfo, bool _Claim)
	{
		// Red glyphs mark the claimed reward and black glyphs the revealed ones; the character set
		// lists every glyph the currency string may use.
		UIGlyphText rewardText = UIGlyphText.Create(_Group, "payout", new Rect(-RectInLCS.size / 2f, RectInLCS.size),
			Utility.ToDisplayCurrencyString(_RewardInfo.Payout, true, false, false, true),
			true, TextAnchor.MiddleCenter,
			_Symbol =>
			{
				string symbolName = UICustomText.GetSymbolName(_Symbol);
				return UIRender.GetStyle((_Claim ? "slots_bonus_red_glyph_" : "slots_bonus_black_glyph_") + symbolName);
			},
			".1234567890$KMBTQ千萬億万亿");
		return rewardText;
	}
}
