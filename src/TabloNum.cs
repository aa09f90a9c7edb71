/*
 * Each animation sample, passed from outside to SampleAnimation, decides which number-history
 * panels are active, then fades the active ones' alpha by clip time, then hides or refreshes the
 * vertical GUIHistory on state transitions. All three steps compare m_Roulette.CurrAnimation with
 * the sample's PrevState, so Init must run first to set m_Roulette. Init also trims the horizontal
 * panel array to the one panel for the table type, and every fade restores the shared tablo
 * material it assigns.
 */
using UnityEngine;

/// <summary>
/// Switches the number history between the vertical bar and the horizontal panels as the table
/// animates.
/// </summary>
public class TabloNum : MonoBehaviour
{
  public GameObject m_HistoryVertical;
  public GameObject[] m_VerticalPanel;
  /// <summary>
  /// Buttons shown with the horizontal history; they follow the same alpha as the horizontal panel.
  /// </summary>
  public GameObject[] m_HorizontalPanelButton;
  /// <summary>
  /// Needs at least two entries when the table is American, since Init reads index 1; after Init it
  /// holds exactly one.
  /// </summary>
  public GameObject[] m_HorizontalPanel;

  /// <summary>
  /// Set only by Init; gives the current animation state, the table type and the shared material.
  /// </summary>
  private   Roulette m_Roulette;

  //Set the object state depending on the time of animation.
  public void SampleAnimation(TableAnimationManager.AnimationArg _Arg)
  {
    // Visibility is set before fading, so the alpha written this frame applies to panels already
    // switched on or off for it.
    SetPanelsVisibility(_Arg);
    FadeHistoryBar(_Arg);
    ScaleVerticalHistoryBar(_Arg);
  }

  public void Init(Roulette _Roulette)
  {
    m_Roulette = _Roulette;

    // Every horizontal panel is deactivated here, so the one dropped from the array stays
    // inactive, as no later code reaches it.
    foreach (GameObject panel in m_HorizontalPanel)
    {
      panel.SetActive(false);
    }

    // Session.Table must be a RouletteTableInfo; the as cast yields null otherwise and reading
    // Type throws.
    if ((m_Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American)
    {
      // Keeps only the panel for this table type: index 0 for non-American, index 1 for American.
      m_HorizontalPanel = new GameObject[] { m_HorizontalPanel[0] };
    }
    else
    {
      m_HorizontalPanel = new GameObject[] { m_HorizontalPanel[1] };
    }

    foreach (GameObject panel in m_HorizontalPanel)
    {     
      // The panels start on the shared material that the fade code restores after dropping its
      // instance copies.
      panel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
     }
  }

  private void ScaleVerticalHistoryBar(TableAnimationManager.AnimationArg _Arg)
  {
    // Nothing is updated while the animation has not changed state.
    if (m_Roulette.CurrAnimation == _Arg.PrevState)
      return;

    // Entering ENLARGED from DEFAULT refreshes only on the sample taken exactly at the start time.
    if (_Arg.CurTime == _Arg.StartTime && m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.ENLARGED && _Arg.PrevState == TableAnimationManager.TableAnimationState.DEFAULT)
    {
      m_HistoryVertical.GetComponent<GUIHistory>().UpdateView(true);
    }

    if (_Arg.CurTime == _Arg.StartTime && m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS && _Arg.PrevState == TableAnimationManager.TableAnimationState.DEFAULT)
    {
      // Hidden while the transition plays and refreshed on its final frame.
      if (_Arg.LastFrame == false)
      {
        m_HistoryVertical.GetComponent<GUIHistory>().DisableView();
      }
      else
      {
        m_HistoryVertical.GetComponent<GUIHistory>().UpdateView(true);
      }

      
    }

    // No start-time check here: leaving VOICE_LESS hides the bar on the first frame and refreshes
    // it on the last.
    if (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT && _Arg.PrevState == TableAnimationManager.TableAnimationState.VOICE_LESS)
    {
      if (_Arg.FirstFrame == true)
      {
        m_HistoryVertical.GetComponent<GUIHistory>().DisableView();
      }
      if (_Arg.LastFrame == true)
      {
        m_HistoryVertical.GetComponent<GUIHistory>().UpdateView(true);
      }

    }

    if (_Arg.CurTime == _Arg.StartTime && m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT && _Arg.PrevState == TableAnimationManager.TableAnimationState.ENLARGED)
    {
      m_HistoryVertical.GetComponent<GUIHistory>().UpdateView(true);
    }
    
    // A 0.1 s tolerance is used, because exact equality with the finish time may never be sampled.
    if ((Mathf.Abs(_Arg.CurTime - _Arg.FinishTime) < 0.1f) && m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.ENLARGED && _Arg.PrevState == TableAnimationManager.TableAnimationState.VOICE_LESS)
    {
      m_HistoryVertical.GetComponent<GUIHistory>().UpdateView(true);
    }

    // Any entry into VOICE_LESS, other than from VOICE_LESS, refreshes the bar at the finish time.
    if (_Arg.CurTime == _Arg.FinishTime && m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS)
    {
      m_HistoryVertical.GetComponent<GUIHistory>().UpdateView(true);
    }
  }

  private void FadeHistoryBar(TableAnimationManager.AnimationArg _Arg)
  {
    // The fade windows follow the actor clip's length, so a 2 s clip fades the vertical bar over 0
    // to 0.5 s and the horizontal parts over 0.5 to 0.8 s.
    AnimationState animationState = TableAnimationManager.GetAnimationState(_Arg.Actor);

    // Fade windows are fractions of the actor clip: the vertical bar fades out over 0 to 25%, and
    // the horizontal parts fade in over 25 to 40%.
    float verticalBarFadeStartTime   = 0.0f * animationState.length;
    float verticalBarFadeFinishTime  = 0.25f * animationState.length;
    float horizontalBarFadeStartTime = 0.25f * animationState.length;
    float horizontalBarFadeFinishTime = 0.4f * animationState.length;

    float verticalBarAlpha = 1.0f;

    if (_Arg.CurTime >= verticalBarFadeStartTime && _Arg.CurTime <= verticalBarFadeFinishTime)
    {
      // With a 2 s clip, time 0.25 gives 1 - 0.25 / 0.5 = 0.5.
      verticalBarAlpha = 1.0f - (_Arg.CurTime - verticalBarFadeStartTime) / (verticalBarFadeFinishTime - verticalBarFadeStartTime);
    }

    if (_Arg.CurTime > verticalBarFadeFinishTime)
    {
      verticalBarAlpha = 0.0f;
    }

    // At exactly 25% of the clip both alphas are 0, so for that instant neither history is drawn.
    float horizontalBarAlpha = 0.0f;

    if (_Arg.CurTime >= horizontalBarFadeStartTime && _Arg.CurTime <= horizontalBarFadeFinishTime)
    {
      // With a 2 s clip, time 0.65 gives (0.65 - 0.5) / 0.3 = 0.5.
      horizontalBarAlpha = (_Arg.CurTime - horizontalBarFadeStartTime) / (horizontalBarFadeFinishTime - horizontalBarFadeStartTime);
    }

    if (_Arg.CurTime > horizontalBarFadeFinishTime)
    {
      horizontalBarAlpha = 1.0f;
    }
    
    Color col;
    foreach (GameObject panel in m_VerticalPanel)
    {
      // Reading material gives this renderer its own instance copy, so each panel fades without
      // changing the shared material's color.
      col = panel.GetComponent<Renderer>().material.color;
      panel.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, verticalBarAlpha);

      // Below 0.05 the renderer is hidden and the shared material is restored, dropping the
      // per-instance copy.
      if (verticalBarAlpha < 0.05f)
      {
        panel.GetComponent<Renderer>().enabled = false;
        Destroy(panel.GetComponent<Renderer>().material);
        panel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
      }
      else
      {
        panel.GetComponent<Renderer>().enabled = true;
        // At full alpha the copy is destroyed and the shared material put back, so a fully shown
        // panel carries no per-instance material.
        if (verticalBarAlpha == 1.0f)
        {
          Destroy(panel.GetComponent<Renderer>().material);
          panel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
         }
      }
    }

    foreach (GameObject panel in m_HorizontalPanelButton)
    {
      col = panel.GetComponent<Renderer>().material.color;
      panel.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, horizontalBarAlpha);

      // Buttons use the same 0.05 cut-off and restore rules as the vertical panels, driven by the
      // horizontal alpha.
      if (horizontalBarAlpha < 0.05f)
      {
        panel.GetComponent<Renderer>().enabled = false;
        Destroy(panel.GetComponent<Renderer>().material);
        panel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
      }
      else
      {
        panel.GetComponent<Renderer>().enabled = true;
        if (horizontalBarAlpha == 1.0f)
        {
          Destroy(panel.GetComponent<Renderer>().material);
          panel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
        }
      }
    }

