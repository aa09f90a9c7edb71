/*
 * Draws the dealing shoe: a card stack whose shader count tracks the cards left, and a bob marker
 * moved to the height of that stack. Init finds the child objects once; Reset then stores a
 * ShoeInfo, animates the bob and sets the material values from it. Counts are scaled so a full
 * shoe maps to 78 visual cards, then clamped to a visible minimum. One coroutine slot drives the
 * bob, shared by the height animation and by following a bound object, so starting either stops
 * the other. Card-back or yellow-face materials are swapped in as the renderer's second material.
 */
using System.Collections;
using UnityEngine;

//-----------------------------------------------------------------
public class GameShoose : MonoBehaviour
{
    // Const Data ---------------------------------------------------
    private const int CARDS_COUNT_COMMON_INBOX = 78;
    private const int COUNT_CARDS_IN_PACK = 52;
    private const float ANIMATION_TIME = 0.5f;
    private const float ONE_CARD = 0.0075f;
    private const int MIN_CARDSCOUNT = 22;
    //---------------------------------------------------------------
    // Member Data --------------------------------------------------
    [SerializeField]
    private Material m_ShooseCardsMaterial;
    [SerializeField]
    private Material m_MaterialFace;
    [SerializeField]
    private Material m_MaterialBack;
    //---------------------------------------------------------------
    private MeshRenderer m_MeshRenderer;
    private GameObject m_ShooseBob;
    private Transform m_ShooseBobChild;
    private ShoeInfo m_Shoe;
    private float m_MinCardsCount;
    private IEnumerator m_MovingBobCoroutine;
    private Card.CardSprite m_BackSprite = new Card.CardSprite();
    private Card.CardSprite m_YellowFaceSprite = new Card.CardSprite();

    private bool m_Inited = false;
    /// <summary>
    /// Last count set by SetShooseCardsCount or reached by a completed bob animation.
    /// </summary>
    private int m_CurrentCount = 0;

    //---------------------------------------------------------------
    // Propertys ---------------------------------------------------
    public int YellowCardNumber { get; set; }
    //---------------------------------------------------------------
    // Interface ----------------------------------------------------
    private GameObject m_BindObject;
    /// <summary>
    /// Replaces whatever coroutine drives the bob, including a running height animation, with one
    /// that tracks _BindObject.
    /// </summary>
    public void BindWithGameObject(GameObject _BindObject, float _Delay = 0.0f)
    {
        m_BindObject = _BindObject;
        if (null != m_MovingBobCoroutine)
        {
            StopCoroutine(m_MovingBobCoroutine);
        }
        StartCoroutine(m_MovingBobCoroutine = MobeBobWithObjectCoroutine(_Delay));
    }

    public void UnBindWithObject()
    {
        // Clearing the reference alone would end the follow loop on its next frame; stopping the
        // coroutine ends it now.
        m_BindObject = null;
        if (null != m_MovingBobCoroutine)
        {
            StopCoroutine(m_MovingBobCoroutine);
        }
    }
    
    public void StartMoveBobTo(int _Count, float _Time = ANIMATION_TIME, float _StartDealy = 0.0f, bool _Instant = false, System.Action _Finish = null)
    {
        if (null != m_MovingBobCoroutine)
        {
            StopCoroutine(m_MovingBobCoroutine);
        }
        // With _Instant the time is zero, so the coroutine skips the start delay and the animation
        // loop. With no yield, it completes inside this StartCoroutine call and invokes _Finish at
        // once.
        StartCoroutine(m_MovingBobCoroutine = MoveBobCoroutine(_Count, _Instant ? 0f : _Time, _StartDealy, _Finish));
    }
    public void SetShooseCardsCount(int _Count, int _Yellow)
    {
        m_CurrentCount = _Count;
        // The card mesh is hidden when the count is zero or negative.
        m_MeshRenderer.gameObject.SetActive(m_CurrentCount > 0);

        // The card count is scaled, clamped to at least 22 (or 12 when it scales to zero) and
        // truncated. The yellow position is scaled and raised to at least 1. For example, 6 packs
        // with 40 cards scales to 10 and is drawn as 22.
        SetMaterialCount((int)ClampScaledCount(ScaleCount(m_CurrentCount)), Mathf.Max(1f, ScaleCount(_Yellow)));
    }
    //--------------------------------------------------
    public void Init(ShoeInfo _Shoe)
    {
        if (!m_Inited)
        {
            InitSprites();

            m_MeshRenderer = transform.Find("Cards").GetComponentInChildren<MeshRenderer>();
            m_ShooseBob = transform.Find("Shoose").gameObject;
            m_ShooseBobChild = m_ShooseBob.transform.Find("Transform").GetChild(0);
            m_ShooseBobChild.transform.localPosition = Vector3.zero;
        }
        // Runs on every Init, so a yellow face set by SetYellowCard is replaced by the card back
        // again.
        SetBackSpriteCard();
        Reset(_Shoe, true);
        m_Inited = true;
    }

    public void Reset(ShoeInfo _Shoe, bool _Instant = false)
    {
        // m_Shoe must be set before the private Reset runs, since ScaleCount reads its Packs.
        m_Shoe = _Shoe;
        Reset(false);
    }

    public void Clear(bool _Instant = false)
    {
        m_Shoe = ShoeInfo.Empty();
        Reset(_Instant);
    }

    public virtual void OnDestroy()
    {
        m_YellowFaceSprite.OnDestroy();
        m_BackSprite.OnDestroy();
    }

    //---------------------------------------------------------------
    public void SetBackSpriteCard()
    {
        m_MeshRenderer.sharedMaterials = new Material[] { m_ShooseCardsMaterial, m_BackSprite.SpriteMaterial };
    }

