namespace BradaVel.App.Services;

using BradaVel.Backend.Auth;
using Microsoft.UI.Dispatching;

/// <summary>
/// The Firebase session seen from the UI. The session can change off the UI thread (a token
/// refresh that fails inside the realtime listener signs the rider out there), so Changed is
/// passed on through the dispatcher of the thread that built this object.
/// </summary>
public sealed class FirebaseAuthState : IAuthState
{
    private readonly FirebaseAuthSession session;

    /// <summary>Null when built off a UI thread; Changed is then raised where the session raised it.</summary>
    private readonly DispatcherQueue? dispatcher = DispatcherQueue.GetForCurrentThread();

    public FirebaseAuthState(FirebaseAuthSession session)
    {
        this.session = session;
        session.Changed += OnSessionChanged;
    }

    public bool IsSignedIn => session.IsSignedIn;

    public event EventHandler? Changed;

    private void OnSessionChanged(object? sender, EventArgs e)
    {
        if (dispatcher is null || dispatcher.HasThreadAccess)
        {
            Changed?.Invoke(this, EventArgs.Empty);
            return;
        }

        dispatcher.TryEnqueue(() => Changed?.Invoke(this, EventArgs.Empty));
    }
}
