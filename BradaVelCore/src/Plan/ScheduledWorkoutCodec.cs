using System.Text.Json;

namespace BradaVel.Core.Plan;

/// <summary>The plan's sessions as the one JSON string field <c>scheduledWorkoutsJson</c>.</summary>
public static class ScheduledWorkoutCodec
{
    /// <summary>Empty for sessions that cannot be read, so one bad plan does not take a screen down.</summary>
    public static IReadOnlyList<ScheduledWorkout> Decode(string json)
    {
        try
        {
            return JsonSerializer.Deserialize<List<ScheduledWorkout>>(json, JsonSerializerOptions.Web) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }

    public static string Encode(IReadOnlyList<ScheduledWorkout> scheduled) => JsonSerializer.Serialize(scheduled, JsonSerializerOptions.Web);
}
