/*
 * Holds one Categories object for each game in static properties. The static constructor fills
 * every property with an empty Categories, so none of them is null before Init. Init replaces them
 * with named sets. Each set gets two Func<Category> selectors from Legacy that find a saved or
 * most-played category when they are called. The saved ID or index is read from player prefs when
 * Init runs, but the lookup in the list happens only when the selector is invoked. Init also adds
 * a "PRO" summary of the pro poker categories to the poker list before the Poker set is built.
 */
using System;
using System.Collections.Generic;

public static class DeskCategoriesGroup
{	
	public static Categories PokerPro { get; private set; }
	public static Categories Roulette { get; private set; }
	public static Categories Blackjack { get; private set; }
	public static Categories Poker { get; private set; }
	public static Categories Baccarat { get; private set; }
	public static Categories Omaha { get; private set; }
	public static Categories TCPoker { get; private set; }
	public static Categories SBPoker { get; private set; }
	public static Categories Slots { get; private set; }

	static DeskCategoriesGroup()
	{
		PokerPro = new Categories();
		Roulette  = new Categories();
		Blackjack = new Categories();
		Poker     = new Categories();
		Baccarat  = new Categories();
		Omaha 	  = new Categories();
		TCPoker   = new Categories();
		SBPoker   = new Categories();
        Slots     = new Categories();
    }

	public static void Init(List<Category> _Roulette,
	                        List<Category> _Blackjack,
	                        List<Category> _Poker,
	                        List<Category> _PokerPro,
	                        List<Category> _Baccarat,
	                        List<Category> _Omaha,
							List<Category> _TCPoker,
							List<Category> _SBPoker,
                            List<Category> _Slots)
	{
		// Roulette
		Roulette = new Categories("ROULETTE", _Roulette, 
			Legacy.GetCategoryByID(_Roulette, Legacy.RouletteCategoryID),
			Legacy.GetCategoryByID(_Roulette, Legacy.MaxPlayedRouletteDeskCategoryID), true);

		// Blackjack
		Blackjack = new Categories("BLACKJACK", _Blackjack,
			Legacy.GetCategoryByID(_Blackjack, Legacy.BlackjackCategoryID),
			Legacy.GetCategoryByID(_Blackjack, Legacy.MaxPlayedBlackjackCategoryID), true);

		// Baccarat
		Baccarat = new Categories("BACCARAT", _Baccarat,
		                          Legacy.GetCategoryByID(_Baccarat, Legacy.BaccaratCategoryID),
		                          Legacy.GetCategoryByID(_Baccarat, Legacy.MaxPlayedBaccaratdeskCategoryID), true);

		// Poker
		if(_PokerPro != null)
		{
			PokerPro = new Categories("TEXAS_POKER_PRO", _PokerPro, Legacy.Empty, Legacy.Empty, true);

			PokerCategory p_PokerPro = null;
			// Each element is cast to PokerCategory, so an element of another type throws
			// InvalidCastException.
			foreach(PokerCategory p_PokerCategory in _PokerPro)
			{
				// The strict comparison keeps the first of several categories with the same lowest
				// small blind.
				if(p_PokerPro == null || p_PokerCategory.SmallBlind < p_PokerPro.SmallBlind)
				{
					p_PokerPro = p_PokerCategory;
				}
			}

			if(p_PokerPro != null)
			{
				// The caller's _Poker list is changed in place, with one extra entry copied from
				// the cheapest pro category.
				_Poker.Add(new PokerCategory("PRO", p_PokerPro.SmallBlind, p_PokerPro.BigBlind, p_PokerPro.Places, p_PokerPro.Buyin, p_PokerPro.MinBalance, true));
			}

			// The list is sorted before the Poker set is built, so the saved poker index below is
			// resolved against the sorted order.
			_Poker.Sort();
		}

		// When _PokerPro is null, _Poker is used as it was passed in.
		Poker = new Categories("TEXAS_POKER", _Poker, 
		                       Legacy.GetCategoryByIndex(_Poker, Legacy.PokerDeskCategory), 
			Legacy.GetCategoryByIndex(_Poker, Legacy.MaxPlayedPokerDeskCategoryID), true);

		Omaha = new Categories("OMAHA_POKER", _Omaha, Legacy.Empty, Legacy.Empty, true);
		TCPoker = new Categories("THREE_CARD_POKER", _TCPoker, Legacy.Empty, Legacy.Empty, true);
		SBPoker = new Categories("SPLIT_BET_POKER", _SBPoker, Legacy.Empty, Legacy.Empty, true);
		Slots = new Categories("SLOTS", _Slots, Legacy.Empty, Legacy.Empty, true);
	}

