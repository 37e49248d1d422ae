using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;

namespace BradaVel.App.Services;

/// <summary>
/// A page's reload, one at a time. The listen stream reports each document on its own, its opening
/// snapshot every ride, so a request that comes while a reload is queued or running only marks one
/// more to run after it: a burst of changes costs two loads, not one per ride.
/// </summary>
public sealed class CoalescedReload(DispatcherQueue queue, Func<Task> reload)
{
    private readonly Lock gate = new();
    private bool busy;
    private bool again;

    /// <summary>Safe from any thread; the reload runs on the page's.</summary>
    public void Request()
    {
        lock (gate)
        {
            again = busy;
            if (busy) return;
            busy = true;
        }

        queue.TryEnqueue(async () =>
        {
            do await reload();
            while (Again());
        });
    }

    private bool Again()
    {
        lock (gate)
        {
            busy = again;
            again = false;
            return busy;
        }
    }
}
