using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Ai;

/// <summary>Sends Messages API requests to the app's AI proxy.</summary>
public interface IAnthropicMessaging
{
}

public sealed class AnthropicHttpClient(HttpClient http, Func<CancellationToken, Task<string>> idToken) : IAnthropicMessaging
{
}

/// <summary>What the coach knows about the athlete, as a block for prompts.</summary>
public sealed record AthleteContext(string PromptBlock)
{
    public static AthleteContext Build(UserProfile profile, IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();
}

/// <summary>One coach message, and the workout it proposes if any.</summary>
public sealed record ChatProposal(string Text, WorkoutDefinition? Workout);

/// <summary>The answer to one rider message.</summary>
public sealed record ChatTurnResult(ChatProposal? Reply, string? Error);

public sealed class AiWorkoutChatService(IAnthropicMessaging anthropic, Func<DateTimeOffset> clock)
{
    public AiWorkoutChatSession StartSession(int ftpWatts, double tsb, bool hasHistory, AthleteContext athlete) => throw new NotImplementedException();
}

public sealed class AiWorkoutChatSession
{
    public ChatProposal Opener => throw new NotImplementedException();
    public int TurnsRemaining => throw new NotImplementedException();

    public Task<ChatTurnResult> SendAsync(string riderText, CancellationToken cancellation = default) => throw new NotImplementedException();
}

public sealed class AiTrainingPlanService(IAnthropicMessaging anthropic)
{
    public Task<TrainingPlan?> GeneratePlanAsync(
        PlanGoal goal, PlanIntensity intensity, int weeks, int daysPerWeek, int ftpWatts,
        string? athleteContext, DateTimeOffset now, TrainingCalendar calendar,
        CancellationToken cancellation = default) => throw new NotImplementedException();
}

public sealed class RollingWeekPlanner(IAnthropicMessaging anthropic)
{
}

public sealed class EventWeekPlanner(IAnthropicMessaging anthropic)
{
}
