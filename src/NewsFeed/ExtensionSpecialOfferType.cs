namespace NewsFeed
{
	/// <summary>
	/// The news-feed group a special offer's events are kept in: the welcome bonus has its own,
	/// the other offers share the special-offers group.
	/// </summary>
	public static class ExtensionSpecialOfferType
	{
		public static ServerEventType ToServerEventType(this SpecialOfferType _Type)
		{
			return _Type == SpecialOfferType.WELCOME_BONUS ? ServerEventType.WelcomeBonus : ServerEventType.SpecialOffers;
		}
	}
}
