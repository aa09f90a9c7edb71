/// <summary>
/// Sound store of the hold'em table, on the Prefabs/PokerSoundStore prefab: the table plays its
/// clips (PostBet, PostFold, PlayerCheck, PostRaise, NewCard, ...) as flat 2D sounds by name.
/// </summary>
public class PokerSoundStore : GameSoundStore
{
}
