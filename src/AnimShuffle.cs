/*
 * Drives the shuffle animation: a list of per-card mesh renderers plus one deck renderer that can
 * stand in for them. Call order matters. Init(renderer, list) sets the meshes, then Init() copies
 * the back material and creates one face sprite per mesh, then SetCards fills the faces.
 * SetActiveDeckCards always shows either the deck renderer or the card meshes, never both. The
 * yellow-card methods write shader values into the shared body material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AnimShuffle
{
    // 初期デッキ
    [SerializeField]
    Material m_BackMaterial;
    [SerializeField]
    Material m_FaceMaterial;
    [SerializeField]
    Material m_BodyMaterial;
    [SerializeField]
    MeshRenderer m_CardsDeckAntialiasing;
    [SerializeField]
    List<MeshRenderer> m_Meshes = new List<MeshRenderer>();

    /// <summary>
    /// One back sprite is shared by every shuffle card.
    /// </summary>
    Card.CardSprite m_BackSprite = new Card.CardSprite();
    /// <summary>
    /// Filled by Init() with one entry per mesh, so SetCards can index it in step with m_Meshes.
    /// </summary>
    List<Card.CardSprite> m_FaceSprites = new List<Card.CardSprite>();

    /// <summary>
    /// This overload only stores references. Call it before Init(), because Init() sizes
    /// m_FaceSprites from m_Meshes.Count.
    /// </summary>
    public void Init(MeshRenderer _CardsDeckAntialiasing ,List<MeshRenderer> _ShuffleCards)
    {
        m_Meshes = _ShuffleCards;
        m_CardsDeckAntialiasing = _CardsDeckAntialiasing;
    }

    public void SetActiveDeckCards(bool _Active)
    {
        // The card meshes take the opposite state to the deck. For example, true shows the deck
        // and hides every shuffle card.
        SetActive(!_Active);
        if (m_CardsDeckAntialiasing != null)
        {
            m_CardsDeckAntialiasing.gameObject.SetActive(_Active);
        }
    }

    public void SetYellowCardPosition()
    {
        // Three shader parameters are set together: card number 20, thickness 0.6 and count 40.
        m_BodyMaterial.SetFloat("_YellowCardNumber", 20);
        m_BodyMaterial.SetFloat("_YellowCardThickness", 0.6f);
        m_BodyMaterial.SetFloat("_Count", 40);
    }

    public void ResetYellowCardPosition()
    {
        m_BodyMaterial.SetFloat("_YellowCardNumber", -1);
    }

    public void Init()
    {
        m_BackSprite.SpriteMaterial = new Material(m_BackMaterial);

        // Unlike SetActiveDeckCards and SetCards, this has no null check, so the deck renderer
        // must be assigned by this point.
        m_CardsDeckAntialiasing.gameObject.SetActive(false);
        ResetYellowCardPosition();

        m_BackSprite.SetSprite("Card_back",
            () =>
            {
                m_BackSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_BackSprite.Rect.ToVector4());
                m_BackSprite.SpriteMaterial.SetTexture("_MainTex", m_BackSprite.Sprite.Atlas.Texture);
            }
        );

        // Every call appends, so calling Init() twice leaves more face sprites than meshes.
        for (int i = 0; i < m_Meshes.Count; ++i)
        {
            m_FaceSprites.Add(new Card.CardSprite() { SpriteMaterial = new Material(m_FaceMaterial) });
        }

        SetActive(false);
    }

    public void SetActive(bool _Active)
    {
        for (int i = 0; i < m_Meshes.Count; ++i)
        {
            m_Meshes[i].gameObject.SetActive(_Active);
        }
    }

    public void Destroy()
    {
        if (m_BackSprite != null)
            m_BackSprite.OnDestroy();

        for (int i = 0; i < m_FaceSprites.Count; ++i)
        {
            if (m_FaceSprites[i] != null)
                m_FaceSprites[i].OnDestroy();
        }
    }

    /// <summary>
    /// _Infos.Length must not exceed the number of face sprites made in Init(), or the indexing
    /// fails. Each call gives that card a fresh copy of the face material before loading its
    /// sprite.
    /// </summary>
    public void SetCards(CardInfo[] _Infos)
    {
        for (int i = 0; i < _Infos.Length; ++i)
        {
            // A local copy is captured, so each callback keeps its own index instead of the loop
            // variable's final value.
            int index = i;
            m_FaceSprites[index].SpriteMaterial = new Material(m_FaceMaterial);
            m_FaceSprites[index].SetSprite(_Infos[index].ToString(),
                () =>
                {
                    m_FaceSprites[index].SpriteMaterial.SetVector("_MainTex_Mat", m_FaceSprites[index].Rect.ToVector4());
                    m_FaceSprites[index].SpriteMaterial.SetTexture("_MainTex", m_FaceSprites[index].Sprite.Atlas.Texture);

                    // Each card mesh has two slots: the shared back material and its own face
                    // material.
                    m_Meshes[index].sharedMaterials = new Material[] { m_BackSprite.SpriteMaterial, m_FaceSprites[index].SpriteMaterial };
                    // Only the first card's callback refills the deck renderer, with back, body
                    // and back materials.
                    if (index == 0 && m_CardsDeckAntialiasing != null)
                    {
                        m_CardsDeckAntialiasing.materials = new Material[] { m_BackSprite.SpriteMaterial, m_BodyMaterial, m_BackSprite.SpriteMaterial };
                    }
                }
            );
        }
    }
}
