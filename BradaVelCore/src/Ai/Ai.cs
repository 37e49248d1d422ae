using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Ai;

/// <summary>One message of a conversation: <c>user</c> or <c>assistant</c>, and its text.</summary>
public sealed record AiMessage(string Role, string Text);

/// <summary>A tool the model is made to call, so that its answer comes back as JSON shaped by the schema.</summary>
public sealed record AiTool(string Name, string Description, JsonObject InputSchema);

/// <summary>The model's text, or the input of the tool it was made to call, or why there is neither.</summary>
public sealed record AiAnswer(string? Text, JsonElement? Input, string? Error)
{
    public static AiAnswer Failed(string error) => new(null, null, error);
}

/// <summary>Sends Messages API requests to the app's AI proxy.</summary>
public interface IAnthropicMessaging
{
    /// <summary>With a tool the answer is that tool's input; without one it is text. Failures come back as <see cref="AiAnswer.Error"/>.</summary>
    Task<AiAnswer> SendAsync(string system, IReadOnlyList<AiMessage> messages, AiTool? tool, CancellationToken cancellation = default);
}

/// <summary>
/// Posts Messages API requests to the app's AI proxy, which holds the Anthropic key and admits a
/// rider by the same Firebase ID token the web app sends.
/// </summary>
public sealed class AnthropicHttpClient(HttpClient http, Func<CancellationToken, Task<string>> idToken) : IAnthropicMessaging
{
    private const string Model = "claude-sonnet-4-5";

    /// <summary>Room for a sixteen-week plan; shorter answers stop earlier.</summary>
    private const int MaxTokens = 8192;

    /// <summary>The proxy's Messages endpoint; <c>BRADAVEL_AI_URL</c> points it elsewhere, e.g. at a stand-in.</summary>
    private static Uri Address =>
        new(Environment.GetEnvironmentVariable("BRADAVEL_AI_URL") is { Length: > 0 } url ? url : "https://YOUR_AI_PROXY_HOST/v1/messages");

