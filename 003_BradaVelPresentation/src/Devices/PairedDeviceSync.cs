using BradaVel.Core.Ble;
using BradaVel.Core.Data;

namespace BradaVel.Presentation.Devices;

/// <summary>Mirrors pairing and forgetting into the rider's profile.</summary>
public sealed class PairedDeviceSync(
    Func<UserProfile?> profile,
    SavedDeviceStore savedDevices,
    Func<DeviceType, string?, Task<bool>> writePairedName,
    Action<string> log)
{
    public Task DevicePairedAsync(DeviceType role, string name) => throw new NotImplementedException();

    public Task DeviceForgottenAsync(DeviceType role) => throw new NotImplementedException();
}
