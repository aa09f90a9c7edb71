/*
 * Plays a lobby transition splash. A blurred screenshot fades in over the screen, the caller's
 * colour switch runs behind it, and a second blurred screenshot of the new look replaces the first
 * and then fades out. Create takes the first screenshot and, once it arrives, starts BlurAnimation
 * and FlagAnimation as parallel coroutines. With the long animation, FlagAnimation also builds and
 * plays a crown, flag and logo animation on m_Animator. The node removes itself through
 * OnAnimationFinished once the blur ends while no flag animation is marked playing, and disabling
 * it removes it too.
 */
using System.Collections;
using UnityEngine;

public class UILobbySplash : UINode
{
  private const float BLUR_DURATION_PHASE1 = 0.3f;

  private const float BLUR_DURATION_PHASE2 = 0.3f;

  private const float BLUR_DURATION_PHASE3_SHORT = 0f;

  private const float BLUR_DURATION_PHASE3_LONG = 0.3f;

  private const float BLUR_DURATION_PHASE4 = 0.6f;

  private UIAnimator m_Animator;

  private UINode m_Background;

  private UINode m_Blured1;

  private UINode m_Blured2;

  /// <summary>
  /// Set by the animation's start callback and cleared by its end callback. OnAnimationFinished
  /// reads it to decide whether to remove the node.
  /// </summary>
  private bool m_FlagAnimationPlaying;

  /// <summary>
  /// Set inside the second screenshot callback. BlurAnimation polls this flag frame by frame to
  /// wait for it.
  /// </summary>
  private bool m_Screenshot2Taken;

  public static UILobbySplash Create(UINode _Group, string _ID, Rect _Rect, bool _ShortAnimation, System.Action _SwitchColor)
  {
    UILobbySplash value = UITools.CreateObject<UILobbySplash>(_Group, _ID);
    value.Create(_Rect, _ShortAnimation, _SwitchColor);
    return value;
  }

  private void Create(Rect _Rect, bool _ShortAnimation, System.Action _SwitchColor)
  {
    Create(_Rect);
    m_Background = UINode.Create(this, "background", base.RectInLCS, false);
    m_Animator = UIAnimator.Create(this, "animator", base.RectInLCS);
    // Shifts the offset to the centre and centres the local rect on the origin, so the animator's
    // local origin sits in the middle of the screen area.
    m_Animator.Offset += m_Animator.Rect.size / 2f;
    m_Animator.RectInLCS = new Rect(-m_Animator.Rect.size / 2f, m_Animator.Rect.size);
    ScreenshotManager.Instance.TakeScreenshot(delegate(RenderTexture _ScreenshotTexture)
    {
      // The screenshot callback can arrive after this node is gone; it does nothing then.
      if (this.IsNULL())
      {
        return;
      }
      Texture2D texture2D = _ScreenshotTexture.ToTexture2D(m_Animator.RectInWCS);
      if (texture2D != null)
      {
        // The texture is blurred in place. A null texture falls back to a transparent blank image
        // so the fades still have a target.
        UIUtils.BlurTextureNonAlloc(texture2D, 6);
        m_Blured1 = UITextureImage.Create(m_Background, "blured1", m_Background.RectInLCS, texture2D, UIScaleMode.StretchToFill, UIReflectType.None, true);
        // The grey tint darkens the blurred screenshot, and alpha starts at 0 for BlurAnimation to
        // fade in.
        m_Blured1.Color = new Color(0.5f, 0.5f, 0.5f, 0f);
      }
      else
      {
        m_Blured1 = UIImage.Create(m_Background, "blured1", m_Background.RectInLCS, UIRender.GetStyle("blank_image"));
        m_Blured1.Color = new Color(0f, 0f, 0f, 0f);
      }
      // Both coroutines start only after the first screenshot exists, because BlurAnimation reads
      // m_Blured1 at once.
      StartCoroutine(BlurAnimation(_ShortAnimation, _SwitchColor));
      StartCoroutine(FlagAnimation(_ShortAnimation));
    }, null, null, ScreenshotManager.Instance.CalcDownsampleTextureScale(1), 0f, false, null, null);
  }

  protected override void DoDisable()
  {
    Remove(0f);
  }

