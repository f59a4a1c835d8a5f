/*
 * At startup, asks the user for a tenant URL in a modal TenantUrlWindow owned by the desktop main
 * window. It logs before and after, then returns whatever the dialog closes with.
 */
using App.Localization2;
using App.Providers;
using Avalonia.Controls.ApplicationLifetimes;
using Core;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace App.Drives
{
    public class StartupService : INavigationService
    {
        private ILogger<StartupService> _logger;

        public StartupService(ILogger<StartupService> logger)
        {
            _logger = logger;
        }

        public async Task<string> InitializeAsync()
        {
            IClassicDesktopStyleApplicationLifetime lifetime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

            _logger.LogInformation(StringTable.ly());
            // The window is created and shown on the UI thread through the dispatcher. If the app
            // lifetime is not a classic desktop one, lifetime is null and reading MainWindow
            // throws.
            var tenantUrl = await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync<string>(
                () => new BRADENOR.Views.TenantUrlWindow { DataContext = new BRADENOR.ViewModels.TenantUrlViewModel() }.ShowDialog<string>(lifetime.MainWindow));
            _logger.LogInformation(StringTable.lZ() + tenantUrl);
            return tenantUrl;
        }
    }
}
