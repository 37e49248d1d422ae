using BradaVel.Core.Workouts;

namespace BradaVel.Core.Data;

/// <summary>One interval of a bundled workout document.</summary>
public sealed record BundledIntervalDoc
{
    public int DurationSeconds { get; init; }
    public float PercentFtp { get; init; }
    public string Name { get; init; } = string.Empty;
}

/// <summary>One document of the <c>bundledWorkouts</c> collection.</summary>
public sealed record BundledWorkoutDoc
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public PowerZone? Focus { get; init; }
    public WorkoutTier Tier { get; init; }
    public int SortOrder { get; init; }
    public List<BundledIntervalDoc> Intervals { get; init; } = [];
}

/// <summary>A bundled workout bound to the rider's FTP, with the tier that decides whether it is locked.</summary>
public sealed record BundledWorkout(WorkoutDefinition Workout, WorkoutTier Tier, PowerZone? Focus, int SortOrder);

/// <summary>The bundled workouts, read through the fetch the app hands in.</summary>
public sealed class BundledWorkoutCatalog(Func<CancellationToken, Task<IReadOnlyList<BundledWorkoutDoc>>> fetch)
{
    /// <summary>Empty when the fetch fails: an empty catalogue counts as a failed bundled read.</summary>
    public async Task<IReadOnlyList<BundledWorkout>> WorkoutsAsync(int ftpWatts, CancellationToken cancellation = default)
    {
        IReadOnlyList<BundledWorkoutDoc> docs;
        try
        {
            docs = await fetch(cancellation);
        }
        catch (Exception)
        {
            // The library still opens on the saved workouts; the caller reads empty as a failed read.
            return [];
        }

        return [.. docs.OrderBy(d => d.SortOrder).Select(d => new BundledWorkout(
            new WorkoutDefinition
            {
                Id = d.Id,
                Name = d.Name,
                Description = d.Description,
                Intervals = [.. d.Intervals.Select(i => new WorkoutIntervalDef
                {
                    Name = i.Name,
                    DurationSeconds = i.DurationSeconds,
                    TargetPowerPercentFtp = i.PercentFtp,
                })],
            }.WithFtp(ftpWatts),
            d.Tier,
            d.Focus,
            d.SortOrder))];
    }
}
