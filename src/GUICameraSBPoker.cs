/// <summary>
/// Moves a poker table's camera by switching the table animator to a state picked from a seat index
/// (a zoomed seat view or a betting view) and records whether it ended up zoomed.
/// </summary>
public class GUICameraSBPoker : GUICamera {

    public GUICameraSBPoker() {}

    SBPoker Table { get { return GetTable<SBPoker>(); } }

    public bool CameraZoomed { get; private set; }

    // ------------------------------------------------------------------------
    // PUBLIC METHODS

    public void ShowPlace(int _Place, bool _Zoom = false) {
        // Zoom only happens when requested and when table settings exist and allow it.
        _Zoom &= Table.Settings != null && Table.Settings.ZoomCamera;
        CameraZoomed = _Zoom;

        // Each branch adds the seat index to a base state, so place 2 gives Place0 + 2 or
        // BetPlace0 + 2; this relies on per-seat states being consecutive in the enum.
        if (_Zoom)
            Table.TableAnimator.GotoState((SBPokerTableSetupAnimator.TableState)((int)SBPokerTableSetupAnimator.TableState.Place0 + _Place));
        else
            Table.TableAnimator.GotoState((SBPokerTableSetupAnimator.TableState)((int)SBPokerTableSetupAnimator.TableState.BetPlace0 + _Place));
    }
    
    public void Spectate() {
        // Reset so CameraZoomed matches the spectate view.
        CameraZoomed = false;
        Table.TableAnimator.GotoState(SBPokerTableSetupAnimator.TableState.Spectate);
    }
}
