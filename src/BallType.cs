/// <summary>
/// Ball count variants, B18 and B21, numbered 0 and 1.
/// </summary>
public enum BallType {
    B18,
    B21
}
