using UnityEngine;

/// <summary>
/// Get style for uprating icon
/// </summary>
public static class LevelUtils
{
    const int NUM_ICONS = 10;

    /// <summary>
    /// Gets the level icon style.
    /// </summary>
    /// <returns>The level icon style.</returns>
    /// <param name="_Level">Level.</param>
    public static UIStyle GetLevelIcon(int _Level)
    {           
        // Ten levels per crown: levels 1–10 give crown 1 and level 25 gives crown 3. The result is
        // clamped to crowns 1–10.
        return UIRender.GetStyle("profile_crown_" + Mathf.Clamp((_Level - 1) / NUM_ICONS + 1, 1, NUM_ICONS));
    }
}
