using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Riding;

/// <summary>Where the save screen is. Starts at Idle and never resets.</summary>
public enum RideCompletionState
{
    Idle,
    /// <summary>Asking once before a ride without meaningful power data.</summary>
    AwaitingDecision,
    Saving,
    Saved,
    Failed,
    Discarded,
    /// <summary>
    /// There was nothing to save; not a failure: <c>BuildRide()</c> came back null, the session
    /// joined no sample.
    /// </summary>
    NothingToSave,
}

/// <summary>
/// Shown once when a ride ends, and never again. Wraps what was already built
/// rather than rebuilding it: the result, the saved profile and the plan
/// advancement are the same objects the live session produced.
/// </summary>
public sealed partial class RideCompletionViewModel(
    IFinishedRide session,
    IRideStore store,
    IRideFileExporter? exporter = null,
    int riderWeightKg = 0,
    Action<int>? onFtpApplied = null,
    RidePlanContext? planContext = null,
    bool isSimulated = false,
    string? queuedWorkoutId = null,
    INextWorkoutStore? nextWorkouts = null) : ObservableObject
{
    [ObservableProperty]
    private RideCompletionState state = RideCompletionState.Idle;

    [ObservableProperty]
    private string message = string.Empty;

    /// <summary>Where the .fit file was written, when there is a ride to export.</summary>
    [ObservableProperty]
    private string? exportedPath;

    /// <summary>An FTP result worth offering a one-click update for.</summary>
    [ObservableProperty]
    private FtpTestResult? ftpResult;

    /// <summary>True when the save failed and can be tried again.</summary>
    public bool CanRetry => State == RideCompletionState.Failed;

    /// <summary>
    /// Save automatically where every save path has recorded a real current
    /// power trace; ask once when there was no reliable power evidence.
    /// A ride with nothing to save is reported once rather than pretending to
    /// save it.
    /// </summary>
    public Task FinishAsync(CancellationToken cancellation = default)
    {
        // Only the first call acts; later calls leave the state reached by the first.
        if (State != RideCompletionState.Idle)
        {
            return Task.CompletedTask;
        }

        // Checked before asking the rider, so an empty ride never gets a "Save?" prompt.
        if (BuildRide() is null)
        {
            State = RideCompletionState.NothingToSave;
            Message = "Nothing to save — no data was recorded.";
            return Task.CompletedTask;
        }

        if (session.ShouldAutoSave)
        {
            return SaveAsync(cancellation);
        }

        State = RideCompletionState.AwaitingDecision;
        Message = "Save this ride to your history?";
        return Task.CompletedTask;
    }

    /// <summary>Write the ride out. Safe to retry after a failure.</summary>
    public async Task SaveAsync(CancellationToken cancellation = default)
    {
        // Any state other than Saving continues, so a Saved or Discarded screen can still save
        // again if called directly.
        if (State == RideCompletionState.Saving)
        {
            return; // a retry while the first attempt is still in flight
        }

        // A simulated ride records nothing: a throwaway test ride must
        // not reshape the rider's recorded fitness, and nobody asked for it to
        // land in their history as a real ride.
        if (isSimulated)
        {
            State = RideCompletionState.Discarded;
            Message = "Test ride — nothing saved to your history.";
            return;
        }

        // The ride is rebuilt here rather than taken from FinishAsync, so a retry uses the
        // session's current data.
        Ride? ride = BuildRide();
        if (ride is null)
        {
            State = RideCompletionState.NothingToSave;
            Message = "Nothing to save — no data was recorded.";
            return;
        }

        State = RideCompletionState.Saving;
        Message = "Saving…";

        // The .fit file does not wait for the network, and a failed export
        // never costs the ride itself: it is written locally first.
        try
        {
            ExportedPath = exporter?.Export(ride, riderWeightKg);
        }
        catch (Exception)
        {
            ExportedPath = null;
        }

        // A save that throws or is cancelled failed, so the rider can try again.
        RideStoreOutcome outcome;
        try
        {
            outcome = await store.SaveAsync(ride, cancellation);
        }
        catch (Exception)
        {
            outcome = RideStoreOutcome.Failed;
        }
        switch (outcome)
        {
            case RideStoreOutcome.Saved:
                State = RideCompletionState.Saved;
                Message = "Ride saved.";
                break;
            case RideStoreOutcome.Queued:
                // A queued save counts as Saved, so it still offers the FTP update and clears the
                // queued workout.
                State = RideCompletionState.Saved;
                Message = "Saved on this PC — it will sync when you are back online.";
                break;
            case RideStoreOutcome.SignedOut:
                State = RideCompletionState.Failed;
                Message = ExportedPath is null
                    ? "You are signed out, so this ride could not be saved."
                    : "You are signed out, so this ride could not be saved. The .fit file was written.";
                break;
            default:
                State = RideCompletionState.Failed;
                Message = "Could not save this ride. Try again.";
                break;
        }

        // Only a ride actually kept can offer an FTP update.
        if (State == RideCompletionState.Saved)
        {
            // Only estimated after a kept ride; a failed save offers no FTP and retrying
            // recomputes it.
            FtpResult = session.EstimateFtpTest();

            // A queued workout is cleared only now, and only if a newer pick
            // has not replaced it — so ending a ride early never costs what
            // was queued, and an abandoned save keeps its queue. An
            // unsaved ride never reaches here, so the confirmed tip survives
            // too. Storage trouble must never cost the ride it was saved for.
            if (queuedWorkoutId is not null && nextWorkouts is not null)
            {
                try
                {
                    // Cancellation still propagates from here even though the ride is already
                    // saved; every other failure is swallowed.
                    await nextWorkouts.ClearIfStillAsync(queuedWorkoutId, cancellation);
                }
                catch (Exception exception) when (exception is not OperationCanceledException)
                {
                    // Keep the queue and let a later visit offer it again.
                }
            }
        }
    }

    /// <summary>
    /// Allowed from any state, including after a successful save, and it changes only what the
    /// screen shows.
    /// </summary>
    public void Discard()
    {
        State = RideCompletionState.Discarded;
        Message = "Ride discarded.";
    }

    /// <summary>Update the rider's saved FTP to the estimate, with one click.</summary>
    public async Task AcceptFtpAsync(CancellationToken cancellation = default)
    {
        // With no pending result this does nothing, so a second click after the first has cleared
        // FtpResult is harmless.
        if (FtpResult is not { } result)
        {
            return;
        }

        // A simulated ride tested a synthetic rider, not the person logged in
        // here — its estimate must never replace a real FTP.
        if (isSimulated)
        {
            FtpResult = default;
            Message = "Test ride — your FTP is unchanged.";
            return;
        }

        RideStoreOutcome outcome = await store.SaveFtpAsync(result.NewFtp, cancellation);
        // Cleared whatever the outcome, so a failed update cannot be retried from here and the
        // rider is sent to Settings.
        FtpResult = default;

        // Offline the value is already on disk — reporting that as a failure
        // would be wrong, and a second attempt would clear it.
        bool stored = outcome is RideStoreOutcome.Saved or RideStoreOutcome.Queued;
        if (stored)
        {
            // The callback fires for Saved and Queued but not for failures, so the in-app FTP
            // never changes without a stored value.
            onFtpApplied?.Invoke(result.NewFtp);
        }

        Message = outcome switch
        {
            RideStoreOutcome.Saved => $"FTP updated to {result.NewFtp} W.",
            RideStoreOutcome.Queued => $"FTP set to {result.NewFtp} W — it will sync when you are back online.",
            _ => "Could not update your FTP. Change it in Settings.",
        };
    }

    /// <summary>An honest result the rider would rather not act on.</summary>
    public void RejectFtp()
    {
        FtpResult = default;
        Message = "FTP left unchanged.";
    }

    /// <summary>
    /// Asks the session for the ride each time, tagged with the plan it
    /// belongs to.
    /// </summary>
    private Ride? BuildRide() => session.BuildRide(planContext?.PlanId, planContext?.ScheduledWorkoutId);
}
