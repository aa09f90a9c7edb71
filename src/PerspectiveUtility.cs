/*
 * Builds perspective data for a camera and chooses perspective shaders for UI materials.
 * Perspective shifts the camera's view translation by a 2D offset and projects two points along
 * the camera's forward axis to get a depth range. It also projects a separate point with the
 * unshifted view. LoadMaterial wraps a material in a UISpecialMaterial whose shader callback is
 * LoadShader. LoadShader turns an autodetect type into a concrete one through CheckShader, then
 * builds a shader path from the type, the sprite flag and the mask and clipping attributes.
 */
using UnityEngine;

public static class PerspectiveUtility {
    public static PerspectiveData Perspective(Camera _Camera, float _Min, float _Max, Vector3 _ModelPosition, Vector2 _CameraPosition, Vector2 _PerspectivePosition) {
        // With a null camera this instance is returned without any of its fields set.
        PerspectiveData data = new PerspectiveData();
        if (_Camera != null) {
            Matrix4x4 perspectiveView = _Camera.worldToCameraMatrix;
            Vector4 perspectiveViewColumn = perspectiveView.GetColumn(3);
            // The 2D offset becomes a Vector3 with z = 0 and is rotated by the camera's rotation.
            // Only its x and y then replace the view translation in column 3, so the depth
            // translation is left as it was.
            Vector3 cameraPosition = _Camera.transform.rotation * (Vector3)_CameraPosition;
            perspectiveViewColumn.x = -cameraPosition.x;
            perspectiveViewColumn.y = -cameraPosition.y;
            perspectiveView.SetColumn(3, perspectiveViewColumn);
            Matrix4x4 cameraPerspectiveProjection = _Camera.projectionMatrix;
            Matrix4x4 projection = cameraPerspectiveProjection * perspectiveView;
            // This uses the camera's unmodified view, so the offset does not move ViewPosition.
            // MultiplyPoint3x4 also skips the perspective divide.
            Matrix4x4 viewProjection = cameraPerspectiveProjection * _Camera.worldToCameraMatrix;
            Vector3 perspectivePosition = viewProjection.MultiplyPoint3x4(_PerspectivePosition);
            Vector3 modelDirection = _Camera.transform.forward;
            // Points at _Min and _Max along the camera's forward axis from the model are projected
            // with the shifted view. MultiplyPoint divides by w, so Min and Max hold normalized
            // device depths.
            Vector3 normalizedObliquity = projection.MultiplyPoint(_ModelPosition + modelDirection * _Min);
            Vector3 lensedObliquity = projection.MultiplyPoint(_ModelPosition + modelDirection * _Max);
            data.Min = normalizedObliquity.z;
            data.Max = lensedObliquity.z;
            data.ViewMatrix = perspectiveView;
            data.ViewPosition = perspectivePosition;
        }
        return data;
    }
    
    public static UIMaterial LoadMaterial(Material _Material, PerspectiveRendererType _Type, bool _Sprite, UIAttribute[] _Attributes) {
        UIMaterial material = new UISpecialMaterial(
            _UIMaterial => _Material, 
            (_UIMaterial, _ForceBlend) => LoadShader(_UIMaterial, _ForceBlend, _Type, _Sprite, _Attributes), 
            _Attributes, 
            false);
        // The shader is resolved once straight away, with the material's current UseTexClip value
        // passed as the force-blend flag.
        material.ReloadShader(material.UseTexClip);
        return material;
    }
    
    private static bool CheckShader(UIMaterial _Material, string _Name) {
        // With no material to inspect the check reports a match, so autodetection settles on
        // Opaque.
        if (_Material == null || _Material.Material == null) {
            return true;
        }
        Material material = _Material.Material;
        Shader shader = material.shader;
        if (shader != null) {
            // Only the shader name is lowercased, so _Name must already be lowercase to match.
            return shader.name.ToLowerInvariant().Contains(_Name);
        }
        // Without a shader, _Name is ignored and an alpha-less texture format counts as a match.
        // The opaque check therefore decides alone: a match gives Opaque, and a mismatch also
        // fails the additive check and gives Blend.
        Texture2D texture2D = material.mainTexture as Texture2D;
        if (texture2D != null) {
            return texture2D.format == TextureFormat.RGB24;
        }
        RenderTexture renderTexture = material.mainTexture as RenderTexture;
        if (renderTexture != null) {
            return renderTexture.format == RenderTextureFormat.RGB565;
        }
        return true;
    }
    
    private static Shader LoadShader(UIMaterial _Material, bool _ForceBlend, PerspectiveRendererType _Type, bool _Sprite, UIAttribute[] _Attributes) {
        if (_Type == PerspectiveRendererType.Autodetection) {
            if (CheckShader(_Material, "opaque")) {
                _Type = PerspectiveRendererType.Opaque;
            } else if (CheckShader(_Material, "additive")) {
                _Type = PerspectiveRendererType.Additive;
            } else {
                _Type = PerspectiveRendererType.Blend;
            }
        }
        System.Text.StringBuilder shaderName = new System.Text.StringBuilder();
        if (_Sprite) {
            shaderName.Append("Sprites/");
        }
        shaderName.Append("Perspective/");
        switch (_Type) {
            case PerspectiveRendererType.Opaque:
                shaderName.Append("Opaque");
                break;
            case PerspectiveRendererType.Blend:
                shaderName.Append("Blend");
                break;
            case PerspectiveRendererType.Additive:
                shaderName.Append("Additive");
                break;
        }
        // Attributes are indexed by ID, so the array must be long enough for both IDs. A null
        // entry counts as disabled.
        UIAttribute clipping = _Attributes[UIAttributeClipping.ID];
        UIAttribute mask = _Attributes[UIAttributeMask.ID];
        if (mask != null && mask.Enabled == true) {
            shaderName.Append("Mask");
        }
        if (clipping != null && clipping.Enabled == true) {
            // UseTexClip is only changed when clipping is enabled. For example, a non-sprite Blend
            // with mask and clipping under force-blend gives Perspective/BlendMaskClip_NoStencil.
            _Material.UseTexClip = _ForceBlend && !_Sprite;
            shaderName.Append(_Material.UseTexClip ? "Clip_NoStencil" : "Clip");
        }
        Shader shader = Shader.Find(shaderName.ToString());
        // Shader.Find returns null for an unknown name, so any combination without a matching
        // shader falls back to Perspective/Blend.
        return (shader != null) ? shader : Shader.Find("Perspective/Blend");
    }
}
