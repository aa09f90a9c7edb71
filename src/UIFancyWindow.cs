/*
 * Gives fancy windows a reference size, and derives their scale, padding and centring offset from
 * how the current Rect compares with that size.
 */
using UnityEngine;

public abstract class UIFancyWindow : UINode
{
    public static Vector2 StandardSize
    {
        get { return new Vector2(Mathf.Min(940f, UICamera.width - 47f), 578f); }
    }

    protected Vector2 Scale
    {
        get { return new Vector2(Rect.width / StandardSize.x, Rect.height / StandardSize.y); }
    }

    protected Vector2 WindowPadding
    {
        get { return new Vector2(27f * Scale.x, 27f * Scale.y); }
    }

    protected Vector2 ScaleOffset
    {
        // Example: StandardSize.x 940 and Scale.x 0.5 give 940 * 0.5 * 0.5 / 2 = 117.5.
        get { return new Vector2(StandardSize.x * (1.0f - Scale.x) * Scale.x / 2, StandardSize.y * (1.0f - Scale.y) * Scale.y / 2); }
    }
}
