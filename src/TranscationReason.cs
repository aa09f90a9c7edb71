/// <summary>
/// Transaction reasons: PURCHASE, PURCHASE_BONUS, CASINO_BONUS, OFFERS and GGPLAY.
/// </summary>
public enum TranscationReason { PURCHASE, PURCHASE_BONUS, CASINO_BONUS, OFFERS, GGPLAY }
