/*
 * Follows whole device jobs through DeviceRig: scanning, pairing, grading and reconnecting a
 * trainer, the standing connect loop's back-off, mirroring pairings into the Firestore profile,
 * recording each trainer workout as a diagnostics session, and riding a debug scenario. The tests
 * hook into the coordinator's Paired and Forgotten events and into the ERG event callbacks.
 * Repositories run against StandInServer, so the saved documents can be read back field by field.
 */
using BradaVel.Backend.Repositories;
using BradaVel.Core.Ble;
using BradaVel.Core.Data;
using BradaVel.Core.Diagnostics;
using BradaVel.Presentation.Debug;
using BradaVel.Presentation.Devices;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;
using BradaVel.Tests.Support;
using static BradaVel.Core.Ble.ErgEvent;

namespace BradaVel.Tests.Devices;

public sealed class DeviceJobTests
{
    [Fact]
    public async Task TrainerIsScannedPairedGradedAndReconnectedAfterADrop()
    {
        using var rig = new DeviceRig();
        var paired = new List<(DeviceType, string)>();
        rig.Coordinator.Paired += (role, name) => paired.Add((role, name));

        // The scan lists the trainer before the strap, each with its signal label.
        var rows = await rig.Coordinator.ScanAsync(TimeSpan.FromMilliseconds(10));
        Assert.Equal([(DeviceType.SmartTrainer, rig.Trainer.Name, "Good signal"), (DeviceType.HeartRate, rig.Strap.Name, "Fair signal")],
            rows.Select(r => (r.Role, r.Name, r.SignalLabel)));
        foreach (var row in rows) Assert.True(await rig.Coordinator.ConnectAsync(row.Role, row.Id));
        // Paired fires once for each successful connect, in the order of the connects.
        Assert.Equal([(DeviceType.SmartTrainer, rig.Trainer.Name), (DeviceType.HeartRate, rig.Strap.Name)], paired);

        var control = rig.Coordinator.Trainer!;
        Assert.True(control.CanControl);
        await control.ConfigureSimPhysicsAsync(75);
        await control.SetSimGradeAsync(-2.5);
        // Op 0x11: wind 0, grade -250 (hundredths, little-endian), Crr 0.0040, Cw 0.51.
        Assert.Equal(new byte[] { 0x11, 0, 0, 0x06, 0xFF, 40, 51 }, rig.Trainer.ControlPointWrites[^1]);
        Assert.Equal((true, -2.5), (rig.Trainer.IsRunning, rig.Trainer.GradePercent));
        rig.Trainer.Tick();
        rig.Strap.Tick();
        // After one tick of each device, the hub's sample carries the trainer's power, a cadence
        // of 90 and a heart rate of 120.
        Assert.Equal(new RideSensorSample(rig.Trainer.PowerWatts, 90, 120), rig.Hub.Sample(1, 0));

        // Dropping the links clears the coordinator's trainer control.
        rig.Trainer.DropLinks();
        Assert.Null(rig.Coordinator.Trainer);
        // One loop tick reconnects from the saved store and builds a new control object, which
        // regains control.
        var loop = new StandingConnectLoop(rig.Radio, rig.Coordinator, rig.Saved);
        await loop.TickAsync();
        Assert.NotSame(control, rig.Coordinator.Trainer);
        Assert.True(rig.Coordinator.Trainer!.CanControl);
        // Reconnecting does not raise Paired again.
        Assert.Equal(2, paired.Count);
        // Every control-point response in the trace, before and after the drop, carries result 1,
        // so none was refused.
        Assert.Equal(
            [new ControlResponse(0, 1), new Started(), new ControlResponse(0, 1), new ControlResponse(7, 1), new ControlResponse(0x11, 1), new ControlResponse(0x11, 1), new Stopped(), new ControlResponse(0, 1)],
            rig.Erg);
        // What was paired survives a restart: a fresh store over the same file.
        Assert.Equal(new SavedDevice(rig.Trainer.Id, rig.Trainer.Name), new SavedDeviceStore(new JsonKeyValueStore(rig.StorePath)).Get(DeviceType.SmartTrainer));
    }

