namespace BradaVel.App.Services;

using Microsoft.UI.Xaml.Controls;

/// <summary>
/// Page navigation over a single root <see cref="Frame"/>, plus user-initiated in-app back.
/// </summary>
public interface INavigationService
{
    /// <summary>
    /// Wires up the frame that pages are shown in.
    /// </summary>
    void Attach(Frame frame);

    /// <param name="page">Must be the <see cref="System.Type"/> of a <see cref="Microsoft.UI.Xaml.Controls.Page"/>.</param>
    bool Navigate(System.Type page, object? parameter = null);

    /// <summary>
    /// Goes back one page.
    /// </summary>
    bool GoBack();

    /// <summary>
    /// Lets callers know beforehand whether GoBack has a page to go back to, since GoBack reports
    /// the outcome as a bool.
    /// </summary>
    bool CanGoBack { get; }
}
