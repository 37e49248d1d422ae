/*
 * Stores and loads a signed-in user's training plans as Firestore documents, with an optional
 * document cache kept in step with successful collection listings and whole-plan saves. Loads list
 * the user's collection and decode each document into a TrainingPlan, dropping malformed ones.
 * Each scheduled workout is rebound to the FTP the caller passes in. Whole-plan saves go through
 * ToFields. Changes to single scheduled workouts go through PatchScheduledAsync, which reads the
 * document, rewrites its JSON workout list and writes it back only if the document is unchanged,
 * retrying on conflict. Each operation returning a FirestoreResult reports Unauthenticated without
 * touching Firestore when no user id is available.
 */
using System.Text.Json;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// Training plans: reads and writes under the users/{uid}/trainingPlans/{planId} path.
/// </summary>
public sealed class TrainingPlanRepository
{
    private FirestoreRestClient firestore;

    /// <summary>
    /// Called at the start of every operation rather than once at construction, so a sign-in change
    /// takes effect on the next call. A null result means no user is signed in.
    /// </summary>
    private Func<string?> currentUserId;

    /// <summary>
    /// Optional. When null, nothing is mirrored locally and LoadActiveAsync has no offline
    /// fallback.
    /// </summary>
    private IDocumentCache? cache;

    private const string Collection = "trainingPlans";

    /// <summary>
    /// Counts retries, not attempts: the loop runs while attempt &lt;= 3, so a patch makes up to
    /// four read-and-write rounds before giving up.
    /// </summary>
    private const int MaxConflictRetries = 3;

    public TrainingPlanRepository(FirestoreRestClient firestore, Func<string?> currentUserId, IDocumentCache? cache = null)
    {
        this.firestore = firestore;
        this.currentUserId = currentUserId;
        this.cache = cache;
    }

    /// <summary>The plan currently in effect (if any), with ScheduledWorkouts bound to
    /// the ride's FTP so their targets resolve.</summary>
    public async Task<FirestoreResult<Loaded<TrainingPlan?>>> LoadActiveAsync(int ftpWatts, CancellationToken cancellation = default(CancellationToken))
    {
        string? uid = currentUserId();
        if (uid == null)
        {
            return new FirestoreResult<Loaded<TrainingPlan?>>(null, FirestoreOutcome.Unauthenticated, null);
        }

        FirestoreResult<List<FirestoreDocument>> result = await firestore.ListAsync("users/" + uid + "/" + Collection, 300, cancellation);
        if (result.Succeeded)
        {
            // The live listing overwrites the cached collection wholesale, so plans deleted
            // elsewhere also disappear from the cache.
            cache?.Replace(uid, Collection, result.Value);
            return new FirestoreResult<Loaded<TrainingPlan?>>(new Loaded<TrainingPlan?>(Active(result.Value, ftpWatts), Freshness.Live), FirestoreOutcome.Ok, null);
        }

        // Only an Offline failure falls back to the cache; any other failure, such as an auth or
        // server error, is returned as is.
        if (result.Outcome == FirestoreOutcome.Offline && cache != null)
        {
            IReadOnlyList<FirestoreDocument> cached = cache.Read(uid, Collection);
            // An empty cache counts as having nothing to show, so the call falls through and
            // reports the original Offline outcome with a null value.
            if (cached.Count > 0)
            {
                // Reported as Ok so callers treat it as usable data; Freshness.Cached is what
                // tells them it may be stale.
                return new FirestoreResult<Loaded<TrainingPlan?>>(new Loaded<TrainingPlan?>(Active(cached, ftpWatts), Freshness.Cached), FirestoreOutcome.Ok, null);
            }
        }

        return new FirestoreResult<Loaded<TrainingPlan?>>(null, result.Outcome, result.RawError);
    }

