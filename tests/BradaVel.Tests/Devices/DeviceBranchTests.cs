/*
 * Pins the branches of SensorHub's parsing of indoor-bike-data and heart-rate frames, and its
 * power smoothing and staleness. It also pins BleCoordinator against simulated devices: control
 * held by another app, a trainer without a control point, failed connects, mirroring pairings into
 * the profile, and the ERG diagnostics accumulator. Frames are written as dash-separated hex and
 * turned into bytes with Convert.FromHexString. DeviceRig supplies the radio, the simulated
 * trainer and strap, the hub, the saved-device store and the recorded ERG events.
 */
using BleStandIn;
using BradaVel.Core.Ble;
using BradaVel.Core.Data;
using BradaVel.Core.Diagnostics;
using BradaVel.Presentation.Devices;
using BradaVel.Presentation.Settings;
using static BradaVel.Core.Ble.ErgEvent;

namespace BradaVel.Tests.Devices;

public sealed class DeviceBranchTests
{
    /// <summary>
    /// Each row gives a frame and then the power, cadence and trainer-reports-cadence flag the hub
    /// should show after it; a frame cut short inside the power field, or one carrying negative
    /// power, leaves power at zero.
    /// </summary>
    [Theory]
    [InlineData("44-00-B8-0B-A8-00-C8-00", 200, 84, true)]
    [InlineData("45-00-A8-00-C8-00", 200, 84, true)] // bit 0 set: no speed field
    [InlineData("74-00-B8-0B-B4-00-10-27-00-0A-00-2C-01", 300, 90, true)] // 24-bit distance and resistance skipped
    [InlineData("40-00-B8-0B-FA-00", 250, 0, false)]
    [InlineData("44-00-B8-0B-A8-00-C8", 0, 84, true)] // cut short inside the power field
    [InlineData("40-00-B8-0B-F6-FF", 0, 0, false)] // negative power
    [InlineData("44", 0, 0, false)]
    public void IndoorBikeDataFieldsFollowTheFlags(string frame, int watts, int cadence, bool trainerCadence)
    {
        var hub = new SensorHub();
        // The dashes are stripped because FromHexString accepts only hex digits.
        hub.OnIndoorBikeData(Convert.FromHexString(frame.Replace("-", "")));
        Assert.Equal((watts, cadence, trainerCadence), (hub.PowerWatts, hub.Cadence, hub.TrainerReportsCadence));
    }

    /// <summary>
    /// Each row pairs a heart-rate frame with the beats per minute the hub's sample reports; lost
    /// contact or a cut-short value reads as 0.
    /// </summary>
    [Theory]
    [InlineData("00-96", 150)]
    [InlineData("01-2C-01", 300)] // 16-bit value
    [InlineData("06-5A", 90)] // contact detected
    [InlineData("04-5A", 0)] // contact supported but not detected: off the chest
    [InlineData("01-2C", 0)] // 16-bit value cut short
    public void HeartRateMeasurementFollowsItsFlags(string frame, int bpm)
    {
        var hub = new SensorHub();
        hub.OnHeartRateMeasurement(Convert.FromHexString(frame.Replace("-", "")));
        Assert.Equal(bpm, hub.Sample(1, 0).HeartRate);
    }

    [Fact]
    public void PowerIsAveragedOverTheWindowAndReadingsGoStale()
    {
        var now = DateTimeOffset.UnixEpoch;
        // The hub reads time from the injected clock, so moving now drives both the averaging
        // window and the staleness check.
        var hub = new SensorHub(() => now);
        hub.SetSmoothingWindow(2);
        for (var second = 0; second < 3; second++)
        {
            now = DateTimeOffset.UnixEpoch.AddSeconds(second);
            var watts = 100 * (second + 1);
            // The last two bytes hold the watts low byte first, so the three frames carry 100, 200
            // and 300 W, one second apart.
            hub.OnIndoorBikeData([0x45, 0, 0xB4, 0, (byte)watts, (byte)(watts >> 8)]);
        }
        // With a two-second window only the last two readings count: (200 + 300) / 2 = 250.
        Assert.Equal(250, hub.PowerWatts);
        // After four seconds without a frame, power, cadence and the cadence flag all read as
        // absent.
        now = now.AddSeconds(4);
        Assert.Equal((0, 0, false), (hub.PowerWatts, hub.Cadence, hub.TrainerReportsCadence));
    }

