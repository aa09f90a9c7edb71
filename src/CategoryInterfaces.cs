/// <summary>
/// Contracts for categories known by ID, tournament categories with a buy-in, a fee and an award
/// per place, and tournament tables.
/// </summary>
public interface ICategory
{
	string ID { get; set; }
}

public interface ITournamentCategory : ICategory
{
	long TournamentBuyIn { get; set; }
	long TournamentFee { get; set; }

	long PlaceAward(int _Place);
}

public interface ITournamentTableInfo
{
	long TournamentBuyIn { get; }
	long TournamentFee { get; }
}