    /// <summary>Set the whole document — the generated plan, or an edited one. FTP is
    /// not stored; it's always bound from the ride at load time.</summary>
    public async Task<FirestoreResult<bool>> SaveAsync(TrainingPlan plan, CancellationToken cancellation = default(CancellationToken))
    {
        string? uid = currentUserId();
        if (uid == null)
        {
            return new FirestoreResult<bool>(value: false, FirestoreOutcome.Unauthenticated, null);
        }

        Dictionary<string, object?> fields = ToFields(plan);
        // The document id is the plan's own Id, so saving a plan with an existing Id overwrites
        // that plan.
        FirestoreResult<bool> result = await firestore.SetAsync("users/" + uid + "/" + Collection + "/" + plan.Id, fields, cancellation);
        if (result.Succeeded)
        {
            // The cache is only updated after a successful write, so a failed save never leaves an
            // unsaved plan in the cache.
            cache?.Put(uid, Collection, new FirestoreDocument(plan.Id, fields, null));
        }

        return result;
    }

    /// <summary>Link a finished ride to the scheduled workout it satisfied.</summary>
    public Task<FirestoreResult<bool>> MarkCompletedAsync(string planId, string scheduledId, string rideId, CancellationToken cancellation = default(CancellationToken))
    {
        // Completing also clears Skipped. If no workout has scheduledId, the list is unchanged but
        // PatchScheduledAsync still writes it back.
        return PatchScheduledAsync(planId, (IReadOnlyList<ScheduledWorkout> list) => new List<ScheduledWorkout>(list.Select((ScheduledWorkout w) => (!(w.Id == scheduledId)) ? w : (w with
        {
            CompletedRideId = rideId,
            Skipped = false
        }))), cancellation);
    }

    /// <summary>"You didn't do this workout" — the plan moves to the next one without
    /// waiting for a ride that'll never come.</summary>
    public Task<FirestoreResult<bool>> MarkSkippedAsync(string planId, string scheduledId, CancellationToken cancellation = default(CancellationToken))
    {
        // Skipping also clears CompletedRideId, so a workout is never both skipped and completed.
        return PatchScheduledAsync(planId, (IReadOnlyList<ScheduledWorkout> list) => new List<ScheduledWorkout>(list.Select((ScheduledWorkout w) => (!(w.Id == scheduledId)) ? w : (w with
        {
            CompletedRideId = null,
            Skipped = true
        }))), cancellation);
    }

    /// <summary>Clear a skip or a completion — as if the workout were never resolved at
    /// all, so it becomes the next to do again.</summary>
    public Task<FirestoreResult<bool>> RedoAsync(string planId, string scheduledId, CancellationToken cancellation = default(CancellationToken))
    {
        // Both fields are reset, so the workout reads as unresolved whichever state it was in.
        return PatchScheduledAsync(planId, (IReadOnlyList<ScheduledWorkout> list) => new List<ScheduledWorkout>(list.Select((ScheduledWorkout w) => (!(w.Id == scheduledId)) ? w : (w with
        {
            CompletedRideId = null,
            Skipped = false
        }))), cancellation);
    }

    /// <summary>Move one workout to a new date.</summary>
    public Task<FirestoreResult<bool>> RescheduleAsync(string planId, string scheduledId, long newDateMillis, CancellationToken cancellation = default(CancellationToken))
    {
        // Only the date changes; any completion or skip on that workout is kept.
        return PatchScheduledAsync(planId, (IReadOnlyList<ScheduledWorkout> list) => new List<ScheduledWorkout>(list.Select((ScheduledWorkout w) => (!(w.Id == scheduledId)) ? w : (w with
        {
            ScheduledDateMillis = newDateMillis
        }))), cancellation);
    }

    /// <summary>Finish early — the rest of the workouts are discarded; they don't
    /// auto-complete.</summary>
    public async Task<FirestoreResult<bool>> AbandonAsync(string planId, CancellationToken cancellation = default(CancellationToken))
    {
        string? uid = currentUserId();
        if (uid == null)
        {
            return new FirestoreResult<bool>(value: false, FirestoreOutcome.Unauthenticated, null);
        }

        // Only the status field is sent, and the cache is not touched. A cached copy keeps its old
        // status until the next successful listing replaces it.
        var fields = new Dictionary<string, object?>
        {
            ["status"] = PlanStatus.Abandoned.ToWire()
        };
        return await firestore.SetAsync("users/" + uid + "/" + Collection + "/" + planId, fields, cancellation);
    }

