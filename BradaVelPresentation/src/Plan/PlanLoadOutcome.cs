/*
 * Lists five plan load outcomes that match the library outcome cases one for one.
 */
namespace BradaVel.Presentation.Plan;

public enum PlanLoadOutcome { Ok, OkFromCache, Offline, SignedOut, Error }
