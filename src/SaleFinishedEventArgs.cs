/*
 * Payload holding the id of a finished sale and reporting the Sale type; it overrides no view
 * methods.
 */
using System.Xml.Serialization;

using NewsFeed;


public class SaleFinishedEventArgs : ServerEventArgs
{
	public SaleFinishedEventArgs()
	{}

	public SaleFinishedEventArgs(string _SaleID) : base(false)
	{
		SaleID	= _SaleID;
	}

	public string		SaleID				{ get; set; }

	[XmlIgnore]
	public override ServerEventType Type	{ get { return ServerEventType.Sale; } }
}
