using App.Alerts;
using App.Drives;
using Avalonia.Controls;
using BRADENOR.Models;
using BRADENOR.ViewModels;
using BRADENOR.ViewModels.Interfaces;
using BRADENOR.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using App.Configuration;
using Splat;

namespace App.Providers
{
    /// <summary>
    /// The screens' part of the composition root: the view models the container creates, the
    /// Nextcloud gateway whose approval and settings are screens, the Splat registrations the views
    /// read their view models from, and the main window.
    /// </summary>
    public static partial class CompositionRoot
    {
        static void AddScreens(IServiceCollection services, Dictionary<string, Type> driveTypeByName)
        {
            // This is the same dictionary instance that Build fills and DriveClientProvider holds.
            services.AddSingleton<IReadOnlyDictionary<string, Type>>(driveTypeByName);
            services.AddSingleton<ViewModelFactory>();

            // The shell, its screens and their settings pages: one each.
            services.AddSingleton<MainWindowViewModel>();
            // Each interface forwards to the concrete singleton, so both names give one instance.
            // Registering the interface with its own implementation type would create a second
            // one.
            services.AddSingleton<IMainWindowViewModel>(sp => sp.GetRequiredService<MainWindowViewModel>());
            services.AddSingleton<ICYDScreen>(sp => sp.GetRequiredService<MainWindowViewModel>());
            services.AddSingleton<IFilterDialogManager, FilterDialogManager>();
            services.AddSingleton<UserArrayViewModel>();
            services.AddSingleton<IUserArrayViewModel>(sp => sp.GetRequiredService<UserArrayViewModel>());
            services.AddSingleton<SettingsViewModel>();
            services.AddSingleton<ISettingsViewModel>(sp => sp.GetRequiredService<SettingsViewModel>());
            services.AddSingleton<ContactViewModel>();
            services.AddSingleton<IContactViewModel>(sp => sp.GetRequiredService<ContactViewModel>());
            services.AddSingleton<GroupsViewModel>();
            services.AddSingleton<IGroupsViewModel>(sp => sp.GetRequiredService<GroupsViewModel>());
            services.AddSingleton<PairedSessionsViewModel>();
            services.AddSingleton<IPairedSessionsViewModel>(sp => sp.GetRequiredService<PairedSessionsViewModel>());
            services.AddSingleton<NextcloudClientsViewModel>();
            services.AddSingleton<INextcloudClientsViewModel>(sp => sp.GetRequiredService<NextcloudClientsViewModel>());
            services.AddSingleton<BridgePopupViewModel>();
            services.AddSingleton<IBridgePopupViewModel>(sp => sp.GetRequiredService<BridgePopupViewModel>());

            // Routed popups: a new one each time ViewModelFactory.Create asks for one.
            services.AddTransient<AlertViewModel>();
            services.AddTransient<ModalErrorViewModel>();
            services.AddTransient<ModalSuccessViewModel>();
            services.AddTransient<CertifRequestSentPopupViewModel>();
            services.AddTransient<AccountCertificationRequiredPopupViewModel>();
            services.AddTransient<CertificationInformationPopupViewModel>();
            services.AddTransient<ChangePasswordPopupViewModel>();
            services.AddTransient<PlatformTrustPopupViewModel>();
            services.AddTransient<PairingCodePopupViewModel>();
            services.AddTransient<NextcloudClientApprovalPopupViewModel>();
            services.AddTransient<NextcloudClientConnectPopupViewModel>();

            // The file browser of one drive connection, made when the drives screen opens it.
            services.AddSingleton<Func<UserConnection, ListFileViewModel>>(sp => connection => new ListFileViewModel(
                sp.GetRequiredService<AppServiceProvider>(), () => connection, !sp.GetRequiredService<ConnectivityMonitor>().IsOnline,
                sp.GetRequiredService<INotificationService>(), sp.GetRequiredService<ISettingsStore>()));

            // The start-up questions (server address) and the second-launch pipe.
            services.AddSingleton<INavigationService, StartupService>();
            // Command-line arguments without the program path are read once, when the pipe server
            // is first resolved.
            services.AddSingleton<IStartManagerService>(sp => new ArgumentPipeServer(Environment.GetCommandLineArgs().Skip(1).ToArray(),
                sp.GetRequiredService<IContactManager>(), sp.GetRequiredService<FileManager>(), sp.GetRequiredService<CommandDispatcher>(),
                sp.GetRequiredService<IMessageBus>(), sp.GetRequiredService<ILogger<ArgumentPipeServer>>(), sp.GetRequiredService<FilePathProvider>()));
        }

        /// <summary>
        /// Views that take their view model from Splat.Locator find it here; the routed popups find
        /// their views through the view locator.
        /// </summary>
        public static void RegisterViews(IServiceProvider provider)
        {
            // The view locator is registered before the view models whose views it finds.
            Locator.CurrentMutable.RegisterConstant<IViewLocator>(new ViewLocator());
            Register<IMainWindowViewModel>(provider);
            Register<IUserArrayViewModel>(provider);
            Register<ISettingsViewModel>(provider);
            Register<IContactViewModel>(provider);
            Register<IGroupsViewModel>(provider);
            Register<IPairedSessionsViewModel>(provider);
            Register<INextcloudClientsViewModel>(provider);
            Register<IBridgePopupViewModel>(provider);
            Register<Microsoft.Extensions.Configuration.IConfiguration>(provider);
            Register<ISettingsStore>(provider);
            Register<IMessageBus>(provider);
            Register<IUserDataService>(provider);
            Register<INavigationService>(provider);
            Register<IReadOnlyDictionary<string, Type>>(provider);
            Register<Func<UserConnection, ListFileViewModel>>(provider);
            Register<ILogger<NextcloudClientSettingsView>>(provider);
            Register<ILogger<NextcloudClientConnectPopup>>(provider);
            Register<ILogger<CloudsView>>(provider);
        }

        private static void Register<T>(IServiceProvider provider)
        {
            // This uses Register, not RegisterConstant, so each Splat lookup asks the container
            // again and lifetimes stay the container's. GetService gives null for an unregistered
            // type instead of throwing.
            Locator.CurrentMutable.Register(() => provider.GetService<T>(), typeof(T));
        }

        public static Window CreateMainWindow(IServiceProvider provider)
        {
            // This is the concrete view model, the same instance that IMainWindowViewModel and
            // ICYDScreen resolve to.
            return new MainWindow { DataContext = provider.GetRequiredService<MainWindowViewModel>() };
        }
    }
}
