/// <summary>
/// Base class for a round tied to a deal ID. Stop runs StopInternal at most once, guarded by
/// Finished, and subclasses supply Start and may override Update.
/// </summary>
public abstract class Round {
    public long DealID { get; private set; }
    private bool Finished { get; set; }

    public virtual void Stop() {
        if (Finished) {
            return;
        }

        Finished = true;
        StopInternal();
    }

    protected abstract void StopInternal();

    public abstract void Start();

    public virtual void Update() {}

    protected Round(long _DealID = 0) {
        DealID = _DealID;
    }
}