	/// <summary>
	/// There is no case for PokerPro, so it can only be reached through its property.
	/// </summary>
	public static Categories GetCategories(GameID _GameID)
	{
		switch(_GameID)
		{
			case GameID.ROULETTE:		return Roulette;
			
			case GameID.BLACKJACK:		return Blackjack;

            case GameID.SLOTS:			return Slots;
			
			case GameID.POKER:	return Poker;
			
			case GameID.SBPOKER:	return SBPoker;
			
			case GameID.OMAHA:	return Omaha;
			
			case GameID.BACCARAT:		return Baccarat;
			
			case GameID.TCPOKER:	return TCPoker;
		}
		
		// Game IDs without a case get a new, empty Categories on each call.
		return new Categories();
	}
	
	public static class Legacy
	{
		/// <summary>
		/// Keys are combined with the account ID, so each account on a device keeps its own saved
		/// categories.
		/// </summary>
		static ulong ID { get { return Account.instance.ID; } }
        static string ROULETTE_CATEGORY_ID_KEY		{ get { return Utility.CombineKey("RouletteCategoryID", ID.ToString()); } }

		static string BLACKJACK_CATEGORY_ID_KEY		{ get { return Utility.CombineKey("BlackjackCategoryID", ID.ToString()); } }

		static string BACCARAT_CATEGORY_ID_KEY		{ get { return Utility.CombineKey("BaccaratCategoryID", ID.ToString()); } }

		/// <summary>
		/// -1 is returned when nothing is stored. It matches only a category whose ID string is
		/// "-1".
		/// </summary>
		public static int RouletteCategoryID		{ get { return PlayerPrefsController.GetInt(ROULETTE_CATEGORY_ID_KEY, -1); } }

		public static int BlackjackCategoryID		{ get { return PlayerPrefsController.GetInt(BLACKJACK_CATEGORY_ID_KEY, -1); } }

		/// <summary>
		/// This is an index, not an ID. The default of -1 makes GetCategoryByIndex yield null.
		/// </summary>
		public static int PokerDeskCategory			{ get { return MutualPlayerPrefs.GetPokerDeskCategory(-1); } }

		public static int BaccaratCategoryID		{ get { return PlayerPrefsController.GetInt(BACCARAT_CATEGORY_ID_KEY, -1); } }

		//Key для быстрого получения категории, по которой играл юзер в блекджек
		static string MAX_PLAYED_BJ_CATEGORY_KEY	{ get { return string.Format("MAX_PLAYED_BLACKJACK_CATEGORY_{0}_ID_KEY", ID); } }

		public static int MaxPlayedBlackjackCategoryID { get { return PlayerPrefsController.GetInt(MAX_PLAYED_BJ_CATEGORY_KEY, -1); } }

		//Key для быстрого получения категории, по которой играл юзер в рулетку
		static string MAX_PLAYED_ROULETTE_CATEGORY_KEY	{ get { return string.Format("MAX_PLAYED_ROULETTE_CATEGORY_{0}_ID_KEY", ID); } }

		public static int MaxPlayedRouletteDeskCategoryID { get { return PlayerPrefsController.GetInt(MAX_PLAYED_ROULETTE_CATEGORY_KEY, -1); } }

		//Key для быстрого получения категории, по которой играл юзер в покер
		static string MAX_PLAYED_POKER_CATEGORY_KEY	{ get { return string.Format("MAX_PLAYED_POKER_CATEGORY_{0}_ID_KEY", ID); } }

		public static int MaxPlayedPokerDeskCategoryID { get { return PlayerPrefsController.GetInt(MAX_PLAYED_POKER_CATEGORY_KEY, -1); } }

		//Key для быстрого получения категории, по которой играл юзер в баккару
		static string MAX_PLAYED_BACCARAT_CATEGORY_KEY	{ get { return string.Format("MAX_PLAYED_BACCARAT_CATEGORY_{0}_ID_KEY", ID); } }

		public static int MaxPlayedBaccaratdeskCategoryID { get { return PlayerPrefsController.GetInt(MAX_PLAYED_BACCARAT_CATEGORY_KEY, -1); } }
		/// <summary>
		/// The saved ID is taken now, but the list is searched each time the delegate runs. IDs are
		/// compared as strings, so the ID 5 matches "5". The first match is returned, or null if
		/// there is none.
		/// </summary>
		public static Func<Category> GetCategoryByID(List<Category> _Categories, int _CategoryID)	
		{
			return () =>
			{	
				foreach(var p_Category in _Categories)
				{
					if(p_Category.ID == _CategoryID.ToString())
					{
						return p_Category;
					}
				}
				
				return null;
			};
		}
		
		public static Func<Category> GetCategoryByIndex(List<Category> _Categories, int _CategoryIndex)	
		{
			return () =>
			{	
				// An index outside the list, including -1, yields null instead of throwing.
				if(_CategoryIndex < 0 || _CategoryIndex >= _Categories.Count)
				{
					return null;
				}
				
				return _Categories[_CategoryIndex];
			};
		}
		
		public static Func<Category> Empty
		{
			// Each read builds a new delegate that always returns null.
			get	{ return ()	=> { return null; }; }
		}
	}
}
