using System.Xml.Serialization;
using NewsFeed;

/// <summary>
/// A special offer (welcome bonus, personal offer, marathon, purchase bonus) became available;
/// its record in the news-feed history keeps the offer from being announced twice.
/// </summary>
public class SpecialOfferStartedEventArgs : LocalEventArgs
{
	public SpecialOfferStartedEventArgs() : base(false)
	{
	}

	public SpecialOfferStartedEventArgs(SpecialOfferType _OfferType) : base(false)
	{
		OfferType = _OfferType;
	}

	public SpecialOfferType OfferType { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return OfferType.ToServerEventType(); }
	}
}
