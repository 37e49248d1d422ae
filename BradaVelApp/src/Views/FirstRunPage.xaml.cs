using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.App.Services;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Data;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// Asks for FTP, weight and max HR on first run. Leaving the page always
/// goes back (GoBack, never push Home) to keep the back stack clean.
/// </summary>
public sealed partial class FirstRunPage : Page
{
    private FirstRunViewModel? model;

    public FirstRunPage()
    {
        InitializeComponent();

        Title.Text = "Tell us about you";
        Explanation.Text =
            "FTP scales AI-generated workouts. Weight powers virtual speed "
            + "and distance. Max heart rate unlocks heart-rate training "
            + "zones. You can edit these anytime in Settings.";
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        // A missing or non-profile navigation parameter starts from a new profile.
        var profile = e.Parameter as UserProfile ?? new UserProfile();
        var profiles = (UserProfileRepository)App.Services.GetService(
            typeof(UserProfileRepository))!;
        var settings = (ISettingsStore)App.Services.GetService(
            typeof(ISettingsStore))!;

        // Write through to both the stored profile and the settings cache.
        model = new FirstRunViewModel(profile, async saved =>
        {
            var result = await profiles.SaveSettingsAsync(saved);
            if (!result.Succeeded)
            {
                // On failure the settings cache is left unchanged.
                return false;
            }
            // Runs only after the repository save succeeded, so the cache never holds a profile
            // the repository rejected; `with` keeps every other cached setting.
            settings.Save(settings.Load() with { CachedProfile = saved });
            return true;
        });

        // Read before the boxes are filled: each fill runs OnNumberChanged, which reads all three
        // boxes into the model, the ones still empty as 0.
        var (ftp, weight, maxHr) = (model.FtpWatts, model.WeightKg, model.MaxHr);
        FtpBox.Value = ftp;
        WeightBox.Value = weight;
        MaxHrBox.Value = maxHr;
        ImperialToggle.IsOn = model.Imperial;
    }

    private void OnNumberChanged(
        NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        // Guards against ValueChanged firing before OnNavigatedTo has built the model.
        if (model is null)
        {
            return;
        }
        // NaN while the box is empty/invalid; treat as "not yet set".
        model.FtpWatts = double.IsNaN(FtpBox.Value) ? 0 : (int)FtpBox.Value;
        // The cast truncates toward zero, so 72.9 becomes 72.
        model.WeightKg = double.IsNaN(WeightBox.Value) ? 0 : (int)WeightBox.Value;
        model.MaxHr = double.IsNaN(MaxHrBox.Value) ? 0 : (int)MaxHrBox.Value;
        GoButton.IsEnabled = model.IsValid;
        // Any edit hides the message left by a failed save.
        StatusBar.IsOpen = false;
    }

    private void OnImperialToggled(object sender, RoutedEventArgs e)
    {
        if (model is not null)
        {
            model.Imperial = ImperialToggle.IsOn;
        }
    }

    private async void OnGo(object sender, RoutedEventArgs e)
    {
        if (model is null)
        {
            return;
        }

        // Disabled while saving so a second click cannot start a parallel save; re-enabled
        // whatever the outcome.
        GoButton.IsEnabled = false;
        var saved = await model.SaveAsync();
        GoButton.IsEnabled = true;

        if (saved)
        {
            Navigation.GoBack();
            return;
        }

        StatusBar.Message = model.Status;
        StatusBar.IsOpen = true;
    }

    private void OnSkip(object sender, RoutedEventArgs e) =>
        // Declined: leave the profile as it is.
        Navigation.GoBack();

    private static INavigationService Navigation =>
        (INavigationService)App.Services.GetService(typeof(INavigationService))!;
}
