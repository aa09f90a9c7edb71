/*
 * Empty DealerAnimationEvents subtype that TCPokerDealer looks up to subscribe to inherited sound
 * events.
 */
using UnityEngine;

public class DealerAnimationEventsTCPoker : DealerAnimationEvents {
    public DealerAnimationEventsTCPoker() {
    }
}