    public async Task<AiAnswer> SendAsync(string system, IReadOnlyList<AiMessage> messages, AiTool? tool, CancellationToken cancellation = default)
    {
        var body = new JsonObject
        {
            ["model"] = Model,
            ["max_tokens"] = MaxTokens,
            ["system"] = system,
            ["messages"] = new JsonArray([.. messages.Select(m => new JsonObject { ["role"] = m.Role, ["content"] = m.Text })]),
        };
        if (tool is not null)
        {
            body["tools"] = new JsonArray(new JsonObject { ["name"] = tool.Name, ["description"] = tool.Description, ["input_schema"] = tool.InputSchema.DeepClone() });
            body["tool_choice"] = new JsonObject { ["type"] = "tool", ["name"] = tool.Name };
        }

        // Anything but the caller's own cancellation (no token, the network, the proxy, an
        // unreadable answer) is a failed answer the services turn into their own failed result.
        try
        {
            if (await idToken(cancellation) is not { Length: > 0 } token)
            {
                return AiAnswer.Failed("Sign in to use the coach.");
            }

            using var request = new HttpRequestMessage(HttpMethod.Post, Address)
            {
                Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json"),
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            request.Headers.Add("anthropic-version", "2023-06-01");
            using var response = await http.SendAsync(request, cancellation);
            var text = await response.Content.ReadAsStringAsync(cancellation);
            if (!response.IsSuccessStatusCode)
            {
                return AiAnswer.Failed($"The coach is not available right now ({(int)response.StatusCode}).");
            }

            using var document = JsonDocument.Parse(text);
            var root = document.RootElement;
            if (root.GetProperty("stop_reason").GetString() == "refusal")
            {
                return AiAnswer.Failed("The coach declined to answer that.");
            }

            var content = root.GetProperty("content").EnumerateArray().ToList();
            if (tool is not null)
            {
                return content.FirstOrDefault(b => b.GetProperty("type").GetString() == "tool_use" && b.GetProperty("name").GetString() == tool.Name) is { ValueKind: JsonValueKind.Object } call
                    ? new AiAnswer(null, call.GetProperty("input").Clone(), null)
                    : AiAnswer.Failed("The coach did not answer in the expected form.");
            }

            var reply = string.Concat(content.Where(b => b.GetProperty("type").GetString() == "text").Select(b => b.GetProperty("text").GetString())).Trim();
            return reply.Length > 0 ? new AiAnswer(reply, null, null) : AiAnswer.Failed("The coach gave no answer.");
        }
        catch (Exception exception) when (exception is not OperationCanceledException || !cancellation.IsCancellationRequested)
        {
            return AiAnswer.Failed("The coach could not be reached. Check your connection and try again.");
        }
    }
}

/// <summary>What the coach knows about the athlete, as a block for prompts.</summary>
public sealed record AthleteContext(string PromptBlock)
{
    /// <summary>The rider's numbers, today's form, the last four weeks in sum and the latest rides.</summary>
    public static AthleteContext Build(UserProfile profile, IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar)
    {
        var culture = CultureInfo.InvariantCulture;
        var today = calendar.DayOf(now);
        var load = TrainingLoad.Current(rides, now, calendar);
        var recent = rides.Where(r => calendar.DayOfEpochMillis(r.StartedAtMillis) is var day && day <= today && day > today.AddDays(-28)).ToList();
        var text = new StringBuilder()
            .AppendLine(culture, $"Athlete: FTP {profile.FtpWatts} W, weight {profile.WeightKg} kg ({(double)profile.FtpWatts / Math.Max(profile.WeightKg, 1):0.00} W/kg), max heart rate {profile.MaxHr} bpm.")
            .AppendLine(culture, $"Today: {today:dddd yyyy-MM-dd}. Fitness (CTL) {load.Ctl:0}, fatigue (ATL) {load.Atl:0}, form (TSB) {load.Tsb:0}.")
            .AppendLine(culture, $"Last 28 days: {recent.Count} rides, {recent.Sum(r => r.DurationSeconds) / 3600.0:0.0} h, {recent.Sum(RideTraining.Tss):0} TSS.");
        if (rides.Count == 0)
        {
            text.AppendLine("No rides recorded yet.");
        }

        foreach (var ride in rides.OrderByDescending(r => r.StartedAtMillis).Take(5))
        {
            text.AppendLine(culture, $"- {calendar.DayOfEpochMillis(ride.StartedAtMillis):yyyy-MM-dd}: {ride.Name}, {ride.DurationSeconds / 60} min, avg {ride.AvgPowerWatts} W, NP {ride.NormalizedPowerWatts} W, TSS {RideTraining.Tss(ride):0}.");
        }

        return new AthleteContext(text.ToString().TrimEnd());
    }
}

/// <summary>One coach message, and the workout it proposes if any.</summary>
public sealed record ChatProposal(string Text, WorkoutDefinition? Workout);

/// <summary>The answer to one rider message, or why there is none.</summary>
public sealed record ChatTurnResult(ChatProposal? Reply, string? Error);

public sealed class AiWorkoutChatService(IAnthropicMessaging anthropic, Func<DateTimeOffset> clock)
{
    /// <summary>A chat that knows the rider's FTP, form and history; the opener needs no round trip.</summary>
    public AiWorkoutChatSession StartSession(int ftpWatts, double tsb, bool hasHistory, AthleteContext athlete)
    {
        var form = tsb switch
        {
            > 5 => $"You are fresh (form {tsb:+0;-0;0}), a good day for something hard.",
            < -10 => $"You are carrying fatigue (form {tsb:+0;-0;0}), so I would keep it easy today.",
            _ => $"Your form is {tsb:+0;-0;0}, balanced.",
        };
        var opener = (hasHistory ? form : "I have no rides from you yet, so tell me how your riding has been.")
            + " What would you like to ride? Tell me how long you have and how you feel.";
        var system = string.Create(CultureInfo.InvariantCulture, $"""
            You are BradaVel's cycling coach, chatting with a rider on an indoor smart trainer. Today is {clock().ToLocalTime():yyyy-MM-dd}.
            The rider's FTP is {ftpWatts} W and form (TSB) {tsb:0}.
            {athlete.PromptBlock}
            Answer briefly and always with the reply tool. When the rider asks for a workout, or you suggest one, put it in
            "workout" as intervals of whole minutes at a percent of FTP; otherwise leave "workout" out.
            """);
        return new AiWorkoutChatSession(anthropic, system, ftpWatts, new ChatProposal(opener, null));
    }
}

/// <summary>One chat: the opener, the exchanges so far, and how many rider messages are left.</summary>
public sealed class AiWorkoutChatSession
{
    /// <summary>A chat is kept short so that its cost stays bounded; a new chat starts afresh.</summary>
    internal const int MaxTurns = 10;

    private static readonly AiTool ReplyTool = new(
        "reply",
        "The coach's answer to the rider, with a workout when one is proposed.",
        Schemas.Object(
            ("message", Schemas.Text(1200), true),
            ("workout", Schemas.Workout(), false)));

    private readonly IAnthropicMessaging anthropic;
    private readonly string system;
    private readonly int ftpWatts;
    private readonly List<AiMessage> history = [];

