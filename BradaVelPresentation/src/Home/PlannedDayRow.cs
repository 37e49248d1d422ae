using BradaVel.Core.Plan;

namespace BradaVel.Presentation.Home;

/// <summary>One day of the rest-day outlook's week, as display text.</summary>
public sealed record PlannedDayRow(string Day, string Workout, string Tss)
{
    /// <summary>A day without a session reads as rest, with no TSS.</summary>
    public static PlannedDayRow Of(PlannedDay day) => new(
        day.Date.ToString("ddd", System.Globalization.CultureInfo.CurrentCulture),
        day.Scheduled?.Workout.Name ?? "Rest",
        day.Scheduled == null ? string.Empty : day.PlannedTss.ToString("F0", System.Globalization.CultureInfo.InvariantCulture));
}
