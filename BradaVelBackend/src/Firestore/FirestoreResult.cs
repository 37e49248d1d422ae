using System.Diagnostics.CodeAnalysis;

namespace BradaVel.Backend.Firestore;

/// <summary>A value, or the outcome that explains why there is none.</summary>
public sealed class FirestoreResult<T>(T? value, FirestoreOutcome outcome, string? rawError = null)
{
    public T? Value { get; } = value;
    public FirestoreOutcome Outcome { get; } = outcome;
    public string? RawError { get; } = rawError;

    [MemberNotNullWhen(true, nameof(Value))]
    public bool Succeeded => Outcome == FirestoreOutcome.Ok && Value is not null;
}
