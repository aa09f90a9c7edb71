/*
 * Animated playing card for the poker table. Create builds a content node at the card's origin
 * that holds a face, a back, a highlight overlay and a dim overlay. SetCard chooses between face
 * and back, while OpenCard, CloseCard and ChangeCard run coroutines that squeeze and stretch the
 * card's x scale and fade it, moving State through Showing, Hiding or Changing to Shown or Hiden.
 * These three stop all running coroutines before starting their own, so a newer call replaces an
 * earlier animation, including a running MoveUp.
 */
using System.Collections;
using UnityEngine;
public class UIPokerCard : UINode, ICombinationCard
{
    public enum CardState
    {
        Hiden,
        Shown,
        Hiding,
        Showing,
        Changing
    }
    /// <summary>
    /// Default length, in seconds, of one open or close animation.
    /// </summary>
    public const float CARD_ANIM_TIME = 0.3f;
    public const float DEFAULT_WIDTH = 84f;
    public const float DEFAULT_HEIGHT = 112f;
    /// <summary>
    /// Offset applied to the content node's y by MoveUp.
    /// </summary>
    private const float MOVE_UP_DISTANCE = 10f;
    private UINode m_Content;
    private UIImage m_Highlight;
    private UIImage m_Dim;
    private UIImage m_Card;
    private UIImage m_Back;
    private bool m_Shine;
    private bool m_IsHighlight;
    private bool m_IsFolding;
    private bool m_IsDimming;
    /// <summary>
    /// Counts oncomplete callbacks from the scaling tween; StartAnimatedScaling resets it to zero.
    /// </summary>
    private int m_AnimCount;
    /// <summary>
    /// Held so MoveUp and SetCard can stop a running lift; the routine sets it back to null when it
    /// ends.
    /// </summary>
    private IEnumerator m_MoveUpCoroutine;
    public CardInfo Card { get; private set; }
    public UIPokerCard.CardState State { get; private set; }
    public static UIPokerCard Create(UINode _Group, Rect _Rect, UIStyle _BackStyle = null, bool _Shine = false, bool _SkinnedMesh = false)
    {
        return UIPokerCard.Create(_Group, "poker_card", _Rect, _BackStyle, _Shine, _SkinnedMesh);
    }
    public static UIPokerCard Create(UINode _Group, string _ID, Rect _Rect, UIStyle _BackStyle = null, bool _Shine = false, bool _SkinnedMesh = false)
    {
        UIPokerCard card = UITools.CreateObject<UIPokerCard>(_Group, _ID);
        card.Create(_Rect, _BackStyle, _Shine, _SkinnedMesh);
        return card;
    }
    public void Create(Rect _Rect, UIStyle _BackStyle, bool _Shine, bool _SkinnedMesh)
    {
        base.Create(_Rect);
        this.m_Shine = _Shine;
        float width = _Rect.width;
        float height = _Rect.height;
        // State starts as Shown; both face and back stay active until SetCard picks one.
        this.State = UIPokerCard.CardState.Shown;
        // The content node has a zero rect and every image is centred on its origin, e.g. an 84 by
        // 112 card gives images at (-42, -56, 84, 112), so x scaling squeezes the card about its
        // centre.
        this.m_Content = UINode.Create(this, "content", new Rect(0f, 0f, 0f, 0f), false);
        Rect rect = new Rect(this.m_Content.RectInLCS.x - width / 2f, this.m_Content.RectInLCS.y - height / 2f, width, height);
        if (_Shine)
        {
            this.m_Card = UIShineImage.Create(this.m_Content, "card", rect, null, 145f, true, _SkinnedMesh);
            this.m_Back = UIShineImage.Create(this.m_Content, "card_back", rect, _BackStyle ?? UIRender.GetStyle("Card_back"), 145f, true, _SkinnedMesh);
        }
        else
        {
            this.m_Card = UIImage.Create(this.m_Content, "card", rect, null, _SkinnedMesh);
            this.m_Back = UIImage.Create(this.m_Content, "card_back", rect, _BackStyle ?? UIRender.GetStyle("Card_back"), _SkinnedMesh);
        }
        this.m_Highlight = UIImage.Create(this.m_Content, "card_highlight", rect, UIRender.GetStyle("Card_highlight"), _SkinnedMesh);
        this.m_Highlight.gameObject.SetActive(false);
        this.m_Dim = UIImage.Create(this.m_Content, "card_dark", rect, UIRender.GetStyle("Card_dark"), _SkinnedMesh);
        // The dim overlay is drawn at 30 percent opacity and stays hidden until dimming or folding
        // turns it on.
        this.m_Dim.SetAlpha(0.3f);
        this.m_Dim.gameObject.SetActive(false);
    }
    public void Remove()
    {
        this.Remove(-1f);
    }
    public void SetCard(CardInfo _Card)
    {
        // Hides the highlight without clearing its flag, and cancels any lift, snapping the
        // content back to y 0.
        this.m_Highlight.gameObject.SetActive(false);
        if (this.m_MoveUpCoroutine != null)
        {
            base.StopCoroutine(this.m_MoveUpCoroutine);
            this.m_MoveUpCoroutine = null;
            this.m_Content.transform.localPosition = this.m_Content.transform.localPosition.SetY(0f);
        }
        this.Card = _Card;
        // A null card shows the back.
        if (this.Card == null)
        {
            this.m_Back.gameObject.SetActive(true);
            this.m_Card.gameObject.SetActive(false);
            return;
        }
        this.m_Card.ImageStyle = UIRender.GetStyle(this.Card.ToString());
        this.m_Back.gameObject.SetActive(false);
        this.m_Card.gameObject.SetActive(true);
    }
    public void MoveUp()
    {
        if (this.m_MoveUpCoroutine != null)
        {
            base.StopCoroutine(this.m_MoveUpCoroutine);
        }
        // Restarting replaces a lift already in progress; the new run starts from the current y,
        // not from 0.
        base.StartCoroutine(this.m_MoveUpCoroutine = this.MoveUpRoutine());
    }
    public void Shine(float _Duration)
    {
        // Only cards created with shine have a face that can be a UIShineImage; other cards ignore
        // the call.
        if (!this.m_Shine)
        {
            return;
        }
        UIShineImage shineImage = this.m_Card as UIShineImage;
        if (shineImage.IsNotNULL())
        {
            shineImage.Shine(_Duration);
        }
    }
    public void EnableHighlight()
    {
        this.m_IsHighlight = true;
        // While Changing, the flag is only recorded; ChangeCardCoroutine applies it once the new
        // face is set.
        if (this.State != UIPokerCard.CardState.Changing)
        {
            this.m_Highlight.gameObject.SetActive(true);
        }
    }
    public void DisableHighlight()
    {
        this.m_IsHighlight = false;
        if (this.State != UIPokerCard.CardState.Changing)
        {
            this.m_Highlight.gameObject.SetActive(false);
        }
    }
    public void EnableDim()
    {
        this.m_IsDimming = true;
        // The overlay stays visible while either flag is on, e.g. EnableFolding followed by
        // DisableDim keeps it shown.
        this.m_Dim.gameObject.SetActive(this.m_IsDimming || this.m_IsFolding);
    }
    public void DisableDim()
    {
        this.m_IsDimming = false;
        this.m_Dim.gameObject.SetActive(this.m_IsDimming || this.m_IsFolding);
    }
    public void EnableFolding()
    {
        this.m_IsFolding = true;
        this.m_Dim.gameObject.SetActive(this.m_IsDimming || this.m_IsFolding);
    }
    public void DisableFolding()
    {
        this.m_IsFolding = false;
        this.m_Dim.gameObject.SetActive(this.m_IsDimming || this.m_IsFolding);
    }
    public void StartAnimatedScaling()
    {
        // Ping-pong tween from 0.7 scale, 0.3 seconds per pass. Each oncomplete calls
        // AnimateHighlightDown by name, and on the seventh call the count exceeds 6 and scaling
        // stops.
        this.m_AnimCount = 0;
        iTween.ScaleFrom(base.gameObject, new Hashtable
		{

			{
				"scale",
				new Vector3(0.7f, 0.7f, 1f)
			},

			{
				"time",
				0.3f
			},

			{
				"looptype",
				iTween.LoopType.pingPong
			},

			{
				"oncomplete",
				"AnimateHighlightDown"
			}
		});
    }
    public void StopAnimatedScaling()
    {
        // Scale is restored to one because stopping the tween can leave the card partly scaled.
        iTween.Stop(base.gameObject);
        base.transform.localScale = Vector3.one;
    }
    private void AnimateHighlightDown()
    {
        this.m_AnimCount++;
        if (this.m_AnimCount > 6)
        {
            this.StopAnimatedScaling();
        }
    }
    public void OpenCardImmediate()
    {
        if (!this.IsNotNULL())
        {
            return;
        }
        // Stops pending open, close or change coroutines so none of them can overwrite the state
        // set here.
        base.StopAllCoroutines();
        this.State = UIPokerCard.CardState.Shown;
        base.gameObject.SetActive(true);
        this.SetAlpha(1f);
        base.transform.localScale = new Vector3(1f, 1f, 1f);
    }
    public void CloseCardImmediate()
    {
        if (!this.IsNotNULL())
        {
            return;
        }
        base.StopAllCoroutines();
        this.State = UIPokerCard.CardState.Hiden;
        base.gameObject.SetActive(false);
        // A hidden card also drops its highlight and dim, so reopening starts without them.
        this.DisableHighlight();
        this.DisableDim();
    }
    public void OpenCard(SoundStore _SoundStore = null, float _AnimationTime = CARD_ANIM_TIME, float _Delay = 0f)
    {
        if (!this.IsNotNULL())
        {
            return;
        }
        // Opening a card that is already Showing or Shown does nothing; from Hiden, Hiding or
        // Changing it restarts the open animation.
        if (this.State != UIPokerCard.CardState.Showing && this.State != UIPokerCard.CardState.Shown)
        {
            base.StopAllCoroutines();
            base.gameObject.SetActive(true);
            // Highlight and dim are cleared on every open that starts.
            this.DisableHighlight();
            this.DisableDim();
            this.State = UIPokerCard.CardState.Showing;
            base.StartCoroutine(this.OpenCardCoroutine(_SoundStore, _AnimationTime, _Delay));
        }
    }
    public void CloseCard(SoundStore _SoundStore = null, float _AnimationTime = CARD_ANIM_TIME, float _Delay = 0f)
    {
        if (!this.IsNotNULL())
        {
            return;
        }
        if (this.State != UIPokerCard.CardState.Hiding && this.State != UIPokerCard.CardState.Hiden)
        {
            base.StopAllCoroutines();
            // The object is activated so the coroutine can run on it even if it was inactive.
            base.gameObject.SetActive(true);
            this.State = UIPokerCard.CardState.Hiding;
            base.StartCoroutine(this.CloseCardCoroutine(_SoundStore, _AnimationTime, _Delay, true));
        }
    }
    public void ChangeCard(CardInfo _Card, SoundStore _SoundStore = null, float _AnimationTime = CARD_ANIM_TIME, float _Delay = 0f)
    {
        base.gameObject.SetActive(true);
        base.StopAllCoroutines();
        // Card is set at once, although the face image only changes partway through the animation.
        this.Card = _Card;
        // This is read before State is overwritten. From Hiden or Hiding the card fades in without
        // a close pass; from any other state it first closes, then opens the new face.
        bool fromHidden = this.State == UIPokerCard.CardState.Hiden || this.State == UIPokerCard.CardState.Hiding;
        this.State = UIPokerCard.CardState.Changing;
        base.StartCoroutine(this.ChangeCardCoroutine(_SoundStore, _AnimationTime, _Delay, fromHidden));
    }
    public void ResetCard()
    {
        if (this.m_Back.IsNotNULL())
        {
            this.m_Back.ResetBones();
            this.m_Back.Color = Color.white;
        }
        if (this.m_Card.IsNotNULL())
        {
            this.m_Card.ResetBones();
            this.m_Card.Color = Color.white;
        }
        if (this.m_Highlight.IsNotNULL())
        {
            this.m_Highlight.ResetBones();
        }
        if (this.m_Dim.IsNotNULL())
        {
            this.m_Dim.ResetBones();
        }
    }
    private IEnumerator MoveUpRoutine()
    {
        // Eases content y from its current value to -10 over 0.3 seconds, holds for 1.7 seconds,
        // then eases back to 0 over 0.3 seconds, about 2.3 seconds in all. Each phase ends by
        // snapping to its exact target.
        float t = 0f;
        float duration = 0.3f;
        float startY = this.m_Content.transform.localPosition.y;
        float endY = -MOVE_UP_DISTANCE;
        while (t < duration)
        {
            this.m_Content.transform.localPosition = this.m_Content.transform.localPosition.SetY(EaseFunction.EaseInOut.Get(startY, endY, t / duration));
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
        this.m_Content.transform.localPosition = this.m_Content.transform.localPosition.SetY(endY);
        yield return new WaitForSeconds(1.7f);
        t = 0f;
        startY = this.m_Content.transform.localPosition.y;
        endY = 0f;
        while (t < duration)
        {
            this.m_Content.transform.localPosition = this.m_Content.transform.localPosition.SetY(EaseFunction.EaseInOut.Get(startY, endY, t / duration));
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
        this.m_Content.transform.localPosition = this.m_Content.transform.localPosition.SetY(endY);
        // Cleared so SetCard and MoveUp know that no lift is running.
        this.m_MoveUpCoroutine = null;
        yield break;
    }
    private IEnumerator ChangeCardCoroutine(SoundStore _SoundStore, float _AnimationTime, float _Delay, bool fromHidden)
    {
        if (fromHidden)
        {
            // A hidden card is made transparent first, since ChangeCard has already activated it
            // and it would otherwise show during the delay.
            this.SetAlpha(0f);
        }
        yield return new WaitForSeconds(_Delay);
        if (!this.IsNotNULL() || base.transform == null)
        {
            yield break;
        }
        if (!fromHidden)
        {
            // Closes without hiding, so the card stays active and squeezed to almost no width
            // while the face is swapped.
            yield return base.StartCoroutine(this.CloseCardCoroutine(_SoundStore, _AnimationTime, 0f, false));
        }
        // SetCard turns the highlight off, so the stored flag is reapplied right after it.
        this.SetCard(this.Card);
        this.m_Highlight.gameObject.SetActive(this.m_IsHighlight);
        this.State = UIPokerCard.CardState.Showing;
        // The delay was already spent above, so the nested open uses 0.
        yield return base.StartCoroutine(this.OpenCardCoroutine(_SoundStore, _AnimationTime, 0f));
        yield break;
    }
    private IEnumerator OpenCardCoroutine(SoundStore _SoundStore, float _AnimationTime, float _Delay)
    {
        this.SetAlpha(0f);
        yield return new WaitForSeconds(_Delay);
        float time = 0f;
        bool soundPlayed = false;
        if (!this.IsNotNULL() || base.transform == null)
        {
            yield break;
        }
        base.gameObject.SetActive(true);
        while (time <= _AnimationTime)
        {
            if (!this.IsNotNULL() || base.transform == null)
            {
                break;
            }
            // Example with the default 0.3 seconds: x scale eases out from 0.01 to 1 and alpha
            // rises linearly, so at time 0.15 alpha is 0.5. The sound plays on the first frame
            // past 0.15.
            float x = Utility.EaseOutQuadFunc(0.01f, 1f, Mathf.Clamp01(time / _AnimationTime));
            Vector3 localScale = base.transform.localScale;
            localScale.x = x;
            base.transform.localScale = localScale;
            this.SetAlpha(time / _AnimationTime);
            if (time > _AnimationTime / 2f && !soundPlayed)
            {
                this.PlayCardActionSound(_SoundStore);
                soundPlayed = true;
            }
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
        if (!this.IsNotNULL() || base.transform == null)
        {
            yield break;
        }
        // Final values are set exactly, because the last frame inside the loop can fall short of
        // the full animation length.
        this.SetAlpha(1f);
        base.transform.localScale = new Vector3(1f, 1f, 1f);
        this.State = UIPokerCard.CardState.Shown;
        yield break;
    }
    private IEnumerator CloseCardCoroutine(SoundStore _SoundStore, float _AnimationTime, float _Delay, bool _Hide = true)
    {
        // Starts from a fully open card, so a close that interrupts an opening jumps to full size
        // before squeezing.
        this.SetAlpha(1f);
        base.transform.localScale = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(_Delay);
        if (!this.IsNotNULL() || base.transform == null)
        {
            yield break;
        }
        float time = 0f;
        bool soundPlayed = false;
        while (time <= _AnimationTime)
        {
            if (!this.IsNotNULL())
            {
                break;
            }
            // Only the x scale eases from 1 to 0; alpha stays at 1 for the whole close.
            float x = Utility.EaseOutQuadFunc(1f, 0f, Mathf.Clamp01(time / _AnimationTime));
            Vector3 localScale = base.transform.localScale;
            localScale.x = x;
            base.transform.localScale = localScale;
            if (time > _AnimationTime / 2f && !soundPlayed)
            {
                this.PlayCardActionSound(_SoundStore);
                soundPlayed = true;
            }
            yield return new WaitForEndOfFrame();
            if (!this.IsNotNULL() || base.transform == null)
            {
                yield break;
            }
            time += Time.deltaTime;
        }
        // With _Hide false, the card stays active at the last eased width, which
        // ChangeCardCoroutine relies on.
        if (_Hide)
        {
            base.gameObject.SetActive(false);
            this.State = UIPokerCard.CardState.Hiden;
        }
        yield break;
    }
    private void PlayCardActionSound(SoundStore _SoundStore)
    {
        // Callers that pass no SoundStore get silent animations.
        if (_SoundStore != null)
        {
            _SoundStore.PlaySfx2D("NewCard", -1f, false);
        }
    }
}
