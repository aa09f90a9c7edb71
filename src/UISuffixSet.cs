/*
 * Wraps a combination of UISuffix flags parsed from '@'-separated file name parts and builds
 * fallback sequences from it. The parsing constructor lowercases the name, strips the path and
 * extension, keeps the first part as the name and ORs in each flag whose ToFilenameSuffix() equals
 * one of the later parts. DowngradedVersions lists this set followed by smaller values whose
 * Retina, VIP and HD bits are all present in it, and ToString turns a set back into suffix text.
 */
using UnityEngine;
using System.Collections.Generic;


public struct UISuffixSet
{
    public static readonly UISuffixSet None = new UISuffixSet(UISuffix.None);

    public readonly UISuffix Set;

    public UISuffixSet(UISuffix _Set)
    {
        Set = _Set;
    }

    public UISuffixSet(string _FileName, out string _Name)
    {
        Set = UISuffix.None;

        string[] parts = System.IO.Path.GetFileNameWithoutExtension(_FileName.ToLowerInvariant()).Split(new char[] { '@' });
        _Name = parts[0];

        if (parts.Length > 0)
        {
            for (int i = 1; i < parts.Length; i++)
            {
                foreach(UISuffix set in System.Enum.GetValues(typeof(UISuffix)))
                {
                    if (parts[i] == set.ToFilenameSuffix())
                    {
                        Set |= set;
                    }
                }
            }
        }
    }

    public bool HasRetina
    {
        get
        {
            return (Set & UISuffix.Retina) != 0;
        }
    }

    public bool HasVIP
    {
        get
        {
            return (Set & UISuffix.VIP) != 0;
        }
    }

    public bool HasHD
    {
        get
        {
            return (Set & UISuffix.HD) != 0;
        }
    }

    /// <summary>
    /// Works like DowngradedVersions, but bit 0 is cleared first and the list starts from that
    /// value instead of from this set.
    /// </summary>
    public UISuffixSet[] DowngradedVersionsForSprites()
    {
        List<UISuffixSet> list = new List<UISuffixSet>();
        byte bits = (byte)Set;
        bits &= 254;
        list.Add(new UISuffixSet((UISuffix)bits));
        while (bits > 0)
        {
            bits -= 1;
            UISuffix suffix = (UISuffix)bits;
            if (!HasRetina && ((uint)suffix & 2u) != 0)
            {
                continue;
            }
            if (!HasVIP && ((uint)suffix & 4u) != 0)
            {
                continue;
            }
            if (!HasHD && ((uint)suffix & 1u) != 0)
            {
                continue;
            }
            list.Add(new UISuffixSet(suffix));
        }
        list.Add(new UISuffixSet(UISuffix.None));
        return list.ToArray();
    }

    /// <summary>
    /// Casts Set to a byte, counts down from one below it, and keeps only values whose bits 2, 4
    /// and 1 are also present in this set. Those literal masks are paired with HasRetina, HasVIP
    /// and HasHD, so they must match the values of those flags. For Set 5, values 4, 1 and 0 are
    /// kept and 3 and 2 are skipped, giving 5, 4, 1, 0, then None.
    /// </summary>
    public UISuffixSet[] DowngradedVersions()
    {
        List<UISuffixSet> list = new List<UISuffixSet>();
        list.Add(this);
        byte bits = (byte)Set;
        while (bits > 0)
        {
            bits -= 1;
            UISuffix suffix = (UISuffix)bits;
            if (!HasRetina && ((uint)suffix & 2u) != 0)
            {
                continue;
            }
            if (!HasVIP && ((uint)suffix & 4u) != 0)
            {
                continue;
            }
            if (!HasHD && ((uint)suffix & 1u) != 0)
            {
                continue;
            }
            list.Add(new UISuffixSet(suffix));
        }
        list.Add(new UISuffixSet(UISuffix.None));
        return list.ToArray();
    }

    /// <summary>
    /// ORs every UISuffix value together, so DowngradedVersions filters nothing and returns every
    /// value below the full set.
    /// </summary>
    public static UISuffixSet[] AllCombinations()
    {
        UISuffix combined = UISuffix.None;
        foreach (UISuffix suffix in System.Enum.GetValues(typeof(UISuffix)))
        {
            combined |= suffix;
        }
        return (new UISuffixSet(combined)).DowngradedVersions();
    }

    /// <summary>
    /// Concatenates ToFilenameSuffix("@") for each value present, in the order Enum.GetValues
    /// returns them.
    /// </summary>
    public override string ToString()
    {
        string text = string.Empty;
        foreach (UISuffix suffix in System.Enum.GetValues(typeof(UISuffix)))
        {
            if ((Set & suffix) != 0)
            {
                text += suffix.ToFilenameSuffix("@");
            }
        }
        return text;
    }
}
