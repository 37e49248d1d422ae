/*
 * Tests the settings side of the app: FirstRunViewModel and SettingsViewModel writing rider
 * numbers through UserProfileRepository and a JSON settings file, UpdateCheck against the HTTP
 * version feed, window placement clamped to the screens that exist, the diagnostics log, and the
 * KeepAwake holder count. All files go into one temporary directory, which Dispose deletes with
 * its contents.
 */
using BradaVel.Backend.Repositories;
using BradaVel.Core.Data;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;
using BradaVel.Presentation.Shell;
using BradaVel.Tests.Support;

namespace BradaVel.Tests.Settings;

public sealed class SettingsTests : IDisposable
{
    private readonly string dir = Directory.CreateTempSubdirectory("bradavel-settings").FullName;

    public void Dispose() => Directory.Delete(dir, recursive: true);

    /// <summary>The save FirstRunPage passes: the profile document first, then the settings cache.</summary>
    private static Func<UserProfile, Task<bool>> PageSave(UserProfileRepository profiles, ISettingsStore settings) =>
        async saved =>
        {
            // A failed profile save returns before the cache is touched, so the cached profile is
            // only updated after the server accepts it.
            if (!(await profiles.SaveSettingsAsync(saved)).Succeeded) return false;
            settings.Save(settings.Load() with { CachedProfile = saved });
            return true;
        };

    [Fact]
    public async Task FirstRunSavesTheRiderNumbersToTheProfileAndTheCache()
    {
        var rider = await StandInServer.NewRiderAsync();
        // Built with a null cache, so the test reads back what the server stored.
        var profiles = new UserProfileRepository(rider.Firestore, () => rider.Session.UserId, null);
        var settings = new JsonSettingsStore(Path.Combine(dir, "settings.json"));
        var model = new FirstRunViewModel(new UserProfile(), PageSave(profiles, settings))
        {
            FtpWatts = 265, WeightKg = 71, MaxHr = 188, Imperial = true,
        };

        Assert.True(await model.SaveAsync());

        var stored = (await profiles.LoadAsync()).Value!.Value;
        // Choosing imperial stores Units.Imperial, and saving the three numbers sets
        // HasRiderNumbers.
        Assert.Equal((265, 71, 188, Units.Imperial, true), (stored.FtpWatts, stored.WeightKg, stored.MaxHr, stored.Units, stored.HasRiderNumbers));
        Assert.Equal(stored, settings.Load().CachedProfile);
    }

    [Fact]
    public async Task FirstRunKeepsSaveOffForInvalidNumbersAndTheCacheAsItWasOnAFailedSave()
    {
        var rider = await StandInServer.NewRiderAsync();
        var settings = new JsonSettingsStore(Path.Combine(dir, "settings.json"));
        // A user-id function that returns null leaves the repository with no user, so its save
        // fails.
        var signedOut = new UserProfileRepository(rider.Firestore, () => null, null);
        var model = new FirstRunViewModel(new UserProfile(), PageSave(signedOut, settings)) { FtpWatts = 20 };

        // An FTP of 20 is below the 50–600 W range, so SaveAsync returns false and Status names
        // the range.
        Assert.False(model.IsValid);
        Assert.False(await model.SaveAsync());
        Assert.Equal("FTP is usually between 50 and 600 W.", model.Status);

        model.FtpWatts = 250;
        // Now the numbers are valid, so the save gets as far as the repository and fails there,
        // which gives a different message and leaves the cache unset.
        Assert.False(await model.SaveAsync());
        Assert.Equal("Could not save your numbers. You can set them in Settings.", model.Status);
        Assert.Null(settings.Load().CachedProfile);
    }

    [Fact]
    public void SettingsClampEveryRiderNumberAndKeepPreferences()
    {
        var settings = new JsonSettingsStore(Path.Combine(dir, "settings.json"));
        var saved = new List<UserProfile>();
        var model = new SettingsViewModel(new UserProfile(), settings, saved.Add, "1.4.2")
        {
            FtpWatts = 700, WeightKg = 10, MaxHr = 300, PowerSmoothingSeconds = 0, TrainerDifficultyPercent = 150,
            UseImperial = true, DisplayTargetsAsPercent = true, Theme = ThemeMode.Dark, ShowTestRides = true,
        };

        // Each number is clamped to its range: 700 becomes 600, 10 becomes 30, 300 becomes 230, 0
        // becomes 1 and 150 becomes 100.
        Assert.Equal((600, 30, 230, 1, 100), (model.FtpWatts, model.WeightKg, model.MaxHr, model.PowerSmoothingSeconds, model.TrainerDifficultyPercent));
        Assert.Equal(model.Profile, saved[^1]);
        Assert.Equal(Units.Imperial, saved[^1].Units);
        var reloaded = settings.Load();
        Assert.Equal((ThemeMode.Dark, true, model.Profile), (reloaded.Theme, reloaded.ShowTestRides, reloaded.CachedProfile));
        // 20.00 W/kg is the clamped 600 W over the clamped 30 kg.
        Assert.Equal(("20.00 W/kg", "1s", "100%", "1.4.2"), (model.WattsPerKilo, model.SmoothingLabel, model.DifficultyLabel, model.AppVersion));
        Assert.StartsWith("https://", model.PrivacyPolicyUrl);
        Assert.StartsWith("https://", model.TermsOfUseUrl);

        var count = saved.Count;
        model.FtpWatts = 800; // clamps to the value it already has: no save
        Assert.Equal(count, saved.Count);
    }

