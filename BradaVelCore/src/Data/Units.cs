namespace BradaVel.Core.Data;

/// <summary>How distances, speeds and weights are shown; values are stored metric either way.</summary>
public enum Units
{
    Metric,
    Imperial,
}

/// <summary>The day a training week starts on.</summary>
public enum FirstDayOfTheWeek
{
    Monday,
    Sunday,
}
