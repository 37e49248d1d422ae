/*
 * Lists five library load outcomes; SignedOut is separate from Offline and Error.
 */
namespace BradaVel.Presentation.Library;

public enum LibraryLoadOutcome { Ok, OkFromCache, Offline, SignedOut, Error }
