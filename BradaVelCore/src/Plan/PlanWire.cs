namespace BradaVel.Core.Plan;

/// <summary>Wire names and labels of <see cref="PlanGoal"/>.</summary>
public static class PlanGoals
{
    public static PlanGoal? FromWire(string wire) => Wire.From<PlanGoal>(wire);

    public static string ToWire(this PlanGoal goal) => Wire.To(goal);

    public static string Label(this PlanGoal goal) => goal switch
    {
        PlanGoal.Ftp => "Raise FTP",
        PlanGoal.Climbing => "Climbing",
        PlanGoal.GranFondo => "Gran fondo",
        _ => "Endurance",
    };
}

/// <summary>Wire names and labels of <see cref="PlanIntensity"/>.</summary>
public static class PlanIntensities
{
    public static PlanIntensity? FromWire(string wire) => Wire.From<PlanIntensity>(wire);

    public static string ToWire(this PlanIntensity intensity) => Wire.To(intensity);

    public static string Label(this PlanIntensity intensity) => intensity switch
    {
        PlanIntensity.Easy => "Easy",
        PlanIntensity.Hard => "Hard",
        _ => "Balanced",
    };
}

/// <summary>Wire names of <see cref="PlanStatus"/>.</summary>
public static class PlanStatuses
{
    public static PlanStatus? FromWire(string wire) => Wire.From<PlanStatus>(wire);

    public static string ToWire(this PlanStatus status) => Wire.To(status);
}

/// <summary>Wire names of <see cref="PlanKind"/>.</summary>
public static class PlanKinds
{
    public static PlanKind? FromWire(string wire) => Wire.From<PlanKind>(wire);

    public static string ToWire(this PlanKind kind) => Wire.To(kind);
}

/// <summary>The plan enums go over the wire as their names in camel case ("granFondo").</summary>
file static class Wire
{
    public static string To<T>(T value) where T : struct, Enum
    {
        var name = value.ToString();
        return char.ToLowerInvariant(name[0]) + name[1..];
    }

    public static T? From<T>(string wire) where T : struct, Enum =>
        Enum.GetValues<T>().Cast<T?>().FirstOrDefault(v => To(v!.Value) == wire);
}
