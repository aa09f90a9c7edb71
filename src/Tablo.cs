/*
 * Drives the roulette table's highlight and small-to-big table transition. Init records every
 * cell's position at both container scales and samples the track dummy at the start and end of its
 * clip to learn the small and big X positions. SampleAnimation is then called each frame with an
 * AnimationArg: it cross-fades the small and big table meshes, sets each cell's m_EnlargePhase
 * from the dummy's current X, and on end frames starts coroutines that rescale the cell and
 * tap-view containers after 0.1 s. Highlighting runs through SetActiveCells, which shares
 * m_ActiveCells and m_ConvertToSingle with SpellSelectedCells so that the previous set is switched
 * off in the mode it was lit with.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tablo : MonoBehaviour
{
  public GameObject m_TableLeftBorder;
  public GameObject m_TableRightBorder;
  public GameObject m_TableSmall;
  public GameObject m_TableBig;
	
  /// <summary>
  /// Smallest X scale of the cell containers; every rescale here interpolates between this value
  /// and 1.0.
  /// </summary>
  private float m_ScaleTabloFactor = 0.8955f;

  private Roulette m_Roulette;

  public Cell[] m_ActiveCells;
  /// <summary>
  /// Mode the current m_ActiveCells were lit with, kept so SetActiveCells can switch them off the
  /// same way before a new mode replaces it.
  /// </summary>
  private bool  m_ConvertToSingle = false;
  public Anonce m_ActiveAnons;

  public GameObject m_TrackScaleDummy;

  /// <summary>
  /// Dummy X at time 0 and at the clip's end, filled by RecordScaleTabloSizes in Init;
  /// SetChipsOffset needs both before the first SampleAnimation.
  /// </summary>
  private float m_SmallTableX;
  private float m_BigTableX;

  public Anonce ActiveAnonce
  {
    set
    {
      // Hide the previous announcement's tap views and clear its highlighted cells before
      // swapping, so assigning null only clears.
      if (m_ActiveAnons != null)
      {
        //Clear predict
        SetActiveCells(null);
        if (m_ActiveAnons != null && m_ActiveAnons.m_TapViews != null)
        {
          foreach (GameObject anonceView in m_ActiveAnons.m_TapViews)
          {
            if (anonceView != null)
            {
              anonceView.GetComponent<Renderer>().enabled = false;
            }
          }
        }
      }

      m_ActiveAnons = value;

      //Set new cells
      if (m_ActiveAnons != null && m_ActiveAnons.m_TapViews != null)
      {
        foreach (GameObject anonceControlView in m_ActiveAnons.m_TapViews)
        {
          if (anonceControlView != null)
          {
            anonceControlView.GetComponent<Renderer>().enabled = true;
          }
        }
      }

      if (m_ActiveAnons != null)
      {
        // Lit with the default area-conversion mode and full alpha.
        SetActiveCells(m_ActiveAnons.Cells);
      }
    }
  }

  public void SetActiveCells(Cell[] _Cells, bool _ConverTypesToSingleCells = true, float _SpellPhase = 1.0f)
  {
    // The old set is switched off only when a different array arrives; passing the same array
    // again just re-lights it with the new mode and phase.
    if (m_ActiveCells != _Cells)
    {
      SpellSelectedCells(false, m_ConvertToSingle, _SpellPhase);
    }

		m_ActiveCells = _Cells;
    m_ConvertToSingle = _ConverTypesToSingleCells;

    SpellSelectedCells(true, m_ConvertToSingle, _SpellPhase);
	}

  /// <summary>
  /// Highlights the cells the roulette returns for its current Result, each lit directly rather
  /// than through its tap-view areas, at the given alpha.
  /// </summary>
  public void SpellChancesAndSingleCellWithType(CellType _CellType, float _SpellPhase)
  {
    if (m_Roulette.IsNotNULL())
    {
      //Список ячеек на которых предиктится эта область.
      Cell[] list    = m_Roulette.FindChancesAndSingleCellWithType(m_Roulette.Result);

      SetActiveCells(list, false, _SpellPhase);
    }
  }

  public void ResetActiveCells()
  {
    SetActiveCells(null);
  }

  public void ResetAnonceCells()
  {
    ActiveAnonce = null;
  }

  /// <summary>
  /// Calling EnlargeCellsForRecord with true and then false records both positions and leaves the
  /// cell container at the small scale.
  /// </summary>
  public void Init(Roulette _Roulette)
  {
    m_Roulette = _Roulette;

    EnlargeCellsForRecord(m_Roulette.GetConfig().Cells, true);
    EnlargeCellsForRecord(m_Roulette.GetConfig().Cells, false);

    m_TableBig.GetComponent<Renderer>().sharedMaterial   = m_Roulette.m_SharedTabloMaterial;
    m_TableSmall.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;

    // Leaves the track dummy sampled at time 0, the small-table pose.
    RecordScaleTabloSizes();
	}

  //Set the object state depending on the time of animation.
  public void SampleAnimation(TableAnimationManager.AnimationArg _Arg)
  {
    FadeTable(_Arg);
    TweakCells(_Arg);
    TweakTapViews(_Arg);
  }

  private void SpellSelectedCells(bool _On, bool _ConvertTypesToSingleCells, float _SpellPhase)
  {
    //Need to reset cells if anonce is over.
    if (m_ActiveCells == null) return;

    if (!_On)
    {
      // Switching off always writes alpha 1, so a faded highlight is stored back at full opacity.
      _SpellPhase = 1.0f;
    }

    foreach (Cell activeCell in m_ActiveCells)
    {
      if (activeCell == null) continue;
      // In conversion mode, each type on a cell maps to a tap-view area object, and those areas
      // are lit instead of the cell itself.
      if (_ConvertTypesToSingleCells == true)
      {
        //Then we spell each area where cell can fall.
        ArrayList areas1 = GetActiveCellAreas(activeCell);
        foreach (GameObject ar in areas1)
        {
          ar.GetComponent<Renderer>().enabled = _On;
          // This writes sharedMaterial, so the colour changes on every renderer that uses that
          // material.
          ar.GetComponent<Renderer>().sharedMaterial.color = new Color(1.0f, 1.0f, 1.0f, _SpellPhase);
        }
      }
      else if (activeCell.GetComponent<Renderer>() != null)
      {
        activeCell.GetComponent<Renderer>().enabled = _On;
        activeCell.GetComponent<Renderer>().sharedMaterial.color = new Color(1.0f, 1.0f, 1.0f, _SpellPhase);
      }
    }
  }

  private ArrayList GetActiveCellAreas(Cell _Cell)
  {
    // One area per entry in m_Types; a type listed twice yields the same area twice.
    var ret = new ArrayList();

    //Добавляем все Area с клетки
    foreach (CellType type in _Cell.m_Types)
    {
      ret.Add(GetArea(type));
    }

    return ret;
  }

  private void FadeTable(TableAnimationManager.AnimationArg _Arg)
  {
    float smallTableFadeStartTime   = 0.08f;
    float smallTableFadeFinishTime  = 0.15f;
    float largeTableFadeStartTime   = smallTableFadeStartTime;

    float smallTableAlpha = 1.0f;
    // Small table stays opaque until 0.08 s, then fades linearly to 0 at 0.15 s; at CurTime 0.115
    // the alpha is (0.15-0.115)/0.07 = 0.5.
    if (_Arg.CurTime > smallTableFadeStartTime)
    {
      smallTableAlpha = Mathf.Clamp01((smallTableFadeFinishTime - _Arg.CurTime) / (smallTableFadeFinishTime - smallTableFadeStartTime));
    }

    float bigTableAlpha = 1.0f;
    // Big table alpha equals CurTime/0.08 before 0.08 s, so it is 0 at time 0, 0.5 at 0.04 s and 1
    // from 0.08 s on.
    if (_Arg.CurTime < largeTableFadeStartTime)
    {
      bigTableAlpha = Mathf.Clamp01(1.0f - (largeTableFadeStartTime - _Arg.CurTime) / largeTableFadeStartTime);
    }

    // Reading Renderer.material gives the renderer its own material instance, so the fade does not
    // touch the shared material.
    Color col = m_TableSmall.GetComponent<Renderer>().material.color;
    m_TableSmall.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, smallTableAlpha);

    // At either end, the instance is destroyed and the shared material restored, and the renderer
    // is turned off when fully transparent.
    if (smallTableAlpha == 0.0f || smallTableAlpha == 1.0f)
    {
      Destroy(m_TableSmall.GetComponent<Renderer>().material);
      m_TableSmall.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
      m_TableSmall.GetComponent<Renderer>().enabled = (smallTableAlpha > 0.0f ? true : false);
    }

    col = m_TableBig.GetComponent<Renderer>().material.color;
    m_TableBig.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, bigTableAlpha);

    if (bigTableAlpha == 0.0f || bigTableAlpha == 1.0f)
    {
      Destroy(m_TableBig.GetComponent<Renderer>().material);
      m_TableBig.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;
      m_TableBig.GetComponent<Renderer>().enabled = (bigTableAlpha > 0.0f ? true : false);
    }
  }

  private void TweakCells(TableAnimationManager.AnimationArg _Arg)
  {
    // Chip offsets follow the animation on every frame, even when cell scaling is turned off.
    SetChipsOffset(_Arg);

    if (m_Roulette.ScaleCells == false) 
    {
      return;
    }

    //First frame or the last frame.
    if ((_Arg.CurTime == 0.0f && _Arg.SpeedScale < 0.0f) || (_Arg.CurTime == _Arg.FinishTime && _Arg.SpeedScale > 0.0f) || _Arg.Static == true)
    {
      float timePhase = 0.0f;
      
      // Guards the division when FinishTime is 0; the phase then stays 0 (small scale) unless a
      // static phase overrides it.
      if (_Arg.FinishTime != 0.0f)
      {
        timePhase = _Arg.CurTime / _Arg.FinishTime;
      }

      if (_Arg.Static == true)
      {
        timePhase = _Arg.StaticPhase;
      }

      StartCoroutine(TweakCellsWithDelay(timePhase, (_Arg.SpeedScale > 0.0f ? true : false)));
    }
  }

  private IEnumerator TweakCellsWithDelay(float _Phase, bool _Enlarge)
  {
    yield return new WaitForSeconds(0.1f);

    GameObject goCells = m_Roulette.GetConfig().Cells;

    float cellsBigScale   = 1.0f;
    float cellsSmallScale = m_ScaleTabloFactor;
    // Linear from m_ScaleTabloFactor at phase 0 to 1.0 at phase 1; phase 0.5 gives 0.8955 + 0.5 *
    // 0.1045 = 0.94775, then clamped to that range. Only X is changed.
    float scale = cellsSmallScale + _Phase * Mathf.Abs(cellsBigScale - cellsSmallScale);

    if (scale > cellsBigScale)   scale = cellsBigScale;
    if (scale < cellsSmallScale) scale = cellsSmallScale;

    if (goCells.transform.localScale.x != scale)
    {
      goCells.transform.localScale = new Vector3(scale, goCells.transform.localScale.y, goCells.transform.localScale.z);
    }
  }

  private void SetChipsOffset(TableAnimationManager.AnimationArg _Arg)
  {
    float phase = _Arg.CurTime / Mathf.Abs(_Arg.StartTime - _Arg.FinishTime); 
    // Looks 0.04 s ahead in the playback direction, clamped to the dummy clip's length.
    float time = _Arg.CurTime + 0.04f * _Arg.SpeedScale;

    AnimationState trackAnimationState = TableAnimationManager.GetAnimationState(m_TrackScaleDummy);
    if (time < 0.0f) time = 0.0f;
    if (time > trackAnimationState.length) time = trackAnimationState.length;

    // Maps the actor's timeline onto the dummy clip: with an actor length of 2, a track length of
    // 1 and a time of 1, the dummy is sampled at 0.5.
    TableAnimationManager.GetAnimationClip(m_TrackScaleDummy).SampleAnimation(m_TrackScaleDummy, time / TableAnimationManager.GetAnimationState(_Arg.Actor).length * trackAnimationState.length);

    float dummyX = m_TrackScaleDummy.transform.localPosition.x;

    // Fraction of the way from the small to the big X; with small 0, big 10 and dummy 2.5, this is
    // 0.25. Values within 0.01 of either end snap to 0 or 1.
    float modPhase = Mathf.Abs(dummyX - m_SmallTableX) / Mathf.Abs(m_BigTableX - m_SmallTableX);

    if (modPhase < 0.01f)
    {
      modPhase = 0.0f;
    }

    if (modPhase > 0.99f)
    {
      modPhase = 1.0f;
    }

    phase = modPhase;

    // Only direct children of the Cells container that carry a Cell get the phase.
    foreach (Transform t in m_Roulette.GetConfig().Cells.transform)
    {
      Cell mc = t.GetComponent<Cell>();
      if (mc != null)
      {
        t.GetComponent<Cell>().m_EnlargePhase = phase;
      }
    }
  }

  private void TweakTapViews(TableAnimationManager.AnimationArg _Arg)
  {
    //First frame or the last frame.
    if ((_Arg.CurTime == 0.0f && _Arg.SpeedScale < 0.0f) || (_Arg.CurTime == _Arg.FinishTime && _Arg.SpeedScale > 0.0f))
    {
      float timePhase = 0.0f;
      if (_Arg.FinishTime != 0.0f)
      {
        timePhase = _Arg.CurTime / _Arg.FinishTime;
      }

      if (_Arg.Static == true)
      {
        timePhase = _Arg.StaticPhase;
      }
     
      StartCoroutine(TweakTapViewsWithDelay(timePhase));
    }
  }

  private IEnumerator TweakTapViewsWithDelay(float _Phase)
  {
    yield return new WaitForSeconds(0.1f);

    // Same interpolation and clamping as TweakCellsWithDelay, applied to the tap-view container
    // instead of the cells.
    GameObject goCells = m_Roulette.GetConfig().TapViewCells;

    float cellsBigScale   = 1.0f;
    float cellsSmallScale = m_ScaleTabloFactor;
    float scale = cellsSmallScale + _Phase * Mathf.Abs(cellsBigScale - cellsSmallScale);

    if (scale > cellsBigScale)   scale = cellsBigScale;
    if (scale < cellsSmallScale) scale = cellsSmallScale;

    if (goCells.transform.localScale.x != scale)
    {
      goCells.transform.localScale = new Vector3(scale, goCells.transform.localScale.y, goCells.transform.localScale.z);
    }
  }

  private void EnlargeCellsForRecord(GameObject _Cells, bool _Enlarged)
  {
    GameObject goCells = _Cells;

    float scale;

    float largeScale = 1.0f;
    float smallScale = m_ScaleTabloFactor;

    scale = 0.0f;

    if (_Enlarged == true)
    {
      scale = largeScale;
    }
    else
    {
      scale = smallScale;
    }


    // Sets the container's X scale first, so that each cell records its position under that scale.
    goCells.transform.localScale = new Vector3(scale, goCells.transform.localScale.y, goCells.transform.localScale.z);

    foreach (Transform t in _Cells.transform)
    {
      // Searches each child's subtree for a Cell, so nested cells are recorded too.
      Cell mc = t.GetComponentInChildren<Cell>();
      if (mc != null)
      {
        mc.RecordEnlargedPos(_Enlarged);
      }
    }
  }

  private void RecordScaleTabloSizes()
  {
    AnimationState trackAnimationState = TableAnimationManager.GetAnimationState(m_TrackScaleDummy);

    //track
    TableAnimationManager.GetAnimationClip(m_TrackScaleDummy).SampleAnimation(m_TrackScaleDummy, trackAnimationState.length);
    m_BigTableX = m_TrackScaleDummy.transform.localPosition.x;

    TableAnimationManager.GetAnimationClip(m_TrackScaleDummy).SampleAnimation(m_TrackScaleDummy, 0.0f);
    m_SmallTableX = m_TrackScaleDummy.transform.localPosition.x;
  }

  private GameObject GetArea(CellType _CellType)
  {
    // Transform.Find with a plain name looks only at direct children of TapViewCells whose name
    // matches the type's string.
    return m_Roulette.GetConfig().TapViewCells.transform.Find(Cell.TypeToString(_CellType)).gameObject;
  }
}
