/*
 * Popup control whose copy button copies the view model's gateway address to the clipboard and
 * stores the returned result in the view model's IsCopied flag. Failures are logged through a
 * logger taken from the Splat locator.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;
using App.Configuration;
using Microsoft.Extensions.Logging;
using Splat;

namespace App.Alerts;

public partial class NextcloudClientConnectPopup : ReactiveUserControl<NextcloudClientConnectPopupViewModel>
{
    private readonly ILogger<NextcloudClientConnectPopup> _logger;
    public NextcloudClientConnectPopup()
    {
        InitializeComponent();
        _logger = Locator.Current.GetService<ILogger<NextcloudClientConnectPopup>>()!;
    }
    private async void CopyButton_Click(object? sender, RoutedEventArgs args)
    {
        try
        {
            // If the DataContext is null or another type, the click does nothing.
            if (DataContext is NextcloudClientConnectPopupViewModel popViewModel)
            {
                popViewModel.IsCopied = await GatewayChecker.CopyTextToClipboard(this, popViewModel.Gateway.Address);
            }
        }
        catch (Exception ex)
        {
            // The handler is async void, so no caller can observe its exceptions; they are logged
            // here instead.
            _logger.LogWarning(ex, "Errore nella copia della password");
        }
    }
}
