/// <summary>
/// Wraps a PurchaseBonus as a server event; the bonus is excluded from XML serialization, so an
/// instance made through the parameterless constructor, as in deserialization, has it null.
/// </summary>
public class PurchaseBonusUpdatedEventArgs : ServerEventArgs
{
	public PurchaseBonusUpdatedEventArgs()
	{
	}

	public PurchaseBonusUpdatedEventArgs(PurchaseBonus _Bonus)
	{
		this.PurchaseBonus = _Bonus;
	}

	[System.Xml.Serialization.XmlIgnore]
	public PurchaseBonus PurchaseBonus { get; set; }
}
