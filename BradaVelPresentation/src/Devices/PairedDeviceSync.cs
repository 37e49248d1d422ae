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
    public Task DevicePairedAsync(DeviceType role, string name) => MirrorAsync(role, name);

    /// <summary>A null name is how the profile unpairs a role.</summary>
    public Task DeviceForgottenAsync(DeviceType role) => MirrorAsync(role, null);

    private async Task MirrorAsync(DeviceType role, string? name)
    {
        // Roles the profile keeps no name for stay on this machine only.
        if (UserProfile.PairedNameField(role) is null) return;
        if (profile() is null)
        {
            log($"{role}: no profile yet, pairing kept on this machine");
            return;
        }
        // The app runs these unawaited, so a pairing and a forget can cross: only what is saved now is mirrored.
        if (savedDevices.Get(role)?.Name != name) return;
        var written = await writePairedName(role, name);
        log(written ? $"{role}: profile now shows {name ?? "no device"}" : $"{role}: profile not updated");
    }
}
