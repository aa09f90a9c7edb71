/*
 * Gives six UI attribute types fixed numeric IDs and keeps the reverse map from ID to type.
 */
using System;
using System.Collections.Generic;

public class UIAttributePrebuild
{
    public static readonly Dictionary<int, Type> CachedTypes = new Dictionary<int, Type>
    {
        { 0, typeof(UIAttributeClipping) },  
        { 1, typeof(UIAttributeColor) },  
        { 2, typeof(UIAttributeForceSuffix) },  
        { 3, typeof(UIAttributeMask) },  
        { 4, typeof(UIAttributeMoving) },  
        { 5, typeof(UIAttributeScratching) },  
    };

    public static int Quantity
    {
        get { return CachedTypes.Count; }
    }

    /// <summary>
    /// Init must set the same numbers that CachedTypes uses, e.g. 3 for UIAttributeMask in both.
    /// Changing one without the other breaks the ID-to-type match.
    /// </summary>
    public static void Init()
    {
        UIAttributeClipping.ID = 0;
        UIAttributeColor.ID = 1;
        UIAttributeForceSuffix.ID = 2;
        UIAttributeMask.ID = 3;
        UIAttributeMoving.ID = 4;
        UIAttributeScratching.ID = 5;
    }
}
