using Network;
public delegate void PurchaseBonusRankCompletedHandler(PurchaseBonusRankCompletedEventArgs _Args);
public delegate void PurchaseBonusUpdatedHandler(PurchaseBonusUpdatedEventArgs _Args);
/// <summary>
/// Failure and success share PurchaseEventArgs, so one method can serve both.
/// </summary>
public delegate void PurchaseFailedEventHandler(PurchaseEventArgs _Args);
public delegate void PurchaseSuccessEventHandler(PurchaseEventArgs _Args);
