/*
 * Loads the course list once per visit through ICourseDataSource, reporting an offline or failed
 * load in the status bar and noting when the list came from the cache. Each course is shown as a
 * text line with its length in the rider's units, read from the cached profile. Riding hands the
 * course chosen by list index and the warm-up in seconds to CourseRidePage through the navigation
 * service.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.App.Services;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Presentation.Courses;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// The course picker: the bundled courses and the rider's own, a warm-up to ride first, and off
/// to the course ride.
/// </summary>
public sealed partial class CoursesPage : Page
{
    /// <summary>The warm-up choices in WarmupBox's order, in minutes.</summary>
    private static readonly int[] WarmupMinutes = [0, 5, 10, 15];

    /// <summary>
    /// Same order as CourseList's items, which is what lets an index map back to a course.
    /// </summary>
    private IReadOnlyList<Course> courses = [];

    public CoursesPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// async void, as the navigation override requires; the spinner is hidden once the load
    /// returns, whatever the outcome.
    /// </summary>
    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        var (loaded, outcome) = await ((ICourseDataSource)App.Services.GetService(typeof(ICourseDataSource))!).LoadAsync();
        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;

        if (loaded is null)
        {
            ShowStatus(InfoBarSeverity.Warning, outcome == CourseLoadOutcome.Offline
                ? "You are offline and no courses are saved on this PC yet."
                : "Could not load the courses.");
            return;
        }

        if (outcome == CourseLoadOutcome.OkFromCache)
        {
            ShowStatus(InfoBarSeverity.Informational, "Showing the courses saved on this PC.");
        }

        // Without a cached profile, a default UserProfile's units are used.
        var units = (((ISettingsStore)App.Services.GetService(typeof(ISettingsStore))!).Load().CachedProfile ?? new UserProfile()).Units;
        courses = loaded;
        // Items are plain text; the selected index picks the course back out of the list.
        CourseList.ItemsSource = courses.Select(course => $"{course.Name} · {Length(course.LengthMeters, units)}").ToList();
    }

    /// <summary>
    /// 1609.344 metres to the mile, one decimal place: 42195 m shows as "26.2 mi" or "42.2 km".
    /// </summary>
    private static string Length(double meters, Units units) => units == Units.Imperial
        ? string.Format(CultureInfo.CurrentCulture, "{0:F1} mi", meters / 1609.344)
        : string.Format(CultureInfo.CurrentCulture, "{0:F1} km", meters / 1000);

    private void OnCourseSelected(object sender, SelectionChangedEventArgs e) =>
        RideButton.IsEnabled = CourseList.SelectedIndex >= 0;

    /// <summary>
    /// The warm-up is sent in seconds: index 2 of WarmupBox is 10 minutes, so 600.
    /// </summary>
    private void OnRide(object sender, RoutedEventArgs e)
    {
        if (CourseList.SelectedIndex < 0)
        {
            return;
        }

        ((INavigationService)App.Services.GetService(typeof(INavigationService))!).Navigate(
            typeof(CourseRidePage),
            new CourseRideRequest(courses[CourseList.SelectedIndex], WarmupMinutes[WarmupBox.SelectedIndex] * 60));
    }

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }
}
