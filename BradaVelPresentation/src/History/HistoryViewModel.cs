using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Core.Data;
using BradaVel.Core.Fit;
using BradaVel.Core.Formatting;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.History;

/// <summary>
/// One row in the history list. All primitives, so the view model stays
/// testable with synthetic rows.
/// </summary>
/// <param name="Id">The ride id.</param>
/// <param name="When">Friendly date: a relative date within the last week, else "Wed 22 May".</param>
/// <param name="Name">The stored ride name.</param>
/// <param name="Summary">Up to four value+label pairs.</param>
/// <param name="Kind">Activity type plus source.</param>
public sealed record HistoryRow(
    string Id,
    string When,
    string Name,
    string Summary,
    string Kind);

/// <summary>Label helpers for the history rows.</summary>
public static class RideKind
{
    /// <summary>
    /// The activity type, plus the source when the ride was not recorded here.
    /// </summary>
    public static string Label(Ride ride) => ride.Source == RideSource.Recorded
        ? ride.ActivityType.Label()
        : $"{ride.ActivityType.Label()} · {ride.Source.Label()}";
}

/// <summary>One month group, newest month first, with its totals line.</summary>
/// <param name="Title">"May 2026".</param>
/// <param name="Totals">"N rides · H:MM · N TSS" (Core.Formatting.Format and Core.Training.RideTraining).</param>
/// <param name="Rides">Newest first within the month.</param>
public sealed record HistoryMonth(
    string Title,
    string Totals,
    IReadOnlyList<HistoryRow> Rides);

/// <summary>
/// The history/logbook view model: your rides grouped by month, newest first.
///
/// Data comes through <see cref="IHistoryDataSource"/>; the view model never
/// names the transport.
/// </summary>
public sealed partial class HistoryViewModel : ObservableObject
{
    private IHistoryDataSource source;
    private System.Func<System.DateTimeOffset> clock;
    private readonly System.TimeZoneInfo zone;

    /// <summary>True while the data layer is reading.</summary>
    [ObservableProperty]
    private bool isLoading;

    /// <summary>
    /// What to tell the rider: why the list is empty, that the rides shown
    /// are cached, or the result of an import. Empty when there is nothing to say.
    /// </summary>
    [ObservableProperty]
    private string status;

    public HistoryViewModel(IHistoryDataSource source, System.Func<System.DateTimeOffset> clock, System.TimeZoneInfo? timeZone = null)
    {
        this.source = source;
        this.clock = clock;
        // With no zone passed, the device zone is used; tests pass a fixed zone so day and month
        // grouping are repeatable.
        zone = timeZone ?? System.TimeZoneInfo.Local;
        status = string.Empty;
        Months = [];
    }

    /// <summary>Month sections, newest month first (the order is the view's guarantee).</summary>
    public IReadOnlyList<HistoryMonth> Months { get; private set; }

    /// <summary>Total rides loaded, for the screen's reader line.</summary>
    public int RideCount { get; private set; }

