/*
 * Enumerates five coach exchange states, declared from NeedsConsent through Closed.
 */
namespace BradaVel.Presentation.Coach;

public enum CoachState
{
    NeedsConsent,

    Loading,

    Ready,

    Sending,

    Closed,
}
