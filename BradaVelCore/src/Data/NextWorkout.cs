using BradaVel.Core.Workouts;

namespace BradaVel.Core.Data;

/// <summary>The workout queued for the rider's next ride (<c>users/{uid}/training/nextWorkout</c>).</summary>
public sealed record NextWorkout(string WorkoutId, string Name, WorkoutDefinition Workout)
{
    public static NextWorkout? FromDocument(IReadOnlyDictionary<string, object?> fields) => throw new NotImplementedException();

    public IReadOnlyDictionary<string, object?> ToFirestoreData() => throw new NotImplementedException();

    /// <summary>The queued workout rebuilt at the rider's current FTP.</summary>
    public WorkoutDefinition? ToWorkoutDefinition(int ftpWatts) => throw new NotImplementedException();
}
