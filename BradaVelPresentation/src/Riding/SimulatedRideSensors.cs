namespace BradaVel.Presentation.Riding;

/// <summary>
/// Keeps the trainer demo alive without real hardware.
/// Deterministic for a seed — every random number is drawn on every call, so a
/// reading never shifts based on what is displayed — which lets the riding
/// screen be snapshot-tested and stops two rides from feeling identical.
/// </summary>
public sealed class SimulatedRideSensors(int seed = 1) : IRideSensors
{
    private const int DefaultTargetWatts = 120;
    private const int DefaultCadence = 84;
    private const int CadenceJitter = 4;
    private const double BaseHeartRate = 95d;
    private const double PowerFollow = 0.25;
    private const double NoiseFraction = 0.06;
    private const double WattsToHeart = 0.32;
    private const double HeartFollow = 0.02;

    private readonly Random random = new(seed);
    private double power = 0;
    private double heartRate = BaseHeartRate;

    /// <summary>One second into a ride that is meant to hold the given power.</summary>
    public RideSensorSample Sample(int elapsedSeconds, int targetWatts)
    {
        // A zero or negative target falls back to 120 W, so the cadence check below always sees a
        // positive target.
        if (targetWatts <= 0)
        {
            targetWatts = DefaultTargetWatts;
        }

        // Power closes a quarter of the gap each second: from 0 toward 120 W it reads 30, 52.5,
        // 69.4…
        power += (targetWatts - power) * PowerFollow;
        // Noise is ±3% of target, about ±3.6 W at 120 W. It is drawn every call so the random
        // sequence stays fixed for a seed.
        double noiseW = (random.NextDouble() - 0.5) * targetWatts * NoiseFraction;
        int watts = Math.Max(0, (int)Math.Round(power + noiseW, MidpointRounding.AwayFromZero));

        int cadence = targetWatts > 0 ? DefaultCadence + random.Next(-CadenceJitter, CadenceJitter + 1) : 0;

        // At 120 W heart rate settles toward 95 + 38.4 = 133.4, closing only 2% of the gap per
        // second, so it lags power by minutes.
        double targetHeart = BaseHeartRate + targetWatts * WattsToHeart;
        heartRate += (targetHeart - heartRate) * HeartFollow;
        return new RideSensorSample(watts, cadence, (int)Math.Round(heartRate, MidpointRounding.AwayFromZero));
    }
}
