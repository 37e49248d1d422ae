using BradaVel.Core.Data;

namespace BradaVel.Core.Activity;

/// <summary>The numbers of one ride that a review talks about.</summary>
public sealed record ActivityAnalysis
{
    public static ActivityAnalysis Of(Ride ride) => throw new NotImplementedException();
}

/// <summary>The coach's review of a ride, or why there is none.</summary>
public sealed record ActivityReviewResult(string? Review, string? Error);
