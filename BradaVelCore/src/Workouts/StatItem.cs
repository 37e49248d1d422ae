namespace BradaVel.Core.Workouts;

/// <summary>One labelled value in a metrics grid.</summary>
/// <param name="Value">"186", "1:12:03", "22.4".</param>
/// <param name="Label">"bpm avg", "moving", "km/h".</param>
public sealed record StatItem(string Value, string Label);
