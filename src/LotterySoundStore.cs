/// <summary>
/// A lottery sound store that adds nothing to SoundStore beyond a public parameterless constructor.
/// </summary>
public class LotterySoundStore : SoundStore
{
    public LotterySoundStore() : base() {}
}
