/*
 * Runs a short bet tutorial over the slots screen. Show stores a star count and starts
 * TutorialRoutine, which waits while the reel spins or a previous hide runs. It then builds a dark
 * overlay with holes over the jackpot and a reel item, fades it in, plays a start effect and
 * counts the star label up to the target. Finally it plays an end effect aimed at the jackpot star
 * and fades out. The state moves None, Show, Process, Hide and back to None, and Hide or
 * SetEnabled(false) cut a running tutorial short.
 */
using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// UI slots bet tutorial.
/// </summary>
public class UISlotsBetTutorial : UINode {
    //************************************************************************//

    private enum TutorialState {
        None,
        Show,
        Process,
        Hide
    }

    //************************************************************************//

    private const int ITEM_ROW = 0;

    //************************************************************************//

    // tutorial is installed in this UI elements
    private UISlotsJackpot m_Jackpot;
    private UISlotsReel m_Reel;
    private UIStyle m_StarStyle;
    private SlotsSoundStore m_SoundStore;

    private TutorialState m_State = TutorialState.None;
    private UITutorialBlackScreen m_BlackScreen;
    private UIAttributeColor m_Color;
    
    // visual object
    private UISlotsItem m_SlotsItem;
    private UINode m_StarsLabelPivot;
    private UIGlyphText m_StarsLabel;

    // logic
    private float m_StarsCount;
    /// <summary>
    /// The requested count. Show updates it even while a tutorial runs, and the counting loop
    /// follows it; m_StarsCount is the float value currently shown.
    /// </summary>
    private long m_TargetStarsCount;
    /// <summary>
    /// True while TutorialRoutine waits for the reel or a hide to finish; further Show calls then
    /// only update the target.
    /// </summary>
    private bool m_Queued;
    private bool m_Enabled;
    private UISlotsFX m_StartFX;
    private Action m_Finished;

    //************************************************************************//

    public static UISlotsBetTutorial Create(UINode _Group, string _ID, Rect _Rect, UISlotsJackpot _Jackpot, UISlotsReel _Reel, UIStyle _StarStyle, SlotsSoundStore _SoundStore) {
        var result = UITools.CreateObject<UISlotsBetTutorial>(_Group, _ID);
        result.Create(_Rect, _Jackpot, _Reel, _StarStyle, _SoundStore);
        return result;
    }

    //************************************************************************//

    public void Show(long _StarsCount, Action _Finished = null) {
        // The target is stored before any check, so a call that returns early still changes what a
        // running or queued tutorial counts to.
        m_TargetStarsCount = _StarsCount;

        if (!gameObject.activeInHierarchy || !m_Enabled || m_Queued) {
            return;
        }

        // A new run starts only from None or Hide. During Show or Process, the running loop picks
        // up the new target and _Finished is not replaced.
        if ((m_State == TutorialState.None || m_State == TutorialState.Hide)) {
            m_Finished = _Finished;
            StartCoroutine(TutorialRoutine());
        }
    }

    public void Hide() {
        if (m_State == TutorialState.None) {
            StopAllCoroutines();
            m_Queued = false;
        } else if (m_State != TutorialState.Hide) {
            // A hide already in progress is left to finish; any other non-idle state switches to
            // the quick hide.
            StopAllCoroutines();
            StartCoroutine(EmergencyHideTutorial());
        }

        // The start effect is removed in every branch, including when a hide is already running.
        if (m_StartFX.IsNotNULL()) {
            m_StartFX.Remove(-1);
        }
    }

    //************************************************************************//

    public void SetEnabled(bool _Enable) {
        if (m_Enabled == _Enable) {
            return;
        }

        m_Enabled = _Enable;

        // Disabling also hides, and while disabled, Show returns without starting.
        if (!m_Enabled) {
            Hide();
        }
    }
    
    //************************************************************************//
    
    private void Create(Rect _Rect, UISlotsJackpot _Jackpot, UISlotsReel _Reel, UIStyle _StarStyle, SlotsSoundStore _SoundStore) {
        Create(_Rect);
        
        m_Jackpot = _Jackpot;
        m_Reel = _Reel;
        m_StarStyle = _StarStyle;
        m_SoundStore = _SoundStore;

        m_Enabled = true;
    }

    //************************************************************************//

