/*
 * Gates the AI coach behind a Pro entitlement and the rider's recorded consent, then loads a coach
 * context and drives a chat, week and big-ride plans, and ride reviews from it. One state field,
 * with the proposed workout and week, decides what is shown: each handler changes those fields and
 * calls Render, which derives every panel's visibility from them. The order is fixed: the
 * entitlement check, then consent, then LoadAsync, whose context StartChat and the plan and review
 * handlers all need, so they return early while it is null. Services are looked up from
 * App.Services on each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Activity;
using BradaVel.Core.Ai;
using BradaVel.Core.Coach;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Formatting;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Coach;
using BradaVel.Presentation.Courses;

namespace BradaVel.App.Views;

/// <summary>
/// The AI coach, a Pro feature: a chat that proposes workouts to save, a week or a big ride's
/// build-up planned to accept as the training plan, and a review of a ride. Nothing is sent to
/// the AI before the rider consents.
/// </summary>
public sealed partial class CoachPage : Page
{
    /// <summary>
    /// Starts at NeedsConsent, so the first Render shows the consent panel; Closed keeps the chat
    /// visible but with sending disabled.
    /// </summary>
    private CoachState state = CoachState.NeedsConsent;
    /// <summary>
    /// Null until a load succeeds, and set back to null by a failed one.
    /// </summary>
    private CoachContext? context;
    private IAiChatSession? chat;

    /// <summary>The workout the coach's last answer proposed, for the save button.</summary>
    private WorkoutDefinition? proposed;

    /// <summary>The proposed week or build-up, kept until the rider accepts it.</summary>
    private PlannedWeek? week;

    /// <summary>
    /// Parallel to RouteBox's items shifted by one, so the box's index i is courses[i - 1].
    /// </summary>
    private IReadOnlyList<Course> courses = [];

    public CoachPage()
    {
        InitializeComponent();
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        // The purchase check holds on every open, whatever opened the page: without it the page
        // shows its text and nothing else.
        var entitlement = await Get<EntitlementRepository>().LoadAsync();
        // This path never calls Render, so only the ring and the locked text are changed here.
        if (!CoachAccess.CanOpen(entitlement.IsPro))
        {
            LoadingRing.IsActive = false;
            LoadingRing.Visibility = Visibility.Collapsed;
            LockedText.Visibility = Visibility.Visible;
            return;
        }

        // Consent once given is on the rider's profile, so the page goes straight to loading.
        if ((await Get<UserProfileRepository>().LoadAsync()).Value?.Value.AiConsentGrantedAtMillis is not null)
        {
            await LoadAsync();
            return;
        }

        Render();
    }

    private void Render()
    {
        // Every control below follows from state, proposed and week alone, so calling Render again
        // after any change is enough.
        LoadingRing.IsActive = state == CoachState.Loading;
        LoadingRing.Visibility = state == CoachState.Loading ? Visibility.Visible : Visibility.Collapsed;
        ConsentPanel.Visibility = state == CoachState.NeedsConsent ? Visibility.Visible : Visibility.Collapsed;
        CoachPanel.Visibility = state is CoachState.Ready or CoachState.Sending or CoachState.Closed ? Visibility.Visible : Visibility.Collapsed;
        SendButton.IsEnabled = state == CoachState.Ready;
        // While chat is null the count interpolates as empty; the coach panel is hidden in those
        // states anyway.
        TurnsText.Text = state == CoachState.Closed
            ? "This chat has reached its limit. Start a new one to keep going."
            : $"{chat?.TurnsRemaining} messages left in this chat";
        SaveWorkoutButton.Visibility = proposed is null ? Visibility.Collapsed : Visibility.Visible;
        WeekPanel.Visibility = week is null ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Consent first, then the context every exchange reads.</summary>
    private async void OnConsent(object sender, RoutedEventArgs e)
    {
        // Disabled while consent is being recorded so a second click cannot send it again; only a
        // failure turns it back on, since success moves on to loading.
        ConsentButton.IsEnabled = false;
        if (!await Source.GrantConsentAsync())
        {
            ConsentButton.IsEnabled = true;
            ShowStatus(InfoBarSeverity.Warning, "Could not record your consent. Check your connection and try again.");
            return;
        }

        await LoadAsync();
    }

    /// <summary>Loads the context; a failed load goes back to the consent step, whose button tries again.</summary>
    private async Task LoadAsync()
    {
        state = CoachState.Loading;
        Render();
        context = await Source.LoadAsync();
        if (context is null)
        {
            state = CoachState.NeedsConsent;
            ConsentButton.IsEnabled = true;
            Render();
            ShowStatus(InfoBarSeverity.Warning, "Could not load your profile and rides. Check your connection and try again.");
            return;
        }

        // A route gives the big ride its climbing; without the courses the ride goes without one.
        courses = (await Get<ICourseDataSource>().LoadAsync()).Courses ?? [];
        // "No route" sits at index 0 and the courses follow in order, matching the offset
        // OnPlanBigRide reads back.
        RouteBox.ItemsSource = new[] { "No route" }.Concat(courses.Select(course => course.Name)).ToList();
        RouteBox.SelectedIndex = 0;
        var now = DateTimeOffset.UtcNow;
        // Built from context.Rides in order, so OnReview can index the rides list with the box's
        // selected index.
        RideBox.ItemsSource = context.Rides.Select(ride => $"{Format.RelativeDate(ride.StartedAtMillis, now)} · {ride.Name}").ToList();
        StartChat(context);
    }

    private void StartChat(CoachContext loaded)
    {
        // A new session clears the messages and the proposed workout; a proposed week is kept
        // until accepted or replaced.
        chat = Source.StartSession(loaded);
        Messages.Children.Clear();
        proposed = null;
        AddMessage("Coach", chat.Opener);
        state = CoachState.Ready;
        Render();
    }

    private void AddMessage(string who, ChatProposal message)
    {
        Messages.Children.Add(new TextBlock { Text = $"{who}: {message.Text}", TextWrapping = TextWrapping.Wrap });
        // Each reply that carries a workout replaces the last one, so the save button always saves
        // the newest proposal.
        if (message.Workout is { } workout)
        {
            proposed = workout;
            Messages.Children.Add(new TextBlock
            {
                Text = $"Workout: {workout.Name} · {Format.Duration(workout.TotalDurationSeconds)}",
                TextWrapping = TextWrapping.Wrap,
            });
        }
    }

    private async void OnSend(object sender, RoutedEventArgs e)
    {
        var text = MessageBox.Text.Trim();
        if (chat is null || text.Length == 0)
        {
            return;
        }

        // Sending disables SendButton through Render, so no second message goes out while one is
        // awaited.
        state = CoachState.Sending;
        Render();
        var turn = await chat.SendAsync(text);
        // A failed turn leaves the chat as it was and the text in the box, to send again.
        if (turn.Reply is { } reply)
        {
            Messages.Children.Add(new TextBlock { Text = $"You: {text}", TextWrapping = TextWrapping.Wrap });
            AddMessage("Coach", reply);
            MessageBox.Text = string.Empty;
        }
        else
        {
            ShowStatus(InfoBarSeverity.Warning, turn.Error ?? "The coach did not answer. Try again.");
        }

        // Recomputed after a failed turn as well: zero turns left closes the chat, anything else
        // returns to Ready.
        state = chat.TurnsRemaining == 0 ? CoachState.Closed : CoachState.Ready;
        Render();
    }

    private void OnNewChat(object sender, RoutedEventArgs e)
    {
        // Ignored while a message is in flight; otherwise its reply would be appended to the fresh
        // chat's messages.
        if (context is not null && state != CoachState.Sending)
        {
            StartChat(context);
        }
    }

    private async void OnSaveWorkout(object sender, RoutedEventArgs e)
    {
        if (proposed is null)
        {
            return;
        }

        SaveWorkoutButton.IsEnabled = false;
        var saved = await Source.SaveWorkoutAsync(proposed);
        SaveWorkoutButton.IsEnabled = true;
        ShowStatus(saved ? InfoBarSeverity.Success : InfoBarSeverity.Warning, saved
            ? $"{proposed.Name} is saved in your library."
            : "Could not save the workout. Check your connection and try again.");
    }

    private async void OnPlanWeek(object sender, RoutedEventArgs e)
    {
        if (context is null)
        {
            return;
        }

        PlanWeekButton.IsEnabled = false;
        // ISO weekday numbers run Monday 1 to Sunday 7, so a Sunday-first profile passes 7 and any
        // other passes 1.
        var firstWeekdayIso = context.Profile.FirstDayOfTheWeek == FirstDayOfTheWeek.Sunday ? 7 : 1;
        var result = await Source.PlanWeekAsync(context.Athlete, context.Profile.FtpWatts, firstWeekdayIso);
        PlanWeekButton.IsEnabled = true;
        ShowWeek(result.Week, result.Error);
    }

    private async void OnPlanBigRide(object sender, RoutedEventArgs e)
    {
        var summary = BigRideSummary.Text.Trim();
        // Both a summary and a picked day are required before anything is sent.
        if (context is null || summary.Length == 0 || BigRideDate.Date is not { } day)
        {
            ShowStatus(InfoBarSeverity.Informational, "Tell the coach what the ride is and pick its day.");
            return;
        }

        // The first item is "No route"; a course gives the ride its elevation profile.
        IReadOnlyList<double> profile = RouteBox.SelectedIndex > 0
            ? [.. courses[RouteBox.SelectedIndex - 1].Points.Select(point => point.ElevationMeters)]
            : [];
        // Only the elevations are passed, in the course's point order; with "No route" the list is
        // empty.
        PlanBigRideButton.IsEnabled = false;
        var result = await Source.PlanBigRideAsync(
            new BigRideRequest(summary, day.ToUnixTimeMilliseconds(), profile), context.Athlete, context.Profile.FtpWatts);
        PlanBigRideButton.IsEnabled = true;
        ShowWeek(result.Week, result.Error);
    }

    /// <summary>A proposal replaces the one shown; a refusal is shown as the coach gave it.</summary>
    private void ShowWeek(PlannedWeek? proposal, string? error)
    {
        // Set even when null, so a failed plan hides any earlier proposal instead of leaving it to
        // be accepted.
        week = proposal;
        if (proposal is null)
        {
            ShowStatus(InfoBarSeverity.Warning, error ?? "The coach could not plan that. Try again.");
        }
        else
        {
            WeekName.Text = proposal.Plan.Name;
            // Uses PlanPage's own line formatting, so the proposal reads as the Training plan
            // screen would show it.
            WeekList.ItemsSource = PlanPage.Lines(proposal.Plan);
        }

        Render();
    }

    private async void OnAcceptWeek(object sender, RoutedEventArgs e)
    {
        if (week is null)
        {
            return;
        }

        // On failure week is kept and the panel stays, so the rider can accept again.
        AcceptWeekButton.IsEnabled = false;
        var accepted = await Source.AcceptWeekAsync(week);
        AcceptWeekButton.IsEnabled = true;
        if (!accepted)
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not save the plan. Check your connection and try again.");
            return;
        }

        week = null;
        Render();
        ShowStatus(InfoBarSeverity.Success, "It is your training plan now, on your Training plan screen.");
    }

    private async void OnReview(object sender, RoutedEventArgs e)
    {
        if (context is null || RideBox.SelectedIndex < 0)
        {
            return;
        }

        // Indexes back into context.Rides, which RideBox was built from in the same order.
        var ride = context.Rides[RideBox.SelectedIndex];
        ReviewButton.IsEnabled = false;
        // Cleared first, so an earlier ride's review is not shown while this one is awaited.
        ReviewText.Text = string.Empty;
        // The last argument tells the coach whether the ride was done from a plan, judged by its
        // PlanId being set.
        var result = await Source.ReviewAsync(ride, ActivityAnalysis.Of(ride), context.Athlete, ride.PlanId != null);
        ReviewButton.IsEnabled = true;
        ReviewText.Text = result.Review ?? string.Empty;
        if (result.Review is null)
        {
            ShowStatus(InfoBarSeverity.Warning, result.Error ?? "The coach gave no review. Try again.");
        }
    }

    /// <summary>
    /// Each call replaces the bar's message and severity and reopens it if the rider closed it.
    /// </summary>
    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    private static ICoachDataSource Source => Get<ICoachDataSource>();

    /// <summary>
    /// Casts whatever the container returns, so a service that is not registered fails here rather
    /// than as a null later.
    /// </summary>
    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
