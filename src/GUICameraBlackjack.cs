/*
 * Moves the table camera to a seat's overview, hand or bet view, or to the spectator view. It does
 * this by offsetting a base table state by the seat index, so per-seat states must be consecutive
 * enum values.
 */
using UnityEngine;

public class GUICameraBlackjack : GUICamera {
    public GUICameraBlackjack() {
    }

    public bool CameraZoomed { get; private set; }

    private Blackjack Blackjack { get { return GetTable<Blackjack>(); } }

    public void ShowPlace(int _Place, bool _ShowHand = false) {
        // Records whether the hand view was requested. Spectate leaves this flag unchanged.
        CameraZoomed = _ShowHand;
        if (_ShowHand) {
            // Worked: for seat 2 the state is PlayersHand1 + 2.
            Blackjack.TableAnimator.GotoState((BlackjackTableSetupAnimator.TableState) (((int) BlackjackTableSetupAnimator.TableState.PlayersHand1) + _Place));
        } else {
            Blackjack.TableAnimator.GotoState((BlackjackTableSetupAnimator.TableState) (((int) BlackjackTableSetupAnimator.TableState.Player1) + _Place));
        }
    }

    public void ShowBet(int _Place, bool _Start) {
        // Ending the bet view returns to the seat's overview state, Player1 plus the seat index.
        CameraZoomed = _Start;
        if (_Start) {
            Blackjack.TableAnimator.GotoState((BlackjackTableSetupAnimator.TableState) (((int)BlackjackTableSetupAnimator.TableState.Bet1) + _Place));
        } else {
            Blackjack.TableAnimator.GotoState((BlackjackTableSetupAnimator.TableState)(((int)BlackjackTableSetupAnimator.TableState.Player1) + _Place));
        }
    }

    public void Spectate() {
        Blackjack.TableAnimator.GotoState(BlackjackTableSetupAnimator.TableState.Spectate);
    }
}