    // Only American tables fade the horizontal panel; others show it at full alpha once it is
    // active.
    if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
    {
      foreach (GameObject panel in m_HorizontalPanel)
      {
        col = panel.GetComponent<Renderer>().material.color;
        panel.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, horizontalBarAlpha);

        if (horizontalBarAlpha < 0.05f)
        {
          panel.GetComponent<Renderer>().enabled = false;
          Destroy(panel.GetComponent<Renderer>().material);
          panel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
        }
        else
        {
          panel.GetComponent<Renderer>().enabled = true;
          if (horizontalBarAlpha == 1.0f)
          {
            Destroy(panel.GetComponent<Renderer>().material);
            panel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
          }
        }
      }
    }
  }

  private void SetPanelsVisibility(TableAnimationManager.AnimationArg _Arg)
  {
    TableAnimationManager.TableAnimationState prevState = _Arg.PrevState;

    // The horizontal history shows in the voice-less state and while leaving it.
    bool horTrue = ((m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS) ||
        (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.ENLARGED && prevState == TableAnimationManager.TableAnimationState.VOICE_LESS) ||
        (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT && (_Arg.PrevState == TableAnimationManager.TableAnimationState.VOICE_LESS)));

    // Buttons show in ENLARGED when coming from DEFAULT or ENLARGED, and otherwise only on its
    // last frame; in DEFAULT they show unless it is being entered from VOICE_LESS. So going from
    // VOICE_LESS to ENLARGED, they appear only on the final frame.
    bool horButtonsTrue = ((m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.ENLARGED && (_Arg.LastFrame == true || _Arg.PrevState == TableAnimationManager.TableAnimationState.DEFAULT||_Arg.PrevState == TableAnimationManager.TableAnimationState.ENLARGED))||
      (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT && (_Arg.PrevState != TableAnimationManager.TableAnimationState.VOICE_LESS)));

    // The vertical history shows in the default state and while entering another state from it.
    bool verTrue = ((m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS && prevState == TableAnimationManager.TableAnimationState.DEFAULT) ||
        (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.ENLARGED && prevState == TableAnimationManager.TableAnimationState.DEFAULT) ||
        (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT));

    // SetActive switches whole objects; the fade code separately enables or disables their
    // renderers by alpha.
    foreach (GameObject go in m_HorizontalPanel)
    {
      go.SetActive(horTrue);
    }

    foreach (GameObject go in m_HorizontalPanelButton)
    {
      go.SetActive(horButtonsTrue);
    }

    foreach (GameObject go in m_VerticalPanel)
    {
      go.SetActive(verTrue);
    }
  }
}
