/*
 * Stores a single next workout that can be loaded, queued in place of another, restored, or
 * cleared.
 */
using BradaVel.Core.Data;

namespace BradaVel.Presentation.NextWorkouts;

public interface INextWorkoutStore
{
    Task<NextWorkout?> LoadAsync(CancellationToken cancellation = default);
    /// <summary>
    /// Returns whether the write happened along with the workout it replaced, which may be null;
    /// RestoreAsync accepts that nullable value back.
    /// </summary>
    Task<(bool Written, NextWorkout? Displaced)> QueueReplacingAsync(
        NextWorkout workout, CancellationToken cancellation = default);
    Task<bool> RestoreAsync(NextWorkout? displaced, CancellationToken cancellation = default);
    Task<bool> ClearAsync(CancellationToken cancellation = default);
    Task<bool> ClearIfStillAsync(string workoutId, CancellationToken cancellation = default);
}
