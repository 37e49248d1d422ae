using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Windows.Storage.Pickers;
using BradaVel.App.Services;
using BradaVel.Backend.Realtime;
using BradaVel.Presentation.History;

namespace BradaVel.App.Views;

/// <summary>
/// The rider's rides by month, newest first, with .fit import; a ride opens its detail. Rides
/// changed on another client reload the list while the page is shown.
/// </summary>
public sealed partial class HistoryPage : Page
{
    private readonly CoalescedReload reloads;
    private HistoryViewModel? model;

    public HistoryPage()
    {
        InitializeComponent();
        reloads = new CoalescedReload(DispatcherQueue, LoadAsync);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        model = new HistoryViewModel(Get<IHistoryDataSource>(), () => DateTimeOffset.UtcNow);
        Get<IChangeNotifier>().Changed += OnChanged;
        reloads.Request();
    }

    private async Task LoadAsync()
    {
        if (model is null)
        {
            return;
        }

        await model.LoadAsync();
        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;
        ImportButton.Visibility = model.CanImport ? Visibility.Visible : Visibility.Collapsed;
        Render();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        Get<IChangeNotifier>().Changed -= OnChanged;
    }

    /// <summary>
    /// The listener raises this on its own background loop; the reload is queued onto the page's
    /// thread, one at a time.
    /// </summary>
    private void OnChanged(object? sender, string collection)
    {
        if (collection == "rides")
        {
            reloads.Request();
        }
    }

    /// <summary>
    /// An empty status leaves the bar as it is, so the reload that follows an import (the
    /// listener reporting the new ride) does not close the import's message.
    /// </summary>
    private void Render()
    {
        if (model is null)
        {
            return;
        }

        RideCountText.Text = model.RideCount == 1 ? "1 ride" : $"{model.RideCount} rides";
        if (model.Status.Length > 0)
        {
            ShowStatus(InfoBarSeverity.Informational, model.Status);
        }

        MonthsPanel.Children.Clear();
        foreach (var month in model.Months)
        {
            MonthsPanel.Children.Add(new TextBlock { Text = month.Title, Style = (Style)Application.Current.Resources["SubtitleTextBlockStyle"] });
            MonthsPanel.Children.Add(new TextBlock { Text = month.Totals, Style = (Style)Application.Current.Resources["CaptionTextBlockStyle"] });
            // Items are plain text; the selected index picks the ride back out of the month.
            var rides = new ListView
            {
                SelectionMode = ListViewSelectionMode.Single,
                ItemsSource = month.Rides.Select(row => $"{row.When} · {row.Name} · {row.Kind}\n{row.Summary}").ToList(),
            };
            rides.SelectionChanged += (_, _) =>
            {
                if (rides.SelectedIndex >= 0)
                {
                    Get<INavigationService>().Navigate(typeof(RideDetailPage), month.Rides[rides.SelectedIndex].Id);
                }
            };
            MonthsPanel.Children.Add(rides);
        }
    }

    private async void OnImport(object sender, RoutedEventArgs e)
    {
        if (model is null)
        {
            return;
        }

        // An unpackaged app's picker has no window of its own until it is given the main one.
        var picker = new FileOpenPicker();
        picker.FileTypeFilter.Add(".fit");
        WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(App.Window!));
        var file = await picker.PickSingleFileAsync();
        if (file is null)
        {
            return;
        }

        ImportButton.IsEnabled = false;
        try
        {
            // ImportAsync reloads the list itself when a ride was saved and leaves its message in Status.
            await model.ImportAsync(await File.ReadAllBytesAsync(file.Path), file.Name);
            Render();
        }
        catch (InvalidOperationException)
        {
            // The ride writer raises this when the save itself fails (signed out, refused); from
            // this async void handler it would otherwise end the app.
            ShowStatus(InfoBarSeverity.Error, "Could not save the imported ride. Check that you are signed in.");
        }
        finally
        {
            ImportButton.IsEnabled = true;
        }
    }

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
