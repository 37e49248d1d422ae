using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Devices;

/// <summary>
/// Commands a connected smart trainer in the control protocol of its mode. FTMS is spoken over the
/// Fitness Machine Control Point: one request at a time, each answered by a Response Code (0x80)
/// indication naming the request's op code and a result.
/// </summary>
public sealed class TrainerControl
{
    internal const byte RequestControl = 0x00;
    private const byte SetTargetPower = 0x05;
    private const byte StartOrResume = 0x07;
    private const byte StopOrPause = 0x08;
    private const byte SetIndoorBikeSimulation = 0x11;
    private const byte ResponseCode = 0x80;
    internal const byte Success = 0x01;
    private const byte ControlNotPermitted = 0x05;

    /// <summary>Stop or Pause takes 0x01 to stop (0x02 would only pause).</summary>
    private const byte StopParameter = 0x01;

    /// <summary>
    /// Rolling resistance 0.0040 (units of 0.0001) and wind resistance 0.51 kg/m (units of 0.01): a
    /// road bike on tarmac. FTMS carries no rider mass, so the trainer's own model supplies it.
    /// </summary>
    private const byte RollingResistance = 40;
    private const byte WindResistance = 51;

    /// <summary>A trainer that has not answered by then is taken to have dropped the request.</summary>
    private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(3);

    private readonly IBleConnection connection;
    private readonly Action<ErgEvent> ergTap;
    private readonly Action<string> log;
    private readonly SemaphoreSlim oneAtATime = new(1, 1);
    private TaskCompletionSource<int>? awaiting;
    private int awaitingOpcode = -1;
    private volatile bool granted;
    private volatile bool started;
    private double? unsentGrade;

    private TrainerControl(IBleConnection connection, Action<ErgEvent> ergTap, Action<string> log)
    {
        this.connection = connection;
        this.ergTap = ergTap;
        this.log = log;
        // A link lost mid-workout ends the workout as far as diagnostics are concerned.
        connection.Dropped += (_, _) => ReportStopped();
    }

    public TrainerControlMode Mode { get; private set; }

    /// <summary>True once the trainer has granted control and has not taken it back.</summary>
    public bool CanControl => Mode == TrainerControlMode.Ftms && granted;

    /// <summary>
    /// A grade the trainer has not accepted yet is waiting to be sent again; not while a request is
    /// still out, or ticks faster than a silent trainer's timeout would queue sends without end.
    /// </summary>
    public bool NeedsResendTick => Mode == TrainerControlMode.Ftms && unsentGrade is not null && oneAtATime.CurrentCount > 0;

    /// <summary>
    /// Only a trainer whose Fitness Machine control point takes our subscription is controlled; any
    /// other is recorded with <see cref="TrainerControlMode.None"/>.
    /// </summary>
    internal static async Task<TrainerControl> OpenAsync(IBleConnection connection, Action<ErgEvent> ergTap, Action<string> log)
    {
        var control = new TrainerControl(connection, ergTap, log);
        if (await connection.SubscribeAsync(GattIds.FitnessMachine, GattIds.FitnessMachineControlPoint, control.OnControlPoint))
        {
            control.Mode = TrainerControlMode.Ftms;
            await control.SendAsync([RequestControl]);
        }
        log($"trainer: control {control.Mode}, {(control.CanControl ? "granted" : "not granted")}");
        return control;
    }

    /// <summary>Takes the trainer into a simulation workout on flat road; the rider's weight is logged only (see <see cref="RollingResistance"/>).</summary>
    public async Task ConfigureSimPhysicsAsync(int weightKg)
    {
        if (Mode != TrainerControlMode.Ftms) return;
        log($"trainer: simulation for a {weightKg} kg rider");
        if (!await StartAsync()) return;
        await SendAsync(Simulation(0));
    }

