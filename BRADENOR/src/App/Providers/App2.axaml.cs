using System.Resources;
using Avalonia;
using SELSAVIA.NextcloudGateway;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using BRADENOR.Converters;
using BRADENOR.Views;
using Microsoft.Extensions.DependencyInjection;

namespace App.Providers
{
    /// <summary>
    /// The application: builds the composition root, shows the main window and keeps a tray icon
    /// through which a hidden main window comes back.
    /// </summary>
    public partial class App2 : Application
    {
        private static readonly ResourceManager _rm = new ResourceManager("SELSAVIA-UI.Properties.Resources", typeof(App2).Assembly);

        private TrayIcon _trayIcon;

        public IServiceProvider Services { get; private set; }

        public override void Initialize() => AvaloniaXamlLoader.Load(this);

        public override void OnFrameworkInitializationCompleted()
        {
            DriveTypeConverter.LoadIcons();
            Services = CompositionRoot.Build();
            CompositionRoot.RegisterViews(Services);
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // Closing the window hides it in the tray; the tray's quit item ends the program.
                desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                desktop.MainWindow = CompositionRoot.CreateMainWindow(Services);
                // The local Nextcloud gateway runs while the program runs.
                var gateway = Services.GetRequiredService<NextcloudConnector>();
                desktop.Exit += (_, _) => Task.Run(() => gateway.DisposeAsync().AsTask()).Wait();
                Services.GetRequiredService<IDeviceRegistry>();
                CreateTrayIcon();
            }
            base.OnFrameworkInitializationCompleted();
        }

        private Window MainWindow => (ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

        private void CreateTrayIcon()
        {
            _trayIcon = new TrayIcon
            {
                Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://SELSAVIA-UI/Assets/logo.png"))),
                ToolTipText = "SELSAVIA"
            };
            _trayIcon.Clicked += (_, _) => ActivateMainWindow();
            TrayIcon.SetIcons(this, new TrayIcons { _trayIcon });
            SetTrayIconMenu();
        }

        /// <summary>
        /// Rebuilds the tray menu: the main window, then the program's end.
        /// </summary>
        public void SetTrayIconMenu()
        {
            if (_trayIcon == null)
                return;
            var open = new NativeMenuItem(_rm.GetString("OpenMainWindow"));
            open.Click += (_, _) => GoToMainPage();
            var quit = new NativeMenuItem(_rm.GetString("Quit"));
            quit.Click += (_, _) => (ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
            _trayIcon.Menu = new NativeMenu { open, new NativeMenuItemSeparator(), quit };
        }

        /// <summary>
        /// Brings the main window back to the front, on the screen it was left on.
        /// </summary>
        public void GoToMainPage()
        {
            ActivateMainWindow();
        }

        public void HideMainWindow()
        {
            MainWindow?.Hide();
        }

        public void ActivateMainWindow()
        {
            var window = MainWindow;
            if (window == null)
                return;
            window.Show();
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
        }

        /// <summary>
        /// Starts the downloaded update's installer and ends this instance so it can replace it.
        /// </summary>
        public void RestartForUpdate()
        {
            Services.GetRequiredService<IDeviceRegistry>().InstallUpdate();
            (ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
        }
    }
}