    [Fact]
    public async Task TheLoopBacksOffWhileASavedDeviceStaysAway()
    {
        using var rig = new DeviceRig();
        await rig.Coordinator.ConnectAsync(DeviceType.SmartTrainer, rig.Trainer.Id);
        await rig.Coordinator.ConnectAsync(DeviceType.HeartRate, rig.Strap.Id);
        var loop = new StandingConnectLoop(rig.Radio, rig.Coordinator, rig.Saved);
        // The trainer vanishes for good, while the strap only loses its link and can be reached
        // again.
        rig.Trainer.Vanish();
        rig.Strap.DropLinks();
        var delays = new List<double>();
        // Each tick that leaves a saved device away doubles the delay, from 4 s up to a 60 s cap.
        for (var i = 0; i < 6; i++)
        {
            await loop.TickAsync();
            delays.Add(loop.NextDelaySeconds);
        }
        Assert.Equal([4, 8, 16, 32, 60, 60], delays);
        // The trainer staying away does not keep the strap from coming back.
        Assert.True(rig.Coordinator.IsConnected(DeviceType.HeartRate));

        rig.Trainer.Reappear();
        // With the radio off, the tick cannot connect even though the trainer is back.
        rig.Radio.Radio = BleRadio.Off;
        await loop.TickAsync();
        Assert.False(rig.Coordinator.IsConnected(DeviceType.SmartTrainer));
        rig.Radio.Radio = BleRadio.On;
        await loop.TickAsync();
        // Once everything is connected, the delay falls to 2 s.
        Assert.Equal((true, 2.0), (rig.Coordinator.IsConnected(DeviceType.SmartTrainer), loop.NextDelaySeconds));
    }

    [Fact]
    public async Task PairingAndForgettingAreMirroredIntoTheProfile()
    {
        var rider = await StandInServer.NewRiderAsync();
        var profiles = new UserProfileRepository(rider.Firestore, () => rider.Session.UserId);
        using var rig = new DeviceRig();
        // The profile getter returns an empty profile each time, so every pairing may be mirrored,
        // and the sink writes through the repository.
        var sync = new PairedDeviceSync(() => new UserProfile(), rig.Saved,
            async (role, name) => (await profiles.SetPairedDeviceAsync(role, name)).Succeeded, _ => { });
        // The handlers collect the mirroring tasks so the test can await the writes before reading
        // the document.
        var mirrored = new List<Task>();
        rig.Coordinator.Paired += (role, name) => mirrored.Add(sync.DevicePairedAsync(role, name));
        rig.Coordinator.Forgotten += role => mirrored.Add(sync.DeviceForgottenAsync(role));
        var user = $"users/{rider.Uid()}";

        await rig.Coordinator.ConnectAsync(DeviceType.SmartTrainer, rig.Trainer.Id);
        await Task.WhenAll(mirrored);
        Assert.Equal(rig.Trainer.Name, (await rider.Firestore.GetAsync(user)).Value!.Fields["pairedTrainerName"]);

        await rig.Coordinator.ForgetAsync(DeviceType.SmartTrainer);
        await Task.WhenAll(mirrored);
        // Forgetting the trainer writes null into the same profile field.
        Assert.Null((await rider.Firestore.GetAsync(user)).Value!.Fields["pairedTrainerName"]);
        // Forgetting also disconnects the trainer and removes its saved device.
        Assert.Equal((false, (SavedDevice?)null), (rig.Coordinator.IsConnected(DeviceType.SmartTrainer), rig.Saved.Get(DeviceType.SmartTrainer)));
    }

