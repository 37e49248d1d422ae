using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Core.Plan;

namespace BradaVel.Presentation.Plan;

/// <summary>
/// The Plan Builder wizard — asks the athlete what they want and builds a
/// plan for them.
///
/// A program is held until the athlete looks at it, so nothing lands on
/// their calendar before they've seen what it proposes.
/// </summary>
public sealed partial class PlanWizardViewModel : ObservableObject
{
    public const int MinWeeks = 4;
    public const int MaxWeeks = 16;
    public const int MinDaysPerWeek = 2;
    public const int MaxDaysPerWeek = 6;

    private readonly IPlanBuilder _builder;

    [ObservableProperty] private PlanWizardState state;
    [ObservableProperty] private string status = "";

    // What the athlete is asking for. Changing any of these throws away a
    // generated program — it was built from the old answers, and showing it
    // after they've changed their mind would be showing them the wrong thing.
    [ObservableProperty]
    private PlanGoal goal = PlanGoal.Endurance;

    [ObservableProperty]
    private PlanIntensity intensity = PlanIntensity.Balanced;

    [ObservableProperty]
    private int weeks = 8;

    [ObservableProperty]
    private int daysPerWeek = 4;

    public PlanWizardViewModel(IPlanBuilder builder)
    {
        _builder = builder;
    }

    /// <summary>
    /// The plan on offer: an unsaved <see cref="TrainingPlan"/>, so nothing
    /// lands on the athlete's calendar until they ask to save it.
    /// </summary>
    public TrainingPlan? Proposed { get; private set; }

    /// <summary>One line describing what's being asked for, under the pickers.</summary>
    public string Summary =>
        string.Create(CultureInfo.InvariantCulture,
            $"{Goal.Label()} · {Intensity.Label()} · {Weeks} weeks, {DaysPerWeek} days a week");

    /// <summary>One line describing what was generated, over the preview.</summary>
    public string ProposedSummary => Proposed is { } plan
        ? string.Create(CultureInfo.InvariantCulture,
            $"{plan.ScheduledWorkouts.Count} sessions over {plan.Weeks} weeks")
        : "";

    public void SetWeeks(int value)
    {
        // Out-of-range input is clamped rather than rejected, e.g. 20 becomes 16 and 1 becomes 4.
        Weeks = Math.Clamp(value, MinWeeks, MaxWeeks);
    }

    public void SetDaysPerWeek(int value)
    {
        // For example, 0 becomes 2 and 9 becomes 6.
        DaysPerWeek = Math.Clamp(value, MinDaysPerWeek, MaxDaysPerWeek);
    }

    public bool CanGenerate => State is PlanWizardState.Choosing
        or PlanWizardState.Proposed
        or PlanWizardState.Failed;

    public bool CanSave => State == PlanWizardState.Proposed;

    public async Task GenerateAsync(CancellationToken cancellation = default)
    {
        if (!CanGenerate)
        {
            return;
        }

        // Generating is outside CanGenerate, so a second call while a build is running returns
        // early instead of starting another.
        State = PlanWizardState.Generating;
        Status = "Building your plan…";
        // The old proposal is cleared before the await, so a failed or cancelled build never
        // leaves a stale plan on screen.
        Proposed = null;
        // An empty property name raises change notification for every property, so the computed
        // CanGenerate, CanSave and summaries refresh too.
        OnPropertyChanged(string.Empty);

        // A null plan means the coach could not build one; a build that throws or is cancelled
        // fails the same way, so the wizard can build again.
        var asked = (Goal, Intensity, Weeks, DaysPerWeek);
        TrainingPlan? plan;
        try
        {
            plan = await _builder.GenerateAsync(Goal, Intensity, Weeks, DaysPerWeek, cancellation);
        }
        catch (Exception)
        {
            plan = null;
        }

        if (plan is null)
        {
            State = PlanWizardState.Failed;
            Status = "The coach could not build a plan from that. Try again, or change what you asked for.";
        }
        else if (asked != (Goal, Intensity, Weeks, DaysPerWeek))
        {
            // The answers changed while it was built: it answers a question nobody is asking any more.
            State = PlanWizardState.Choosing;
            Status = "Your plan changed — build it again to see the new one.";
        }
        else
        {
            Proposed = plan;
            State = PlanWizardState.Proposed;
            Status = "";
        }

        OnPropertyChanged(string.Empty);
    }

    public async Task SaveAsync(CancellationToken cancellation = default)
    {
        // Both checks are needed: Proposed alone would allow a second save while Saving, and the
        // state alone would allow a save with no plan.
        if (Proposed is not { } plan || State != PlanWizardState.Proposed)
        {
            return;
        }

        State = PlanWizardState.Saving;
        OnPropertyChanged(string.Empty);

        // A save that throws or is cancelled failed like one that returns false.
        bool saved;
        try
        {
            saved = await _builder.SaveAsync(plan, cancellation);
        }
        catch (Exception)
        {
            saved = false;
        }

        if (saved)
        {
            State = PlanWizardState.Saved;
            Status = "Plan saved. It is on your Training plan screen.";
        }
        else
        {
            // A failed save returns to Proposed with the plan kept, so the athlete can retry
            // without rebuilding.
            State = PlanWizardState.Proposed;
            Status = "Could not save that plan. Check your connection and try again.";
        }

        OnPropertyChanged(string.Empty);
    }

    /// <summary>Back out of the preview without saving — the athlete changed their mind.</summary>
    public void Discard()
    {
        Proposed = null;
        State = PlanWizardState.Choosing;
        Status = "";
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Changing what the athlete is asking for means the program on offer was
    /// built for a question nobody is asking any more, so it is dropped until
    /// the plan is built again.
    /// </summary>
    private void InvalidateProposal()
    {
        // Only a shown proposal is dropped; edits while choosing, generating, saving or after a
        // failure leave the state alone.
        if (State != PlanWizardState.Proposed)
        {
            return;
        }

        Proposed = null;
        State = PlanWizardState.Choosing;
        Status = "Your plan changed — build it again to see the new one.";
        // The computed CanGenerate, CanSave and summaries refresh too.
        OnPropertyChanged(string.Empty);
    }

    partial void OnGoalChanged(PlanGoal value) => InvalidateProposal();
    partial void OnIntensityChanged(PlanIntensity value) => InvalidateProposal();
    partial void OnWeeksChanged(int value) => InvalidateProposal();
    partial void OnDaysPerWeekChanged(int value) => InvalidateProposal();
}