    [Fact]
    public async Task UpdateCheckOffersANewerReleaseOnceAndNeverAnOlderOne()
    {
        await StandInServer.AppAsync();
        var settings = new JsonSettingsStore(Path.Combine(dir, "settings.json"));
        var check = new UpdateCheck(new HttpVersionFeed(StandInServer.Http), new SettingsDismissedUpdateStore(settings));

        // A running version of 0.0.1 is older than the feed's release, so a release is offered and
        // its download link contains its version.
        await check.CheckAsync("0.0.1");
        var release = Assert.NotNull(check.Available);
        Assert.Contains(release.Version, release.DownloadUrl);

        // Dismiss records the offered version in settings, and a second check with the same
        // running version then offers nothing.
        check.Dismiss();
        Assert.Equal(release.Version, settings.Load().DismissedUpdateVersion);
        await check.CheckAsync("0.0.1");
        Assert.Null(check.Available);

        // A separate settings file keeps the dismissal above out of this check, and a running
        // version above the feed's gets nothing.
        var newer = new UpdateCheck(new HttpVersionFeed(StandInServer.Http), new SettingsDismissedUpdateStore(new JsonSettingsStore(Path.Combine(dir, "other.json"))));
        await newer.CheckAsync("999.0.0");
        Assert.Null(newer.Available);
    }

    [Fact]
    public async Task AnUnreachableFeedGivesNoRelease()
    {
        using var offline = new HttpClient(Network.Unreachable());
        // An unreachable host gives null rather than an exception.
        Assert.Null(await new HttpVersionFeed(offline).LatestAsync());
    }

    [Fact]
    public void WindowPlacementLandsWhollyOnAScreenThatExists()
    {
        ScreenArea[] screens = [new(0, 0, 1920, 1040), new(1920, 0, 1280, 1000)];

        var fresh = new WindowPlacement().ClampTo(screens);
        // With no saved position, the 1280 × 800 default is centred on the first screen: (1920 −
        // 1280) / 2 = 320 and (1040 − 800) / 2 = 120.
        Assert.Equal((320, 120, 1280, 800), (fresh.X, fresh.Y, fresh.Width, fresh.Height));

        var onSecond = new WindowPlacement { X = 2700, Y = 500, Width = 800, Height = 700, HasPosition = true }.ClampTo(screens);
        // The window overhangs the second screen, which ends at x 3200 and y 1000, so it moves
        // back to 3200 − 800 = 2400 and 1000 − 700 = 300.
        Assert.Equal((2400, 300), (onSecond.X, onSecond.Y));

        var goneScreen = new WindowPlacement { X = -2500, Y = 100, Width = 2400, Height = 600, HasPosition = true, IsMaximized = true }.ClampTo(screens);
        // A position that is on no screen moves to the left edge at 0, the width is cut to the
        // 1920 px screen, and the maximized flag is kept.
        Assert.Equal((0, 100, 1920, 600, true), (goneScreen.X, goneScreen.Y, goneScreen.Width, goneScreen.Height, goneScreen.IsMaximized));

        var store = new JsonWindowPlacementStore(Path.Combine(dir, "window.json"));
        Assert.Equal(new WindowPlacement(), store.Load());
        store.Save(onSecond);
        Assert.Equal(onSecond, store.Load());
    }

    [Fact]
    public void DiagnosticsLogWritesReadsAndClears()
    {
        // A fixed clock, so the log header's timestamp can be matched exactly.
        var log = new DiagnosticsLog(dir, () => new DateTimeOffset(2026, 12, 1, 8, 0, 0, TimeSpan.Zero));
        log.Write("Startup", new InvalidOperationException("outer", new TimeoutException("inner")));
        log.Write("ble", "trainer dropped");

        var text = log.Read();
        Assert.Contains("=== 2026-12-01T08:00:00.0000000+00:00  Startup ===", text);
        Assert.Contains("--- inner 1: System.TimeoutException: inner", text);
        Assert.Contains("trainer dropped", text);

        log.Clear();
        Assert.Equal(string.Empty, log.Read());
    }

    [Fact]
    public void KeepAwakeHoldsWhileAnyRideHoldsIt()
    {
        var calls = new List<bool>();
        var awake = new KeepAwake(calls.Add);
        var first = awake.Acquire();
        var second = awake.Acquire();
        first.Dispose();
        // A second Dispose of the same handle is ignored, so the callback is not told false while
        // second still holds.
        first.Dispose();
        Assert.Equal([true], calls);
        second.Dispose();
        // The callback gets true only on the first acquire and false only when the last holder
        // lets go.
        Assert.Equal([true, false], calls);
        Assert.Equal(0, awake.Holders);
    }
}
