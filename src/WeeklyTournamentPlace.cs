/*
 * Builds leaderboard entries from the PLACE children of an element, each numbered from VALUE with
 * a player parsed from PLAYER under an invalid game id; a null element yields an empty array.
 */
using System.Collections.Generic;
using System.Xml.Linq;


public class WeeklyTournamentPlace
{
	public int			PlaceNumber;
	public PlayerInfo	Player;

	public static WeeklyTournamentPlace[]	ParseAll(XElement _topElement)
	{
		List<WeeklyTournamentPlace> playerRating = new List<WeeklyTournamentPlace>();

		if (_topElement != null)
		{
			IEnumerable<XElement> topPlaces = _topElement.Elements("PLACE");

			foreach (XElement item in topPlaces)
			{
				playerRating.Add(new WeeklyTournamentPlace() {
					PlaceNumber	= item.GetIntAttr("VALUE"),
					Player		= PlayerInfo.Parse(item.Element("PLAYER"), GameID.INVALID),
				});
			}
		}

		return playerRating.ToArray();
	}
}
