namespace BradaVel.Core.Workouts;

/// <summary>A workout's Firestore fields, shared by saved workouts and the queued next workout.</summary>
public static class SavedWorkoutWire
{
    public static IReadOnlyDictionary<string, object?> ToFields(WorkoutDefinition workout, long savedAtMillis) => throw new NotImplementedException();

    /// <summary>Null when the fields don't make a workout; targets are bound to <paramref name="ftpWatts"/>.</summary>
    public static WorkoutDefinition? FromFields(string id, IReadOnlyDictionary<string, object?> fields, int ftpWatts) => throw new NotImplementedException();
}
