/*
 * Lists four plan row states, and Upcoming is the zero default value.
 */
namespace BradaVel.Presentation.Plan;

public enum PlanRowState { Upcoming, Due, Done, Skipped }
