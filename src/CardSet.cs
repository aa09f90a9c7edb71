/// <summary>
/// The card sets of the tables; a back style names the sprite drawn on the back of the cards.
/// </summary>
public class CardSet
{
	public class CardBackStyle
	{
		public static readonly CardBackStyle RED = new CardBackStyle("card_back_red");

		public CardBackStyle(string _StyleName)
		{
			StyleName = _StyleName;
		}

		public string StyleName { get; private set; }
	}
}
