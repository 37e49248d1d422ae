using BradaVel.Core.Ai;
using BradaVel.Presentation.Coach;

namespace BradaVel.Backend.Repositories;

/// <summary>Thin pass-through adapter to adapt backend session to the presentation-layer seam. The real session state and proposal tracking lives in the core; this adapter simply exposes it to the presentation layer without duplicating logic.</summary>
public sealed class AiChatSessionAdapter(AiWorkoutChatSession session) : IAiChatSession
{
    public ChatProposal Opener => session.Opener;
    /// <summary>
    /// The adapter holds no state, so this always reflects the core session's current count.
    /// </summary>
    public int TurnsRemaining => session.TurnsRemaining;
    /// <summary>
    /// Text and cancellation pass straight to the core session unchanged.
    /// </summary>
    public Task<ChatTurnResult> SendAsync(
        string riderText,
        CancellationToken cancellation = default
    ) => session.SendAsync(riderText, cancellation);
}
