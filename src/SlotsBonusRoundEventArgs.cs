/*
 * Round event for a slots bonus game, parsed from the BONUS child of the round node. Parse is the
 * entry point: it reads BONUS_TYPE and returns this class for the genie and Cleopatra bonuses, and
 * the unicorn or diamond subclass for those types. It returns null when BONUS is missing or the
 * type has no case. When BONUS is absent the fields keep their default values. The copy
 * constructor shares the RewardInfos array rather than building a new one.
 */
using System;
using System.Xml.Linq;

public class SlotsBonusRoundEventArgs : SlotsRoundEventArgs
{
	public readonly int Seed;

	public readonly long InitialPayout;

	public readonly long Payout;

	public readonly int Reveals;

	public readonly SlotsBonusType BonusType;

	public readonly SlotsRewardInfo[] RewardInfos;

	public SlotsBonusRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node) : base(_TableID, _EventID, _Node)
	{
		XElement xElement = _Node.SelectSingleElement("BONUS", null);
		if (xElement != null)
		{
			this.Seed = xElement.GetIntAttr("SEED", 0);
			this.InitialPayout = xElement.GetLongAttr("INITIAL_PAYOUT", 0L);
			this.Payout = xElement.GetLongAttr("PAYOUT", 0L);
			// This is read from REVEALS_LEFT, so it holds the reveals still remaining.
			this.Reveals = xElement.GetIntAttr("REVEALS_LEFT", 0);
			// Enum.Parse throws if the BONUS_TYPE text is not a SlotsBonusType name; the same
			// parse in Parse fails the same way.
			this.BonusType = (SlotsBonusType)Enum.Parse(typeof(SlotsBonusType), xElement.GetStrAttr("BONUS_TYPE"));
			this.RewardInfos = SlotsRewardInfo.ParseAll(xElement.SelectElements("UNIT", null));
		}
	}

	public SlotsBonusRoundEventArgs(SlotsBonusRoundEventArgs _Original) : base(_Original)
	{
		this.Seed = _Original.Seed;
		this.InitialPayout = _Original.InitialPayout;
		this.Payout = _Original.Payout;
		this.Reveals = _Original.Reveals;
		this.BonusType = _Original.BonusType;
		this.RewardInfos = _Original.RewardInfos;
	}

	public static SlotsBonusRoundEventArgs Parse(ulong _TableID, ulong _EventID, XElement _Node)
	{
		XElement xElement = _Node.SelectSingleElement("BONUS", null);
		if (xElement != null)
		{
			switch ((SlotsBonusType)Enum.Parse(typeof(SlotsBonusType), xElement.GetStrAttr("BONUS_TYPE")))
			{
				case SlotsBonusType.GENIE_WISH:
				case SlotsBonusType.GENIE_LAMPS:
				case SlotsBonusType.CLEOPATRA_TILES:
				{
					return new SlotsBonusRoundEventArgs(_TableID, _EventID, _Node);
				}
				case SlotsBonusType.UNICORN_BONUS:
				{
					return new SlotsUnicornBonusRoundEventArgs(_TableID, _EventID, _Node);
				}
				case SlotsBonusType.DIAMOND_BONUS:
				{
					return new SlotsDiamondBonusRoundEventArgs(_TableID, _EventID, _Node);
				}
			}
		}
		return null;
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsBonusRound(this);
	}
}
