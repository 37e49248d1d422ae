namespace BradaVel.Presentation.Shell;

/// <summary>One monitor's work area, in screen pixels.</summary>
public readonly record struct ScreenArea(int X, int Y, int Width, int Height);

/// <summary>Where the main window was last left, saved across runs.</summary>
public sealed record WindowPlacement
{
    public int X { get; init; }
    public int Y { get; init; }
    public int Width { get; init; } = 1280;
    public int Height { get; init; } = 800;
    public bool IsMaximized { get; init; }

    /// <summary>False until a position was saved; a fresh window is centred on the primary screen.</summary>
    public bool HasPosition { get; init; }

    /// <summary>
    /// This placement moved and sized to lie wholly on a screen that exists: the screen it is on,
    /// else the first (primary) one.
    /// </summary>
    public WindowPlacement ClampTo(IReadOnlyList<ScreenArea> screens) => throw new NotImplementedException();
}
