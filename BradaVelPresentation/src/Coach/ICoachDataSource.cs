/*
 * Declares the coach tab's data access: it loads a CoachContext, records consent, starts chat
 * sessions, saves workouts, plans a week or a big ride, accepts a planned week and reviews a ride.
 * LoadAsync is the only member that yields a CoachContext, and StartSession takes one, so a
 * context has to be loaded before a session can start.
 */
using BradaVel.Core.Ai;
using BradaVel.Core.Fit;
using BradaVel.Core.Activity;
using BradaVel.Core.Coach;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Coach;

public interface ICoachDataSource
{
    /// <summary>
    /// A null result leaves no context to pass to StartSession.
    /// </summary>
    Task<CoachContext?> LoadAsync(CancellationToken cancellation = default);

    Task<bool> GrantConsentAsync(CancellationToken cancellation = default);

    IAiChatSession StartSession(CoachContext context);

    Task<bool> SaveWorkoutAsync(WorkoutDefinition workout, CancellationToken cancellation = default);

    IRideWriting RideWriter { get; }

    /// <summary>
    /// The window argument is optional and defaults to null. Planning also takes the FTP and the
    /// first weekday as plain integers.
    /// </summary>
    Task<WeekPlanResult> PlanWeekAsync(
        AthleteContext athlete, int ftp, int firstWeekdayIso,
        RollingWeekWindow? window = null, CancellationToken cancellation = default);

    Task<BigRidePlanResult> PlanBigRideAsync(
        BigRideRequest request, AthleteContext athlete, int ftp,
        CancellationToken cancellation = default);

    Task<bool> AcceptWeekAsync(PlannedWeek week, CancellationToken cancellation = default);

    /// <summary>
    /// The ride is passed together with its ActivityAnalysis and athlete context, and hasPlan is
    /// passed as a separate flag.
    /// </summary>
    Task<ActivityReviewResult> ReviewAsync(
        Ride ride, ActivityAnalysis analysis, AthleteContext athlete,
        bool hasPlan, CancellationToken cancellation = default);
}
