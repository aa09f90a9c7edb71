/*
 * Tracks whose chips are shown, either one place index or SHOW_ALL_PLACE_INDEX for all, and fades
 * chip stacks toward that choice over 0.3 s. Set restarts the fade at phase 0 and turns off chip
 * reordering. Update, called each frame, advances the phase while the chip animator reports that
 * fading is needed; on completion it reorders chips, turns reordering back on and sets stack
 * visibility. The constructor sets phase to 1 after its reset so that no fade runs at creation.
 */
using System;

using UnityEngine;

public class VisiblePlace : IEquatable<VisiblePlace>
{
    private const float CHIP_APPERANCE_ANIMATION_LENGTH = 0.3f;
    public const int SHOW_ALL_PLACE_INDEX = -1;

    public VisiblePlace(Roulette _Roulette)
    {
        m_Roulette = _Roulette;
        
        Reset();
        m_Phase = 1;
    }

    private Roulette m_Roulette;
    private int m_Place;
    private float m_Phase;
    
    public int Place
    {
        get 
        {
            // In show-all mode with a manual player in orthogonal view, the manual player's place
            // is reported instead, so Place can differ from the stored value; IsVisible,
            // CanShowAll and the fades all read this reported value.
            if (m_Roulette.ManualPlayer != null && m_Place == SHOW_ALL_PLACE_INDEX && 
                m_Roulette.ManualPlayer.GetViewMode() == PlayerManual.ViewMode.Orthogonal)
            {
                return m_Roulette.ManualPlayer.PlaceIndex;
            }
            return m_Place; 
        }
        private set { m_Place = value; }
    }

    public bool Equals(VisiblePlace _Other)
    {
        if (_Other == this)
            return true;
        if (_Other == null)
            return false;
        
        // Equality compares reported places, so two instances can match through the manual-player
        // substitution.
        return _Other.Place == Place;
    }

    public void Set(int _Place)
    {
        Place = _Place;
        m_Phase = 0;
        m_Roulette.ChipAnimator.CanReorderChips = false;
    }

    public void Reset()
    {
        Set(SHOW_ALL_PLACE_INDEX);    
    }

    public bool IsVisible(int _Place)
    {
        return Place == _Place || Place == SHOW_ALL_PLACE_INDEX;
    }

    public bool IsShowingManualPlayerChips()
    {
        return Place == m_Roulette.ManualPlayer.PlaceIndex;
    }

    public bool CanShowAll()
    {
        return Place < 0;
    }
    
    public void SwapPlaces(int _Place1, int _Place2)
    {
        if (Place == _Place1)
        {
            Set(_Place2);
        }
        else if (Place == _Place2)
        {
            Set(_Place1);
        }
    }

    public void Update()
    {
        if (m_Phase >= 1f || m_Roulette.ChipAnimator == null || !m_Roulette.ChipAnimator.NeedToFadeChips())
            return;

        // At a deltaTime of 0.016 the phase grows by about 0.053 per frame, so the fade takes
        // about 19 frames.
        m_Phase += Time.deltaTime / CHIP_APPERANCE_ANIMATION_LENGTH;

        if (m_Phase >= 1f)
        {
            m_Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(Place, true);
            m_Roulette.ChipAnimator.CanReorderChips = true;
            m_Roulette.ChipAnimator.SetStacksVisibility(Place);
        }
        ChipFading();
    }

    private void ChipFading()
    {
        // Caps the phase at 1 so the final frame lands exactly on fully faded.
        float phase = m_Phase < 1f ? m_Phase : 1f;

        foreach (Cell cell in m_Roulette.Cells.Values)
        {
            if (Place < 0)
            {
                cell.FadeGeneralStack(phase, true);
                cell.FadePlayerStack(SHOW_ALL_PLACE_INDEX, 1 - phase, false);
            }
            else
            {
                cell.FadeGeneralStack(1 - phase, false);
                // Player places are fixed at 0–4: every other place fades out while the chosen one
                // fades in.
                for (int place = 0; place < 5; place++)
                {
                    if (place != Place)
                    {
                        cell.FadePlayerStack(place, 1 - phase, false);
                    }
                }
                cell.FadePlayerStack(Place, phase, true);
            }
        }
    }
}