    private void CreateView() {
        var itemRect = GetItemRect();

        // Holes are cut for the jackpot rect and the item rect, each with its own selection style.
        // The alpha starts at 0 so the fade-in begins from transparent.
        m_BlackScreen = UITutorialBlackScreen.Create(this, "black_screen", RectInLCS,
                                                     UIRender.GetStyle("playnow_tutorial_bg"),
                                                     new UITutorialBlackScreen.HoleInfo(GetJackpotRect(), UIRender.GetStyle("slots_tutorial_selection")),
                                                     new UITutorialBlackScreen.HoleInfo(itemRect, UIRender.GetStyle("slots_tutorial_selection_round")));

        m_BlackScreen.EnableAttribute(m_Color = new UIAttributeColor(m_BlackScreen));
        m_Color.Alpha = 0;
        
        // RectOffset.Remove shrinks the item rect by 16 on the left and right, 28 at the top and
        // 12 at the bottom to place the star label.
        m_StarsLabelPivot = UINode.Create(m_BlackScreen, "stars_pivot", 
                                          new RectOffset(16,16,28,12).Remove(itemRect), true);

        m_StarsLabel = UIGlyphText.Create(m_StarsLabelPivot, "jackpot_label", m_StarsLabelPivot.RectInLCS, 
                                             string.Empty, true, TextAnchor.MiddleCenter,
                                             (_Symbol) => {
                                                var symbol = UICustomText.GetSymbolName(_Symbol);
                                                return UIRender.GetStyle("slots_glyph_reel_" + symbol);
                                            }, ".1234567890$KMBTQ千萬億万亿", 2f, 1f);
    }

    //************************************************************************//

    private IEnumerator TutorialRoutine() {
        // Without both the jackpot and the reel, nothing is shown and _Finished is not called.
        if (m_Jackpot.IsNULL() || m_Reel.IsNULL()) {
            yield break;
        }

        if (m_Reel.IsSpinning || m_State == TutorialState.Hide) {
            m_Queued = true;
            // Waiting out Hide lets the previous run's HideRoutine remove its overlay before a new
            // one is built.
            yield return new WaitWhile(() => m_Reel.IsSpinning || m_State == TutorialState.Hide);

            m_Queued = false;
        }

        CreateView();
        
        m_SlotsItem = m_Reel.GetItem(-1);
        m_State = TutorialState.Show;
        var starRect = GetItemRect();
        m_Reel.ShowJackpotStar();

        yield return FadeBlackScreenRoutine(1f, 0.3f);
        yield return OpenStarRoutine(starRect);
        yield return UpdateStarCountRoutine();
        yield return HideRoutine(starRect);

        if (m_Reel.IsNotNULL()) {
            m_Reel.HideJackpotStar();
        }
        if (m_Finished != null) {
            m_Finished();
        }
    }

    private IEnumerator EmergencyHideTutorial() {
        if (m_SlotsItem.IsNotNULL()) {
            m_SlotsItem.ShowStars(false);
        }

        if (m_StarsLabel.IsNotNULL()) {
            m_StarsLabel.Text = m_TargetStarsCount.ToString();
        }

        yield return HideRoutine(GetItemRect());

        if (m_Reel.IsNotNULL()) {
            m_Reel.HideJackpotStar();
        }
        
        if (m_Finished != null) {
            m_Finished();
        }
    }

    //************************************************************************//

    private IEnumerator FadeBlackScreenRoutine(float _Alpha, float _Duration) {
        // m_Color is null until CreateView runs and again after HideRoutine, so fading is skipped
        // at those times.
        if (m_Color == null) {
            yield break;
        }
        
        float sourceValue = m_Color.Alpha;
        float targetValue = Mathf.Clamp01(_Alpha);

        if (Mathf.Approximately(sourceValue, targetValue)) {
            yield break;
        }

        float time = 0f;
        while (time < _Duration) {
            yield return null;
            time += Time.deltaTime;
            // Mathf.Lerp clamps its factor, so a frame that overshoots the duration still ends at
            // the target, and the assignment after the loop makes it exact.
            m_Color.Alpha = Mathf.Lerp(sourceValue, targetValue, time / _Duration);
        }

        m_Color.Alpha = targetValue;
    }

    private IEnumerator OpenStarRoutine(Rect _StarRect) {
        // Two 0.7-second waits bracket the start effect, which removes itself when it finishes.
        m_State = TutorialState.Process;
        yield return new WaitForSeconds(0.7f);
        m_StartFX = UISlotsJackpotTutorialStartFX.Create(m_BlackScreen, _StarRect, m_SlotsItem, m_StarStyle);
        m_StartFX.Play(() => {
            if (m_StartFX.IsNotNULL()) {
                m_StartFX.Remove(-1);
            }
        });
        yield return new WaitForSeconds(0.7f);
    }

    private IEnumerator UpdateStarCountRoutine() {
        // Repeats until the shown count reaches the target, so a target changed mid-count causes
        // another pass. For 0 to 3, a pass takes about 1.45 seconds: 0.15 s counting while the
        // label grows to 1.2, a hold of up to 0.8 s, 0.1 s shrinking back to 1 and a hold of up to
        // 0.4 s. The holds end early if the target changes.
        while (!Mathf.Approximately(m_StarsCount, m_TargetStarsCount)) {
            var targetCount = m_TargetStarsCount;
            
            yield return SetStartsCount(targetCount, 0.15f);
            if (targetCount == m_TargetStarsCount) {
                var waitUntilTime = Time.time + 0.8f;
                yield return new WaitWhile(() => Time.time < waitUntilTime && targetCount == m_TargetStarsCount);
            }

            if (targetCount == m_TargetStarsCount) {
                yield return ScaleStarLabel(Vector3.one, 0.1f);
                var waitUntilTime = Time.time + 0.4f;
                yield return new WaitWhile(() => Time.time < waitUntilTime && targetCount == m_TargetStarsCount);
            }
        }
    }

