/*
 * A fixed list of eleven UI element types, exposed as CachedTypes; the class has no logic of its
 * own.
 */
using System;
using UnityEngine;

public class UIPoolPrebuild
{
    public static readonly Type[] CachedTypes = new Type[]
    {
        typeof(UIButton),
        typeof(UIGlyphText),
        typeof(UIImage),
        typeof(UILabel),
        typeof(UILine),
        typeof(UINode),
        typeof(UIText),
        typeof(UIBadge),
        typeof(UIPlayerAvatar),
        typeof(UIPlayerNick),
        typeof(UIPlayerStatus),
    };
}
