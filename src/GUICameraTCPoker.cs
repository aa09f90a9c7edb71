using UnityEngine;

public class GUICameraTCPoker : GUICamera
{
  private TCPoker TCPoker
  {
    get { return GetTable<TCPoker>(); }
  }

  public bool CameraZoomed { get; private set; }

  public void ShowPlace(int _Place, bool _Zoom)
  {
    // Zoom is only honoured when settings exist and allow it.
    _Zoom &= TCPoker.Settings != null && TCPoker.Settings.ZoomCamera;
    CameraZoomed = _Zoom;

    if (_Zoom)
    {
      // Relies on the table states for each seat being consecutive after Place0 and after
      // BetPlace0, so _Place is a zero-based offset.
      TCPoker.TableAnimator.GotoState(TCPokerTableSetupAnimator.TableState.Place0 + _Place);
    }
    else
    {
      TCPoker.TableAnimator.GotoState(TCPokerTableSetupAnimator.TableState.BetPlace0 + _Place);
    }
  }

  public void Spectate()
  {
    CameraZoomed = false;
    TCPoker.TableAnimator.GotoState(TCPokerTableSetupAnimator.TableState.Spectate);
  }
}
