namespace BradaVel.Presentation.Riding;

/// <summary>
/// Keeps the machine awake during a ride until the token is disposed.
/// </summary>
public interface IKeepAwake
{
    /// <summary>The returned token releases it.</summary>
    IDisposable Acquire();
}
