using BradaVel.Core.Workouts;

namespace BradaVel.Core.Debug;

/// <summary>A scripted ride for the debug menu: a workout and what should happen on it.</summary>
public sealed record RideScenario(string Id, string Name, string Description, string Expectation, WorkoutDefinition Workout);

public static class DebugScenarios
{
    public static IReadOnlyList<RideScenario> All(int ftpWatts) => throw new NotImplementedException();
}

/// <summary>The actions a debug scenario can take on a live ride.</summary>
public interface IScenarioActuator
{
    void SkipInterval();
    void SetErg(bool enabled);
    void StopPedaling();
    void ResumePedaling();
    void Finish();
    void DropHeartRate();
    void RestoreHeartRate();
}
