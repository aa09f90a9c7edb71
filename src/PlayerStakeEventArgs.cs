using System.Xml.Linq;
using Network;

/// <summary>
/// The turn of a place (code 15): STATUS 1 starts it with TIME seconds to act, 2 ends it.
/// </summary>
public class PlayerStakeEventArgs : PokerEventArgs
{
	public PlayerStakeEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
		Status = message.GetIntAttr("STATUS", 0);
		Time = message.GetFloatAttr("TIME", 0f);
	}

	public PlayerStakeEventArgs(PlayerStakeEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		Status = _Original.Status;
		Time = _Original.Time;
	}

	public int Who { get; private set; }

	public int Status { get; private set; }

	public float Time { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerStakeEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerStake(this);
	}
}
