namespace BradaVel.Presentation.Riding;

/// <summary>
/// One second of readings. The grouping is the contract: the live screen, the
/// chart, the graph scrubber and the saved profile must all read the same
/// three values together, or they can describe three different instants.
/// </summary>
public readonly record struct RideSensorSample(int PowerWatts, int Cadence, int HeartRate);
