using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Core.Coach;
using BradaVel.Core.Data;
using BradaVel.Core.Formatting;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Coach;
using BradaVel.Presentation.History;
using BradaVel.Presentation.Riding;

namespace BradaVel.Presentation.Home;

/// <summary>
/// The rider's home: today's workout or recap, the rider's form and the week at a glance.
/// </summary>
public sealed partial class HomeViewModel : ObservableObject
{
    private readonly IHomeDataSource source;
    private readonly Func<DateTimeOffset> clock;
    private readonly TrainingCalendar calendar;

    public HomeViewModel(IHomeDataSource source, Func<DateTimeOffset> clock, TrainingCalendar calendar)
    {
        this.source = source;
        this.clock = clock;
        this.calendar = calendar;
        Refresh();
    }

    [ObservableProperty] private string statLine = string.Empty;
    [ObservableProperty] private string heroContext = string.Empty;
    [ObservableProperty] private string suggestedName = string.Empty;
    [ObservableProperty] private string suggestedRationale = string.Empty;

    [ObservableProperty] private string duration = string.Empty;
    [ObservableProperty] private string tss = string.Empty;
    [ObservableProperty] private string intensityFactor = string.Empty;
    [ObservableProperty] private string kilojoules = string.Empty;

    /// <summary>
    /// The displayed week's seven daily-load columns.
    /// </summary>
    public IReadOnlyList<WeekDayColumn> WeekDays { get; private set; } = [];

    /// <summary>Every activity type that appears in the displayed week - the screen's legend.</summary>
    public IReadOnlyList<ActivityType> WeekLegend { get; private set; } = [];

    /// <summary>
    /// Which week the rider is looking at: 0 is the current week, -1 the one before, and so on. The
    /// hero is about today, so this only ever moves the week.
    /// </summary>
    public int WeekOffset { get; private set; }

    /// <summary>Whether there is a later week to page forward to. The current week is the last.</summary>
    public bool CanShowNextWeek => WeekOffset < 0;

    public void ShowPreviousWeek()
    {
        WeekOffset--;
        Refresh();
    }

    public void ShowNextWeek()
    {
        // The current week is the last one; paging forward from it does nothing and does not
        // refresh.
        if (WeekOffset >= 0) return;
        WeekOffset++;
        Refresh();
    }

    [ObservableProperty] private string weekTotals = string.Empty;
    [ObservableProperty] private string weekTitle = string.Empty;
    [ObservableProperty] private string weekRides = string.Empty;
    [ObservableProperty] private string weekHours = string.Empty;
    [ObservableProperty] private string weekTss = string.Empty;
    [ObservableProperty] private string weekStreak = string.Empty;
    [ObservableProperty] private string formLine = string.Empty;
    [ObservableProperty] private string ribbon = string.Empty;

    /// <summary>Which of the home screen's states is showing - the UI picks its parts by this.</summary>
    public HomeHero Hero { get; private set; }

    /// <summary>What the last ride gave back - set only while <see cref="Hero"/> is the recap.</summary>
    public IReadOnlyList<StatItem> RecapStats { get; private set; } = [];

    /// <summary>
    /// The ride's power stream, thinned to what a chart draws.
    /// </summary>
    public IReadOnlyList<RidePowerSample> RecapSamples { get; private set; } = [];

    /// <summary>
    /// The ride the recap is showing, for the card to detail. Null on every other state.
    /// </summary>
    public Ride? RecapRide { get; private set; }

    /// <summary>The FTP the rider was on for that ride, which is what the chart's zones measure against.</summary>
    public int RecapFtp => RecapRide?.FtpWatts ?? 0;

    /// <summary>The last four rides, newest first.</summary>
    public IReadOnlyList<RecentRideRow> Recent { get; private set; } = [];

    /// <summary>Whether the coach's introduction is still to be shown.</summary>
    public bool ShowCoachIntro => source.Profile?.CoachIntroDismissed != true;

    /// <summary>Whether to offer a plan: no rides this week and no active plan.</summary>
    public bool OfferPlanWeek { get; private set; }
    public bool CanOpenCoach => CoachAccess.CanOpen(source.IsPro);

    public string? ActivePlanId => source.ActivePlan?.Id;

    /// <summary>The queued workout's id while the hero is showing it.</summary>
    public string? QueuedWorkoutId => Hero != HomeHero.Queued ? null : source.Queued?.WorkoutId;

    /// <summary>The active plan whose goal ride has passed, for the caller to mark complete.</summary>
    public string? PlanToComplete { get; private set; }

    /// <summary>The workout the home screen is showing - the one the Ride button on it starts.</summary>
    public WorkoutDefinition? SuggestedWorkout { get; private set; }

    /// <summary>
    /// Everything the Ride button opens the ride on - only set while there is something to start: a
    /// workout for today, the plan's, or one the coach queued.
    /// </summary>
    public RideRequest? StartRequest { get; private set; }

