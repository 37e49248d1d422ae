using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.Core.Ble;
using BradaVel.Presentation.Devices;

namespace BradaVel.App.Views;

/// <summary>
/// Pairing: a scan lists what is in range, a row is paired in its own role (the coordinator saves
/// it, so the standing connect loop reconnects it, and reports it for the profile), and a saved
/// device can be forgotten. The chips say what is live after each action.
/// </summary>
public sealed partial class DevicesPage : Page
{
    /// <summary>Long enough to hear a device that advertises about once a second, and its scan response.</summary>
    private static readonly TimeSpan ListenFor = TimeSpan.FromSeconds(5);

    private readonly IBleTransport transport = (IBleTransport)App.Services.GetService(typeof(IBleTransport))!;
    private readonly BleCoordinator coordinator = (BleCoordinator)App.Services.GetService(typeof(BleCoordinator))!;
    private readonly SavedDeviceStore savedDevices = (SavedDeviceStore)App.Services.GetService(typeof(SavedDeviceStore))!;
    private readonly SensorHub hub = (SensorHub)App.Services.GetService(typeof(SensorHub))!;

    private IReadOnlyList<DeviceRow> rows = [];
    private IReadOnlyList<PairedRow> paired = [];

    public DevicesPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        Refresh();
    }

    private async void OnScan(object sender, RoutedEventArgs e)
    {
        // A radio that is off or missing hears nothing, so the rider is told why instead.
        if (transport.Radio is BleRadio.Off or BleRadio.Absent)
        {
            ShowStatus(InfoBarSeverity.Warning, transport.Radio == BleRadio.Off
                ? "Bluetooth is off. Turn it on in Windows settings, then scan again."
                : "This PC has no Bluetooth LE radio.");
            return;
        }

        ScanButton.IsEnabled = false;
        PairButton.IsEnabled = false;
        ScanRing.IsActive = true;
        rows = await coordinator.ScanAsync(ListenFor);
        ScanRing.IsActive = false;
        ScanButton.IsEnabled = true;

        // Items are plain text; the selected index picks the row back out. Empty labels are left out.
        ScanList.ItemsSource = rows
            .Select(row => string.Join(" · ", new[] { row.Name, row.RoleLabel, row.SignalLabel, row.StatusLabel }.Where(part => part.Length > 0)))
            .ToList();
        if (rows.Count == 0)
        {
            ShowStatus(InfoBarSeverity.Informational, "No trainer or heart-rate strap heard. Pedal or put the strap on to wake it, then scan again.");
        }
        Refresh();
    }

    private void OnScanSelected(object sender, SelectionChangedEventArgs e) =>
        PairButton.IsEnabled = ScanList.SelectedIndex >= 0 && ScanButton.IsEnabled;

    /// <summary>The role comes from the row; a device the coordinator cannot use in it is refused.</summary>
    private async void OnPair(object sender, RoutedEventArgs e)
    {
        if (ScanList.SelectedIndex < 0)
        {
            return;
        }

        var row = rows[ScanList.SelectedIndex];
        PairButton.IsEnabled = false;
        var connected = await coordinator.ConnectAsync(row.Role, row.Id);
        PairButton.IsEnabled = ScanList.SelectedIndex >= 0;
        ShowStatus(connected ? InfoBarSeverity.Success : InfoBarSeverity.Error, connected
            ? $"{row.Name} is paired as {row.RoleLabel}."
            : $"{row.Name} was refused as {row.RoleLabel}: it could not be reached, or it sends no {row.RoleLabel} data.");
        Refresh();
    }

    private void OnSavedSelected(object sender, SelectionChangedEventArgs e) =>
        ForgetButton.IsEnabled = SavedList.SelectedIndex >= 0;

    private async void OnForget(object sender, RoutedEventArgs e)
    {
        if (SavedList.SelectedIndex < 0)
        {
            return;
        }

        var row = paired[SavedList.SelectedIndex];
        ForgetButton.IsEnabled = false;
        await coordinator.ForgetAsync(row.Role);
        ShowStatus(InfoBarSeverity.Informational, $"{row.Name} is forgotten and will not reconnect.");
        Refresh();
    }

    /// <summary>The saved devices and the chips, as the coordinator and the store have them now.</summary>
    private void Refresh()
    {
        paired = Enum.GetValues<DeviceType>()
            .Select(role => (Role: role, Device: savedDevices.Get(role)))
            .Where(saved => saved.Device is not null)
            .Select(saved => new PairedRow(saved.Role, saved.Device!.Name, DeviceStatus.For(coordinator.IsConnected(saved.Role), saved: true)))
            .ToList();
        SavedList.ItemsSource = paired.Select(row => $"{row.RoleLabel} · {row.Name} · {row.StatusLabel}").ToList();

        ChipsPanel.Children.Clear();
        foreach (var chip in DeviceStatusChips.For(coordinator.IsConnected, role => savedDevices.Get(role) is not null, hub.TrainerReportsCadence))
        {
            var text = new TextBlock { Text = chip.Text };
            AutomationProperties.SetName(text, chip.Accessible);
            ChipsPanel.Children.Add(text);
        }
    }

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }
}