    /// <summary>Mark the plan finished.</summary>
    public async Task<FirestoreResult<bool>> CompleteAsync(string planId, CancellationToken cancellation = default(CancellationToken))
    {
        string? uid = currentUserId();
        if (uid == null)
        {
            return new FirestoreResult<bool>(value: false, FirestoreOutcome.Unauthenticated, null);
        }

        var fields = new Dictionary<string, object?>
        {
            ["status"] = PlanStatus.Completed.ToWire()
        };
        // Same shape as AbandonAsync, with a different status value; the cache is likewise left
        // unchanged.
        return await firestore.SetAsync("users/" + uid + "/" + Collection + "/" + planId, fields, cancellation);
    }

    /// <summary>Every plan — including finished/abandoned ones, which <c>LoadActiveAsync</c>
    /// filters out since there's only ever supposed to be one active at a time.</summary>
    public async Task<FirestoreResult<IReadOnlyList<TrainingPlan>>> LoadAllAsync(int ftpWatts, CancellationToken cancellation = default(CancellationToken))
    {
        string? uid = currentUserId();
        if (uid == null)
        {
            return new FirestoreResult<IReadOnlyList<TrainingPlan>>(null, FirestoreOutcome.Unauthenticated, null);
        }

        FirestoreResult<List<FirestoreDocument>> result = await firestore.ListAsync("users/" + uid + "/" + Collection, 300, cancellation);
        // Unlike LoadActiveAsync, there is no offline fallback to the cache here.
        if (!result.Succeeded)
        {
            return new FirestoreResult<IReadOnlyList<TrainingPlan>>(null, result.Outcome, result.RawError);
        }

        cache?.Replace(uid, Collection, result.Value);
        var plans = new List<TrainingPlan>();
        // FromDocument returns null for malformed documents, and OfType drops those nulls, so bad
        // documents are skipped instead of failing the whole load.
        plans.AddRange(result.Value.Select((FirestoreDocument d) => FromDocument(d, ftpWatts)).OfType<TrainingPlan>());
        return new FirestoreResult<IReadOnlyList<TrainingPlan>>(plans, FirestoreOutcome.Ok, null);
    }

    /// <summary>Given a ride whose <see cref="Ride.PlanId"/>/<see cref="Ride.ScheduledWorkoutId"/> tag it,
    /// marks that scheduled workout completed. No-op when it has no tag.</summary>
    public async Task<bool> LinkRideAsync(Ride ride, CancellationToken cancellation = default(CancellationToken))
    {
        string? planId = ride.PlanId;
        string? scheduledId;
        // Both tags are required. A missing tag and a failed write both yield false, so the caller
        // cannot tell them apart from the return value.
        if (planId != null)
        {
            scheduledId = ride.ScheduledWorkoutId;
            if (scheduledId != null)
            {
                return (await MarkCompletedAsync(planId, scheduledId, ride.Id, cancellation)).Succeeded;
            }
        }

        return false;
    }

