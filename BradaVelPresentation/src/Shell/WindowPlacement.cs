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
    public WindowPlacement ClampTo(IReadOnlyList<ScreenArea> screens)
    {
        if (screens.Count == 0) return this;
        // The screen holding the window's centre, else the primary: a monitor that was unplugged
        // sends the window home instead of leaving it out of reach.
        var (centreX, centreY) = (X + Width / 2, Y + Height / 2);
        var screen = HasPosition
            ? screens.FirstOrDefault(s => centreX >= s.X && centreX < s.X + s.Width && centreY >= s.Y && centreY < s.Y + s.Height, screens[0])
            : screens[0];
        var width = Math.Min(Width, screen.Width);
        var height = Math.Min(Height, screen.Height);
        // A fresh window is centred; a saved one is nudged just far enough to be wholly visible.
        var x = HasPosition ? Math.Clamp(X, screen.X, screen.X + screen.Width - width) : screen.X + (screen.Width - width) / 2;
        var y = HasPosition ? Math.Clamp(Y, screen.Y, screen.Y + screen.Height - height) : screen.Y + (screen.Height - height) / 2;
        return this with { X = x, Y = y, Width = width, Height = height };
    }
}
