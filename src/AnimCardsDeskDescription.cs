/*
 * Shows one card on a three-slot skinned mesh: back sprite material, body material and face sprite
 * material. Init must run before FaceCard is set, because Init gives both sprites their materials
 * and the FaceCard setter puts those materials into the mesh slots through SetMaterials. SetActive
 * toggles the mesh and writes the yellow-card shader value. FaceCard and SetMaterials are virtual,
 * so subclasses can change how the slots are filled.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimCardsDeskDescription
{
    [SerializeField]
    Material m_BackMaterial;
    [SerializeField]
    Material m_FaceMaterial;
    [SerializeField]
    protected Material m_BodyMaterial;
    [SerializeField]
    SkinnedMeshRenderer m_Mesh;

    /// <summary>
    /// Each instance owns its own sprite holders; Init gives them materials.
    /// </summary>
    protected Card.CardSprite m_BackSprite = new Card.CardSprite();
    protected Card.CardSprite m_FaceSprite = new Card.CardSprite();
    CardInfo m_FaceCard;
    public virtual CardInfo FaceCard
    {
        get { return m_FaceCard; }
        // A null value is ignored and the previous card stays. Otherwise both sprites are
        // requested, and their callbacks write the atlas rect and texture into the sprite
        // materials. SetMaterials runs right after the requests without waiting for the callbacks,
        // and m_FaceCard is updated last.
        set
        {
            if (value == null)
                return;

            m_FaceSprite.SetSprite(value.ToString(),
                () =>
                {
                    m_FaceSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_FaceSprite.Rect.ToVector4());
                    m_FaceSprite.SpriteMaterial.SetTexture("_MainTex", m_FaceSprite.Sprite.Atlas.Texture);
                }
           );

            m_BackSprite.SetSprite("Card_back",
                () =>
                {
                    m_BackSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_BackSprite.Rect.ToVector4());
                    m_BackSprite.SpriteMaterial.SetTexture("_MainTex", m_BackSprite.Sprite.Atlas.Texture);
                }
            );
            SetMaterials();
            m_FaceCard = value;
        }
    }

    public void SetMesh(SkinnedMeshRenderer _Mesh)
    {
        m_Mesh = _Mesh;
    }

    public void Init()
    {
        // The back material is used by reference, not copied, so writes to it reach every user of
        // that material. The face material is copied, so each card can show a different face.
        m_BackSprite.SpriteMaterial = m_BackMaterial;
        m_FaceSprite.SpriteMaterial = new Material(m_FaceMaterial);
        // Starts hidden, with the yellow-card value set to -1.
        SetActive(false);
    }

    public void Destroy()
    {
        if (m_BackSprite != null)
            m_BackSprite.OnDestroy();

        if (m_FaceSprite != null)
            m_FaceSprite.OnDestroy();
    }

   
    public void SetActive(bool _Active, int _YellowCardNumber = -1)
    {
        m_Mesh.gameObject.SetActive(_Active);

        // The default of -1 matches the value ResetYellowCardPosition writes in AnimShuffle.
        m_BodyMaterial.SetFloat("_YellowCardNumber", _YellowCardNumber);
       
    }

    protected virtual void SetMaterials()
    {
        // Slot order is back, body, face, and it must match the mesh's submesh order.
        m_Mesh.sharedMaterials = new Material[] { m_BackSprite.SpriteMaterial, m_BodyMaterial, m_FaceSprite.SpriteMaterial };
    }
}
