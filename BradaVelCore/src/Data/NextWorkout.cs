using BradaVel.Core.Workouts;

namespace BradaVel.Core.Data;

/// <summary>The workout queued for the rider's next ride (<c>users/{uid}/training/nextWorkout</c>).</summary>
public sealed record NextWorkout(string WorkoutId, string Name, WorkoutDefinition Workout)
{
    /// <summary>Null when the document names no workout or its fields don't make one.</summary>
    public static NextWorkout? FromDocument(IReadOnlyDictionary<string, object?> fields) =>
        FirestoreValue.String(FirestoreValue.Get(fields, "workoutId")) is { } id
        && SavedWorkoutWire.FromFields(id, fields, 0) is { } workout
            ? new NextWorkout(id, workout.Name, workout)
            : null;

    /// <summary>The workout's own fields, so the queued copy rides the same even if the original changes.</summary>
    public IReadOnlyDictionary<string, object?> ToFirestoreData()
    {
        var fields = SavedWorkoutWire.ToFields(Workout with { Name = Name });
        fields["workoutId"] = WorkoutId;
        return fields;
    }

    /// <summary>The queued workout rebuilt at the rider's current FTP.</summary>
    public WorkoutDefinition? ToWorkoutDefinition(int ftpWatts) => Workout.WithFtp(ftpWatts);
}
