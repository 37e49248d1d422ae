using BradaVel.Core.Data;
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
