using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Core.Data;
using BradaVel.Core.Formatting;
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Library;

/// <summary>
/// What the Library page shows.
/// </summary>
/// <param name="Catalog">The bundled workouts, locked ones included.</param>
/// <param name="Saved">The athlete's saved workouts.</param>
/// <param name="Entitlement">The tier the list was decided against.</param>
/// <param name="FromCache">True when the cached read stood in for a live one.</param>
public sealed record LibraryContent(
    IReadOnlyList<BundledWorkout> Catalog,
    IReadOnlyList<WorkoutDefinition> Saved,
    Entitlement Entitlement,
    bool FromCache);

/// <summary>One card on the page. Precomputed, so the page does no arithmetic.</summary>
public sealed record LibraryCard(
    string Id,
    string Name,
    string Summary,
    bool IsLocked,
    bool IsSaved)
{
    /// <summary>What marks the corner of the card — a padlock when it's locked, a heart when it's saved.</summary>
    public string Badge => IsLocked ? "🔒" : IsSaved ? "♥" : "";
}

/// <summary>One titled group of cards.</summary>
public sealed record LibrarySection(string Title, IReadOnlyList<LibraryCard> Cards);

/// <summary>
/// The workout library: the bundled catalog by focus and the rider's saved workouts, with Pro
/// workouts locked until the entitlement says Pro.
/// </summary>
public sealed partial class LibraryViewModel : ObservableObject
{
    private readonly ILibraryDataSource source;
    private readonly int ftpWatts;
    private LibraryContent? content;

    /// <summary>Why the library is empty or that it is cached, or how a save or delete went; empty when there is nothing to say.</summary>
    [ObservableProperty]
    private string status = string.Empty;

    public LibraryViewModel(ILibraryDataSource source, int ftpWatts)
    {
        this.source = source;
        this.ftpWatts = ftpWatts;
    }

    /// <summary>The catalog's focus groups in sort order, then the saved workouts; empty sections are left out.</summary>
    public IReadOnlyList<LibrarySection> Sections { get; private set; } = [];

    /// <summary>Load (or reload) the library at the rider's FTP.</summary>
    public async Task LoadAsync(CancellationToken cancellation = default)
    {
        (content, var outcome) = await source.LoadAsync(ftpWatts, cancellation);
        Status = outcome switch
        {
            LibraryLoadOutcome.Ok => string.Empty,
            LibraryLoadOutcome.OkFromCache => "Offline — showing your workouts as of the last time you were connected.",
            LibraryLoadOutcome.Offline => "Could not reach the server. Your workouts will appear once you are back online.",
            LibraryLoadOutcome.SignedOut => "Your session expired. Sign out and back in.",
            _ => "Something went wrong loading your workouts.",
        };
        Sections = content is null ? [] : Build(content);
        OnPropertyChanged(nameof(Sections));
    }

    /// <summary>The workout behind a card, ready to ride or queue; null for a locked or unknown card.</summary>
    public WorkoutDefinition? WorkoutFor(string cardId) =>
        content is null || IsLocked(content, cardId)
            ? null
            : content.Catalog.Select(w => w.Workout).Concat(content.Saved).FirstOrDefault(w => w.Id == cardId);

    /// <summary>Adds a catalog workout to the saved ones; a locked card saves nothing.</summary>
    public async Task SaveAsync(string cardId, CancellationToken cancellation = default)
    {
        var saved = WorkoutFor(cardId) is { } workout && await source.SaveAsync(workout, cancellation);
        // Reloaded first, since the load sets its own status.
        await LoadAsync(cancellation);
        Status = saved ? "Saved to your workouts." : "Could not save that workout.";
    }

    public async Task DeleteAsync(string cardId, CancellationToken cancellation = default)
    {
        var deleted = await source.DeleteAsync(cardId, cancellation);
        await LoadAsync(cancellation);
        Status = deleted ? "Removed from your workouts." : "Could not remove that workout.";
    }

    /// <summary>
    /// A saved copy of a Pro workout shares its id, so it stays locked with the catalog card.
    /// </summary>
    private static bool IsLocked(LibraryContent content, string id) =>
        !content.Entitlement.IsPro && content.Catalog.Any(w => w.Tier == WorkoutTier.Pro && w.Workout.Id == id);

    private static List<LibrarySection> Build(LibraryContent content)
    {
        var savedIds = content.Saved.Select(w => w.Id).ToHashSet();
        LibraryCard Card(WorkoutDefinition w) => new(w.Id, w.Name, Summary(w), IsLocked(content, w.Id), savedIds.Contains(w.Id));
        // The catalog comes sorted, and grouping keeps each focus where it first appears.
        var sections = content.Catalog
            .GroupBy(w => w.Focus)
            .Select(g => new LibrarySection(g.Key?.ToString() ?? "More workouts", [.. g.Select(w => Card(w.Workout))]))
            .ToList();
        if (content.Saved.Count > 0)
        {
            sections.Add(new LibrarySection("Saved", [.. content.Saved.Select(Card)]));
        }
        return sections;
    }

    /// <summary>"1:00:00 · 40 TSS · IF 0.63": the workout ridden on target.</summary>
    private static string Summary(WorkoutDefinition workout)
    {
        var metrics = WorkoutDefinitionMetrics.PlannedMetrics(workout);
        return string.Create(CultureInfo.InvariantCulture,
            $"{Format.Duration(workout.TotalDurationSeconds)} · {metrics.Tss} TSS · IF {Format.IntensityFactor(metrics.IntensityFactor)}");
    }
}
