/*
 * Shows the discard pile as a box whose height and shader count follow how many cards have left
 * the shoe. Init finds the child objects once, builds the card-back material and sizes the box.
 * Reset recomputes the pile from a ShoeInfo. Clear waits, empties the Cards list and resets
 * against ShoeInfo.Full(). A new Clear stops any pending clear coroutine, so only one runs at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------
public class DiscardCardsBox : MonoBehaviour
{
    // Const Data ---------------------------------------------------
    private const int CARDS_COUNT_COMMON_INBOX = 33;
    private const int COUNT_CARDS_IN_PACK = 52;
    //---------------------------------------------------------------
    // Member Data --------------------------------------------------
    [SerializeField]
    private Material m_MaterialBack;
    [SerializeField]
    private Material m_MaterialBody;

    /// <summary>
    /// Card-back sprite; its material copy is made in InitSprites and handed to OnDestroy with the
    /// sprite.
    /// </summary>
    private Card.CardSprite m_BackSprite = new Card.CardSprite();

    private MeshRenderer m_MeshRenderer;
    private Transform m_Box;
    private bool m_Inited = false;
    private List<CardInfo> m_Cards = new List<CardInfo>();
    private IEnumerator m_ClearCoroutine;
    //---------------------------------------------------------------
    // Propertys ---------------------------------------------------
    public Transform Top { get; private set; }
    public List<CardInfo> Cards { get { return m_Cards; } }
    //---------------------------------------------------------------
    // Interface ----------------------------------------------------
    public virtual void OnDestroy()
    {
        m_BackSprite.OnDestroy();
    }

    /// <summary>
    /// The lookups and the first Reset run only on the first call; later calls change nothing.
    /// m_MeshRenderer must be found before InitSprites, because the sprite callback assigns its
    /// materials.
    /// </summary>
    public void Init(ShoeInfo _Shoe)
    {
        if(!m_Inited)
        {
            m_Box = gameObject.transform.Find("Box");
            m_MeshRenderer = m_Box.GetComponentInChildren<MeshRenderer>();
            Top = m_Box.Find("Top");
            InitSprites();
            Reset(_Shoe, 0);
        }
        m_Inited = true;
    }

    public void Clear(float _Dealy, bool _Instant = false)
    {
        // Stopping the pending clear means only the most recent delay takes effect.
        if(null != m_ClearCoroutine)
        {
            StopCoroutine(m_ClearCoroutine);
        }
        StartCoroutine(m_ClearCoroutine = ClearCoroutine(_Instant ? 0f : _Dealy));
    }

    public void Reset(ShoeInfo _Shoe, int _DealCards = 0)
    {
        // Discarded cards are the shoe's capacity minus the cards still in it and those dealt,
        // e.g. 6 packs (312) with 250 left and 12 dealt gives 50.
        var _Count = _Shoe.Packs * COUNT_CARDS_IN_PACK - _Shoe.Cards - _DealCards;

        // The Cards list is emptied only when nothing counts as discarded; otherwise it is kept as
        // is.
        if (_Count <= 0)
        {
            m_Cards.Clear();
        }

        // Maps a full shoe onto 33 visual cards: with 6 packs the scale is 33/312, so 50 discarded
        // cards become about 5.3.
        float _Scale = (float)CARDS_COUNT_COMMON_INBOX / (_Shoe.Packs * COUNT_CARDS_IN_PACK);
        var _Scaled = _Scale * _Count;
        _Scaled = Mathf.Min(CARDS_COUNT_COMMON_INBOX, Mathf.Max(0f, _Scaled));
        // Any nonzero pile shows at least one card, so a single discard is still visible.
        _Scaled = _Count > 0 ? Mathf.Max(1f, _Scaled) : 0f;

        // Each visual card raises the box by 0.008 local units.
        m_Box.transform.localPosition = new Vector3(0f, 1f, 0f) * _Scaled * 0.008f;

        if (null != m_MaterialBody)
        {
            m_MaterialBody.SetFloat("_Count", _Scaled);
        }

        bool active = _Count > 0;
        m_Box.gameObject.SetActive(active);
    }

    private IEnumerator ClearCoroutine(float _Dealy)
    {
        yield return new WaitForSeconds(_Dealy);
        m_Cards.Clear();
        // Recomputes the height from ShoeInfo.Full() with no dealt cards, hiding the box if that
        // count is zero or less.
        Reset(ShoeInfo.Full());
    }
    //---------------------------------------------------------------
    private void InitSprites()
    {
        // The material copy is made only once, so repeated calls reuse it.
        if (null == m_BackSprite.SpriteMaterial)
        {
            m_BackSprite.SpriteMaterial = new Material(m_MaterialBack);
        }
        m_BackSprite.SetSprite("Card_back", () =>
        {
            m_BackSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_BackSprite.Rect.ToVector4());
            m_BackSprite.SpriteMaterial.SetTexture("_MainTex", m_BackSprite.Sprite.Atlas.Texture);
            // The card body stays in slot 0 and the back sprite goes in slot 1.
            m_MeshRenderer.sharedMaterials = new Material[] { m_MaterialBody, m_BackSprite.SpriteMaterial };
        });
    }
    //---------------------------------------------------------------
}
//-----------------------------------------------------------------