    public void ResetYellowCardNumber()
    {
        if(null != m_ShooseCardsMaterial)
        {
            // -1 overwrites the yellow position that SetMaterialCount writes.
            m_ShooseCardsMaterial.SetFloat("_YellowCardNumber", -1f);
        }
    }

    public void SetYellowCard()
    {
        m_MeshRenderer.sharedMaterials = new Material[] { m_ShooseCardsMaterial, m_YellowFaceSprite.SpriteMaterial };
        ResetYellowCardNumber();
    }
    //--------------------------------------------------------------
    private void SetMaterialCount(int _ScaledCount, float _ScaledYellow)
    {
        if (null != m_ShooseCardsMaterial)
        {
            m_ShooseCardsMaterial.SetFloat("_Count", (float)_ScaledCount);
            // The only caller passes at least 1, so the yellow position is never written below 5.
            if (_ScaledYellow >= 1f)
            {
                _ScaledYellow = Mathf.Max(5f, _ScaledYellow);
            }
            m_ShooseCardsMaterial.SetFloat("_YellowCardNumber", _ScaledYellow);
            m_ShooseCardsMaterial.SetFloat("_YellowCardThickness", 1f);
        }
    }

    public void InitSprites()
    {
        // Each call creates fresh material copies from the serialized materials, replacing the
        // ones held before.
        m_YellowFaceSprite.SpriteMaterial = new Material(m_MaterialFace);
        m_BackSprite.SpriteMaterial = new Material(m_MaterialBack);
        m_BackSprite.SetSprite("Card_back", () =>
        {
            m_BackSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_BackSprite.Rect.ToVector4());
            m_BackSprite.SpriteMaterial.SetTexture("_MainTex", m_BackSprite.Sprite.Atlas.Texture);
        });

        m_YellowFaceSprite.SetSprite(new CardInfo(CardSuite.Yellow, CardValue.Yellow).ToString(),  () =>
        {
            m_YellowFaceSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_YellowFaceSprite.Rect.ToVector4());
            m_YellowFaceSprite.SpriteMaterial.SetTexture("_MainTex", m_YellowFaceSprite.Sprite.Atlas.Texture);
        });
    }

    private void Reset(bool _Instant = false)
    {
        StartMoveBobTo(m_Shoe.Cards, ANIMATION_TIME, 0f, _Instant);
        // ThresholdInverse is used as the yellow card position.
        SetShooseCardsCount(m_Shoe.Cards, m_Shoe.ThresholdInverse);
    }

    private float ScaleCount(int _Count)
    {
        // The sign is split off and reapplied, so negative counts scale by magnitude and keep
        // their sign, e.g. -40 with 6 packs gives -10.
        var _Value = Mathf.Abs(_Count);
        var _Sign = (int)Mathf.Sign(_Count);

        var _Scale = ((float)CARDS_COUNT_COMMON_INBOX) / (m_Shoe.Packs * COUNT_CARDS_IN_PACK);
        var _ScaledCount = Mathf.Max(0f, _Value * _Scale);

        return _ScaledCount * _Sign;
    }

    private float ClampScaledCount(float _ScaledCount)
    {
        if (Mathf.Approximately(_ScaledCount, 0f))
        {
            // A count that scales to zero still shows a 12-card stub; any other value, negatives
            // included, is raised to at least 22.
            return 12f;
        }
        return Mathf.Max(_ScaledCount, MIN_CARDSCOUNT);
    }

    // Coroutines -------------------------------------------------------

    private IEnumerator MobeBobWithObjectCoroutine(float _StartDelay = 0.0f)
    {
        if(_StartDelay > 0.0f)
        {
            yield return new WaitForSeconds(_StartDelay);
        }

        m_ShooseBobChild.transform.position = m_BindObject.transform.position;
        // Follows the bound object's world position each frame until m_BindObject is cleared.
        while (null != m_BindObject)
        {
            m_ShooseBobChild.transform.position = m_BindObject.transform.position;
            yield return null;
        }
    }

    private IEnumerator MoveBobCoroutine(int _Count, float _Time, float _StartDealy, System.Action _Finish = null)
    {
        if (_Time > 0f)
        {
            // The start delay is skipped entirely for instant moves.
            yield return new WaitForSeconds(_StartDealy);
        }

        int _ScaledCount = (int)ClampScaledCount(ScaleCount(_Count));

        // Target height is 0.0075 units per scaled card, e.g. 22 cards gives 0.165.
        Vector3 _FinishPosition = new Vector3(0f, 1f, 0f) * ONE_CARD * _ScaledCount;
        // Animation starts from wherever the bob is now, so an interrupted move continues from its
        // last position.
        Vector3 _Start = m_ShooseBobChild.transform.localPosition;
        // Progress is computed from real elapsed time rather than from the number of frames.
        float _StartTime = Time.realtimeSinceStartup;
        float _Phase = 0f;
        while (_Phase < 1f && _Time > 0f)
        {
            _Phase = Mathf.Clamp01((Time.realtimeSinceStartup - _StartTime) / _Time);
            m_ShooseBobChild.transform.localPosition = Vector3.Lerp(_Start, _FinishPosition, _Phase);
            yield return new WaitForSeconds(Time.deltaTime);
        }

        // m_CurrentCount is updated only when the move completes, not when it is stopped early.
        m_CurrentCount = _Count;
        // The final snap puts the bob exactly on target even if no animation ran or the last step
        // fell short.
        m_ShooseBobChild.transform.localPosition = _FinishPosition;

        if (null != _Finish)
        {
            _Finish();
        }
    }
}
//-----------------------------------------------------------------
