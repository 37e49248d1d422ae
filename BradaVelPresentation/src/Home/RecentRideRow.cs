namespace BradaVel.Presentation.Home;

/// <summary>One of the last rides on the home screen, as display text.</summary>
public sealed record RecentRideRow(string When, string Name, string Stats, string Kind);
