namespace BradaVel.Core.Plan;

/// <summary>The plan's sessions as the one JSON string field <c>scheduledWorkoutsJson</c>.</summary>
public static class ScheduledWorkoutCodec
{
    public static IReadOnlyList<ScheduledWorkout> Decode(string json) => throw new NotImplementedException();

    public static string Encode(IReadOnlyList<ScheduledWorkout> scheduled) => throw new NotImplementedException();
}
