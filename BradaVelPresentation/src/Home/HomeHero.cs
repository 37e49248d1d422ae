namespace BradaVel.Presentation.Home;

public enum HomeHero
{
    /// <summary>
    /// Only one hero shows on the home screen at a time.
    /// </summary>
    Suggestion,
    Queued,
    PlanSession,
    RestDay,
    /// <summary>There is an event and it is today.</summary>
    EventDay,
    /// <summary>The day after an event, and only that day.</summary>
    AfterEvent,
    Recap,
}
