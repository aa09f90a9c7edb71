/*
 * Creates its own singleton on first class access and records the instance in Awake.
 */
using UnityEngine;

public class AtlasManager : AbstractAtlasManager
{
    static AtlasManager()
    {
        PluginUtility.CreateSinglton<AtlasManager>();
    }

    public static AtlasManager instance { get; set; }

    void Awake()
    {
        instance = this;
    }
}
