using BradaVel.Core.Plan;

namespace BradaVel.Presentation.Home;

/// <summary>One day of the rest-day outlook's week, as display text.</summary>
public sealed record PlannedDayRow(string Day, string Workout, string Tss)
{
    public static PlannedDayRow Of(PlannedDay day) => throw new NotImplementedException();
}
