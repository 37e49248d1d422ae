using BradaVel.Core.Ble;

namespace BradaVel.Core.Diagnostics;

/// <summary>What the trainer delivered over the session's 1 Hz samples.</summary>
public sealed record DiagnosticsSummary(int Samples, int AveragePowerWatts, int AverageCadence, int ZeroPowerSamples);

/// <summary>
/// How the control conversation went: targets sent, answers received and refused, and how far the
/// delivered power sat from the commanded target on the samples that had one.
/// </summary>
public sealed record ErgSummary(int TargetsSent, int ControlResponses, int RefusedResponses, int LastCommandedTarget, int AverageErrorWatts);

/// <summary>One recorded ERG session, as saved to <c>users/{uid}/trainerDiagnostics/{sessionId}</c>.</summary>
public sealed record TrainerDiagnosticsSession(
    string SessionId,
    long StartMs,
    long EndMs,
    string? TrainerName,
    string ControlMode,
    bool TrainerReportsCadence,
    bool ControlGranted,
    int? ControlResultCode,
    string AppVersion,
    DiagnosticsSummary Summary,
    ErgSummary Erg)
{
    /// <summary>The summaries are nested maps so the console groups them as the record does.</summary>
    public IReadOnlyDictionary<string, object?> ToFirestoreData() => new Dictionary<string, object?>
    {
        ["startMs"] = StartMs,
        ["endMs"] = EndMs,
        ["trainerName"] = TrainerName,
        ["controlMode"] = ControlMode,
        ["trainerReportsCadence"] = TrainerReportsCadence,
        ["controlGranted"] = ControlGranted,
        ["controlResultCode"] = ControlResultCode,
        ["appVersion"] = AppVersion,
        ["summary"] = new Dictionary<string, object?>
        {
            ["samples"] = Summary.Samples,
            ["averagePowerWatts"] = Summary.AveragePowerWatts,
            ["averageCadence"] = Summary.AverageCadence,
            ["zeroPowerSamples"] = Summary.ZeroPowerSamples,
        },
        ["erg"] = new Dictionary<string, object?>
        {
            ["targetsSent"] = Erg.TargetsSent,
            ["controlResponses"] = Erg.ControlResponses,
            ["refusedResponses"] = Erg.RefusedResponses,
            ["lastCommandedTarget"] = Erg.LastCommandedTarget,
            ["averageErrorWatts"] = Erg.AverageErrorWatts,
        },
    };
}

/// <summary>Gathers one ERG session from trainer events and 1 Hz samples.</summary>
public sealed class ErgSessionAccumulator(
    long startMs,
    string? trainerName,
    string controlMode,
    bool trainerReportsCadence,
    int lastCommandedTarget,
    bool controlGranted,
    int? controlResultCode)
{
    private int targetsSent;
    private int controlResponses;
    private int refusedResponses;
    private int samples;
    private long powerSum;
    private long cadenceSum;
    private int zeroPowerSamples;
    private long errorSum;
    private int errorSamples;

    public void OnErg(ErgEvent ergEvent, int commandedTarget)
    {
        lastCommandedTarget = commandedTarget;
        switch (ergEvent)
        {
            case ErgEvent.TargetSet:
                targetsSent++;
                break;
            case ErgEvent.ControlResponse response:
                controlResponses++;
                // Result 1 is the control point's success; anything else is a refusal worth counting.
                if (response.ResultCode != 1) refusedResponses++;
                // A grant won or lost mid-session is what the session ends up with.
                if (response.RequestOpcode == 0)
                {
                    controlGranted = response.ResultCode == 1;
                    controlResultCode = response.ResultCode;
                }
                break;
        }
    }

    public void OnPower(int powerWatts, int cadence, int commandedTarget)
    {
        lastCommandedTarget = commandedTarget;
        samples++;
        powerSum += powerWatts;
        cadenceSum += cadence;
        if (powerWatts == 0) zeroPowerSamples++;
        // Only seconds with a target say anything about how well the trainer holds one.
        if (commandedTarget > 0)
        {
            errorSum += Math.Abs(powerWatts - commandedTarget);
            errorSamples++;
        }
    }

    /// <summary>The id leads with the start time so a user's sessions list in the order they were ridden.</summary>
    public TrainerDiagnosticsSession Finalize(long nowMs, string appVersion) => new(
        $"{startMs}-{Guid.NewGuid():N}"[..24],
        startMs,
        nowMs,
        trainerName,
        controlMode,
        trainerReportsCadence,
        controlGranted,
        controlResultCode,
        appVersion,
        new DiagnosticsSummary(samples, Average(powerSum, samples), Average(cadenceSum, samples), zeroPowerSamples),
        new ErgSummary(targetsSent, controlResponses, refusedResponses, lastCommandedTarget, Average(errorSum, errorSamples)));

    private static int Average(long sum, int count) =>
        count == 0 ? 0 : (int)Math.Round(sum / (double)count, MidpointRounding.AwayFromZero);
}
