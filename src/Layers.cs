/*
 * Looks up the indices of the named Unity layers once, in the static constructor, and builds layer
 * masks from them.
 */
using UnityEngine;

public class Layers
{
    public static int UI;

    public static int Game1;

    public static int Game2;

    public static int Hidden;

    public static int LT_UI;

    public static int RT_UI;

    public static int LB_UI;

    public static int RB_UI;

    public static int UILayout;

    public static int RenderToTexture;

    static Layers()
    {
        // LayerMask.NameToLayer returns -1 for a layer name that the project does not define.
        UI = LayerMask.NameToLayer("UI");
        Hidden = LayerMask.NameToLayer("HiddenUI");
        Game1 = LayerMask.NameToLayer("Game1");
        Game2 = LayerMask.NameToLayer("Game2");
        LT_UI = LayerMask.NameToLayer("LT_UI");
        RT_UI = LayerMask.NameToLayer("RT_UI");
        LB_UI = LayerMask.NameToLayer("LB_UI");
        RB_UI = LayerMask.NameToLayer("RB_UI");
        UILayout = LayerMask.NameToLayer("UILayout");
        RenderToTexture = LayerMask.NameToLayer("RenderToTexture");
    }
    
    /// <summary>
    /// Bits are added rather than OR-ed, so the result is a proper mask only when all layers are
    /// distinct. For example, layers 5 and 8 give 32 + 256 = 288.
    /// </summary>
    public static int GetFlags(params int[] _Layers)
    {
        int Result = 0;
        foreach (var v in _Layers)
            Result += (1 << v);
        return Result;            
    }

    public static int GetGameLayerBySlot(MultiviewSlot _Slot)
    {
        // Only BOTTOM_LEFT maps to Game1; every other slot uses Game2.
        return _Slot == MultiviewSlot.BOTTOM_LEFT
            ? Game1
            : Game2;
    }
}
