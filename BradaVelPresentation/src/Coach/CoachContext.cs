using BradaVel.Core.Ai;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;

namespace BradaVel.Presentation.Coach;

/// <summary>Everything an exchange reads, loaded once per tab.</summary>
public sealed record CoachContext(
    UserProfile Profile,
    AthleteContext Athlete,
    double Tsb,
    bool HasHistory,
    TrainingPlan? ActivePlan,
    IReadOnlyList<Ride> Rides);
