/// <summary>
/// Kinds of rate-us request: Default, Native and NativeWithPrompt.
/// </summary>
public enum RateUsType
{
    Default,
    Native,
    NativeWithPrompt
}
