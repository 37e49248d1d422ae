/*
 * Declares a chat session that exposes an opening proposal and a count of remaining turns, and
 * sends rider text asynchronously to get a ChatTurnResult.
 */
using BradaVel.Core.Ai;

namespace BradaVel.Presentation.Coach;

public interface IAiChatSession
{
    ChatProposal Opener { get; }
    int TurnsRemaining { get; }
    Task<ChatTurnResult> SendAsync(string riderText, CancellationToken cancellation = default);
}
