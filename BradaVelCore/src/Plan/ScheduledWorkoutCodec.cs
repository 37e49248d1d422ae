using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace BradaVel.Core.Plan;

/// <summary>The plan's sessions as the one JSON string field <c>scheduledWorkoutsJson</c>.</summary>
public static class ScheduledWorkoutCodec
{
    /// <summary>Camel-case names; nulls and values worked out from others (a step's zone, a workout's length) are not stored.</summary>
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers =
            {
                info =>
                {
                    foreach (var property in info.Properties.Where(p => p.Set is null))
                    {
                        property.ShouldSerialize = (_, _) => false;
                    }
                },
            },
        },
    };

    /// <summary>Empty for sessions that cannot be read, so one bad plan does not take a screen down.</summary>
    public static IReadOnlyList<ScheduledWorkout> Decode(string json)
    {
        try
        {
            return JsonSerializer.Deserialize<List<ScheduledWorkout>>(json, Options) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }

    public static string Encode(IReadOnlyList<ScheduledWorkout> scheduled) => JsonSerializer.Serialize(scheduled, Options);
}
