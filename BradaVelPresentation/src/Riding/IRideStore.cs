/*
 * Saves a ride or an FTP value, and each save reports a RideStoreOutcome instead of a plain bool.
 */
using BradaVel.Core.Data;

namespace BradaVel.Presentation.Riding;

public interface IRideStore
{
    Task<RideStoreOutcome> SaveAsync(Ride ride, CancellationToken cancellation = default);

    Task<RideStoreOutcome> SaveFtpAsync(int ftpWatts, CancellationToken cancellation = default);
}
