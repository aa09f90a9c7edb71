/*
 * Runs a two-stage bonus built from sub-bonuses that share the round's seed but have separate
 * reward lists. CreateContent builds the fails-select stage and delays the base CreateContent
 * until that stage reports its content ready. When the fails stage finishes, the transition plays.
 * Under it the fails stage is removed, and the gems stage is created inside the content node. When
 * the gems stage finishes, the whole bonus finishes.
 */
using System;
using System.Linq;
using UnityEngine;

public class UISlotsBonusDiamondBonus : UISlotsBonus
{
	private UINode m_FailsStageNode;
	private UINode m_GemsStageNode;

	private UISlotsBonus m_FailsStage;
	private UISlotsBonus m_GemsStage;

	private UINode m_Content;

	private UISlotsBonusTransition m_Transition;

	/// <summary>
	/// Null when the args are of another type. Both stage builders read Seed and the reward lists
	/// from it.
	/// </summary>
	private SlotsDiamondBonusRoundEventArgs DiamondBonusArgs { get { return base.BonusArgs as SlotsDiamondBonusRoundEventArgs; } }

	/// <summary>
	/// Each stage gets its own full-size node. The transition, the content node and the particle
	/// prefab are added after them.
	/// </summary>
	protected override void CreateView()
	{
		this.m_GemsStageNode = UINode.Create(this, "gems_stage", this.RectInLCS);
		this.m_FailsStageNode = UINode.Create(this, "fails_stage", this.RectInLCS);
		
		this.m_Transition = UISlotsBonusTransition.Create(this, UICamera.ScreenRectOffset.Add(this.RectInLCS), SlotsType.DIAMOND_RUSH);

		this.m_Content = UINode.Create(this, "content", this.RectInLCS);
		UITools.InstantiateNode<UINode>(this, this.RectInLCS, "Bonus/DiamondRush/bonus_particles", UITools.NodeScaleMode.Fill);
	}

	public override void CreateContent(UINode _Group, Action _OnContentCreated = null)
	{
		this.CreateFailsStage();

		this.m_FailsStage.CreateContent(_Group, () =>
		{
			base.CreateContent(_Group, _OnContentCreated);
		});
	}

	void CreateFailsStage()
	{
		this.m_FailsStage = this.CreateSubBonus<UISlotsBonusDiamondBonusFailsSelect>(this.m_FailsStageNode, "bonus", this.DiamondBonusArgs.Seed, this.DiamondBonusArgs.FailsStageRewardInfos.ToArray(), () =>
		{
			// With no transition object, finishing the fails stage ends the bonus without ever
			// showing the gems stage.
			if (this.m_Transition.IsNULL())
			{
				this.InvokeFinish();
				return;
			}

			this.m_Transition.Transition(() =>
			{
				if (this.m_FailsStage.IsNotNULL())
				{
					this.m_FailsStage.Remove();
				}

				this.CreateGemsStage();
				// The gems stage builds its content in m_Content, not in the group the fails stage
				// used, and passes no completion callback.
				this.m_GemsStage.CreateContent(this.m_Content);
			});
		});
	}

	void CreateGemsStage()
	{
		this.m_GemsStage = this.CreateSubBonus<UISlotsBonusDiamondBonusGems>(this.m_GemsStageNode, "bonus", this.DiamondBonusArgs.Seed, this.DiamondBonusArgs.GemsRewardInfos.ToArray(), () => InvokeFinish());
	}
}
