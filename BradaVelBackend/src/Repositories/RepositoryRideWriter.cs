using BradaVel.Core.Data;
using BradaVel.Core.Fit;

namespace BradaVel.Backend.Repositories;

/// <summary>Adapts backend rides repo to the core's write-only seam, so
/// <c>FitFileImporter</c> (core) never references the Firestore backend (a
/// seam-at-the-edge - the core depends on the interface, the backend supplies the
/// adapter). Thin: forwards to the <see cref="RideRepository"/> passed in.</summary>
public sealed class RepositoryRideWriter : IRideWriting
{
    private readonly RideRepository rides;

    public RepositoryRideWriter(RideRepository rides) =>
        this.rides = rides;

    public async Task<string> SaveRideAsync(Ride ride)
    {
        var result = await rides.SaveAsync(ride);
        // IRideWriting returns only an id, so a failed save is raised with the outcome name as its
        // message.
        if (!result.Succeeded)
            throw new InvalidOperationException(result.Outcome.ToString());
        // This returns the id from the saved result, not from the ride passed in.
        return result.Value!.Id;
    }

    public async Task DeleteRideAsync(string id)
    {
        var result = await rides.DeleteAsync(id);
        // A failed delete is raised the same way, so the caller never believes the ride is gone.
        if (!result.Succeeded)
            throw new InvalidOperationException(result.Outcome.ToString());
    }
}
