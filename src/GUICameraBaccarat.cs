/*
 * Moves the baccarat GUI camera's listener between preset positions and sets the table animator
 * state to match. ShowPlace switches between the table and bet views, and Spectate uses its own
 * position.
 */
using UnityEngine;

public class GUICameraBaccarat : GUICamera
{
    /// <summary>
    /// Values passed to SetListenerTo; the defaults can be overridden in the inspector.
    /// </summary>
    [SerializeField]
    private float m_TablePosition = 5.08f;
    [SerializeField]
    private float m_BetPosition = 5f;
    [SerializeField]
    private float m_SpectatePosition = 5.08f;

    private Baccarat Baccarat
    {
        get
        {
            return this.GetTable<Baccarat>();
        }
    }

    public bool CameraZoomed { get; private set; }

    public void ShowPlace(bool _ShowBet = false)
    {
        this.SetListenerTo(_ShowBet ? this.m_BetPosition : this.m_TablePosition);
        // CameraZoomed is true only after ShowPlace(true); both ShowPlace(false) and Spectate
        // clear it.
        this.CameraZoomed = _ShowBet;
        if (_ShowBet)
            this.Baccarat.TableAnimator.GotoState(BaccaratTableSetupAnimator.TableState.BetPlace);
        else
            this.Baccarat.TableAnimator.GotoState(BaccaratTableSetupAnimator.TableState.Place);
    }

    public void Spectate()
    {
        this.SetListenerTo(this.m_SpectatePosition);
        this.CameraZoomed = false;
        this.Baccarat.TableAnimator.GotoState(BaccaratTableSetupAnimator.TableState.Spectate);
    }
}
