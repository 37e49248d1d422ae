using System.Threading;

namespace BradaVel.Presentation.Riding;

/// <summary>
/// Collects holders and keeps the screen on while any are alive. Counted rather
/// than a flag, so the session can acquire per ride without sorting out which
/// one actually switched it off.
/// </summary>
public sealed class KeepAwake(Action<bool> setAwake) : IKeepAwake
{
    private readonly Lock gate = new();
    private int holders;

    /// <summary>How many rides are holding the screen on right now.</summary>
    public int Holders
    {
        get
        {
            using (gate.EnterScope())
            {
                return holders;
            }
        }
    }

    /// <summary>Until the returned handle is disposed, at least one holder exists.</summary>
    public IDisposable Acquire()
    {
        using (gate.EnterScope())
        {
            holders += 1;
            // Only the 0→1 transition switches the screen on, so a second ride holding it causes
            // no extra call.
            if (holders == 1)
            {
                // The callback runs under the lock, which keeps on/off calls in the same order as
                // the count changes.
                setAwake(true);
            }
        }

        return new Holder(this);
    }

    private void Release()
    {
        using (gate.EnterScope())
        {
            // An unmatched release is ignored, so the count never goes negative.
            if (holders == 0)
            {
                return;
            }
            holders -= 1;
            if (holders == 0)
            {
                setAwake(false);
            }
        }
    }

    private sealed class Holder(KeepAwake owner) : IDisposable
    {
        private bool released;

        public void Dispose()
        {
            // Disposing a handle twice releases once. The flag is not locked, so concurrent
            // disposes of one handle are not guarded.
            if (released)
            {
                return;
            }
            released = true;
            owner.Release();
        }
    }
}
