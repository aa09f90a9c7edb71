using System;
using Network;

/// <summary>
/// A card of the deal was turned face up.
/// </summary>
public class BaccaratPlayerFlipCardEventArgs : GameEventArgs
{
    public BaccaratPlayerFlipCardEventArgs(UInt64 _TableID, Int64 _DealID, CardInfo _Card, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        DealID = _DealID;
        Card = _Card;
    }

    public Int64 DealID { get; private set; }
    public CardInfo Card { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratPlayerFlipCard(this);
    }
}
