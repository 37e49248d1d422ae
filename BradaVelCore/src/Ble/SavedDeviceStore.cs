namespace BradaVel.Core.Ble;

/// <summary>A remembered peripheral: the id the radio reconnects by and the name the screens show.</summary>
public sealed record SavedDevice(string Id, string Name);

/// <summary>The device paired in each role, kept across runs so it reconnects on its own.</summary>
public sealed class SavedDeviceStore(IKeyValueStore store)
{
    /// <summary>Null when nothing is paired in the role, or when only half a record survived.</summary>
    public SavedDevice? Get(DeviceType role) =>
        store.GetString(IdKey(role)) is { } id && store.GetString(NameKey(role)) is { } name
            ? new SavedDevice(id, name)
            : null;

    /// <summary>Pairing a new device in a role replaces the one remembered there.</summary>
    public void Save(DeviceType role, SavedDevice device)
    {
        store.SetString(IdKey(role), device.Id);
        store.SetString(NameKey(role), device.Name);
    }

    public void Forget(DeviceType role)
    {
        store.Remove(IdKey(role));
        store.Remove(NameKey(role));
    }

    // The role's enum name is the persisted key, so renaming a role would orphan its saved device.
    private static string IdKey(DeviceType role) => $"device.{role}.id";

    private static string NameKey(DeviceType role) => $"device.{role}.name";
}