    /// <summary>
    /// Read-modify-write with optimistic concurrency: mutate receives the current decoded list and
    /// returns the replacement, which is re-encoded into scheduledWorkoutsJson. Only that one field
    /// is sent.
    /// </summary>
    private async Task<FirestoreResult<bool>> PatchScheduledAsync(string planId, Func<IReadOnlyList<ScheduledWorkout>, IReadOnlyList<ScheduledWorkout>> mutate, CancellationToken cancellation)
    {
        string? uid = currentUserId();
        if (uid == null)
        {
            return new FirestoreResult<bool>(value: false, FirestoreOutcome.Unauthenticated, null);
        }

        string path = "users/" + uid + "/" + Collection + "/" + planId;
        int attempt = 0;
        while (attempt <= MaxConflictRetries)
        {
            // Re-read on every attempt so each retry mutates the latest list and uses its fresh
            // update time.
            FirestoreResult<FirestoreDocument> read = await firestore.GetAsync(path, cancellation);
            if (!read.Succeeded)
            {
                return new FirestoreResult<bool>(value: false, read.Outcome, read.RawError);
            }

            // A missing or non-string field is treated as an empty list, so the mutation still
            // runs and writes back "[]" in effect.
            var raw = BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(read.Value.Fields, "scheduledWorkoutsJson")) ?? "[]";
            IReadOnlyList<ScheduledWorkout> list = ScheduledWorkoutCodec.Decode(raw);
            var fields = new Dictionary<string, object?>
            {
                ["scheduledWorkoutsJson"] = ScheduledWorkoutCodec.Encode(mutate(list).ToArray())
            };
            // The write carries the update time from the read; another writer in between turns it
            // into Conflict.
            FirestoreResult<bool> write = await firestore.SetIfUnchangedAsync(path, fields, read.Value.UpdateTime, cancellation);
            // Any outcome other than Conflict is final, whether success or another failure.
            if (write.Outcome != FirestoreOutcome.Conflict)
            {
                return write;
            }

            attempt++;
        }