    /// <summary>
    /// ERG: the trainer holds the watts whatever the cadence. The workout's first target starts it;
    /// later ones ask for control again only once it was lost, as <see cref="SetSimGradeAsync"/> does.
    /// </summary>
    public async Task SetTargetPowerAsync(int watts)
    {
        if (Mode != TrainerControlMode.Ftms) return;
        if (started ? !granted && await SendAsync([RequestControl]) != Success : !await StartAsync()) return;
        // Watts as a signed 16-bit value, little-endian.
        await SendAsync([SetTargetPower, (byte)watts, (byte)(watts >> 8)]);
        ergTap(new ErgEvent.TargetSet(watts));
    }

    /// <summary>The grade stays queued for <see cref="ResendTickAsync"/> until the trainer answers success.</summary>
    public async Task SetSimGradeAsync(double percent)
    {
        if (Mode != TrainerControlMode.Ftms) return;
        unsentGrade = percent;
        // Control refused or lost earlier is asked for again before the grade goes out.
        if (!granted && await SendAsync([RequestControl]) != Success) return;
        // A newer grade set meanwhile stays queued.
        if (await SendAsync(Simulation(percent)) == Success && unsentGrade == percent) unsentGrade = null;
    }

    public Task ResendTickAsync() => unsentGrade is { } grade ? SetSimGradeAsync(grade) : Task.CompletedTask;

    public async Task StopWorkoutAsync()
    {
        if (Mode != TrainerControlMode.Ftms) return;
        unsentGrade = null;
        await SendAsync([StopOrPause, StopParameter]);
        ReportStopped();
    }

    /// <summary>
    /// Reports the workout Started once, then asks for control: at the workout's start even while it
    /// is still held, as each diagnostics session records its own grant; later only once lost. Then
    /// Start or Resume. False when control is refused.
    /// </summary>
    private async Task<bool> StartAsync()
    {
        var opening = !started;
        if (opening)
        {
            started = true;
            ergTap(new ErgEvent.Started());
        }
        if ((opening || !granted) && await SendAsync([RequestControl]) != Success) return false;
        await SendAsync([StartOrResume]);
        return true;
    }

    /// <summary>Wind speed 0, then the grade in hundredths of a percent (signed), then the resistances.</summary>
    private static byte[] Simulation(double percent)
    {
        var grade = (short)Math.Clamp(Math.Round(percent * 100), short.MinValue, short.MaxValue);
        return [SetIndoorBikeSimulation, 0, 0, (byte)grade, (byte)(grade >> 8), RollingResistance, WindResistance];
    }

    /// <summary>The trainer's answer, or null when the write failed or no answer came.</summary>
    private async Task<int?> SendAsync(byte[] command)
    {
        await oneAtATime.WaitAsync();
        try
        {
            var answer = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Armed before the write: the indication may arrive before the write call returns.
            awaiting = answer;
            awaitingOpcode = command[0];
            if (!await connection.WriteAsync(GattIds.FitnessMachine, GattIds.FitnessMachineControlPoint, command, withResponse: true))
            {
                log($"trainer: control point write 0x{command[0]:X2} failed");
                return null;
            }
            return await answer.Task.WaitAsync(ResponseTimeout);
        }
        catch (TimeoutException)
        {
            log($"trainer: no answer to 0x{command[0]:X2}");
            return null;
        }
        finally
        {
            awaiting = null;
            awaitingOpcode = -1;
            oneAtATime.Release();
        }
    }

    private void OnControlPoint(byte[] value)
    {
        if (value.Length < 3 || value[0] != ResponseCode) return;
        int requestOpcode = value[1];
        int result = value[2];
        if (requestOpcode == RequestControl)
        {
            granted = result == Success;
        }
        else if (result == ControlNotPermitted)
        {
            // The trainer was reset or another app took over: control has to be asked for again.
            granted = false;
        }
        if (result != Success) log($"trainer: 0x{requestOpcode:X2} answered {result}");
        ergTap(new ErgEvent.ControlResponse(requestOpcode, result));
        if (requestOpcode == awaitingOpcode) awaiting?.TrySetResult(result);
    }

    /// <summary>Also called by the coordinator when it forgets or replaces this trainer's link, so the workout's session is saved.</summary>
    internal void ReportStopped()
    {
        if (!started) return;
        started = false;
        ergTap(new ErgEvent.Stopped());
    }
}
