namespace BradaVel.Presentation.Riding;

public enum RideCompletionState
{
    /// <summary>
    /// AwaitingDecision is reached only for a non-trivial session; otherwise NothingToSave.
    /// </summary>
    Riding,
    /// <summary>Workout ended, session non-trivial.</summary>
    AwaitingDecision,
    Saving,
    Saved,
    Discarded,
    /// <summary><c>BuildRide()</c> came back null: the session joined no sample.</summary>
    NothingToSave,
    Failed
}
