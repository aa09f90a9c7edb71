/*
 * Answers which texture property names a shader uses by looking its name up in a fixed table.
 * Unknown shaders are logged as errors and get an empty array, so callers always receive something
 * they can iterate. Entries with the same texture set share one array instance (MAIN_TEX or
 * NO_PROPERTIES), so the returned arrays are shared between shaders.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ShaderPropertiesPrebuild
{
    /// <summary>
    /// This shared empty result is returned both for shaders listed with no textures, such as
    /// "UI/Stencil", and for unknown shaders, so the result alone cannot tell these cases apart.
    /// </summary>
    public static readonly string[] NO_PROPERTIES = new string[] { };
    /// <summary>
    /// Most entries reuse this single array. Because arrays are mutable, writing into a returned
    /// array would change the answer for every shader that uses it.
    /// </summary>
    public static readonly string[] MAIN_TEX = new string[] { "_MainTex" };

    /// <summary>
    /// Keys must match Shader.name exactly, including case and the slash-separated prefix, because
    /// this is a plain string-keyed dictionary. A new or renamed shader needs an entry here or it
    /// falls to the error path. Names come back in the order written, e.g. "Standard" yields nine
    /// names starting with _MainTex.
    /// </summary>
    private static readonly Dictionary<string, string[]> m_ShaderProperties = new Dictionary<string, string[]>
    {
        { "Custom/ScratchBrushShader", MAIN_TEX },
        { "Custom/ScratchBrushShaderSimple", MAIN_TEX },
        { "GUI/Text Shader", MAIN_TEX },
        { "Legacy Shaders/VertexLit", MAIN_TEX },
        { "LightMobile/Chip Font", MAIN_TEX },
        { "LightMobile/Chips Reflective Diffuse Color Shadows", new string[] { "_MainTex", "_Cube" } },
        { "Mobile/Particles/Additive", MAIN_TEX },
        { "Particles/Additive", MAIN_TEX },
        { "Particles/Alpha Blended", MAIN_TEX },
        { "Perspective/Blend", MAIN_TEX },
        { "Perspective/BlendClip", MAIN_TEX },
        { "Perspective/BlendClip_NoStencil", MAIN_TEX },
        { "Perspective/BlendMask", MAIN_TEX },
        { "Perspective/BlendMaskClip", MAIN_TEX },
        { "Perspective/Opaque", new string[] { "_MainTex", "_Cube" } },
        { "Perspective/OpaqueClip", new string[] { "_MainTex", "_Cube" } },
        { "Perspective/OpaqueClip_NoStencil", MAIN_TEX },
        { "PifBatch", new string[] { "_TextureRGB", "_TextureMask" } },
        { "Sprites/Grayscale", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/Additive", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/AdditiveClip", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/AdditiveMask", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/AdditiveMaskClip", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/Blend", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/BlendClip", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/BlendMask", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/BlendMaskClip", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/Opaque", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/OpaqueClip", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/OpaqueMask", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Perspective/OpaqueMaskClip", new string[] { "_MainTex", "_AlphaTex" } },
        { "Sprites/Shine", new string[] { "_MainTex", "_AlphaTex", "_MaskTex" } },
        { "Standard", new string[] { "_MainTex", "_MetallicGlossMap", "_BumpMap", "_ParallaxMap", "_OcclusionMap", "_EmissionMap", "_DetailMask", "_DetailAlbedoMap", "_DetailNormalMap" } },
        { "UI/Additive", MAIN_TEX },
        { "UI/AlphaShadow", MAIN_TEX },
        { "UI/Atlas", MAIN_TEX },
        { "UI/BackSpot", new string[] { "_MainTex", "_SpotTex" } },
        { "UI/BackSpot_Blend", new string[] { "_MainTex", "_SpotTex" } },
        { "UI/BackTile", new string[] { "_MainTex", "_SpotTex" } },
        { "UI/BackTile_Blend", new string[] { "_MainTex", "_SpotTex" } },
        { "UI/Blend", MAIN_TEX },
        { "UI/BlendClip", MAIN_TEX },
        { "UI/BlendClip_NoStencil", MAIN_TEX },
        { "UI/BlendScratch", new string[] { "_MainTex", "_SkretchMask" } },
        { "UI/BlendScratch_Lite", new string[] { "_MainTex", "_SkretchMask" } },
        { "UI/Blur", MAIN_TEX },
        { "UI/Circle", MAIN_TEX },
        { "UI/CircleClip", MAIN_TEX },
        { "UI/CircleClip_NoStencil", MAIN_TEX },
        { "UI/Downsample", MAIN_TEX },
        { "UI/FastButtonsPanel", MAIN_TEX },
        { "UI/Font", MAIN_TEX },
        { "UI/FontClip", MAIN_TEX },
        { "UI/FontClip_NoStencil", MAIN_TEX },
        { "UI/FontScratch", new string[] { "_MainTex", "_SkretchMask" } },
        { "UI/FontScratch_Lite", new string[] { "_MainTex", "_SkretchMask" } },
        { "UI/Grayscale", MAIN_TEX },
        { "UI/GrayscaleClip", MAIN_TEX },
        { "UI/GrayscaleClip_NoStencil", new string[] { "_MainTex", "_ClipTex" } },
        { "UI/Masked", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/MaskedCard", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/MaskedCardClip", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/MaskedCardClip_NoStencil", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/MaskedClip", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/MaskedClip_NoStencil", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/MotionBlur", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/Multiply", MAIN_TEX },
        { "UI/Opaque", MAIN_TEX },
        { "UI/OpaqueClip", MAIN_TEX },
        { "UI/OpaqueClip_NoStencil", MAIN_TEX },
        { "UI/OpaqueScratch", new string[] { "_MainTex", "_SkretchMask" } },
        { "UI/OpaqueScratch_Lite", new string[] { "_MainTex", "_SkretchMask" } },
        { "UI/PokerFloor_Blend", new string[] { "_MainTex", "_LightTex" } },
        { "UI/PokerFloor_Opaque", new string[] { "_MainTex", "_LightTex" } },
        { "UI/Progress", MAIN_TEX },
        { "UI/ProgressPortrait", MAIN_TEX },
        { "UI/ProgressRGB", new string[] { "_MainTex", "_GradTex" } },
        { "UI/ProgressSpline", NO_PROPERTIES },
        { "UI/RoundEdge", MAIN_TEX },
        { "UI/RoundEdgeClip", MAIN_TEX },
        { "UI/RoundEdgeClip_NoStencil", MAIN_TEX },
        { "UI/Shine", new string[] { "_MainTex", "_MaskTex" } },
        { "UI/SlotsItem", new string[] { "_MainTex", "_BlurTex", "_BackgroundTex", "_ForegroundTex" } },
        { "UI/Stencil", NO_PROPERTIES },
        { "Unlit/Transparent", MAIN_TEX }
    };

    /// <summary>
    /// A null _Shader fails when its name is read, before any lookup happens.
    /// </summary>
    public static string[] GetShaderTextureProperties(Shader _Shader)
    {
        // ContainsKey guards the indexer, which would otherwise throw KeyNotFoundException for an
        // unlisted name.
        if(m_ShaderProperties.ContainsKey(_Shader.name))
            return m_ShaderProperties[_Shader.name];

        // A missing entry is reported as an error but not thrown, so it shows up in the log while
        // the caller carries on with no textures.
        Print.LogError("[ShaderPropertiesPrebuild] Tried to get properties of unknown shader: " + _Shader.name);

        // The shared empty array is returned rather than null, so callers can loop over the result
        // without a null check.
        return NO_PROPERTIES;
    }
}
