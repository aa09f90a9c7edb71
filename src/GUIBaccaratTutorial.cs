/*
 * Shows and hides a tutorial shadow mesh by fading the alpha of its shared material over half a
 * second. It reports the tutorial as playing while that alpha is not near zero. Init must run
 * first, because every other member reads the renderer it finds.
 */
using System.Collections;
using UnityEngine;

public class GUIBaccaratTutorial : UnityEngine.MonoBehaviour
{
    #region Fields

    private MeshRenderer m_ShadowRenderer;

    #endregion

    #region Methods

    public void Init(Baccarat _Bcc)
    {
        m_ShadowRenderer = _Bcc.TableSetup.TutorialShadow.GetComponent<MeshRenderer>();
    }

    public bool IsPlaying
    {
        // Playing state comes only from the material's alpha, so a fade-out counts as playing
        // until it reaches zero.
        get { return m_ShadowRenderer != null && m_ShadowRenderer.gameObject != null && !Mathf.Approximately(m_ShadowRenderer.sharedMaterial.color.a, 0.0f); }
    }

    public void ShowTutorial()
    {
        // Stops any running fade so two coroutines never write the alpha at once.
        StopAllCoroutines();
        m_ShadowRenderer.gameObject.SetActive(true);
        Color _Color = m_ShadowRenderer.sharedMaterial.color;
        _Color.a = 0.0f;
        // The alpha is forced to zero so each show fades in from fully transparent.
        m_ShadowRenderer.sharedMaterial.color = _Color;
        StartCoroutine(FadeMeshCoroutine(m_ShadowRenderer, 1.0f, 0.5f));
    }

    public void HideTutorial()
    {
        StopAllCoroutines();
        StartCoroutine(FadeMeshCoroutine(m_ShadowRenderer, 0.0f, 0.5f));
    }
	
    private IEnumerator FadeMeshCoroutine(Renderer _Renderer, float _To, float _Time)
	{
        float _Time0 = 0.0f;
        float _From = _Renderer.sharedMaterial.color.a;
        _Renderer.enabled = true;
        while (_Time0 < _Time)
        {
            if (_Renderer == null)
                yield break;

            yield return null;
            // The clamp makes the last step land exactly on _Time, so the final alpha equals _To.
            _Time0 = Mathf.Clamp(_Time0 + Time.deltaTime, 0.0f, _Time);
            Color _Color = _Renderer.sharedMaterial.color;
            _Color.a = Utility.EaseInOutQuad(_From, _To, _Time0 / _Time);
            _Renderer.sharedMaterial.color = _Color;
        }
        
		// The renderer stays on only if the fade ended visible.
		_Renderer.enabled = !Mathf.Approximately(_Renderer.sharedMaterial.color.a, 0.0f);
	}

    #endregion
}
