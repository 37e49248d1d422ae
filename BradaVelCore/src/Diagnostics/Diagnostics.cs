using BradaVel.Core.Ble;

namespace BradaVel.Core.Diagnostics;

public sealed record DiagnosticsSummary(int Samples);

public sealed record ErgSummary(int TargetsSent);

/// <summary>One recorded ERG session, as saved to <c>users/{uid}/trainerDiagnostics/{sessionId}</c>.</summary>
public sealed record TrainerDiagnosticsSession(string SessionId, DiagnosticsSummary Summary, ErgSummary Erg)
{
    public IReadOnlyDictionary<string, object?> ToFirestoreData() => throw new NotImplementedException();
}

/// <summary>Gathers one ERG session from trainer events and 1 Hz samples.</summary>
public sealed class ErgSessionAccumulator(
    long startMs,
    string trainerName,
    string controlMode,
    bool trainerReportsCadence,
    int lastCommandedTarget,
    bool controlGranted,
    int? controlResultCode)
{
    public void OnErg(ErgEvent ergEvent, int commandedTarget) => throw new NotImplementedException();

    public void OnPower(int powerWatts, int cadence, int commandedTarget) => throw new NotImplementedException();

    public TrainerDiagnosticsSession Finalize(long nowMs, string appVersion) => throw new NotImplementedException();
}
