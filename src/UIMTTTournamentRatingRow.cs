using UnityEngine;

/// <summary>
/// One row of a multi-table tournament rating list: a background (highlighted for the player's
/// own row) and a text per column, column i spanning positions i to i + 1.
/// </summary>
public class UIMTTTournamentRatingRow : UIObjectsListItem
{
	public static UIMTTTournamentRatingRow Create(UINode _Group, string _ID, Rect _Rect, float[] _Positions, string[] _Texts, bool _Mine)
	{
		UIMTTTournamentRatingRow row = UITools.CreateObject<UIMTTTournamentRatingRow>(_Group, _ID);
		row.Create(_Rect, _Positions, _Texts, _Mine);
		return row;
	}

	private void Create(Rect _Rect, float[] _Positions, string[] _Texts, bool _Mine)
	{
		Create(_Rect);
		UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle(_Mine ? "tournaments_rating_background_me" : "tournaments_rating_background_player"));
		UIStyle style = UIRender.GetStyle("tournaments_rating_separator_text");
		for (int i = 0; i < _Texts.Length && i + 1 < _Positions.Length; i++)
		{
			UIText.Create(this, "column_" + i, new Rect(_Positions[i], 0f, _Positions[i + 1] - _Positions[i], RectInLCS.height), _Texts[i], style);
		}
	}
}
