namespace BradaVel.App.Services;

using System.Runtime.InteropServices;
using BradaVel.Presentation.Riding;

/// <summary>
/// Keeps the display and the machine awake through a ride by telling Windows the thread needs
/// them. The request is continuous, so it holds until cleared rather than needing a repeat; Windows
/// ties it to the calling thread, and rides acquire and release it on the UI thread.
/// </summary>
public static class WindowsKeepAwake
{
    private const uint EsContinuous = 0x80000000;
    private const uint EsSystemRequired = 0x00000001;
    private const uint EsDisplayRequired = 0x00000002;

    public static IKeepAwake Create() => new KeepAwake(awake =>
        SetThreadExecutionState(awake ? EsContinuous | EsSystemRequired | EsDisplayRequired : EsContinuous));

    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint flags);
}