    /// <summary>Load (or reload) the history. Safe to call again after a sync.</summary>
    public async Task LoadAsync(CancellationToken cancellation = default)
    {
        // IsLoading is cleared in the finally block, so it resets even when the load throws or is
        // cancelled.
        IsLoading = true;
        try
        {
            var (rides, outcome) = await source.LoadAsync(cancellation);
            if (rides is null)
            {
                Months = [];
                RideCount = 0;
                Status = outcome switch
                {
                    HistoryLoadOutcome.Offline =>
                        "Could not reach the server. Your rides will appear once you are back online.",
                    HistoryLoadOutcome.SignedOut =>
                        "Your session expired. Sign out and back in.",
                    _ => "Something went wrong loading your rides.",
                };
                // An empty property name raises change for every property at once, since Months
                // and RideCount have private setters without notifications of their own.
                OnPropertyChanged(string.Empty);
                return;
            }
            Build(rides);
            // An empty but successful load is a real "no rides" state and gets its own message,
            // unlike the null case above.
            Status = RideCount == 0
                ? "No rides yet. Finish one and it will show up here."
                : outcome == HistoryLoadOutcome.OkFromCache
                    ? "Offline — showing your rides as of the last time you were connected."
                    : string.Empty;
            OnPropertyChanged(string.Empty);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>True when the source can save imported rides (<see cref="ImportAsync"/>).</summary>
    public bool CanImport => source.RideWriter is not null;

    /// <summary>
    /// Import one activity file. On success the history reloads with the new
    /// ride. Returns the saved ride id, or null when nothing was saved (the
    /// rider-visible message is <see cref="Status"/>).
    /// </summary>
    public async Task<string?> ImportAsync(
        byte[] data, string fileName, CancellationToken cancellation = default)
    {
        var writer = source.RideWriter;
        if (writer is null) return null;
        // The list read here is only what the importer compares against to spot a duplicate or a
        // ride to replace; a failed load (null rides) passes an empty list, so every file then
        // counts as new.
        var (existing, _) = await source.LoadAsync(cancellation);
        try
        {
            var outcome = await ActivityImporter.ImportFileAsync(
                data, fileName, source.Profile, existing ?? System.Array.Empty<Ride>(), writer);
            var (ride, message) = outcome switch
            {
                ActivityImportOutcome.Imported imported =>
                    (imported.Ride, "Imported " + imported.Ride.Name + "."),
                ActivityImportOutcome.Upgraded upgraded =>
                    (upgraded.Ride, "Imported " + upgraded.Ride.Name + ", replacing what was there."),
                ActivityImportOutcome.AlreadyThere alreadyThere =>
                    (alreadyThere.Ride, alreadyThere.Ride.Name + " is already in your history."),
                _ => throw new ActivityImportException(ActivityImportError.Unreadable, fileName),
            };
            // Reload before setting Status, because LoadAsync overwrites Status with its own
            // empty-list or offline message and would hide the import result.
            await LoadAsync(cancellation);
            Status = message;
            OnPropertyChanged(string.Empty);
            return ride.Id;
        }
        catch (ActivityImportException error)
        {
            Status = error.RiderMessage;
            OnPropertyChanged(string.Empty);
            return null;
        }
    }

    // ------------------------------------------------------------------

    private void Build(IReadOnlyList<Ride> rides)
    {
        var now = clock();
        var units = source.Profile?.Units ?? Units.Metric;
        RideCount = rides.Count;
        var months = new List<HistoryMonth>();
        // Rides with no start time (zero or negative millis) are left out of the month groups but
        // still counted in RideCount, so the reader line can exceed the rows shown.
        foreach (var month in rides
            .Where(r => r.StartedAtMillis > 0)
            .OrderByDescending(r => r.StartedAtMillis) // newest first
            .GroupBy(r => MonthOf(r.StartedAtMillis))) // already newest first
        {
            var title = month.Key.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            months.Add(new HistoryMonth(title, Totals(month.ToList()), [.. month.Select(r => Row(r, now, units))]));
        }
        Months = [.. months];
    }

    private static string Totals(IReadOnlyList<Ride> rides)
    {
        var seconds = rides.Sum(r => r.DurationSeconds);
        // Each ride's TSS is rounded before summing so the month total matches the per-ride
        // numbers: 40.5 and 40.5 give 41 + 41 = 82, not round(81) = 81.
        var tss = rides.Sum(r => (int)System.Math.Round(RideTraining.Tss(r), System.MidpointRounding.AwayFromZero));
        // Invariant culture keeps the totals line's numbers in one fixed format whatever the
        // device language; only the month title and day labels follow the current culture.
        return string.Create(CultureInfo.InvariantCulture,
            $"{rides.Count} {(rides.Count == 1 ? "ride" : "rides")} · {Format.HoursMinutes(seconds)} · {tss} TSS");
    }

    private HistoryRow Row(Ride ride, System.DateTimeOffset now, Units units)
    {
        // Zero to six local calendar days back gets a relative date; seven or more shows the
        // weekday form. A start later today than now still gives zero, so it is treated as recent.
        var when = DaysAgo(ride.StartedAtMillis, now) <= 6
            ? Format.RelativeDate(ride.StartedAtMillis, now, zone)
            : Local(ride.StartedAtMillis).ToString("ddd d MMM", CultureInfo.CurrentCulture);
        // Only the first four stats are kept so the summary line has a fixed upper length.
        var stats = RideMetrics.StatItems(ride, units).Take(4);
        var summary = string.Join(" · ", stats.Select(s => $"{s.Value} {s.Label}"));
        return new HistoryRow(ride.Id, when, ride.Name, summary, RideKind.Label(ride));
    }

    // Rides show in the rider's own time zone; grouping in UTC would put a
    // late-evening ride under the wrong day or month.
    private int DaysAgo(long epochMillis, System.DateTimeOffset now) =>
        System.DateOnly.FromDateTime(System.TimeZoneInfo.ConvertTime(now, zone).DateTime).DayNumber
            - System.DateOnly.FromDateTime(Local(epochMillis).DateTime).DayNumber;

    private System.DateTimeOffset Local(long epochMillis) =>
        System.TimeZoneInfo.ConvertTime(System.DateTimeOffset.FromUnixTimeMilliseconds(epochMillis), zone);

    /// <summary>First day of the ride's month, local (the group key).</summary>
    private System.DateOnly MonthOf(long epochMillis) =>
        new(Local(epochMillis).Year, Local(epochMillis).Month, 1);
}