    internal AiWorkoutChatSession(IAnthropicMessaging anthropic, string system, int ftpWatts, ChatProposal opener)
    {
        this.anthropic = anthropic;
        this.system = system;
        this.ftpWatts = ftpWatts;
        Opener = opener;
    }

    public ChatProposal Opener { get; }

    public int TurnsRemaining { get; private set; } = MaxTurns;

    /// <summary>A failed turn is not counted and leaves the conversation as it was, so the rider can send again.</summary>
    public async Task<ChatTurnResult> SendAsync(string riderText, CancellationToken cancellation = default)
    {
        if (TurnsRemaining == 0)
        {
            return new ChatTurnResult(null, "This chat has reached its limit. Start a new one to keep going.");
        }

        var asked = new AiMessage("user", riderText);
        var answer = await anthropic.SendAsync(system, [.. history, asked], ReplyTool, cancellation);
        if (answer.Error is { } error)
        {
            return new ChatTurnResult(null, error);
        }

        // A workout is optional, but one that breaks its bounds spoils the whole answer.
        var input = answer.Input.GetValueOrDefault();
        var proposed = Schemas.Property(input, "workout");
        var workout = proposed.ValueKind == JsonValueKind.Undefined ? null : Schemas.Workout(proposed, ftpWatts);
        if (Schemas.Text(input, "message") is not { } message || (proposed.ValueKind != JsonValueKind.Undefined && workout is null))
        {
            return new ChatTurnResult(null, "The coach's answer could not be read. Try again.");
        }

        history.Add(asked);
        history.Add(new AiMessage("assistant", message));
        TurnsRemaining--;
        return new ChatTurnResult(new ChatProposal(message, workout), null);
    }
}

public sealed class AiTrainingPlanService(IAnthropicMessaging anthropic)
{
    private const string System = """
        You are a cycling coach who writes structured training plans for an indoor smart trainer.
        Intervals are whole minutes at a percent of FTP. Build the load over the weeks with an easier week
        every third or fourth week and a lighter last week; keep sessions between 30 and 120 minutes.
        Answer with the propose_plan tool.
        """;

    /// <summary>
    /// Week 1 starts on the first day of the calendar's week, today or the next one. Null when the AI
    /// fails or its answer does not fit: a week count, a session count or a day that is not what was
    /// asked, or a step out of bounds.
    /// </summary>
    public async Task<TrainingPlan?> GeneratePlanAsync(
        PlanGoal goal, PlanIntensity intensity, int weeks, int daysPerWeek, int ftpWatts,
        string? athleteContext, DateTimeOffset now, TrainingCalendar calendar,
        CancellationToken cancellation = default)
    {
        var today = calendar.DayOf(now);
        var start = today.AddDays(((int)calendar.FirstDayOfWeek - (int)today.DayOfWeek + 7) % 7);
        var session = Schemas.Object(
            ("dayOfWeek", Schemas.Integer(1, 7, "ISO weekday, 1 = Monday"), true),
            ("workout", Schemas.Workout(), true));
        var week = Schemas.Object(("sessions", Schemas.Array(session, daysPerWeek, daysPerWeek), true));
        var tool = new AiTool("propose_plan", "The plan: a name and, for each week in order, its sessions on different days.",
            Schemas.Object(("name", Schemas.Text(60), true), ("weeks", Schemas.Array(week, weeks, weeks), true)));
        var prompt = string.Create(CultureInfo.InvariantCulture, $"""
            Write a {weeks}-week plan for the goal "{goal.Label()}" ({Focus(goal)}) at {intensity.Label().ToLowerInvariant()} intensity ({Load(intensity)}),
            {daysPerWeek} sessions a week on different days. Week 1 starts on {start:dddd yyyy-MM-dd}. The rider's FTP is {ftpWatts} W.
            {athleteContext ?? "Nothing is known about the rider's recent riding."}
            """);
        var answer = await anthropic.SendAsync(System, [new AiMessage("user", prompt)], tool, cancellation);
        var input = answer.Input.GetValueOrDefault();
        if (Schemas.Text(input, "name") is not { } name || Schemas.Items(input, "weeks") is not { Count: var count } planWeeks || count != weeks)
        {
            return null;
        }

        var scheduled = new List<ScheduledWorkout>();
        for (var index = 0; index < weeks; index++)
        {
            var days = new HashSet<int>();
            if (Schemas.Items(planWeeks[index], "sessions") is not { } sessions || sessions.Count != daysPerWeek)
            {
                return null;
            }

            foreach (var item in sessions)
            {
                if (Schemas.Number(item, "dayOfWeek") is not { } iso || iso != Math.Floor(iso) || iso is < 1 or > 7 || !days.Add((int)iso)
                    || Schemas.Workout(Schemas.Property(item, "workout"), ftpWatts) is not { } workout)
                {
                    return null;
                }

                var day = start.AddDays(index * 7 + ((int)iso % 7 - (int)calendar.FirstDayOfWeek + 7) % 7);
                scheduled.Add(new ScheduledWorkout { Id = workout.Id, WeekIndex = index, ScheduledDateMillis = Schemas.Millis(day, calendar.TimeZone), Workout = workout });
            }
        }

        return new TrainingPlan
        {
            Id = Guid.NewGuid().ToString("N"),
            Name = name,
            Goal = goal,
            Intensity = intensity,
            Weeks = weeks,
            DaysPerWeek = daysPerWeek,
            FtpAtStart = ftpWatts,
            StartedAtMillis = now.ToUnixTimeMilliseconds(),
            Status = PlanStatus.Active,
            ScheduledWorkouts = [.. scheduled.OrderBy(s => s.ScheduledDateMillis)],
        };
    }