    /// <summary>The ISO weekday the week starts on - 7 for Sunday, 1 otherwise.</summary>
    public int FirstWeekdayIso => source.Profile?.FirstDayOfTheWeek == FirstDayOfTheWeek.Sunday ? 7 : 1;

    public void Refresh()
    {
        var now = clock();
        var profile = source.Profile ?? new UserProfile();

        StatLine = string.Format(
            System.Globalization.CultureInfo.InvariantCulture,
            "{0} FTP · {1} kg · {2:F2} W/kg",
            profile.FtpWatts,
            profile.WeightKg,
            (double)profile.FtpWatts / Math.Max(profile.WeightKg, 1));

        var load = TrainingLoad.Current(source.Rides, now, calendar);
        var day = PlanDay.State(source.ActivePlan, now, calendar);

        // Only flags the plan; marking it complete is left to the caller.
        PlanToComplete = source.ActivePlan != null && BigRideCoach.HasPassed(source.ActivePlan, now, calendar)
            ? source.ActivePlan.Id
            : null;
        // Every per-state value is cleared before the hero is picked, so a state that sets nothing
        // leaves no leftovers from the previous refresh, such as a recap chart or a start request
        // on a rest day.
        RecapRide = null;
        RecapStats = [];
        RecapSamples = [];
        StartRequest = null;
        SuggestedWorkout = null;
        Ribbon = string.Empty;
        RestOutlook = [];
        RestFormValue = string.Empty;
        RestFormBy = string.Empty;
        RestFormDetail = string.Empty;
        RestWeekRows = [];

        // The ride just done replaces the suggestion, for the rest of today.
        var completed = day is PlanDayState.None or PlanDayState.Completed
            ? TodaysActivity.TodaysCompletedRide(source.Rides, now, calendar)
            : null;

        if (completed != null)
        {
            Hero = HomeHero.Recap;
            HeroContext = "Completed today 🎉";
            RecapRide = completed;
            RecapStats = RideMetrics.StatItems(completed, profile.Units);
            RecapSamples = RidePowerSeries.ChartSamples(completed.DataPointsJson, 500);
            SuggestedName = completed.Name;
            SuggestedRationale = string.Empty;
            ClearMetrics();
        }
        else
        {
            // A queued workout beats every plan state, so the plan context and the ribbon are not
            // computed while one is queued.
            var queued = source.Queued?.ToWorkoutDefinition(profile.FtpWatts);
            if (queued != null)
            {
                Hero = HomeHero.Queued;
                HeroContext = "Queued for you";
                // The queued workout is rebuilt at the rider's current FTP, and its id travels
                // with the start request so the ride can be tied back to it.
                ShowWorkout(queued, string.Empty,
                    new RideRequest(queued, null, source.Queued!.WorkoutId));
            }
            else
            {
                HeroContext = PlanContext(source.ActivePlan, day);
                switch (day)
                {
                    case PlanDayState.Session session:
                        Hero = HomeHero.PlanSession;
                        ShowPlanSession(source.ActivePlan!, session.Scheduled);
                        break;
                    case PlanDayState.Completed completedDay:
                        Hero = HomeHero.PlanSession;
                        ShowPlanSession(source.ActivePlan!, completedDay.Scheduled);
                        break;
                    case PlanDayState.Rest rest:
                        Hero = HomeHero.RestDay;
                        SuggestedName = "Rest day";
                        // The next session's length is shown in whole minutes, truncated: a
                        // 5,430-second workout reads as 90 min.
                        SuggestedRationale = rest.Next == null
                            ? rest.Why
                            : rest.Why + "\n" + string.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                "Next: {0} · {1} min · {2}",
                                rest.Next.Workout.Name,
                                rest.Next.Workout.TotalDurationSeconds / 60,
                                WeekdayOf(rest.Next.ScheduledDateMillis));
                        ClearMetrics();
                        ShowRestOutlook(source.ActivePlan!, now,
                            new LoadState(load.Ctl, load.Atl));
                        break;
                    case PlanDayState.EventDay eventDay:
                        Hero = HomeHero.EventDay;
                        SuggestedName = "Ride day";
                        SuggestedRationale = eventDay.Event.Summary +
                            "\nNothing to start here — this one is outdoors. Bring the ride file back afterwards and the coach will look at it.";
                        ClearMetrics();
                        break;
                    case PlanDayState.AfterEvent:
                        Hero = HomeHero.AfterEvent;
                        SuggestedName = "How did it go?";
                        SuggestedRationale = "The ride is done and the plan with it. Bring the ride file to the coach when you have it; until then, today is yours.";
                        ClearMetrics();
                        break;
                    default:
                        Hero = HomeHero.Suggestion;
                        // The suggestion depends on form and on whether the rider has any rides at
                        // all, so a first-time rider can get different advice from one with
                        // history.
                        var suggestion = WorkoutSuggester.Suggest(load.Tsb, source.Rides.Count > 0);
                        var built = SuggestedWorkoutBuilder.Build(suggestion.Focus, suggestion.DurationMinutes, profile.FtpWatts);
                        ShowWorkout(built, suggestion.Rationale,
                            new RideRequest(built));
                        break;
                }

                var ribbonEvent = PlanDay.Ribbon(source.ActivePlan, day, now, calendar);
                if (ribbonEvent != null)
                {
                    Ribbon = $"{ribbonEvent.Event.Summary} · {ribbonEvent.Countdown} — {ribbonEvent.Why}";
                }
            }
        }

