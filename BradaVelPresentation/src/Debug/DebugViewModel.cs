using BradaVel.Core.Debug;
using BradaVel.Core.Formatting;

namespace BradaVel.Presentation.Debug;

/// <summary>A debug workout, reduced to display strings.</summary>
public sealed record ScenarioRow(string Id, string Name, string Description, string Expectation, string Length);

/// <summary>Lists the debug workouts the hidden menu offers.</summary>
public sealed class DebugViewModel
{
    private readonly Func<int> ftpWatts;

    /// <param name="ftpWatts">The rider's current FTP, so ERG workouts scale to it.</param>
    public DebugViewModel(Func<int> ftpWatts)
    {
        // Both lists start empty rather than null, so Rows and Find are usable before Load runs.
        this.ftpWatts = ftpWatts;
        Scenarios = Array.Empty<RideScenario>();
        Rows = Array.Empty<ScenarioRow>();
    }

    public IReadOnlyList<RideScenario> Scenarios { get; private set; }

    public IReadOnlyList<ScenarioRow> Rows { get; private set; }

    /// <summary>Builds the catalogue against the rider's current FTP.</summary>
    public void Load()
    {
        // The FTP is read on every Load, so reloading after the rider's FTP changes rescales the
        // ERG targets.
        Scenarios = DebugScenarios.All(ftpWatts());

        // Rows is replaced as a whole, never mutated, so a reader holding the old list keeps a
        // consistent snapshot.
        Rows = [.. Scenarios.Select(s => new ScenarioRow(s.Id, s.Name, s.Description, s.Expectation,
            Format.Duration(s.Workout.TotalDurationSeconds)))];
    }

    /// <summary>The scenario with the given id, or null.</summary>
    public RideScenario? Find(string id) => Scenarios.FirstOrDefault(s => s.Id == id);
}
