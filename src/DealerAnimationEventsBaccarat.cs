/*
 * Forwards parameterless callback methods to assignable Action fields: each method checks its
 * matching field and invokes it only when set, so an unassigned listener makes the call a no-op.
 * The fields are plain delegates, so assigning with = replaces any earlier listener and += chains
 * them. The methods carry UsedImplicitly so code analysis does not flag them as unused even though
 * no shown code calls them.
 */
using System;

using JetBrains.Annotations;

public class DealerAnimationEventsBaccarat : DealerAnimationEvents
{
    /// <summary>
    /// Card slots are numbered 3 to 6 for both the staged and take notifications.
    /// </summary>
    public System.Action OnCard3Staged;
    public System.Action OnCard4Staged;
    public System.Action OnCard5Staged;
    public System.Action OnCard6Staged;

    public System.Action OnTakeCard3;
    public System.Action OnTakeCard4;
    public System.Action OnTakeCard5;
    public System.Action OnTakeCard6;

    public System.Action OnDealerPushBob;
    public System.Action OnDealerFinishHoldBob;

    /// <summary>
    /// Raised by MoveCardsFinished, whose name differs from this field's.
    /// </summary>
    public System.Action OnMoveCardFinished;
    public System.Action OnShuffleFinished;

    #region Common events

    [UsedImplicitly]
    public void ShuffleFinished()
    {
        if (this.OnShuffleFinished != null) this.OnShuffleFinished();
    }

    [UsedImplicitly]
    public void DealerPushBob()
    {
        if (this.OnDealerPushBob != null) this.OnDealerPushBob();
    }

    [UsedImplicitly]
    public void DealerFinishHoldBob()
    {
        if (this.OnDealerFinishHoldBob != null) this.OnDealerFinishHoldBob();
    }

    #endregion

    #region Card events

    [UsedImplicitly]
    public void Card3Staged()
    {
        if (this.OnCard3Staged != null) this.OnCard3Staged();
    }

    [UsedImplicitly]
    public void Card4Staged()
    {
        if (this.OnCard4Staged != null) this.OnCard4Staged();
    }

    [UsedImplicitly]
    public void Card5Staged()
    {
        if (this.OnCard5Staged != null) this.OnCard5Staged();
    }

    [UsedImplicitly]
    public void Card6Staged()
    {
        if (this.OnCard6Staged != null) this.OnCard6Staged();
    }

    [UsedImplicitly]
    public void TakeCard3()
    {
        if (this.OnTakeCard3 != null) this.OnTakeCard3();
    }

    [UsedImplicitly]
    public void TakeCard4()
    {
        if (this.OnTakeCard4 != null) this.OnTakeCard4();
    }

    [UsedImplicitly]
    public void TakeCard5()
    {
        if (this.OnTakeCard5 != null) this.OnTakeCard5();
    }

    [UsedImplicitly]
    public void TakeCard6()
    {
        if (this.OnTakeCard6 != null) this.OnTakeCard6();
    }

    #endregion
    
    #region Other events

    [UsedImplicitly]
    public void MoveCardsFinished()
    {
        if (this.OnMoveCardFinished != null) this.OnMoveCardFinished();
    }

    #endregion
}