  private void CreateFlag()
  {
    UINode uINode = UINode.Create(m_Animator, "flag", m_Animator.RectInLCS, true);
    UIImage uIImage = UIImage.Create(uINode, "crown", new Rect(uINode.RectInLCS.center.x - 42f, uINode.RectInLCS.center.y - 170f, 84f, 75f), UIRender.GetStyle("lobby_poker_anim_crown"));
    float y = uINode.RectInLCS.center.y - 110f;
    UIImage.Create(uINode, "flag_left", new Rect(uINode.RectInLCS.center.x - 500f, y, 500f, 264f), UIRender.GetStyle("lobby_poker_anim_flag_left"));
    UIImage.Create(uINode, "flag_right", new Rect(uINode.RectInLCS.center.x, y, 500f, 264f), UIRender.GetStyle("lobby_poker_anim_flag_right"));
    UIImage.Create(uINode, "logo", new Rect(uINode.RectInLCS.center.x - 156f, uINode.RectInLCS.center.y - 79f, 312f, 69f), UIRender.GetStyle("lobby_poker_anim_logo"));
    UIStyle uIStyle = UIRender.GetStyle("lobby_poker_anim_pro_text");
    // Sets the font size to 72 on the style object returned by GetStyle before the text is built.
    uIStyle.FontSize = 72;
    UIText.Create(uINode, "pro_text", new Rect(uINode.RectInLCS.center.x - 225f, uINode.RectInLCS.center.y - 65f, 450f, 80f), Language.Get("LOBBY_TABLE_PRO_CATEGORIES").ToUpperInvariant(), uIStyle);
    float starX = uIImage.Rect.xMin + 11.5f;
    float starY = uIImage.Rect.yMin + 25f;
    UINode glowStarImage = UIImage.Create(uINode, "glow_star", new Rect(starX - 100f, starY - 100f, 200f, 200f), UIRender.GetStyle("lobby_poker_anim_glow_star"));
    // Uses the same centring as the animator, for the glow star here and the star below.
    glowStarImage.Offset += glowStarImage.Rect.size / 2f;
    glowStarImage.RectInLCS = new Rect(-glowStarImage.Rect.size / 2f, glowStarImage.Rect.size);
    UINode starImage = UIImage.Create(uINode, "star", new Rect(starX - 35f, starY - 35f, 70f, 70f), UIRender.GetStyle("lobby_poker_anim_star"));
    starImage.Offset += starImage.Rect.size / 2f;
    starImage.RectInLCS = new Rect(-starImage.Rect.size / 2f, starImage.Rect.size);
  }

  private IEnumerator BlurAnimation(bool _Short, System.Action _SwitchColor)
  {
    float time = 0f;
    // Time is normalised to 0–1 over 0.3 seconds. At 60 fps each frame adds about 0.056, which is
    // about 18 frames, and the assignment after the loop pins alpha to exactly 1.
    while (time < 1f)
    {
      m_Blured1.Alpha = Utility.EaseInQuadFunc(0f, 1f, time);
      time += Time.deltaTime / 0.3f;
      yield return null;
    }
    m_Blured1.Alpha = 1f;
    // The colour switch runs while the opaque first blur covers the screen.
    _SwitchColor();
    // The two extra delegates hide and re-show the background and animator, handing the capture a
    // way to leave the splash out of the new screenshot.
    ScreenshotManager.Instance.TakeScreenshot(delegate(RenderTexture _ScreenshotTexture)
    {
      if (this.IsNULL())
      {
        return;
      }
      Texture2D texture2D = _ScreenshotTexture.ToTexture2D(m_Animator.RectInWCS);
      if (texture2D != null)
      {
        UIUtils.BlurTextureNonAlloc(texture2D, 6);
        m_Blured2 = UITextureImage.Create(m_Background, "blured2", m_Background.RectInLCS, texture2D, UIScaleMode.StretchToFill, UIReflectType.None, true);
        m_Blured2.Color = new Color(0.5f, 0.5f, 0.5f, 0f);
      }
      else
      {
        m_Blured2 = UIImage.Create(m_Background, "blured2", m_Background.RectInLCS, UIRender.GetStyle("blank_image"));
        m_Blured2.Color = new Color(0f, 0f, 0f, 0f);
      }
      m_Screenshot2Taken = true;
    }, delegate
    {
      SetSplashVisible(false);
    }, delegate
    {
      SetSplashVisible(true);
    }, ScreenshotManager.Instance.CalcDownsampleTextureScale(1), 0f, false, null, null);
    // Waits with no timeout until the second screenshot callback has run.
    while (!m_Screenshot2Taken)
    {
      yield return null;
    }
    time = 0f;
    while (time < 1f)
    {
      m_Blured2.Alpha = Mathf.Lerp(0f, 1f, time);
      time += Time.deltaTime / 0.3f;
      yield return null;
    }
    m_Blured2.Alpha = 1f;
    // Once the second blur is opaque, the first one beneath it is hidden.
    m_Blured1.gameObject.SetActive(false);
    // Holds for 0 seconds in the short animation or 0.3 seconds in the long one, then eases the
    // second blur out over 0.6 seconds.
    yield return new WaitForSeconds(_Short ? 0f : 0.3f);
    time = 0f;
    while (time < 1f)
    {
      m_Blured2.Alpha = Utility.EaseOutQuadFunc(1f, 0f, time);
      time += Time.deltaTime / 0.6f;
      yield return null;
    }
    m_Blured2.gameObject.SetActive(false);
    // Removal happens here only if no flag animation is playing. Otherwise the flag's end callback
    // calls OnAnimationFinished again.
    OnAnimationFinished();
  }

  private void OnAnimationFinished()
  {
    if (!m_FlagAnimationPlaying)
    {
      Remove(-1f);
    }
  }

  private IEnumerator FlagAnimation(bool _Short)
  {
    // Waits one frame before building the flag.
    yield return null;
    if (!_Short)
    {
      CreateFlag();
      m_Animator.Play(UIRender.GetAnimation("LobbyProCategory"), delegate
      {
        m_FlagAnimationPlaying = true;
      }, delegate
      {
        m_FlagAnimationPlaying = false;
        OnAnimationFinished();
      });
    }
  }

  private void SetSplashVisible(bool _Visible)
  {
    if (m_Background.IsNotNULL())
    {
      m_Background.gameObject.SetActive(_Visible);
    }
    if (m_Animator.IsNotNULL())
    {
      m_Animator.gameObject.SetActive(_Visible);
    }
  }
}
