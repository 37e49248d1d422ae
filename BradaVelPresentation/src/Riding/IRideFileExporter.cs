/*
 * Exports a Ride using the rider's weight in kilograms, and the result can be null.
 */
using BradaVel.Core.Data;

namespace BradaVel.Presentation.Riding;

public interface IRideFileExporter
{
    string? Export(Ride ride, int riderWeightKg);
}
