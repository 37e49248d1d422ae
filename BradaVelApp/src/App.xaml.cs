/*
 * Builds one app-wide dependency container when the class's statics are first touched, registering
 * the backend, BLE, AI and presentation services as singletons whose factory lambdas run on first
 * resolve. On launch it connects paired-device sync to the BLE coordinator's events, creates and
 * activates the main window, then starts five fire-and-forget background tasks: session restore,
 * realtime listening, queued ride-write replay, the BLE reconnect loop and a 1 Hz trainer
 * diagnostics sampler. Each background task resolves what it needs from the static provider and
 * catches its own exceptions, sending them to one shared diagnostics log through the Log
 * overloads.
 */
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using BradaVel.App.Services;
using BradaVel.Backend;
using BradaVel.Backend.Auth;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Realtime;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Ai;
using BradaVel.Core.Ble;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Diagnostics;
using SharedCoach = BradaVel.Presentation.Coach;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Presentation.Courses;
using BradaVel.Presentation.Devices;
using BradaVel.Presentation.Library;
using BradaVel.Presentation.Plan;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;
using BradaVel.Presentation.Shell;
using BradaVel.Presentation.History;

namespace BradaVel.App;

public partial class App : Application
{
    /// <summary>
    /// Static initializers run in declaration order, so Diagnostics is still null while
    /// BuildServices runs. This works only because every use of it inside BuildServices sits in a
    /// lambda that reads the field later, when a service is resolved or a note is logged.
    /// </summary>
    public static IServiceProvider Services { get; } = BuildServices();
    /// <summary>
    /// Stays null until OnLaunched creates the main window. It is assigned only there.
    /// </summary>
    public static Window? Window { get; private set; }
    /// <summary>App-wide known-device coordination. Created in
    /// <see cref="WirePairedDevices"/> from the profile repository, saved-device store and BLE coordinator.</summary>
    public static PairedDeviceSync? PairedDevices { get; private set; }
    private static readonly DiagnosticsLog Diagnostics = new();

