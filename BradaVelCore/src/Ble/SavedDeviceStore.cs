namespace BradaVel.Core.Ble;

/// <summary>The device paired in each role, kept across runs so it reconnects on its own.</summary>
public sealed class SavedDeviceStore(IKeyValueStore store)
{
}
