namespace BradaVel.Presentation.Plan;

/// <summary>One scheduled workout as a row on the plan. Immutable value.</summary>
public sealed record PlanRow(
    string Id,
    string When,
    string Name,
    string Summary,
    PlanRowState State,
    bool IsNext)
{
    /// <summary>Badge text shown only when the workout is past or has a mark.</summary>
    public string StateLabel => State switch
    {
        PlanRowState.Done => "Done",
        PlanRowState.Skipped => "Skipped",
        PlanRowState.Due => "Due",
        _ => string.Empty,
    };

    /// <summary>What the action button says — mark a skip, or undo an existing one.</summary>
    public string ActionLabel => State switch
    {
        PlanRowState.Skipped => "Undo",
        PlanRowState.Done => "Undo",
        _ => "Skip",
    };
}