    private IEnumerator SetStartsCount(long _TargetCount, float _Duration) {
        var sourceValue = m_StarsLabelPivot.transform.localScale;
        var source = m_StarsCount;

        var time = 0f;
        // A new target ends this animation early. m_StarsCount still jumps to the old snapshot,
        // and the outer loop continues from there.
        while (time < _Duration && _TargetCount == m_TargetStarsCount) {
            yield return null;
            time += Time.deltaTime;
            m_StarsLabelPivot.transform.localScale = Vector3.Lerp(sourceValue, Vector3.one * 1.2f, time / _Duration);
            m_StarsCount = Mathf.Lerp(source, _TargetCount, time / _Duration);
            if (m_StarsLabel.IsNotNULL()) {
                m_StarsLabel.Text = Mathf.Round(m_StarsCount).ToString("F0");
            }
        }
        
        m_StarsCount = _TargetCount;
        if (m_StarsLabel.IsNotNULL()) {
            m_StarsLabel.Text = _TargetCount.ToString();
        }
    }

    private IEnumerator ScaleStarLabel(Vector3 _TargetScale, float _Duration) {
        if (m_StarsLabelPivot.IsNULL()) {
            yield break;
        }

        var sourceValue = m_StarsLabelPivot.transform.localScale;
        
        var time = 0f;
        while (time < _Duration) {
            yield return null;
            
            time += Time.deltaTime;
            m_StarsLabelPivot.transform.localScale = Vector3.Lerp(sourceValue, _TargetScale, time / _Duration);
        }
        
        m_StarsLabelPivot.transform.localScale = _TargetScale;
    }

    private IEnumerator HideRoutine(Rect _StarRect) {
        m_State = TutorialState.Hide;

        // The end effect receives a function rather than a position. It returns the jackpot star's
        // world-space center, or null when the jackpot, its star rank or the star is missing or
        // the star is inactive.
        var fx = UISlotsJackpotTutorialEndFx.Create(this, 
                                                    _StarRect,
                                                    () => {
                                                        if (m_Jackpot.IsNULL() ||
                                                            m_Jackpot.StarRank.IsNULL() ||
                                                            m_Jackpot.StarRank.Star.IsNULL() ||
                                                            !m_Jackpot.StarRank.Star.gameObject.activeInHierarchy) {
                                                            return null;
                                                        }
                                                        return (Vector2?)m_Jackpot.StarRank.Star.RectInWCS.center;
                                                    }, 
                                                    m_SoundStore);
        fx.Play(() => {
                    if (fx.IsNotNULL()) {
                        fx.Remove(-1);
                    }});
        yield return ScaleStarLabel(Vector3.one * 1.2f, 0.5f);
        m_StarsLabel.Text = string.Empty;
        yield return FadeBlackScreenRoutine(0f, 0.3f);
        // Clearing the color turns later fades into no-ops, and resetting the count makes the next
        // run count up from 0. Setting None releases a queued routine and lets Show start again.
        m_Color = null;
        m_StarsCount = 0;
        m_BlackScreen.Remove(-1);
        m_State = TutorialState.None;
    }
    //************************************************************************//

    private Rect GetJackpotRect() {
        if (m_Jackpot.IsNULL() || !m_Jackpot.gameObject.activeInHierarchy) {
            return Rect.zero;
        }
        var result = m_Jackpot.VisibleRect;
        // In HD the hole is scaled to 0.85 and moved right by 0.15 of the width, so a 200-wide
        // rect becomes 170 wide and shifts 30. The position also shifts by the jackpot parent's
        // position minus the camera screen rect's position.
        var scale = AppConfig.IS_HD ? 0.85f : 1f;
        
        var cameraOffset = UICamera.ScreenRect.position;
        var hdOffset = new Vector2(AppConfig.IS_HD ? 0.15f : 0f, 0) * result.width;
        var jackpotOffset = m_Jackpot.Parent.Rect.position - cameraOffset + hdOffset;
        return new Rect(result.position + jackpotOffset, result.size * scale);
    }
    
    private Rect GetItemRect() {
        if (m_Reel.IsNULL()) {
            return Rect.zero;
        }
        
        var itemSize = m_Reel.ItemSize;
        // The reel's world position is converted into this node's local space. With ITEM_ROW at 0
        // the row offset is 0, so the square starts at the reel origin and is one item size on
        // each side.
        var middleCell = (Vector2)transform.InverseTransformPoint(m_Reel.RectInWCS.position);
        return new Rect(middleCell.x, middleCell.y + itemSize * ITEM_ROW, itemSize, itemSize);
    }
}
