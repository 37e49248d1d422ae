namespace BradaVel.Core.Workouts;

/// <summary>Who a bundled workout is for: everyone, or Pro riders only.</summary>
public enum WorkoutTier
{
    Catalog,
    Pro,
}

public static class WorkoutTiers
{
    /// <summary>An unknown tier counts as Pro, so a new tier never unlocks content by accident.</summary>
    public static WorkoutTier FromWire(string wire) => wire == "catalog" ? WorkoutTier.Catalog : WorkoutTier.Pro;
}

public static class FocusZones
{
    /// <summary>The zone a bundled workout trains; null for an unknown name.</summary>
    public static PowerZone? FromWire(string wire) => wire switch
    {
        "recovery" => PowerZone.Recovery,
        "endurance" => PowerZone.Endurance,
        "tempo" => PowerZone.Tempo,
        "threshold" => PowerZone.Threshold,
        "vo2max" => PowerZone.VO2Max,
        "anaerobic" => PowerZone.Anaerobic,
        _ => null,
    };
}
