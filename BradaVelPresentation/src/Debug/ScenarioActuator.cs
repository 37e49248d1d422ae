/*
 * Routes each scenario command to one of three collaborators: interval skips go to the ride
 * session, pedaling, ERG and heart-rate toggles go to the simulated trainer, and finishing runs
 * the supplied callback. It keeps no state beyond those references.
 */
using BradaVel.Core.Debug;
using BradaVel.Presentation.Riding;

namespace BradaVel.Presentation.Debug;

/// <summary>
/// Drives a live ride from a scenario: the ride session, the simulated trainer and the ride screen.
/// </summary>
public sealed class ScenarioActuator : IScenarioActuator
{
    private readonly RideHudViewModel session;
    private readonly SimulatedTrainer trainer;
    private readonly Action onFinish;

    public ScenarioActuator(RideHudViewModel session, SimulatedTrainer trainer, Action onFinish)
    {
        this.session = session;
        this.trainer = trainer;
        this.onFinish = onFinish;
    }

    public void SkipInterval() => session.SkipInterval();

    /// <summary>
    /// With ERG off, the trainer aims at its fixed free-ride output instead of the loaded target.
    /// </summary>
    public void SetErg(bool enabled) => trainer.ErgEnabled = enabled;

    public void StopPedaling() => trainer.StopPedaling();

    public void ResumePedaling() => trainer.ResumePedaling();

    /// <summary>
    /// Only the caller's callback ends the ride; the session itself is not touched here.
    /// </summary>
    public void Finish() => onFinish();

    public void DropHeartRate() => trainer.DropHeartRate();

    public void RestoreHeartRate() => trainer.RestoreHeartRate();
}
