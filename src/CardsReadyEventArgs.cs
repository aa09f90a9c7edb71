/*
 * Turns the PLACES list of the common message into place numbers and dispatches the event through
 * EventSink.
 */
using System.Xml.Linq;
using Network;
using System.Linq;

/// <summary>
/// Pocket cards are dealt (code 6): PLACES lists the dealt places, comma separated.
/// </summary>
public class CardsReadyEventArgs : PokerEventArgs
{
	public CardsReadyEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Places = ParsePlaces(message.GetStrAttr("PLACES", string.Empty));
	}

	private static int[] ParsePlaces(string _Places)
	{
		// "1, 3," gives [1, 3]: empty entries are dropped and spaces trimmed, a missing PLACES
		// gives an empty array, and a non-numeric entry makes int.Parse throw.
		return _Places.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(_Place => int.Parse(_Place.Trim())).ToArray();
	}

	public CardsReadyEventArgs(CardsReadyEventArgs _Original) : base(_Original)
	{
		// The clone shares the same array.
		Places = _Original.Places;
	}

	public int[] Places { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardsReadyEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCardsReady(this);
	}
}
