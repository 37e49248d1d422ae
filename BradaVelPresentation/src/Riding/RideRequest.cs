using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Riding;

/// <summary>
/// What the ride view needs to start riding a queued workout: the workout
/// itself plus, when it came from a scheduled plan, the plan details the
/// completed ride is tagged with.
/// </summary>
public sealed record RideRequest(
    WorkoutDefinition Workout,
    RidePlanContext? Plan = null,
    string? QueuedWorkoutId = null);

/// <summary>The plan a ride was done under — saved on the ride for provenance.</summary>
public sealed record RidePlanContext(string PlanId, string ScheduledWorkoutId);
