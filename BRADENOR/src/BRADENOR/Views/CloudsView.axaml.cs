using System.Reflection;
using App.Alerts;
using App.Providers;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using BRADENOR.Converters;
using BRADENOR.Models;
using BRADENOR.ViewModels;
using BRADENOR.ViewModels.Interfaces;
using Core;
using Microsoft.Extensions.Logging;
using Splat;

namespace BRADENOR.Views;

/// <summary>
/// The drives screen: the connected drives, the file browser of the one chosen, and the drive
/// types a new connection can be added for.
/// </summary>
public partial class CloudsView : UserControl
{
    /// <summary>A drive type a connection can be added for.</summary>
    public sealed record DriveChoice(string Name, Type DriveType, string Label, IImage Icon);

    private readonly ListBox _drives;
    private readonly ItemsControl _driveTypes;
    private readonly ListFileView _files;
    // One file browser per drive connection: each stays subscribed to the message bus.
    private readonly Dictionary<UserConnection, ListFileViewModel> _browsers = new();

    public CloudsView()
    {
        AvaloniaXamlLoader.Load(this);
        _drives = this.FindControl<ListBox>("DrivesList");
        _driveTypes = this.FindControl<ItemsControl>("DriveTypesList");
        _files = this.FindControl<ListFileView>("FilesView");
        // Like the settings pages, it reads the account screen's view model (which holds the
        // connections) from the Splat locator.
        DataContext = Locator.Current.GetService<IUserArrayViewModel>();
        var converter = new DriveTypeConverter();
        _driveTypes.ItemsSource = Locator.Current.GetService<IReadOnlyDictionary<string, Type>>()?
            .Select(drive => new DriveChoice(drive.Key, drive.Value,
                converter.Convert(drive.Key, typeof(string), null, null) as string ?? drive.Key, converter.GetDriveIcon(drive.Key)))
            .ToList();
    }

    /// <summary>
    /// A drive opens its file browser; the add-drive entry shows the drive types.
    /// </summary>
    private void OnDriveSelected(object sender, SelectionChangedEventArgs e)
    {
        if (_drives.SelectedItem is UserConnectionViewModel { IsButtonDrive: true } drive)
        {
            var create = Locator.Current.GetService<Func<UserConnection, ListFileViewModel>>();
            if (!_browsers.TryGetValue(drive.UserConnection, out var browser))
                _browsers[drive.UserConnection] = browser = create(drive.UserConnection);
            _files.DataContext = browser;
            _files.IsVisible = true;
            _driveTypes.IsVisible = false;
        }
        else
        {
            _files.IsVisible = false;
            _driveTypes.IsVisible = true;
        }
    }

    /// <summary>
    /// Connects a drive of the chosen type; a drive that needs a server address asks for it. The
    /// account screen then reads the connections again.
    /// </summary>
    private async void OnConnectDrive(object sender, RoutedEventArgs e)
    {
        if ((sender as Control)?.DataContext is not DriveChoice choice)
            return;
        var userData = Locator.Current.GetService<IUserDataService>();
        var navigation = Locator.Current.GetService<INavigationService>();
        try
        {
            MethodInfo connect = typeof(IUserDataService).GetMethod(nameof(IUserDataService.ConnectDrive))!.MakeGenericMethod(choice.DriveType);
            Func<Task<string>> path = () => navigation.InitializeAsync();
            await (Task)connect.Invoke(userData, new object[] { path })!;
            Locator.Current.GetService<IMessageBus>()?.Publish(new AccountDataChanged());
        }
        catch (Exception ex)
        {
            Locator.Current.GetService<ILogger<CloudsView>>()?.LogWarning(ex, "Drive {Drive} not connected", choice.Name);
        }
    }
}
