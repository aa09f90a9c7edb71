using System.Collections.Generic;

/// <summary>
/// A special pack of a personal offer campaign: several goods for one price, shown against the
/// price of a reference tier multiplied by Multiplier.
/// </summary>
public class StorePack : StoreTier
{
    public bool Bought { get; private set; }

    public double Multiplier { get; private set; }

    public string ReferenceTier { get; private set; }

    public StorePack(Dictionary<string, object> _Data) : base(_Data, ItemType.PACK)
    {
        Bought = _Data.GetJson("bought", false);
        Multiplier = _Data.GetJson("multiplier", 1.0);
        ReferenceTier = _Data.GetJson("reference_tier", string.Empty);
    }
}