    private static string Focus(PlanGoal goal) => goal switch
    {
        PlanGoal.Ftp => "sweet spot and threshold intervals",
        PlanGoal.Climbing => "long threshold efforts and over-unders",
        PlanGoal.GranFondo => "long endurance rides with tempo blocks",
        _ => "aerobic base, mostly zone 2",
    };

    private static string Load(PlanIntensity intensity) => intensity switch
    {
        PlanIntensity.Easy => "one hard session a week at most",
        PlanIntensity.Hard => "two or three hard sessions a week",
        _ => "about two hard sessions a week",
    };
}

/// <summary>A session the week planners put on one of the days they were given.</summary>
internal sealed record DaySession(DateOnly Day, WorkoutDefinition Workout);

/// <summary>The sessions of a planned stretch of days, or why there are none.</summary>
internal sealed record DayPlan(IReadOnlyList<DaySession>? Sessions, string? Error);

/// <summary>Plans the rest of the rider's week from their recent riding and form.</summary>
public sealed class RollingWeekPlanner(IAnthropicMessaging anthropic)
{
    internal Task<DayPlan> PlanAsync(AthleteContext athlete, int ftpWatts, IReadOnlyList<DateOnly> days, CancellationToken cancellation) =>
        Schemas.PlanDaysAsync(anthropic, string.Create(CultureInfo.InvariantCulture, $"""
            Plan the rider's training from {days[0]:dddd yyyy-MM-dd} to {days[^1]:dddd yyyy-MM-dd}, balancing load and recovery
            from their recent riding and form; leave rest days free. The rider's FTP is {ftpWatts} W.
            {athlete.PromptBlock}
            """), days, ftpWatts, cancellation);
}

/// <summary>Plans the days before a big ride so that the rider arrives fresh and sharp.</summary>
public sealed class EventWeekPlanner(IAnthropicMessaging anthropic)
{
    internal Task<DayPlan> PlanAsync(string summary, IReadOnlyList<double> profile, DateOnly eventDay, AthleteContext athlete, int ftpWatts,
        IReadOnlyList<DateOnly> days, CancellationToken cancellation)
    {
        var climb = profile.Zip(profile.Skip(1), (a, b) => Math.Max(b - a, 0)).Sum();
        return Schemas.PlanDaysAsync(anthropic, string.Create(CultureInfo.InvariantCulture, $"""
            The rider has a big ride on {eventDay:dddd yyyy-MM-dd}: {summary} (about {climb:0} m of climbing).
            Plan the days from {days[0]:dddd yyyy-MM-dd} to {days[^1]:dddd yyyy-MM-dd} so they arrive fresh but sharp: taper the load,
            keep a few short efforts at race pace, rest the day before if needed. The rider's FTP is {ftpWatts} W.
            {athlete.PromptBlock}
            """), days, ftpWatts, cancellation);
    }
}

/// <summary>The JSON schemas the services ask for, and the checks that an answer keeps to them.</summary>
internal static class Schemas
{
    private const string WeekSystem = """
        You are a cycling coach planning sessions on an indoor smart trainer. Intervals are whole minutes at a
        percent of FTP. Put at most one session on a day. Answer with the plan_days tool.
        """;

    public static JsonObject Text(int maxLength) => new() { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = maxLength };

    public static JsonObject Integer(int minimum, int maximum, string? description = null) => description is null
        ? new() { ["type"] = "integer", ["minimum"] = minimum, ["maximum"] = maximum }
        : new() { ["type"] = "integer", ["minimum"] = minimum, ["maximum"] = maximum, ["description"] = description };

