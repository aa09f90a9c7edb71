/// <summary>
/// Handler types for a sale starting and a sale finishing.
/// </summary>
public delegate void SaleFinishedEventHandler(SaleFinishedEventArgs _Args);
public delegate void SaleStartedEventHandler(SaleStartedEventArgs _Args);
