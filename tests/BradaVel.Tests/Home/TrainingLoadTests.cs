/*
 * Checks the training math the home screen rests on: CTL, ATL and TSB from TrainingLoad, TSS
 * fallbacks in RideTraining, week totals, day lists and streaks under different first weekdays,
 * and PlanDay's form outlook and ribbon. All tests use the Fixtures clock and calendars, so each
 * result follows from whole-day offsets.
 */
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;
using static BradaVel.Tests.Home.Fixtures;

namespace BradaVel.Tests.Home;

public sealed class TrainingLoadTests
{
    [Fact]
    public void LoadIsTheDailyTssAveragedOver42And7DaysThroughToday()
    {
        // 100 TSS yesterday, nothing yet today; a ride tomorrow is not counted.
        var load = TrainingLoad.Current([Ride(1, 60, 100), Ride(-1, 60, 300)], Now, RiderCalendar);

        // 100 TSS yesterday puts CTL at 100/42. Today's zero then decays it by 41/42. ATL follows
        // the same steps with 7 in place of 42.
        Assert.Equal(100.0 / 42 * 41 / 42, load.Ctl, 9);
        Assert.Equal(100.0 / 7 * 6 / 7, load.Atl, 9);
        Assert.Equal(load.Ctl - load.Atl, load.Tsb, 9);
        Assert.Equal(new TrainingLoadSnapshot(0, 0), TrainingLoad.Current([], Now, RiderCalendar));
    }

    [Fact]
    public void RideTssFallsBackToNormalizedPowerAgainstTheRidesFtp()
    {
        var ride = Ride(0, 60, 0) with { NormalizedPowerWatts = 225, FtpWatts = 250 };

        // With no stored TSS, an hour at NP 225 on FTP 250 gives IF 0.9, and 0.9² × 100 = 81.
        Assert.Equal(81, RideTraining.Tss(ride), 9);
        Assert.Equal(42.5, RideTraining.Tss(ride with { Tss = 42.5 }));
        // An hour of samples at FTP is 100 TSS.
        var samples = Enumerable.Repeat(new RecordedDataPoint(0, 0, 250, 0, 0, 0), 3600);
        Assert.Equal(100, RideTraining.Tss(ride with { NormalizedPowerWatts = 0, DataPointsJson = System.Text.Json.JsonSerializer.Serialize(samples) }));
        // With neither NP nor FTP there is nothing to scale by, so TSS is 0.
        Assert.Equal(0, RideTraining.Tss(ride with { NormalizedPowerWatts = 0, FtpWatts = 0 }));
    }

    [Fact]
    public void WeekFollowsTheRidersFirstDayAndTheStreakSurvivesAnUnriddenToday()
    {
        // Sunday 17 May and Saturday 16 May: one week from Sunday, two from Monday.
        IReadOnlyList<BradaVel.Core.Data.Ride> rides = [Ride(3, 60, 50.4), Ride(4, 30, 20.5), Ride(1, 45, 30)];
        var sundayWeeks = new TrainingCalendar(Zone, DayOfWeek.Sunday);

        // Sunday-first weeks take in the Sunday and Tuesday rides: 60 + 45 = 105 min = 6300 s, and
        // 50.4 + 30 TSS shows as 80. Monday-first weeks keep only Tuesday's ride.
        Assert.Equal(new WeekTotals(2, 6300, 80), WeeklyStats.CurrentWeek(rides, Now, sundayWeeks));
        Assert.Equal(new WeekTotals(1, 2700, 30), WeeklyStats.CurrentWeek(rides, Now, RiderCalendar));
        Assert.Equal(new DateOnly(2026, 5, 17), DailyStats.CurrentWeek(rides, Now, sundayWeeks)[0].Date);
        // Yesterday's ride counts while today is still unridden. Two days later the streak is
        // broken, and a ride today extends it to 2.
        Assert.Equal(1, WeeklyStats.CurrentStreakDays(rides, Now, RiderCalendar));
        Assert.Equal(0, WeeklyStats.CurrentStreakDays(rides, Now.AddDays(2), RiderCalendar));
        Assert.Equal(2, WeeklyStats.CurrentStreakDays([.. rides, Ride(0, 20, 10)], Now, RiderCalendar));
    }

    [Fact]
    public void FormOutlookCarriesTodaysLoadThroughThePlannedDays()
    {
        var state = new LoadState(50, 70);
        PlannedDay[] rows = [new(new DateOnly(2026, 5, 21), null, 0), new(new DateOnly(2026, 5, 22), null, 84)];

        var outlook = PlanDay.FormOutlook(rows, state);

        // Each planned day applies one step of the 42- and 7-day averages. A 0 TSS day scales CTL
        // by 41/42 and ATL by 6/7. An 84 TSS day moves each value a 42nd or a 7th of the way
        // toward 84.
        var ctl = 50 * 41 / 42.0;
        var atl = 70 * 6 / 7.0;
        Assert.Equal(ctl - atl, outlook[0].Form, 9);
        Assert.Equal(ctl + (84 - ctl) / 42 - (atl + (84 - atl) / 7), outlook[1].Form, 9);
        Assert.Empty(PlanDay.FormOutlook([], state));
        // A plan with no sessions, on a day with no plan state, gives no ribbon.
        Assert.Null(PlanDay.Ribbon(ActivePlan(), new PlanDayState.None(), Now, RiderCalendar));
    }
}