    [Fact]
    public async Task EachWorkoutOnTheTrainerIsRecordedAndSavedAsADiagnosticsSession()
    {
        var rider = await StandInServer.NewRiderAsync();
        var repository = new TrainerDiagnosticsRepository(rider.Firestore, () => rider.Session.UserId);
        // The rig needs collector.OnErgEvent before the coordinator exists, so coordinator is set
        // afterwards; the lambdas read it only when they are called.
        BleCoordinator? coordinator = null;
        TrainerDiagnosticsSession? recorded = null;
        // saving always holds the latest save task, and recorded holds the session that was passed
        // to it.
        Task<bool>? saving = null;
        var hub = new SensorHub();
        var collector = new TrainerDiagnosticsCollector(
            hub,
            () => coordinator!.ConnectedName(DeviceType.SmartTrainer),
            () => coordinator!.Trainer?.Mode,
            () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            "9.9.9",
            session => saving = repository.SaveAsync(recorded = session));
        using var rig = new DeviceRig(hub, collector.OnErgEvent);
        coordinator = rig.Coordinator;

        await coordinator.ConnectAsync(DeviceType.SmartTrainer, rig.Trainer.Id);
        await coordinator.Trainer!.ConfigureSimPhysicsAsync(70);
        await coordinator.Trainer.SetSimGradeAsync(4);
        for (var second = 0; second < 3; second++)
        {
            rig.Trainer.Tick();
            collector.Sample();
        }
        // Stopping the workout ends the session and hands it to the save callback.
        await coordinator.Trainer.StopWorkoutAsync();

        Assert.True(await saving!);
        // After the save the collector holds no open session.
        Assert.False(collector.HasSession);
        var fields = (await rider.Firestore.GetAsync($"users/{rider.Uid()}/trainerDiagnostics/{recorded!.SessionId}")).Value!.Fields;
        Assert.Equal((rig.Trainer.Name, "FTMS", true, "9.9.9"), (fields["trainerName"], fields["controlMode"], fields["controlGranted"], fields["appVersion"]));
        var summary = (IReadOnlyDictionary<string, object?>)fields["summary"]!;
        var erg = (IReadOnlyDictionary<string, object?>)fields["erg"]!;
        // Three samples average to the trainer's steady power and to 90 rpm.
        Assert.Equal((3L, (long)rig.Trainer.PowerWatts, 90L), (summary["samples"], summary["averagePowerWatts"], summary["averageCadence"]));
        // Control, start, physics, grade and stop were each answered, none refused.
        Assert.Equal((5L, 0L), (erg["controlResponses"], erg["refusedResponses"]));

        // A second workout on the same link, in ERG, ends with the trainer forgotten mid-workout.
        await coordinator.Trainer.SetTargetPowerAsync(200);
        rig.Trainer.Tick();
        collector.Sample();
        await coordinator.ForgetAsync(DeviceType.SmartTrainer);
        // Forgetting the trainer mid-workout still closes the ERG session and saves it, replacing
        // saving with the new task.
        Assert.True(await saving);
        // Op 0x05: 200 W little-endian, held by the trainer; control, start and target answered.
        Assert.Equal(new byte[] { 0x05, 200, 0 }, rig.Trainer.ControlPointWrites[^1]);
        // The second session records control as granted and a 200 W average power.
        Assert.Equal((true, 200, new ErgSummary(1, 3, 0, 200, 0)), (recorded.ControlGranted, recorded.Summary.AveragePowerWatts, recorded.Erg));
    }

    [Fact]
    public void ADebugScenarioIsRiddenThroughTheActuator()
    {
        var debug = new DebugViewModel(() => 250);
        debug.Load();
        // The list shows one row per scenario, with the same ids and names in the same order.
        Assert.Equal(debug.Scenarios.Select(s => (s.Id, s.Name)), debug.Rows.Select(r => (r.Id, r.Name)));
        var scenario = debug.Find("stop-pedaling")!;
        var trainer = new SimulatedTrainer();
        var ride = new RideHudViewModel(scenario.Workout, 250, trainer, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        var finished = false;
        // The actuator acts on both the simulated trainer and the ride, and its callback sets
        // finished.
        var actuator = new ScenarioActuator(ride, trainer, () => finished = true);

        // After 20 ticks the scenario's target reads 163 and power sits near it.
        for (var second = 0; second < 20; second++) ride.Tick();
        Assert.Equal("163", ride.Target);
        Assert.InRange(int.Parse(ride.Power), 150, 176);
        // Stopping pedalling zeroes power and cadence on the very next tick.
        actuator.StopPedaling();
        ride.Tick();
        Assert.Equal(("0", "0"), (ride.Power, ride.Cadence));
        // On the first tick after resuming, power reads only 30 to 50 W.
        actuator.ResumePedaling();
        ride.Tick();
        Assert.InRange(int.Parse(ride.Power), 30, 50);
        // Finish runs the callback given to the actuator.
        actuator.Finish();
        Assert.True(finished);
    }
}
