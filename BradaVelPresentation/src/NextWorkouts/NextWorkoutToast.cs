using BradaVel.Core.Data;

namespace BradaVel.Presentation.NextWorkouts;

/// <summary>
/// What the toast says.
/// </summary>
/// <param name="QueuedName">The workout now on deck.</param>
/// <param name="Displaced">The workout it replaced, or null.</param>
public sealed record NextWorkoutToast(string QueuedName, NextWorkout? Displaced)
{
    /// <summary>
    /// When nothing was displaced, the message drops the replacement clause instead of naming an
    /// empty workout.
    /// </summary>
    public string Message => Displaced is not null
        ? $"Chosen for your next ride, replacing {Displaced.Name}"
        : "Chosen for your next ride";
}
