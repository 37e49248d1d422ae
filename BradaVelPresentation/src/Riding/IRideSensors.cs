/*
 * Produces one sensor sample for a given elapsed second and target wattage.
 */
namespace BradaVel.Presentation.Riding;

public interface IRideSensors
{
    RideSensorSample Sample(int elapsedSeconds, int targetWatts);
}
