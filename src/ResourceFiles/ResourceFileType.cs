/*
 * Distinguishes texture resource files from text ones; Texture is zero, the default value.
 */
using UnityEngine;

namespace ResourceFiles
{
    public enum ResourceFileType
    {
        Texture,
        Text
    }
}
