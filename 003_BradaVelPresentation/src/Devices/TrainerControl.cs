namespace BradaVel.Presentation.Devices;

/// <summary>Commands a connected smart trainer in the control protocol of its mode.</summary>
public sealed class TrainerControl
{
    public TrainerControlMode Mode => throw new NotImplementedException();
    public bool CanControl => throw new NotImplementedException();
    public bool NeedsResendTick => throw new NotImplementedException();

    public Task ConfigureSimPhysicsAsync(int weightKg) => throw new NotImplementedException();

    public Task SetSimGradeAsync(double percent) => throw new NotImplementedException();

    public Task ResendTickAsync() => throw new NotImplementedException();

    public Task StopWorkoutAsync() => throw new NotImplementedException();
}
