/*
 * Lists four save outcomes, so a save can end queued rather than only saved or failed.
 */
namespace BradaVel.Presentation.Riding;

public enum RideStoreOutcome { Saved, Queued, SignedOut, Failed }
