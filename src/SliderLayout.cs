/// <summary>
/// Slider orientations: horizontal or vertical.
/// </summary>
public enum SliderLayout
{
    Horizontal,
    Vertical,
}