        var weekly = WeeklyStats.CurrentWeek(source.Rides, now, calendar);
        WeekTotals = string.Format(
            System.Globalization.CultureInfo.InvariantCulture,
            "{0} rides · {1} · {2} TSS",
            weekly.RideCount,
            Format.HoursMinutes(weekly.TotalSeconds),
            weekly.TotalTss);
        // The plan offer looks at the current week's rides, not the week being browsed.
        OfferPlanWeek = weekly.RideCount == 0 && source.ActivePlan == null;

        ShowWeek(source.Rides, now);

        FormLine = string.Format(
            System.Globalization.CultureInfo.InvariantCulture,
            "CTL {0:F0} · ATL {1:F0} · form {2:+0;-0;0}",
            load.Ctl,
            load.Atl,
            load.Tsb);
        Recent = source.Rides
            .OrderByDescending(r => r.StartedAtMillis)
            .Take(4)
            .Select(r => new RecentRideRow(
                Format.RelativeDate(r.StartedAtMillis, now),
                r.Name,
                string.Join(" · ", RideMetrics.StatItems(r, profile.Units).Take(3).Select(s => s.Value)),
                History.RideKind.Label(r)))
            .ToList();

        // An empty property name tells bindings that every property changed, so the plain
        // properties set above (Hero, WeekDays, RecapStats, the Rest* outlook and the rest) reach
        // the screen too; without it only the generated observable properties would notify.
        OnPropertyChanged(string.Empty);
    }

    private void ShowWeek(IReadOnlyList<Ride> rides, DateTimeOffset now)
    {
        // The week shown is found by shifting today by whole weeks, e.g. an offset of -2 looks at
        // the week holding the date fourteen days back.
        var anchor = now.AddDays(7 * WeekOffset);

        var days = DailyStats.CurrentWeek(rides, anchor, calendar);
        var weekly = WeeklyStats.CurrentWeek(rides, anchor, calendar);
        WeekDays = days.Select(day => new WeekDayColumn(
            day.Date,
            day.Date.ToString("ddd", System.Globalization.CultureInfo.CurrentCulture),
            day.Date.ToString("dd/MM", System.Globalization.CultureInfo.InvariantCulture),
            day.TotalSeconds,
            day.DurationSegments,
            day.RideCount,
            day.Rides)).ToList();

        // Only activity types that have a segment in the displayed week go in the legend, kept in
        // the order of ActivityTypes.All rather than the order they appear.
        var shown = days.SelectMany(d => d.DurationSegments.Select(s => s.Type)).ToHashSet();
        WeekLegend = ActivityTypes.All.Where(shown.Contains).ToList();

        // The two nearest weeks get a name; older ones show their first and last dates, and an
        // empty week gets an empty title.
        WeekTitle = WeekOffset switch
        {
            0 => "This week",
            -1 => "Last week",
            _ => days.Count > 0
                ? days[0].Date.ToString("d MMM", System.Globalization.CultureInfo.CurrentCulture)
                  + " – " + days[^1].Date.ToString("d MMM", System.Globalization.CultureInfo.CurrentCulture)
                : string.Empty,
        };

        WeekRides = weekly.RideCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
        WeekHours = Format.HoursMinutes(weekly.TotalSeconds);
        WeekTss = weekly.TotalTss.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // The streak is counted from today, not from the displayed week, so it stays the same
        // while the rider pages back.
        var streak = WeeklyStats.CurrentStreakDays(rides, now, calendar);
        WeekStreak = streak.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    // --- the rest day's outlook over the plan's week -----------------

    /// <summary>The form at the end of the outlook, signed.</summary>
    public string RestFormValue { get; private set; } = string.Empty;

    /// <summary>"by" and the weekday the outlook ends on.</summary>
    public string RestFormBy { get; private set; } = string.Empty;

    /// <summary>The sentence behind the two numbers.</summary>
    public string RestFormDetail { get; private set; } = string.Empty;

    /// <summary>The plan's week, one row per day.</summary>
    public IReadOnlyList<PlannedDayRow> RestWeekRows { get; private set; } = [];

    /// <summary>The projected form across the plan's week.</summary>
    public IReadOnlyList<FormOutlookPoint> RestOutlook { get; private set; } = [];

    private void ShowRestOutlook(Core.Plan.TrainingPlan plan, DateTimeOffset now, LoadState state)
    {
        var rows = PlanDay.WeekRows(plan, now, calendar);
        RestOutlook = PlanDay.FormOutlook(rows, state);

        RestWeekRows = rows.Select(PlannedDayRow.Of).ToList();
        // The last outlook point is the end of the plan's week, which the headline form reports.
        FormOutlookPoint? end = RestOutlook.Count > 0 ? RestOutlook[^1] : null;
        // With no outlook points the end form falls back to today's form, and the "by" weekday is
        // left empty.
        RestFormValue = Signed(end?.Form ?? state.Form);
        RestFormBy = end == null ? string.Empty : $"by {end.Value.Date.ToString("dddd", System.Globalization.CultureInfo.CurrentCulture)}";
        RestFormDetail = string.Format(
            System.Globalization.CultureInfo.InvariantCulture,
            "form today {0} · fitness {1:F0} · {2} TSS to come",
            Signed(state.Form),
            state.Ctl,
            rows.Sum(r => r.PlannedTss));
    }

    private static string Signed(double form)
    {
        // Rounding away from zero keeps halves symmetric, so 2.5 shows "+3" and -2.5 shows "-3"; a
        // value that rounds to zero shows "+0".
        var rounded = Math.Round(form, MidpointRounding.AwayFromZero);
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:F0}", rounded < 0 ? "-" : "+", Math.Abs(rounded));
    }

    private void ShowPlanSession(Core.Plan.TrainingPlan plan, ScheduledWorkout scheduled)
    {
        var workout = scheduled.Workout;
        var rationale = scheduled.CompletedRideId != null
            ? "Today's session is ridden."
            : string.IsNullOrEmpty(workout.Description)
                ? string.Empty
                : workout.Description;
        ShowWorkout(workout, rationale, new RideRequest(workout, new RidePlanContext(plan.Id, scheduled.Id)));
    }

    private void ShowWorkout(WorkoutDefinition workout, string rationale, RideRequest request)
    {
        SuggestedWorkout = workout;
        StartRequest = request;
        SuggestedName = workout.Name;
        SuggestedRationale = rationale;

        WorkoutMetrics metrics = WorkoutDefinitionMetrics.PlannedMetrics(workout);
        Duration = Format.Duration(workout.TotalDurationSeconds);
        Tss = metrics.Tss.ToString(System.Globalization.CultureInfo.InvariantCulture);
        IntensityFactor = Format.IntensityFactor(metrics.IntensityFactor);
        Kilojoules = metrics.Kilojoules.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private void ClearMetrics()
    {
        Duration = string.Empty;
        Tss = string.Empty;
        IntensityFactor = string.Empty;
        Kilojoules = string.Empty;
    }

    private static string PlanContext(Core.Plan.TrainingPlan? plan, PlanDayState day)
    {
        return plan == null
            ? "Suggested for today"
            : day switch
            {
                PlanDayState.Session session => SessionContext(plan, session.Scheduled),
                PlanDayState.Completed completed => SessionContext(plan, completed.Scheduled),
                PlanDayState.Rest => plan.Name + " · Rest day",
                PlanDayState.EventDay => "Ride day",
                PlanDayState.AfterEvent => "Plan complete 🎉",
                _ => plan.Status == PlanStatus.Completed ? "Plan complete 🎉" : "Suggested for today",
            };
    }

    private static string SessionContext(Core.Plan.TrainingPlan plan, ScheduledWorkout scheduled)
    {
        // Only a training plan counts its weeks and workouts; any other plan is named by itself.
        if (plan.Kind != PlanKind.Plan)
        {
            return plan.Name;
        }

        // Position is counted among the sessions sharing this week index, ordered by date, so the
        // first session of the week is workout 1.
        var week = plan.ScheduledWorkouts
            .Where(w => w.WeekIndex == scheduled.WeekIndex)
            .OrderBy(w => w.ScheduledDateMillis)
            .ToList();
        // FindIndex gives -1 when the session is not in its week's list, which becomes 0 here; the
        // floor below then shows it as workout 1.
        var position = week.FindIndex(w => w.Id == scheduled.Id) + 1;
        return string.Format(
            System.Globalization.CultureInfo.InvariantCulture,
            "Training plan · Week {0} · Workout {1}",
            scheduled.WeekIndex + 1,
            Math.Max(position, 1));
    }

    private string WeekdayOf(long epochMillis) =>
        calendar.DayOfEpochMillis(epochMillis).ToString("dddd", System.Globalization.CultureInfo.CurrentCulture);
}
