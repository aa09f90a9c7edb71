/*
 * Drives the face and back textures of an animated card mesh. Init must run first: it gives the
 * skinned mesh renderer its back and face materials and keeps them. The Info and BackStyle setters
 * then point both sprites at those materials and load sprites whose load callbacks copy the atlas
 * texture and sprite rect into the shader. Sprites are released in OnDestroy.
 */
using UnityEngine;
using Rect = UnityEngine.Rect;

public class AnimationCard : MonoBehaviour
{
    private Material m_FaceMaterial;

    private Material m_BackMaterial;

    private CardInfo m_CardInfo;

    private Animation m_Animation;

    private SkinnedMeshRenderer m_MeshRenderer;

    private Card.CardSprite m_FaceSprite = new Card.CardSprite();

    private Card.CardSprite m_BackSprite = new Card.CardSprite();

    private CardSet.CardBackStyle m_BackStyle = CardSet.CardBackStyle.RED;

    /// <summary>
    /// Setting null leaves the face sprite unloaded but still loads the back from the current back
    /// style.
    /// </summary>
    public virtual CardInfo Info
    {
        get
        {
            return this.m_CardInfo;
        }
        set
        {
            this.m_FaceSprite.SpriteMaterial = this.m_FaceMaterial;
            this.m_BackSprite.SpriteMaterial = this.m_BackMaterial;
            if (value != null)
            {
                this.m_FaceSprite.SetSprite(value.ToString(), delegate()
                {
                    // _MainTex_Mat receives the sprite's rect inside the atlas as a Vector4, next
                    // to the atlas texture itself.
                    this.m_FaceSprite.SpriteMaterial.SetVector("_MainTex_Mat", this.m_FaceSprite.Rect.ToVector4());
                    this.m_FaceSprite.SpriteMaterial.SetTexture("_MainTex", this.m_FaceSprite.Sprite.Atlas.Texture);
                });
            }
            // Yellow cards draw their own card sprite on the back; all others use the back style's
            // sprite name.
            this.m_BackSprite.SetSprite((value != null && value.IsYellow()) ? value.ToString() : this.m_BackStyle.StyleName, delegate()
            {
                this.m_BackSprite.SpriteMaterial.SetVector("_MainTex_Mat", this.m_BackSprite.Rect.ToVector4());
                this.m_BackSprite.SpriteMaterial.SetTexture("_MainTex", this.m_BackSprite.Sprite.Atlas.Texture);
            });
            this.m_CardInfo = value;
        }
    }

    /// <summary>
    /// Write-only. A yellow card keeps its own sprite on the back, but the style is still stored
    /// for later Info changes.
    /// </summary>
    public CardSet.CardBackStyle BackStyle
    {
        set
        {
            this.m_BackSprite.SetSprite((this.m_CardInfo != null && this.m_CardInfo.IsYellow()) ? this.m_CardInfo.ToString() : value.StyleName, delegate()
            {
                this.m_BackSprite.SpriteMaterial.SetVector("_MainTex_Mat", this.m_BackSprite.Rect.ToVector4());
                this.m_BackSprite.SpriteMaterial.SetTexture("_MainTex", this.m_BackSprite.Sprite.Atlas.Texture);
            });
            this.m_BackStyle = value;
        }
    }

    public Animation Animation
    {
        get
        {
            if (this.m_Animation == null)
            {
                this.m_Animation = base.GetComponent<Animation>();
            }
            return this.m_Animation;
        }
    }

    public Transform RootTransform
    {
        get;
        set;
    }

    public Material[] GetMaterials()
    {
        return this.m_MeshRenderer.sharedMaterials;
    }

    public virtual void Init(GameObject _GO, Material _FaceMaterial, Material _BackMaterial, Transform _RootTransform)
    {
        this.m_MeshRenderer = _GO.GetComponent<SkinnedMeshRenderer>();
        // Slot 0 holds the back material and slot 1 the face material.
        this.m_MeshRenderer.materials = new Material[]
        {
            _BackMaterial,
            _FaceMaterial
        };
        this.m_FaceMaterial = _FaceMaterial;
        this.m_BackMaterial = _BackMaterial;
        this.RootTransform = _RootTransform;
    }

    public virtual void OnDestroy()
    {
        this.m_FaceSprite.OnDestroy();
        this.m_BackSprite.OnDestroy();
    }
}
