/// <summary>
/// Deferred baccarat actions; only None, value 0, is defined so far.
/// </summary>
public enum BaccaratDeferedAction {
    None                            = 0,
}
