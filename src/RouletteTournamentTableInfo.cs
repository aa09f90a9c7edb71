using System.Xml.Linq;

/// <summary>
/// A roulette sit'n'go table: its category comes from the tournament categories of roulette.
/// </summary>
public class RouletteTournamentTableInfo : RouletteTableInfo
{
	public RouletteTournamentTableInfo()
	{
	}

	public RouletteTournamentTableInfo(XElement _Table) : base(_Table)
	{
	}

	public override RouletteCategory Category
	{
		get
		{
			var categories = TournamentManager.Instance == null ? null : TournamentManager.Instance.GetSitnGoCategories(GameID.ROULETTE);
			var category = categories == null ? null : categories.GetCategoryByID(CategoryID) as RouletteSitNGoCategory;
			if (category != null)
			{
				return category;
			}
			return base.Category;
		}
	}
}
