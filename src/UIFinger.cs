/*
 * Animates a tutorial finger image. It moves the finger smoothly to world points, presses it by
 * shrinking it to 0.9 scale, releases it back to 1, and returns it to its start. Public methods
 * start coroutines that chain private steps with yield return StartCoroutine, so each step waits
 * for the previous one, and callers can yield on the returned Coroutine. Targets are shifted by an
 * offset derived from the style's padding and the drawn finger size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIFinger : UINode
{
    /// <summary>
    /// Scale of a pressed finger; releasing returns it to 1.
    /// </summary>
    private const float TAP_SCALEFACTOR = 0.9f;
    private const float TAP_DURATION = 0.5f;

    private UIStyle m_FingerStyle;
    private UINode m_Finger;
    private Vector2? m_FingerOffset;
    private Vector2? m_FingerSize;
    private Vector2 m_DefaultFingerPosition;

    public static UIFinger Instantiate(UINode _Group, UIStyle _Style, Vector2? _Size = null)
    {
        var node = UITools.CreateObject<UIFinger>(_Group, "Finger");
        node.Create(_Style, _Size);
        return node;
    }

    /// <summary>
    /// Cursor returns false, so this returns the style passed to Instantiate.
    /// </summary>
    public UIStyle FingerStyle
    {
        get { return Cursor ? UIRender.GetStyle("tutorial_cursor") : m_FingerStyle; }
    }

    private Vector2 FingerSize
    {
        get
        {
            // Without an explicit size, the sprite's own size is used.
            if (Cursor || !m_FingerSize.HasValue)
            {
                var spriteSize = FingerStyle.SpriteSize;
                return new Vector2(spriteSize.width, spriteSize.height);
            }

            return m_FingerSize.Value;
        }
    }

    private Vector2 FingerOffset
    {
        get
        {
            // The padding is scaled from sprite size to drawn size, computed once and cached.
            // Example: padding left 20 on a 100-wide sprite drawn 50 wide gives an x offset of 10.
            if (!m_FingerOffset.HasValue)
            {
                var fingerStyle = FingerStyle;
                var fingerSize = FingerSize;
                var spriteSize = fingerStyle.SpriteSize;
                m_FingerOffset = new Vector2(fingerStyle.Padding.left * fingerSize.x / spriteSize.width, fingerStyle.Padding.top * fingerSize.y / spriteSize.height);
            }
            return m_FingerOffset.Value;
        }
    }

    private bool Cursor
    {
        get { return false; }
    }

	protected override void DoDestroy()
	{
		base.DoDestroy();
		StopAllCoroutines();
	}

    private void Create(UIStyle _Style, Vector2? _Size)
    {
        m_FingerStyle = _Style;
        m_FingerSize = _Size;

        // Start position: horizontally centred, 10 units past the camera height.
        m_DefaultFingerPosition = new Vector2(UICamera.halfWidth, UICamera.height + 10);
        m_Finger = UIImage.Create(this, "Finger", new Rect(m_DefaultFingerPosition.x, m_DefaultFingerPosition.y, FingerSize.x, FingerSize.y), FingerStyle, false);
    }

    public Coroutine TouchUp(float _duration)
    {
        return StartCoroutine(TouchUpInternal(_duration));
    }

    /// <summary>
    /// Jumps back to the start position without animation, keeping the scale and depth.
    /// </summary>
    public void Reset()
    {
        m_Finger.transform.localPosition = new Vector3(m_DefaultFingerPosition.x, m_DefaultFingerPosition.y, m_Finger.transform.localPosition.z);
    }

    public Coroutine MoveAndTouch(Vector2 _TargetPoint, float _moveduration, float _pause)
    {
        return StartCoroutine(MoveAndTouchInternal(_TargetPoint, _moveduration, _pause));
    }

    public Coroutine MoveTouchRemove(Vector2 _TargetPoint, float _moveduration = 1, float _pause = 0.3f, float _removeduration = 1)
    {
        return StartCoroutine(MoveTouchRemoveInternal(_TargetPoint, _moveduration, _pause, _removeduration));
    }

    public Coroutine MoveAndClick (Vector2 _TargetPoint, float _moveduration, float _pause)
	{
		return StartCoroutine(MoveAndClickInternal(_TargetPoint, _moveduration, _pause));
	}

    /// <summary>
    /// With zero duration, the position is set at once inside the started coroutine.
    /// </summary>
    public void MoveInstant(Vector2 _TargetPoint)
	{
		StartCoroutine(MoveInternal(_TargetPoint, 0));
	}

	private IEnumerator MoveAndTouchInternal(Vector2 _TargetPoint, float _moveduration, float _pause)
	{
		// need to call each of these after the previous one has finished
		yield return StartCoroutine(MoveInternal(_TargetPoint, _moveduration));
		yield return new WaitForSeconds(_pause);
		yield return StartCoroutine(TouchDownInternal(TAP_DURATION));
	}

    private IEnumerator MoveAndClickInternal(Vector2 _TargetPoint, float _moveduration, float _pause)
    {
        // A click is move, pause, press, pause again, then release.
        yield return StartCoroutine(MoveAndTouchInternal(_TargetPoint, _moveduration, _pause));
        yield return new WaitForSeconds(_pause);
        yield return StartCoroutine(TouchUpInternal(TAP_DURATION));
    }

    private IEnumerator UntouchAndRemoveInternal(float _pause, float _moveduration)
    {
        yield return StartCoroutine(TouchUpInternal(TAP_DURATION));
        yield return new WaitForSeconds(_pause);
        // The start point becomes a world point with the offset removed, since MoveInternal adds
        // it back. With a world scale of 1, the finger ends exactly at the start position.
        var initWorldPosition = transform.TransformPoint(m_DefaultFingerPosition.x - FingerOffset.x, m_DefaultFingerPosition.y - FingerOffset.y, 0);
        yield return StartCoroutine(MoveInternal(initWorldPosition, _moveduration));
    }

    private IEnumerator SwipeToInternal(Vector2 _TargetPoint, float _moveduration)
    {
        yield return StartCoroutine(TouchDownInternal(TAP_DURATION));
        yield return StartCoroutine(MoveInternal(_TargetPoint, _moveduration));
        yield return StartCoroutine(TouchUpInternal(TAP_DURATION));
    }

    private IEnumerator MoveTouchRemoveInternal(Vector2 _TargetPoint, float _moveduration = 1, float _pause = 0.3f, float _removeduration = 1)
    {
        // _pause is used after the move and after the press, and once more inside
        // UntouchAndRemoveInternal before the return move.
        yield return StartCoroutine(MoveAndTouchInternal(_TargetPoint, _moveduration, _pause));
        yield return new WaitForSeconds(_pause);
        yield return StartCoroutine(UntouchAndRemoveInternal(_pause, _removeduration));
    }

    private IEnumerator TouchUpInternal(float _duration)
    {
        // A non-positive duration does nothing and leaves the current scale.
        if (_duration > 0f)
        {
            float time = 0f;
            while (time < _duration)
            {
                // Time advances after the yield, so the first frame uses time 0. The loop exits
                // once the elapsed time reaches the duration, and the scale is then set exactly.
                float newScale = Mathf.SmoothStep(TAP_SCALEFACTOR, 1f, time / _duration);
                m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }
            m_Finger.transform.localScale = new Vector3(1f, 1f, m_Finger.transform.localScale.z);
            
        }
    }

    private IEnumerator MoveInternal(Vector2 _TargetPoint, float _duration)
    {
        // The world target plus the offset, scaled by the node's world scale, is converted to this
        // node's local space, where the finger image is positioned.
        var targetPos = gameObject.transform.InverseTransformPoint(_TargetPoint.x + FingerOffset.x * transform.lossyScale.x, _TargetPoint.y + FingerOffset.y * transform.lossyScale.y, 0);
        var initialPos = m_Finger.transform.localPosition;

        if (_duration > 0f)
        {
            float time = 0f;
            while (time < _duration)
            {
                float newX = Mathf.SmoothStep(initialPos.x, targetPos.x, time / _duration);
                float newY = Mathf.SmoothStep(initialPos.y, targetPos.y, time / _duration);
                m_Finger.transform.localPosition = new Vector3(newX, newY, m_Finger.transform.localPosition.z);
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }
        }

        // Runs for any duration, so the finger ends exactly on target even after a zero duration
        // or a final frame that stopped short.
        m_Finger.transform.localPosition = new Vector3(targetPos.x, targetPos.y, m_Finger.transform.localPosition.z);
    }

    private IEnumerator TouchDownInternal(float _duration)
    {
        if (_duration > 0f)
        {
            float time = 0f;
            while (time < _duration)
            {
                // Mirror of TouchUpInternal: the scale goes from 1 down to 0.9 and ends pinned at
                // 0.9.
                float newScale = Mathf.SmoothStep(1f, TAP_SCALEFACTOR, time / _duration);
                m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }
            m_Finger.transform.localScale = new Vector3(TAP_SCALEFACTOR, TAP_SCALEFACTOR, m_Finger.transform.localScale.z);
        }
    }
}
