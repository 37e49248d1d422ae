/*
 * Lists six plan wizard states, and Choosing comes first, which makes it the default value.
 */
namespace BradaVel.Presentation.Plan;

public enum PlanWizardState { Choosing, Generating, Proposed, Saving, Saved, Failed }
