/*
 * Resolves its view model and logger from the Splat locator when built, and handles a click by
 * copying the view model's address to the clipboard, logging a warning rather than letting a
 * failed copy escape.
 */
using System;
using App.Configuration;
using Avalonia.Controls;
using Avalonia.Interactivity;
using BRADENOR.ViewModels.Interfaces;
using Microsoft.Extensions.Logging;
using Splat;

namespace BRADENOR.Views;

public partial class NextcloudClientSettingsView : UserControl
{
    private readonly ILogger<NextcloudClientSettingsView> _logger;

    public NextcloudClientSettingsView()
    {
        InitializeComponent();
        DataContext = Locator.Current.GetService<INextcloudClientsViewModel>();
        _logger = Locator.Current.GetService<ILogger<NextcloudClientSettingsView>>()!;
    }

    /// <summary>
    /// As an async void handler, any exception left uncaught here would escape the awaiting code,
    /// so everything is caught.
    /// </summary>
    private async void CopyAddress(object? sender, RoutedEventArgs e)
    {
        try
        {
            // Also covers a null DataContext, when the locator had no view model.
            if (DataContext is not INextcloudClientsViewModel viewModel)
            {
                return;
            }

            await this.CopyToClipboardAsync(viewModel.Address);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Address of the Nextcloud client gateway not copied");
        }
    }
}
