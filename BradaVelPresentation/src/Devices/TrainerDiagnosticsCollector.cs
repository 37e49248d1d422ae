/*
 * Records one ERG session at a time for diagnostics. ERG events start, update and end a session
 * accumulator, and periodic Sample calls feed it power and cadence from the sensor hub. The
 * collector keeps the last commanded target and the outcome of the last control request, and
 * passes them into each new session and into every event and sample. On a Stopped event the
 * session is detached, finalized with the current time and app version, and handed to the save
 * delegate. The save result or any exception is only logged.
 */
using BradaVel.Core.Ble;
using BradaVel.Core.Diagnostics;

namespace BradaVel.Presentation.Devices;

public sealed class TrainerDiagnosticsCollector
{
    private readonly SensorHub hub;
    private readonly Func<string?> trainerName;
    private readonly Func<TrainerControlMode?> controlMode;
    private readonly Func<long> nowMs;
    private readonly string appVersion;
    private readonly Func<TrainerDiagnosticsSession, Task<bool>> save;
    private readonly Action<string>? log;

    private ErgSessionAccumulator? session;
    /// <summary>
    /// This value persists across sessions, so a Started event reuses whatever target was set
    /// before it.
    /// </summary>
    private int lastCommandedTarget;
    private bool lastControlGranted;
    private int? lastControlResultCode;

    public TrainerDiagnosticsCollector(
        SensorHub hub,
        Func<string?> trainerName,
        Func<TrainerControlMode?> controlMode,
        Func<long> nowMs,
        string appVersion,
        Func<TrainerDiagnosticsSession, Task<bool>> save,
        Action<string>? log = null)
    {
        this.hub = hub;
        this.trainerName = trainerName;
        this.controlMode = controlMode;
        this.nowMs = nowMs;
        this.appVersion = appVersion;
        this.save = save;
        this.log = log;
    }

    public bool HasSession => session is not null;

    public void OnErgEvent(ErgEvent ergEvent)
    {
        switch (ergEvent)
        {
            case ErgEvent.Started:
                Begin();
                break;
            case ErgEvent.TargetSet set:
                lastCommandedTarget = set.Watts;
                break;
            case ErgEvent.ControlResponse { RequestOpcode: TrainerControl.RequestControl } response:
                // Only responses to a control request update these fields; responses to other
                // opcodes leave them unchanged.
                lastControlGranted = response.ResultCode == TrainerControl.Success;
                lastControlResultCode = response.ResultCode;
                break;
        }

        // This runs after the switch, so a Started event is also recorded in the session it just
        // created.
        session?.OnErg(ergEvent, lastCommandedTarget);

        if (ergEvent is ErgEvent.Stopped)
        {
            // OnErgEvent returns before the save finishes. EndAsync catches and logs every
            // exception except cancellation.
            _ = EndAsync();
        }
    }

    public void Sample() => session?.OnPower(hub.PowerWatts, hub.Cadence, lastCommandedTarget);

    private void Begin()
    {
        // A second Started without a Stopped replaces the open session, and the old session's data
        // is dropped without being saved.
        if (session is not null)
        {
            log?.Invoke("diagnostics: previous session preempted, discarded");
        }

        var mode = controlMode() switch
        {
            TrainerControlMode.Fec => "FEC",
            TrainerControlMode.WahooLegacy => "WAHOO",
            TrainerControlMode.Ftms => "FTMS",
            _ => "NONE",
        };

        session = new ErgSessionAccumulator(
            nowMs(),
            trainerName(),
            mode,
            hub.TrainerReportsCadence,
            lastCommandedTarget,
            lastControlGranted,
            lastControlResultCode);

        log?.Invoke($"diagnostics: session started, trainer \"{trainerName() ?? "none"}\", control {mode}");
    }

    private async Task EndAsync()
    {
        // These reset even when no session is open, so the next session starts out assuming
        // control was not granted.
        lastControlGranted = false;
        lastControlResultCode = null;

        var active = session;
        if (active is null)
        {
            return;
        }

        // The field is cleared before awaiting the save, so a Started event during the save opens
        // a fresh session instead of preempting this one.
        session = null;

        var record = active.Finalize(nowMs(), appVersion);
        log?.Invoke($"diagnostics: session {record.SessionId} ended, {record.Summary.Samples} samples, {record.Erg.TargetsSent} targets");

        try
        {
            var ok = await save(record);
            log?.Invoke(ok ? "diagnostics: session saved" : "diagnostics: session NOT saved");
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            log?.Invoke($"diagnostics: save threw {ex.GetType().Name}: {ex.Message}");
        }
    }
}