    public static JsonObject Array(JsonObject items, int minItems, int maxItems) =>
        new() { ["type"] = "array", ["items"] = items, ["minItems"] = minItems, ["maxItems"] = maxItems };

    public static JsonObject Object(params (string Name, JsonObject Schema, bool Required)[] properties) => new()
    {
        ["type"] = "object",
        ["properties"] = new JsonObject(properties.Select(p => KeyValuePair.Create(p.Name, (JsonNode?)p.Schema))),
        ["required"] = new JsonArray([.. properties.Where(p => p.Required).Select(p => (JsonNode)p.Name)]),
    };

    /// <summary>A workout: a name and one to twelve intervals of 1-60 minutes at 40-150 % of FTP.</summary>
    public static JsonObject Workout() => Object(
        ("name", Text(60), true),
        ("intervals", Array(Object(("durationMinutes", Integer(1, 60), true), ("percentFtp", Integer(40, 150), true)), 1, 12), true));

    /// <summary>The workout of an answer, bound to the FTP; null when it breaks the schema's bounds.</summary>
    public static WorkoutDefinition? Workout(JsonElement workout, int ftpWatts)
    {
        if (Text(workout, "name") is not { } name || Items(workout, "intervals") is not { Count: >= 1 and <= 12 } steps)
        {
            return null;
        }

        var intervals = new List<WorkoutIntervalDef>();
        foreach (var step in steps)
        {
            if (Number(step, "durationMinutes") is not { } minutes || minutes is < 1 or > 60 || Number(step, "percentFtp") is not { } percent || percent is < 40 or > 150)
            {
                return null;
            }

            intervals.Add(new WorkoutIntervalDef { Name = PowerZones.Of(percent).ToString(), DurationSeconds = (int)Math.Round(minutes * 60), TargetPowerPercentFtp = (float)percent });
        }

        return new WorkoutDefinition { Id = Guid.NewGuid().ToString("N"), Name = name, Intervals = [.. intervals] }.WithFtp(ftpWatts);
    }

    /// <summary>Sessions on some of <paramref name="days"/>, each day named by its date and used once.</summary>
    public static async Task<DayPlan> PlanDaysAsync(IAnthropicMessaging anthropic, string prompt, IReadOnlyList<DateOnly> days, int ftpWatts, CancellationToken cancellation)
    {
        var dates = days.Select(d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).ToList();
        var date = new JsonObject { ["type"] = "string", ["enum"] = new JsonArray([.. dates.Select(d => (JsonNode)d)]) };
        var tool = new AiTool("plan_days", "The sessions, at most one a day.",
            Object(("sessions", Array(Object(("date", date, true), ("workout", Workout(), true)), 1, days.Count), true)));
        var answer = await anthropic.SendAsync(WeekSystem, [new AiMessage("user", prompt)], tool, cancellation);
        if (answer.Error is { } error)
        {
            return new DayPlan(null, error);
        }

        var sessions = new List<DaySession>();
        foreach (var item in Items(answer.Input.GetValueOrDefault(), "sessions") ?? [])
        {
            var at = dates.IndexOf(Text(item, "date") ?? "");
            if (at < 0 || sessions.Any(s => s.Day == days[at]) || Workout(Property(item, "workout"), ftpWatts) is not { } workout)
            {
                return new DayPlan(null, "The coach's plan did not fit those days. Try again.");
            }

            sessions.Add(new DaySession(days[at], workout));
        }

        return sessions.Count > 0 ? new DayPlan([.. sessions.OrderBy(s => s.Day)], null) : new DayPlan(null, "The coach planned no sessions. Try again.");
    }

    /// <summary>Local midnight of a day in the rider's zone, as epoch milliseconds.</summary>
    public static long Millis(DateOnly day, TimeZoneInfo zone)
    {
        var midnight = day.ToDateTime(TimeOnly.MinValue);
        return new DateTimeOffset(midnight, zone.GetUtcOffset(midnight)).ToUnixTimeMilliseconds();
    }

    public static JsonElement Property(JsonElement element, string name) =>
        element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var value) ? value : default;

    public static string? Text(JsonElement element, string name) =>
        Property(element, name) is { ValueKind: JsonValueKind.String } value && value.GetString()!.Trim() is { Length: > 0 } text ? text : null;

    public static double? Number(JsonElement element, string name) =>
        Property(element, name) is { ValueKind: JsonValueKind.Number } value ? value.GetDouble() : null;

    public static List<JsonElement>? Items(JsonElement element, string name) =>
        Property(element, name) is { ValueKind: JsonValueKind.Array } value ? [.. value.EnumerateArray()] : null;
}