    private static IServiceProvider BuildServices()
    {
        var services = new ServiceCollection();
        services.AddSingleton<INavigationService, NavigationService>();
        // One app-wide outbound client. CA2000 “disposable created but not disposed”
        // is a conscious app-lifetime shared instance, per HttpClient’s guidance.
#pragma warning disable CA2000
        services.AddSingleton<HttpClient>(_ => new HttpClient());
#pragma warning restore CA2000
        // This single config object is shared by the identity client, Google sign-in, the
        // Firestore client and the realtime listener.
        services.AddSingleton<FirebaseConfig>(_ => FirebaseConfig.Default);
        services.AddSingleton<ITokenStore>(_ => new DpapiTokenStore());
        // The clock is passed as a delegate, so the current time is read on each call rather than
        // fixed at construction.
        services.AddSingleton(sp => new IdentityToolkitClient(
            sp.GetRequiredService<HttpClient>(),
            sp.GetRequiredService<FirebaseConfig>(),
            () => DateTimeOffset.UtcNow));
        services.AddSingleton(sp => new FirebaseAuthSession(
            sp.GetRequiredService<IdentityToolkitClient>(),
            sp.GetRequiredService<ITokenStore>(),
            () => DateTimeOffset.UtcNow));
        services.AddSingleton(_ => GoogleOAuthConfig.Default);
        // OpenInBrowser is passed as a method group, so the sign-in flow opens the provider page
        // through the shell's default browser.
        services.AddSingleton(sp => new GoogleSignIn(
            sp.GetRequiredService<HttpClient>(),
            sp.GetRequiredService<FirebaseConfig>(),
            sp.GetRequiredService<GoogleOAuthConfig>(),
            OpenInBrowser,
            sp.GetRequiredService<IdentityToolkitClient>()));
        // Wraps the same session singleton, so auth state and the repositories always see the same
        // signed-in user.
        services.AddSingleton<IAuthState>(sp => new FirebaseAuthState(sp.GetRequiredService<FirebaseAuthSession>()));
        services.AddSingleton(sp => new FirestoreRestClient(
            sp.GetRequiredService<HttpClient>(),
            sp.GetRequiredService<FirebaseConfig>(),
            sp.GetRequiredService<FirebaseAuthSession>()));
        // Local SQLite document cache + pending-write store make writes offline-first.
        services.AddSingleton<IDocumentCache>(_ => new SqliteDocumentCache(overridePath: null));
        // UserId is passed as a delegate, so the repository reads the current user on every call.
        // A sign-in or sign-out after construction is picked up without rebuilding the repository.
        // The same pattern recurs in each per-user repository below.
        services.AddSingleton(sp => new UserProfileRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            () => sp.GetRequiredService<FirebaseAuthSession>().UserId,
            sp.GetRequiredService<IDocumentCache>()));
        // Real-time propagation of remote changes; started on sign-in (WatchForChangesAsync),
        // separate from the reads.
        services.AddSingleton<IChangeNotifier>(sp => new FirestoreListener(
            sp.GetRequiredService<FirebaseAuthSession>(),
            sp.GetRequiredService<FirebaseConfig>()));
        // RideRepository and SavedWorkoutRepository share this one store of queued offline writes.
        services.AddSingleton<IPendingWriteStore>(_ => new SqlitePendingWriteStore(overridePath: null));
        services.AddSingleton(sp => new RideRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            () => sp.GetRequiredService<FirebaseAuthSession>().UserId,
            sp.GetRequiredService<IDocumentCache>(),
            sp.GetRequiredService<IPendingWriteStore>()));
        services.AddSingleton(sp => new TrainingPlanRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            () => sp.GetRequiredService<FirebaseAuthSession>().UserId,
            sp.GetRequiredService<IDocumentCache>()));
        services.AddSingleton<IPlanDataSource>(sp => new FirestorePlanDataSource(sp.GetRequiredService<TrainingPlanRepository>()));
        services.AddSingleton(sp => new AiTrainingPlanService(
            sp.GetRequiredService<IAnthropicMessaging>()));
        // TimeZoneInfo.Local is read when this factory runs, so the builder keeps the local zone
        // as it was at that moment.
        services.AddSingleton<IPlanBuilder>(sp => new FirestorePlanBuilder(
            sp.GetRequiredService<AiTrainingPlanService>(),
            sp.GetRequiredService<TrainingPlanRepository>(),
            sp.GetRequiredService<RideRepository>(),
            sp.GetRequiredService<UserProfileRepository>(),
            () => DateTimeOffset.UtcNow,
            TimeZoneInfo.Local));
        // Unlike the other per-user repositories, this one is given no document cache.
        services.AddSingleton<INextWorkoutStore>(sp => new NextWorkoutRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            () => sp.GetRequiredService<FirebaseAuthSession>().UserId));
        services.AddSingleton<IRideStore>(sp => new FirestoreRideStore(
            sp.GetRequiredService<RideRepository>(),
            sp.GetRequiredService<UserProfileRepository>(),
            sp.GetRequiredService<TrainingPlanRepository>()));
        // FIT export + keep-awake for the ride screens.
        services.AddSingleton<IRideFileExporter>(_ => new FitFileExporter());
        // The keep-awake helper comes from a factory method rather than a constructor.
        services.AddSingleton<IKeepAwake>(_ => WindowsKeepAwake.Create());
        // BLE radio abstraction — WinRtBleTransport sits behind the interface so app logic stays unit-testable.
        services.AddSingleton<IBleTransport>(_ => new WinRtBleTransport());
        // This device store is shared by the coordinator, the standing connect loop and
        // PairedDeviceSync. It persists through a JSON key-value store.
        services.AddSingleton(_ => new SavedDeviceStore(new JsonKeyValueStore()));
        // SensorHub — app-wide live telemetry bus.
        services.AddSingleton(_ => new SensorHub());
        // Trainer diagnostics: the collector persists session records through the repository.
        services.AddSingleton(sp => new TrainerDiagnosticsRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            () => sp.GetRequiredService<FirebaseAuthSession>().UserId));
        // The collector and BleCoordinator depend on each other. The collector reads the
        // coordinator through lambdas, and the coordinator's ERG tap calls the collector through a
        // lambda. Because both defer GetRequiredService to call time, neither constructor resolves
        // the other, and the container never has to resolve a cycle.
        services.AddSingleton(sp => new TrainerDiagnosticsCollector(
            sp.GetRequiredService<SensorHub>(),
            () => sp.GetRequiredService<BleCoordinator>().ConnectedName(DeviceType.SmartTrainer),
            () => sp.GetRequiredService<BleCoordinator>().Trainer?.Mode,
            () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            AppInfo.Version,
            session => sp.GetRequiredService<TrainerDiagnosticsRepository>().SaveAsync(session),
            note => Log("ble", note)));
        // BleCoordinator — owns one IBleTransport.
        services.AddSingleton(sp => new BleCoordinator(
            sp.GetRequiredService<IBleTransport>(),
            sp.GetRequiredService<SensorHub>(),
            sp.GetRequiredService<SavedDeviceStore>(),
            // diagnostics tap — feeds the trainer diagnostics collector.
            e => sp.GetRequiredService<TrainerDiagnosticsCollector>().OnErgEvent(e),
            note => Log("ble", note)));
        // Standing BLE connect loop: reconnects paired devices.
        services.AddSingleton(sp => new StandingConnectLoop(
            sp.GetRequiredService<IBleTransport>(),
            sp.GetRequiredService<BleCoordinator>(),
            sp.GetRequiredService<SavedDeviceStore>()));
        // Saved workouts — private per-user REST CRUD.
        services.AddSingleton(sp => new SavedWorkoutRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            () => sp.GetRequiredService<FirebaseAuthSession>().UserId,
            sp.GetRequiredService<IDocumentCache>(),
            sp.GetRequiredService<IPendingWriteStore>()));
        services.AddSingleton(sp => new EntitlementRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            () => sp.GetRequiredService<FirebaseAuthSession>().UserId,
            sp.GetRequiredService<IDocumentCache>()));
        services.AddSingleton(sp => new BundledWorkoutRepository(
            sp.GetRequiredService<FirestoreRestClient>(),
            sp.GetRequiredService<IDocumentCache>()));
        // FetchAsync is bound to the single repository instance resolved here, so every catalog
        // fetch goes through that repository and its document cache.
        services.AddSingleton(sp => new BundledWorkoutCatalog(new System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<BundledWorkoutDoc>>>(
            sp.GetRequiredService<BundledWorkoutRepository>().FetchAsync)));
        // GetIdTokenAsync is bound to the session singleton, so each request can ask for the
        // session's current ID token rather than one captured at startup.
        services.AddSingleton<IAnthropicMessaging>(sp => new AnthropicHttpClient(
            sp.GetRequiredService<HttpClient>(),
            new System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<string>>(
                sp.GetRequiredService<FirebaseAuthSession>().GetIdTokenAsync)));
        services.AddSingleton(sp => new AiWorkoutChatService(
            sp.GetRequiredService<IAnthropicMessaging>(),
            () => DateTimeOffset.UtcNow));
        // The AI workout coach is auth-gated with the same Firebase user token the web app uses.
        services.AddSingleton<SharedCoach.ICoachDataSource>(sp => new FirestoreCoachDataSource(
            sp.GetRequiredService<UserProfileRepository>(),
            sp.GetRequiredService<RideRepository>(),
            sp.GetRequiredService<SavedWorkoutRepository>(),
            sp.GetRequiredService<TrainingPlanRepository>(),
            sp.GetRequiredService<INextWorkoutStore>(),
            sp.GetRequiredService<IAnthropicMessaging>(),
            sp.GetRequiredService<AiWorkoutChatService>(),
            () => DateTimeOffset.UtcNow,
            TimeZoneInfo.Local));
        services.AddSingleton(sp => new BundledCourseRepository(sp.GetRequiredService<FirestoreRestClient>(), sp.GetRequiredService<IDocumentCache>()));
        services.AddSingleton(sp => new BundledCourseCatalog(new System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<BundledCourseDoc>>>(
            sp.GetRequiredService<BundledCourseRepository>().FetchAsync)));
        services.AddSingleton(sp => new UserCourseRepository(sp.GetRequiredService<FirestoreRestClient>(), () => sp.GetRequiredService<FirebaseAuthSession>().UserId, sp.GetRequiredService<IDocumentCache>()));
        // The profile delegate loads settings on every call. It falls back to a default
        // UserProfile when no profile is cached, so the data source never gets null.
        services.AddSingleton<IHistoryDataSource>(sp => new FirestoreHistoryDataSource(
            sp.GetRequiredService<RideRepository>(),
            sp.GetRequiredService<UserCourseRepository>(),
            // Rider profile resolved at read time.
            () => sp.GetRequiredService<ISettingsStore>().Load().CachedProfile ?? new UserProfile(),
            () => DateTimeOffset.UtcNow));
        services.AddSingleton<ICourseDataSource>(sp => new FirestoreCourseDataSource(
            sp.GetRequiredService<BundledCourseCatalog>(), sp.GetRequiredService<UserCourseRepository>()));
        services.AddSingleton<ILibraryDataSource>(sp => new FirestoreLibraryDataSource(
            sp.GetRequiredService<BundledWorkoutCatalog>(),
            sp.GetRequiredService<SavedWorkoutRepository>(),
            sp.GetRequiredService<EntitlementRepository>(),
            () => DateTimeOffset.UtcNow));
        services.AddSingleton<ISettingsStore>(sp => new JsonSettingsStore());
        services.AddSingleton<IWindowPlacementStore>(_ => new JsonWindowPlacementStore());
        // Returns the static Diagnostics field instead of constructing a new log.
        services.AddSingleton(_ => Diagnostics);
        services.AddSingleton<IVersionFeed>(sp => new HttpVersionFeed(sp.GetRequiredService<HttpClient>()));
        services.AddSingleton<IDismissedUpdateStore>(sp => new SettingsDismissedUpdateStore(sp.GetRequiredService<ISettingsStore>()));
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// Must run before the coordinator raises Paired or Forgotten, so OnLaunched calls it first.
    /// The sync reads the cached profile from settings and writes pairings back through the profile
    /// repository.
    /// </summary>
    private static void WirePairedDevices()
    {
        var profiles = (UserProfileRepository)Services.GetService(typeof(UserProfileRepository))!;
        var settings = (ISettingsStore)Services.GetService(typeof(ISettingsStore))!;
        var coordinator = (BleCoordinator)Services.GetService(typeof(BleCoordinator))!;
        PairedDevices = new PairedDeviceSync(
            () => settings.Load().CachedProfile,
            (SavedDeviceStore)Services.GetService(typeof(SavedDeviceStore))!,
            async (role, name) => (await profiles.SetPairedDeviceAsync(role, name)).Succeeded,
            note => Log("ble", note));
        // The handlers are synchronous lambdas, so the tasks returned by DevicePairedAsync and
        // DeviceForgottenAsync are not awaited here. PairedDevices was assigned a few lines above,
        // which is what the null-forgiving operator relies on.
        coordinator.Paired += (role, name) => { PairedDevices!.DevicePairedAsync(role, name); };
        coordinator.Forgotten += role => { PairedDevices!.DeviceForgottenAsync(role); };
    }

    public App()
    {
        // Both handlers are attached before InitializeComponent, so a failure there or in later
        // background work reaches the log.
        AppDomain.CurrentDomain.UnhandledException += (_, e) => Log("AppDomain.UnhandledException", e.ExceptionObject as Exception);
        TaskScheduler.UnobservedTaskException += (_, e) => { Log("UnobservedTaskException", e.Exception); };
        // Rethrows by design: a failed InitializeComponent must surface as a launch failure
        // instead of leaving the app running with no window.
        try
        {
            // The try is needed because, without it, a failure here would reach no handler able to
            // log it before launch ends.
            InitializeComponent();
        }
        catch (Exception ex)
        {
            Log("InitializeComponent", ex);
            throw;
        }
        // Handled is left false, so an unhandled XAML exception is logged and then still ends the
        // process.
        UnhandledException += (_, e) => { Log("Application.UnhandledException", e.Exception); e.Handled = false; };
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        try
        {
        // Runs before the window exists, so device events raised during startup already reach
        // PairedDevices.
        WirePairedDevices();
        Window = new MainWindow();
        Window.Activate();
        // Each discarded task catches its own exceptions. A failure in one is logged and does not
        // stop the others or the window.
        _ = RestoreSessionAsync();
        // Live sync: open the realtime listen transport on sign-in, close it on sign-out
        // (watches the session for the app's lifetime).
        _ = WatchForChangesAsync();
        // Replay queued offline writes when signed in (now, and again on every session change).
        _ = FlushPendingWritesAsync();
        // BLE reconnect loop — runs for the app’s lifetime.
        // Per-tick failures are caught in ReconnectDevicesAsync so a sporadic radio error cannot tear the loop down.
        _ = ReconnectDevicesAsync();
        // Trainer diagnostics sampler — 1 Hz.
        _ = SampleTrainerAsync();
        }
        catch (Exception ex)
        {
            // Make a silent launch failure visible in the diagnostics log, then rethrow.
            Log("OnLaunched", ex);
            // Rethrowing keeps a broken launch visible as a launch failure after it has been
            // logged.
            throw;
        }
    }

    /// <summary>Opens the auth provider page in the system browser.</summary>
    private static void OpenInBrowser(System.Uri uri) =>
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.ToString()) { UseShellExecute = true });

    /// <summary>
    /// Subscribes to session changes for the app's lifetime and starts the listener at once if a
    /// user is already signed in. Any failure during setup is logged and the task ends.
    /// </summary>
    private static async Task WatchForChangesAsync()
    {
        try
        {
            var session = (Backend.Auth.FirebaseAuthSession)Services.GetService(typeof(Backend.Auth.FirebaseAuthSession))!;
            var notifier = (Backend.Realtime.IChangeNotifier)Services.GetService(typeof(Backend.Realtime.IChangeNotifier))!;
            session.Changed += async (_, _) =>
            {
                // Stopping first keeps at most one listener open. On sign-out uid is null, so the
                // listener stays stopped. A failure here is logged like one at launch.
                try
                {
                    // Every session change stops the listener first, then restarts it only for a
                    // non-null user.
                    await notifier.StopAsync();
                    var uid = session.UserId;
                    if (uid is not null) await notifier.StartAsync(uid);
                }
                catch (Exception ex) { Log("WatchForChanges", ex); }
            };
            var existing = session.UserId;
            // Covers a session that already has a user when this runs. Later sign-ins are handled
            // by the Changed subscription above.
            if (existing is not null) await notifier.StartAsync(existing);
        }
        catch (Exception ex)
        {
            // Realtime is a bonus; reads still work.
            Log("WatchForChanges", ex);
        }
    }

    /// <summary>
    /// Replays queued ride writes once at launch if a user is signed in, and again on each session
    /// change that leaves a user signed in.
    /// </summary>
    private static async Task FlushPendingWritesAsync()
    {
        try
        {
            var session = (Backend.Auth.FirebaseAuthSession)Services.GetService(typeof(Backend.Auth.FirebaseAuthSession))!;
            var rides = (Backend.Repositories.RideRepository)Services.GetService(typeof(Backend.Repositories.RideRepository))!;
            session.Changed += async (_, _) =>
            {
                // Errors are caught inside the async handler because an exception thrown from an
                // async event handler would otherwise escape unlogged.
                try { if (session.UserId != null) await rides.FlushPendingAsync(); }
                catch (Exception ex) { Log("FlushPendingWrites", ex); }
            };
            if (session.UserId != null) await rides.FlushPendingAsync();
        }
        catch (Exception ex) { Log("FlushPendingWrites", ex); }
    }

    /// <summary>
    /// Both overloads write to the shared static log. One records an exception, the other a plain
    /// note.
    /// </summary>
    internal static void Log(string stage, Exception ex) => Diagnostics.Write(stage, ex);
    internal static void Log(string stage, string note) => Diagnostics.Write(stage, note);

    // The standing BLE connect loop: waits the loop's next delay, then ticks it, forever.
    private static async Task ReconnectDevicesAsync()
    {
        // Resolved once, outside the loop. The same loop instance and its state are reused on
        // every iteration.
        var loop = (StandingConnectLoop)Services.GetService(typeof(StandingConnectLoop))!;
        while (true)
        {
            try
            {
                // NextDelaySeconds is read fresh on each pass, so the loop itself controls the
                // spacing between ticks. A failure in the delay or in TickAsync is logged and the
                // next pass starts as usual.
                await Task.Delay(System.TimeSpan.FromSeconds(loop.NextDelaySeconds));
                await loop.TickAsync();
            }
            catch (Exception ex)
            {
                // Never let one sporadic tick error end the loop — no app would ever reconnect until restart.
                Log("ReconnectDevices", ex);
            }
        }
    }

    // Trainer diagnostics — the 1 Hz sampler.
    private static async Task SampleTrainerAsync()
    {
        var collector = (TrainerDiagnosticsCollector)Services.GetService(typeof(TrainerDiagnosticsCollector))!;
        // A PeriodicTimer does not pile up ticks when Sample runs long, so samples never overlap.
        var timer = new PeriodicTimer(System.TimeSpan.FromSeconds(1));
        try
        {
            // WaitForNextTickAsync returns false only once the timer is disposed. Nothing else
            // disposes it, so this loop runs for the app's lifetime.
            while (await timer.WaitForNextTickAsync())
            {
                // A failing sample is logged and the next tick still runs, so one bad reading
                // cannot stop sampling.
                try { collector.Sample(); }
                catch (Exception ex) { Log("SampleTrainer", ex); }
            }
        }
        finally
        {
            // Releases the timer if the loop ever exits or an exception escapes it.
            timer.Dispose();
        }
    }

    private static async Task RestoreSessionAsync()
    {
        try
        {
            var session = (FirebaseAuthSession)Services.GetService(typeof(FirebaseAuthSession))!;
            // A restore failure is caught and logged below, so the discarded launch task never
            // faults.
            await session.RestoreAsync();
        }
        catch (Exception ex)
        {
            Log("RestoreSession", ex);
        }
    }
}
