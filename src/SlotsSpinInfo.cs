using System.Xml.Linq;

/// <summary>
/// One spin of a slots machine read from a SPIN node: the bet, the win, the reels as they stopped,
/// the paying lines and the jackpot stars, and whether it was a free spin.
/// </summary>
public class SlotsSpinInfo
{
	public long Bet { get; private set; }

	public long Payout { get; private set; }

	public bool FreeSpin { get; private set; }

	/// <summary>
	/// Free spins this spin added.
	/// </summary>
	public int ExtraFreeSpins { get; private set; }

	public SlotsReelInfo[] ReelInfos { get; private set; }

	public SlotsLineInfo[] LineInfos { get; private set; }

	/// <summary>
	/// Null when the spin brought no stars.
	/// </summary>
	public SlotsJackpotStarsInfo JackpotStarsInfo { get; private set; }

	public SlotsSpinInfo(XElement _Spin)
	{
		Bet = _Spin.GetLongAttr("BET", 0L);
		Payout = _Spin.GetLongAttr("PAYOUT", 0L);
		FreeSpin = _Spin.GetBoolAttr("FREE_SPIN", false);
		ExtraFreeSpins = _Spin.GetIntAttr("EXTRA_FREE_SPINS", 0);
		ReelInfos = SlotsReelInfo.ParseAll(_Spin.SelectElements("REELS/REEL"));
		LineInfos = SlotsLineInfo.ParseAll(_Spin.SelectElements("LINES/LINE"));

		XElement stars = _Spin.SelectSingleElement("JACKPOT_STARS");
		if (stars != null)
			JackpotStarsInfo = new SlotsJackpotStarsInfo(stars);
	}
}
