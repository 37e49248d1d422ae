/*
 * Loads workout library content for an FTP in watts, returning nullable content paired with an
 * outcome. It also saves or deletes single workouts, with each call reporting success as a bool.
 */
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Library;

public interface ILibraryDataSource
{
    Task<(LibraryContent? Content, LibraryLoadOutcome Outcome)> LoadAsync(
        int ftpWatts, CancellationToken cancellation = default);
    Task<bool> SaveAsync(WorkoutDefinition workout, CancellationToken cancellation = default);
    Task<bool> DeleteAsync(string workoutId, CancellationToken cancellation = default);
}