        // Reached only after four consecutive conflicts.
        return new FirestoreResult<bool>(value: false, FirestoreOutcome.Conflict, null);
    }

    /// <summary>The most recent plan whose Status is Active; malformed documents are skipped.</summary>
    private static TrainingPlan? Active(IReadOnlyList<FirestoreDocument> documents, int ftpWatts)
    {
        var decoded = new List<TrainingPlan>();
        decoded.AddRange(documents.Select((FirestoreDocument d) => FromDocument(d, ftpWatts)).OfType<TrainingPlan>());
        // If several plans are Active, the one with the largest StartedAtMillis wins; for example,
        // starts of 1000 and 2000 yield the 2000 plan. With none Active the result is null.
        return decoded.Where((TrainingPlan p) => p.Status == PlanStatus.Active).OrderByDescending((TrainingPlan p) => p.StartedAtMillis).FirstOrDefault();
    }

    private static TrainingPlan? FromDocument(FirestoreDocument document, int ftpWatts)
    {
        IReadOnlyDictionary<string, object?> fields = document.Fields;
        // Every listed field must be present, of the right type, and (for enum fields) a
        // recognised wire value. If any check fails, the document decodes to null.
        if (BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(fields, "name")) is string name
            && BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(fields, "goal")) is string goalWire
            && PlanGoals.FromWire(goalWire) is PlanGoal goal
            && BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(fields, "intensity")) is string intensityWire
            && PlanIntensities.FromWire(intensityWire) is PlanIntensity intensity
            && BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(fields, "status")) is string statusWire
            && PlanStatuses.FromWire(statusWire) is PlanStatus status
            && BradaVel.Core.Data.FirestoreValue.Int(BradaVel.Core.Data.FirestoreValue.Get(fields, "weeks")) is int weeks
            && BradaVel.Core.Data.FirestoreValue.Int(BradaVel.Core.Data.FirestoreValue.Get(fields, "daysPerWeek")) is int daysPerWeek
            && BradaVel.Core.Data.FirestoreValue.Int64(BradaVel.Core.Data.FirestoreValue.Get(fields, "startedAtMillis")) is long startedAt
            && BradaVel.Core.Data.FirestoreValue.Int(BradaVel.Core.Data.FirestoreValue.Get(fields, "ftpAtStart")) is int ftpAtStart)
        {
            // The workout list is optional: a missing field gives an empty schedule rather than
            // rejecting the plan.
            IReadOnlyList<ScheduledWorkout> scheduled = ScheduledWorkoutCodec.Decode(BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(fields, "scheduledWorkoutsJson")) ?? "[]");
            var plan = new TrainingPlan
            {
                Id = document.Id,
                Name = name,
                Goal = goal,
                Intensity = intensity,
                Weeks = weeks,
                DaysPerWeek = daysPerWeek,
                StartedAtMillis = startedAt,
                FtpAtStart = ftpAtStart,
                Status = status
            };
            var list = new List<ScheduledWorkout>();
            // Targets are bound to the ftpWatts passed in, not to the stored ftpAtStart.
            list.AddRange(scheduled.Select((ScheduledWorkout w) => w with
            {
                Workout = w.Workout.WithFtp(ftpWatts)
            }));
            plan.ScheduledWorkouts = list;
            string? kindWire = BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(fields, "kind"));
            // A missing kind means Plan, matching ToFields, which omits Plan. An unrecognised kind
            // string falls back to the enum's default value instead of rejecting the document.
            plan.Kind = ((kindWire != null) ? PlanKinds.FromWire(kindWire).GetValueOrDefault() : PlanKind.Plan);
            long? eventDate = BradaVel.Core.Data.FirestoreValue.Int64(BradaVel.Core.Data.FirestoreValue.Get(fields, "eventDateMillis"));
            plan.Event = default;
            // The event exists only when eventDateMillis decodes; the summary then defaults to an
            // empty string.
            if (eventDate is long date)
            {
                string? eventSummary = BradaVel.Core.Data.FirestoreValue.String(BradaVel.Core.Data.FirestoreValue.Get(fields, "eventSummary"));
                // Profile entries that do not convert to a double are dropped, and a missing or
                // non-list field gives an empty profile.
                IReadOnlyList<double> profile = (BradaVel.Core.Data.FirestoreValue.Get(fields, "eventProfile") is IEnumerable<object> values) ? new List<double>(values.Select(BradaVel.Core.Data.FirestoreValue.Double).OfType<double>()) : Array.Empty<double>();
                plan.Event = new PlanEvent
                {
                    DateMillis = date,
                    Summary = (eventSummary ?? ""),
                    Profile = profile
                };
            }

            return plan;
        }

        return null;
    }

    private static Dictionary<string, object?> ToFields(TrainingPlan plan)
    {
        // These keys are the required ones FromDocument checks, so a saved plan reads back.
        // ftpAtStart is the only FTP stored.
        var fields = new Dictionary<string, object?>
        {
            ["name"] = plan.Name,
            ["goal"] = plan.Goal.ToWire(),
            ["intensity"] = plan.Intensity.ToWire(),
            ["weeks"] = plan.Weeks,
            ["daysPerWeek"] = plan.DaysPerWeek,
            ["startedAtMillis"] = plan.StartedAtMillis,
            ["ftpAtStart"] = plan.FtpAtStart,
            ["status"] = plan.Status.ToWire(),
            ["scheduledWorkoutsJson"] = ScheduledWorkoutCodec.Encode(plan.ScheduledWorkouts)
        };
        // Omitting Plan keeps the round trip intact, because FromDocument reads a missing kind as
        // Plan.
        if (plan.Kind != PlanKind.Plan)
        {
            fields["kind"] = plan.Kind.ToWire();
        }

        PlanEvent? planEvent = plan.Event;
        // With no event, no event fields are written. The stored document then has no
        // eventDateMillis, and FromDocument leaves Event unset.
        if (planEvent != null)
        {
            fields["eventDateMillis"] = planEvent.DateMillis;
            fields["eventSummary"] = planEvent.Summary;
            // Each profile value is rounded to two decimals, halves away from zero. For example,
            // 1.2345 becomes 123.45, rounds to 123, giving 1.23; 0.125 becomes 12.5, rounds to 13,
            // giving 0.13.
            fields["eventProfile"] = planEvent.Profile.Select((double h) => Math.Round(h * 100.0, MidpointRounding.AwayFromZero) / 100.0).ToList();
        }

        return fields;
    }
}
