/*
 * Maps a parent type to the concrete class that serves each game. The static constructor fills it
 * with one entry, keyed by the open generic TableLoader<> type. GetInheritedTypes tries an exact
 * key match first, then falls back to the first key that derives from the given type.
 */
using System;
using System.Collections.Generic;

public static class SupportedGamesPrebuild
{
    // First key is parent class, second key is game, third value is specific class.
    public static Dictionary<Type, Dictionary<GameID, Type>> SupportedGames;

    private static Type[] ExcludedTypes = { typeof(UINode), typeof(object), typeof(UnityEngine.MonoBehaviour) };

    static SupportedGamesPrebuild()
    {
        // POKER and OMAHA both map to PokerTableLoader, so one loader class serves both games.
        SupportedGames = new Dictionary<Type, Dictionary<GameID, Type>>
        {
            {
                typeof(TableLoader<>), new Dictionary<GameID, Type>
                {
                    { GameID.BACCARAT, typeof(BaccaratTableLoader) },
                    { GameID.BLACKJACK, typeof(BlackjackTableLoader) },
                    { GameID.POKER, typeof(PokerTableLoader) },
                    { GameID.OMAHA, typeof(PokerTableLoader) },
                    { GameID.ROULETTE, typeof(RouletteTableLoader) },
                    { GameID.SLOTS, typeof(SlotsTableLoader) },
                    { GameID.SBPOKER, typeof(SBPokerTableLoader) },
                    { GameID.TCPOKER, typeof(ThreeCardPokerTableLoader) },
                }
            }
        };
    }

    public static Dictionary<GameID, Type> GetInheritedTypes(Type _ParentType)
    {
        Dictionary<GameID, Type> dict = null;
        // An exact key wins first, so passing typeof(TableLoader<>) returns its dictionary
        // directly.
        if(SupportedGames.TryGetValue(_ParentType, out dict))
            return dict;

        foreach(var pair in SupportedGames)
        {
            // Otherwise the first key, in dictionary order, that derives from _ParentType wins. A
            // null result means nothing matched, and callers must handle it.
            if(pair.Key.IsSubclassOf(_ParentType))
                return pair.Value;
        }

        return null;
    }
}
