/*
 * Switches the voice-bet panel between compact and expanded states according to the roulette's
 * current table animation. Init starts expanded with the show button hidden, gives the panel the
 * shared table material, keeps the American-only object only for American tables, and deactivates
 * the whole component when the config has no Voice or the game is a tournament. SampleAnimation
 * makes the switch to compact mode in two steps during VOICE_LESS: colliders on the first frame
 * and show-button visibility on the last.
 */
using UnityEngine;

public class TabloVoice : MonoBehaviour
{
  private Roulette    m_Roulette;

  public GameObject   m_VoiceTapViewCells;
  public GameObject   m_ShowVoiceButton;
  public GameObject   m_HideVoiceButton;
  public GameObject   m_VoicePanel;

  [SerializeField] private GameObject m_AmericanRoulettist;

  //Set the object state depending on the time of animation.
  public void SampleAnimation(TableAnimationManager.AnimationArg _Arg)
  {
    if (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS)
    {
      if (_Arg.FirstFrame == true)
      {
        TweakButtonsColliders(true);
      }

      if (_Arg.LastFrame == true)
      {
        TweakButtonsVisibility(true);
      }
    }
    // Any other animation returns to expanded mode and hides the show button on every sampled
    // frame.
    if (m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.VOICE_LESS)
    {
      TweakButtonsColliders(false);
      TweakButtonsVisibility(false);
    }
  }

  public void Init(Roulette _Roulette)
  {
    m_Roulette = _Roulette;

    TweakButtonsColliders(false);
    TweakButtonsVisibility(false);

    m_VoicePanel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
    if (m_Roulette.TableType == RouletteType.American)
    { 
      m_AmericanRoulettist.GetComponent<Renderer>().material = m_Roulette.m_SharedTabloMaterial;
      // 2999 is one below Unity's Transparent queue of 3000, so this object is drawn just before
      // transparent geometry.
      m_AmericanRoulettist.GetComponent<Renderer>().material.renderQueue = 2999;
    }
    else
    {
      m_AmericanRoulettist.gameObject.SetActive(false);
    }

    if (m_Roulette.GetConfig().Voice == null || m_Roulette.IsTournament)
    {
      gameObject.SetActive(false);
    }
  }

  //Press button - toggle cell's colliders. Others buttons and cells receive input.
  private void TweakButtonsColliders(bool _CompactMode)
  {
    // Without a Voice object, both buttons are deactivated and the tap cells are left untouched.
    if (m_Roulette.GetConfig().Voice == null)
    {
      m_ShowVoiceButton.SetActive(false);
      m_HideVoiceButton.SetActive(false);
      return;
    }

    // Compact mode hides the voice tap cells and the Voice object and leaves only the show button
    // clickable; expanded mode is the reverse.
    if (_CompactMode == true)
    {
      m_VoiceTapViewCells.SetActive(false);
    }
    else
    {
      m_VoiceTapViewCells.SetActive(true);         
    }

    if (_CompactMode == true)
    {
      m_ShowVoiceButton.GetComponent<CollisionObject>().enabled = true;
      m_HideVoiceButton.GetComponent<CollisionObject>().enabled = false;
      if (m_Roulette.GetConfig().Voice != null)
      {
        m_Roulette.GetConfig().Voice.SetActive(false);
      }
    }
    else
    {
      m_ShowVoiceButton.GetComponent<CollisionObject>().enabled = false;
      m_HideVoiceButton.GetComponent<CollisionObject>().enabled = true;
      if (m_Roulette.GetConfig().Voice != null)
      {
        m_Roulette.GetConfig().Voice.SetActive(true);
      }
    }
  }

  private void TweakButtonsVisibility(bool _CompactMode)
  {
    // The show button is rendered only in compact mode.
    if (m_Roulette.GetConfig().Voice == null)
    {
      m_ShowVoiceButton.GetComponent<Renderer>().enabled = false;
      return;
    }

    if (_CompactMode == true)
    {
      m_ShowVoiceButton.GetComponent<Renderer>().enabled = true;
    }
    else
    {
      m_ShowVoiceButton.GetComponent<Renderer>().enabled = false;
    }
  }
}
