using BradaVel.Core.Workouts;

namespace BradaVel.Core.Coach;

/// <summary>A workout suggested from today's form.</summary>
public sealed record WorkoutSuggestion(PowerZone Focus, int DurationMinutes, string Rationale);

public static class WorkoutSuggester
{
    public static WorkoutSuggestion Suggest(double tsb, bool hasRides) => throw new NotImplementedException();
}

public static class SuggestedWorkoutBuilder
{
    public static WorkoutDefinition Build(PowerZone focus, int durationMinutes, int ftpWatts) => throw new NotImplementedException();
}
