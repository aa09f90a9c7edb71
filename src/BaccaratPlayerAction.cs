/*
 * Bit flags for baccarat player actions, so Bet and Flip can combine.
 */
using System;

[Flags] public enum BaccaratPlayerAction {
    None                            = 0,
    Bet                             = 1,
    Flip                            = 16
}
