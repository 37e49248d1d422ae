namespace BradaVel.App.Services;

using Microsoft.UI.Xaml.Controls;

/// <summary>
/// Drives the shell's content frame, which the shell hands over once it is built; before that
/// every call is a no-op that reports false.
/// </summary>
public sealed class NavigationService : INavigationService
{
    private Frame? frame;

    public void Attach(Frame frame) => this.frame = frame;

    public bool Navigate(System.Type page, object? parameter = null) => frame?.Navigate(page, parameter) ?? false;

    public bool GoBack()
    {
        if (!CanGoBack)
        {
            return false;
        }

        frame!.GoBack();
        return true;
    }

    public bool CanGoBack => frame?.CanGoBack ?? false;
}
