/// <summary>
/// Pairs a MiniButtonType, fixed once constructed, with an integer weight that can be changed
/// afterwards.
/// </summary>
public class MiniButtonDesc
{
    public MiniButtonType ButtonType { get; private set; }
    public int Weight { get; set; }

    public MiniButtonDesc(MiniButtonType _Type, int _Weight)
    {
        ButtonType = _Type;
        Weight = _Weight;
    }
}
