/// <summary>
/// Parameterless handler signature for applying the store.
/// </summary>
public delegate void ApplyStoreEventHandler();