    [Fact]
    public async Task ControlHeldByAnotherAppIsRefusedUntilItLetsGo()
    {
        using var rig = new DeviceRig();
        // A second coordinator on the same radio, with its own saved-device file, plays another
        // app; it connects first and so holds control.
        var otherApp = new BleCoordinator(rig.Radio, new SensorHub(),
            new SavedDeviceStore(new JsonKeyValueStore(Path.Combine(rig.Directory, "other.json"))), _ => { }, _ => { });
        await otherApp.ConnectAsync(DeviceType.SmartTrainer, rig.Trainer.Id);
        await rig.Coordinator.ConnectAsync(DeviceType.SmartTrainer, rig.Trainer.Id);
        var control = rig.Coordinator.Trainer!;
        // Our link finds the trainer's FTMS control point but is not granted control.
        Assert.Equal((TrainerControlMode.Ftms, false), (control.Mode, control.CanControl));

        // A grade set without control is kept and flagged for resending instead of reaching the
        // trainer.
        await control.SetSimGradeAsync(3);
        Assert.Equal((true, 0.0), (control.NeedsResendTick, rig.Trainer.GradePercent));
        await otherApp.ForgetAsync(DeviceType.SmartTrainer);
        // Once the other app forgets the trainer, the resend tick gains control and delivers the
        // held 3 % grade.
        await control.ResendTickAsync();
        Assert.Equal((true, false, 3.0), (control.CanControl, control.NeedsResendTick, rig.Trainer.GradePercent));
        // Our two control requests while the trainer was held were refused with code 5; the resend
        // was then granted with 1 and the grade op answered with 1.
        Assert.Equal([new ControlResponse(0, 5), new ControlResponse(0, 5), new ControlResponse(0, 1), new ControlResponse(0x11, 1)], rig.Erg);
    }

    [Fact]
    public async Task ATrainerWithoutAControlPointIsReadButNotCommanded()
    {
        // This trainer has no control point, so the coordinator can read it but not command it.
        using var rig = new DeviceRig(controllable: false);
        Assert.True(await rig.Coordinator.ConnectAsync(DeviceType.SmartTrainer, rig.Trainer.Id));
        var control = rig.Coordinator.Trainer!;
        await control.ConfigureSimPhysicsAsync(75);
        await control.SetSimGradeAsync(6);
        await control.StopWorkoutAsync();
        rig.Trainer.Tick();
        // Physics, grade and stop were all dropped: no writes and no ERG events, yet the trainer's
        // power still reaches the hub.
        Assert.Equal((TrainerControlMode.None, false, false), (control.Mode, control.CanControl, control.NeedsResendTick));
        Assert.Empty(rig.Trainer.ControlPointWrites);
        Assert.Empty(rig.Erg);
        Assert.Equal(rig.Trainer.PowerWatts, rig.Hub.PowerWatts);
    }

    [Fact]
    public async Task ConnectFailsForAnUnreachableDeviceOrOneWithoutTheRolesData()
    {
        using var rig = new DeviceRig();
        // A vanished strap cannot be reached, and the trainer's id asked for as a heart-rate
        // device lacks that role's data; neither attempt leaves a connection, a name or a saved
        // device.
        rig.Strap.Vanish();
        Assert.False(await rig.Coordinator.ConnectAsync(DeviceType.HeartRate, rig.Strap.Id));
        Assert.False(await rig.Coordinator.ConnectAsync(DeviceType.HeartRate, rig.Trainer.Id));
        Assert.Equal((false, null, null), (rig.Coordinator.IsConnected(DeviceType.HeartRate), rig.Coordinator.ConnectedName(DeviceType.HeartRate), rig.Saved.Get(DeviceType.HeartRate)));
    }

    [Fact]
    public async Task OnlyTheCurrentPairingOfAProfileRoleIsMirrored()
    {
        using var rig = new DeviceRig();
        var writes = new List<(DeviceType, string?)>();
        UserProfile? profile = null;
        // The sink records each write and reports success; profile starts null to model a profile
        // that has not loaded yet.
        var sync = new PairedDeviceSync(() => profile, rig.Saved, (role, name) =>
        {
            writes.Add((role, name));
            return Task.FromResult(true);
        }, _ => { });
        rig.Saved.Save(DeviceType.SmartTrainer, new SavedDevice("t1", "Trainer A"));
        await sync.DevicePairedAsync(DeviceType.SmartTrainer, "Trainer A"); // no profile yet
        profile = new UserProfile();
        await sync.DevicePairedAsync(DeviceType.PowerMeter, "Meter"); // the profile keeps no power meter
        await sync.DeviceForgottenAsync(DeviceType.SmartTrainer); // crossed: Trainer A is saved again
        await sync.DevicePairedAsync(DeviceType.SmartTrainer, "Trainer A");
        // Of the four calls, only the last trainer pairing is written.
        Assert.Equal([(DeviceType.SmartTrainer, "Trainer A")], writes);
    }

    [Fact]
    public void TheSessionCountsRefusalsAndTheErrorAgainstCommandedTargets()
    {
        var accumulator = new ErgSessionAccumulator(1000, null, "FTMS", true, 0, true, 1);
        accumulator.OnErg(new TargetSet(200), 200);
        accumulator.OnPower(190, 90, 200);
        accumulator.OnErg(new ControlResponse(0, 5), 200);
        accumulator.OnPower(0, 0, 0);
        var session = accumulator.Finalize(4000, "1.0.0");
        // Two samples average (190 + 0) / 2 = 95 W and (90 + 0) / 2 = 45 rpm.
        Assert.Equal(new DiagnosticsSummary(2, 95, 45, 1), session.Summary);
        // The 10 matches the 200 W target less the 190 W delivered.
        Assert.Equal(new ErgSummary(1, 1, 1, 0, 10), session.Erg);
        // The response with code 5 counts as a refusal, so control is not granted and that code is
        // kept; EndMs is the time passed to Finalize.
        Assert.Equal((false, (int?)5, 4000L), (session.ControlGranted, session.ControlResultCode, session.EndMs));
    }
}
