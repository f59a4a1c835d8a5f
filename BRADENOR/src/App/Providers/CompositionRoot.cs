using App.Configuration;
using App.Drives;
using BRADENOR.Models;
using BRADENOR.Services;
using BRADENOR.Services.Bridge;
using BRADENOR.Services.KeyUpgrades;
using BRADENOR.Services.NextcloudClient;
using BRADENOR.Services.Nuage;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.Storage;
using BrireBex.Core.TokenManager;
using Castle.DynamicProxy;
using Drive;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SELSAVIA.NextcloudGateway;
using SELSAVIA.Requestor.Requestor;

namespace App.Providers
{
    /// <summary>
    /// Creates the program's services: the drive clients and the application services.
    /// </summary>
    public static partial class CompositionRoot
    {
        /// <summary>Prefix of the environment variables the program's settings (IConfiguration) are read from.</summary>
        public const string SettingsPrefix = "SELSAVIA_";

        /// <summary>
        /// The drive-type dictionary is complete before the provider is built, and the factories
        /// that hold it read it only later.
        /// </summary>
        public static IServiceProvider Build()
        {
            var services = new ServiceCollection();
            var driveTypeByName = new Dictionary<string, Type>();
            services.AddLogging();
            AddServices(services, driveTypeByName);
            // The provider gets the dictionary itself, so it also sees the names added after this
            // line, including the local drive.
            services.AddSingleton<IDriveClientProvider>(provider => new DriveClientProvider(provider, driveTypeByName));
            services.AddTransient<IDriveClient<ILocalDriveType>, LocalDriveClient>();
            // TokenStorage.GetAllTokensInTokenFile filters the local-folder drive's tokens on this
            // same name.
            driveTypeByName[ILocalDriveType.DesktopName] = typeof(ILocalDriveType);
            AddScreens(services, driveTypeByName);
            return services.BuildServiceProvider();
        }

        /// <summary>
        /// The application services, the crypto library, the cloud drives and the Nextcloud
        /// gateway. Every registration is a type or a factory, so nothing is created (and no hidden
        /// text is read) before it is asked for.
        /// </summary>
        internal static void AddServices(IServiceCollection services, Dictionary<string, Type> driveTypeByName)
        {
            // Only variables that start with the prefix are read, and the prefix is stripped from
            // the key. For example, SELSAVIA_GraphClientId is read as GraphClientId.
            services.AddSingleton<IConfiguration>(_ => new ConfigurationBuilder().AddEnvironmentVariables(SettingsPrefix).Build());
            // Registrations that ask the container for an HttpClient share this one. The Graph
            // registrations below create their own.
            services.AddSingleton<HttpClient>();

            // Application services
            services.AddSingleton<IMessageBus, MessageBus>();
            services.AddSingleton<ProfilePathProvider>();
            // FilePathProvider and IWorkingPathProvider both resolve to the one
            // ProfilePathProvider.
            services.AddSingleton<FilePathProvider>(sp => sp.GetRequiredService<ProfilePathProvider>());
            services.AddSingleton<IWorkingPathProvider>(sp => sp.GetRequiredService<ProfilePathProvider>());
            services.AddSingleton<ISettingsStore, SettingsStore>();
            services.AddSingleton<IBackgroundService, InactivityTimer>();
            services.AddSingleton<AppServiceProvider, ServiceResolver>();
            services.AddSingleton<TokenStorage>();
            // Both token interfaces give the one TokenStorage, so its file lock covers every
            // caller.
            services.AddSingleton<ITokenStorage>(sp => sp.GetRequiredService<TokenStorage>());
            services.AddSingleton<IAccessTokenStorage>(sp => sp.GetRequiredService<TokenStorage>());
            services.AddSingleton<IContactManager, ContactManager>();
            services.AddSingleton<ConnectivityMonitor>();
            services.AddSingleton<IHttpRequestor, HttpRequestor>();
            services.AddSingleton<IAppSettings, HttpErrorMessageProvider>();
            services.AddSingleton<ICacheService, CacheService>();
            services.AddSingleton<INotificationService, UniqueNameService>();
            services.AddSingleton<FileDialogService>();
            services.AddSingleton<LocalizationManager>();
            services.AddSingleton<ITextByteCodec, ContactRepository>();
            services.AddSingleton<IDriveTenantUrlProvider, App.Providers.TenantUrlProvider>();
            services.AddSingleton<IUserDataService, AccountManager2>();
            services.AddSingleton<IRequestAuthenticator, CertificateAuthenticator>();
            services.AddSingleton<DecryptorBase, ResourceDecryptor>();
            services.AddSingleton<CertificateLocator, LicenseClient>();
            services.AddSingleton<ISessionProvider, FileKeyProviderFactory>();
            services.AddSingleton<GroupCatalog>();
            services.AddSingleton<IGroupService>(sp => sp.GetRequiredService<GroupCatalog>());
            services.AddSingleton<IMessageResponder, GroupCatalogFactory>();
            services.AddSingleton<CertificateKeyResolver>();
            services.AddSingleton<FileManager, DriveFileProcessor>();
            services.AddSingleton<CommandDispatcher>();
            services.AddSingleton<VersionStrategyFactory>();
            services.AddSingleton<ClientBase, DiscoveryClient>();
            services.AddSingleton<BridgeClientFactory, MqttBridgeFactory>();
            services.AddSingleton<IPolicyEngine, PairingService>();
            services.AddSingleton<CsrService, CsrSubmitter>();
            services.AddSingleton<IDeviceRegistry, UpdateChecker>();
            services.AddSingleton<IAccountManager, AccountManager>();
            services.AddSingleton<ProxyGenerator>();
            services.AddSingleton<IBridgeServerService, BridgeServerService>();
            services.AddSingleton<IBridgeClientService, BridgeClientService>();
            services.AddSingleton<IKeyUpgrade, KemKeyUpgrade>();
            // There are two IKeyUpgrade registrations. GetService gives the last one,
            // SigningKeyUpgrade, and GetServices gives both in this order.
            services.AddSingleton<IKeyUpgrade, SigningKeyUpgrade>();

            // Crypto (Envelope and Crypto)
            services.AddSingleton<Support.RsaKeyStore>();
            services.AddSingleton<Crypto.IRecipient>(sp => sp.GetRequiredService<Support.RsaKeyStore>());
            services.AddSingleton<Crypto.IRsaKeyStore>(sp => sp.GetRequiredService<Support.RsaKeyStore>());
            services.AddSingleton<Crypto.IKeyRing, Envelope.ClientFactory>();
            services.AddSingleton<Crypto.IHybridCipher, Envelope.EnvelopeDecryptor>();
            services.AddSingleton<Crypto.ISymmetricCipher, Envelope.HeaderFormat>();
            services.AddSingleton<Crypto.IEnvelopeCipher, Attestation.ZipSerializer>();
            services.AddSingleton<Crypto.IKeyMaterial, Crypto.KeyBytesProvider>();
            services.AddSingleton<Envelope.AesGcmCipher>();
            services.AddSingleton<Envelope.AttestationIssuer>();
            services.AddSingleton<Crypto.ITokenIssuer>(sp => sp.GetRequiredService<Envelope.AttestationIssuer>());
            services.AddSingleton<Crypto.IJwtIssuer, Crypto.CertificateRequestBuilder>();
            services.AddSingleton<Crypto.ICodeGenerator, Attestation.RandomStringGenerator>();
            services.AddSingleton<Crypto.IRandomSource, Attestation.SecureRandomSource>();
            services.AddSingleton<LanroRen.Core.Interco.IPairingProtocol, Attestation.PairingProtocol>();
            services.AddSingleton<Crypto.IPayloadSerializer, FileKeyProvider>();
            services.AddSingleton<Crypto.IRecipientResolver>(sp => new CompositeKeyResolver(
                sp.GetRequiredService<IGroupService>(), sp.GetRequiredService<CertificateKeyResolver>()));

            // Cloud drives
            services.AddSingleton<IDriveFileEntityChildrensMapper, DriveFileEntityChildrensMapper>();

            // Graph (DriveSpaceAccess): creating GraphDriveRequestor reads a hidden text, so it is only made on demand.
            services.AddSingleton<IDriveFileEntityMapper<Auth.IOneDriveDriveType>, DriveSpaceAccess.DriveFileMapper>();
            services.AddSingleton<IFilePermissionEntityMapper<Auth.IOneDriveDriveType>, DriveSpaceAccess.FilePermissionMapper>();
            services.AddSingleton<IConnectionMapper<Auth.IOneDriveDriveType>, DriveSpaceAccess.ConnectionMapper>();
            // This requestor gets its own HttpClient instead of the shared one. As a singleton, it
            // is made once.
            services.AddSingleton<IDriveRequestor<Auth.IOneDriveDriveType>>(sp => new Auth.GraphDriveRequestor(
                sp.GetRequiredService<IDriveFileEntityMapper<Auth.IOneDriveDriveType>>(), sp.GetRequiredService<IFilePermissionEntityMapper<Auth.IOneDriveDriveType>>(),
                sp.GetRequiredService<IDriveFileEntityChildrensMapper>(), sp.GetRequiredService<IConnectionMapper<Auth.IOneDriveDriveType>>(),
                new HttpClient(), sp.GetRequiredService<IWorkingPathProvider>()));
            // GraphClientId is read when the manager is first resolved. If the setting is absent,
            // the indexer gives null.
            services.AddSingleton(sp => new Auth.AccessTokenManager(sp.GetRequiredService<IConfiguration>()["GraphClientId"],
                sp.GetRequiredService<IAccessTokenStorage>(), new HttpClient()));
            services.AddSingleton<IAccessTokenManagerProvider<Auth.IOneDriveDriveType>>(sp => sp.GetRequiredService<Auth.AccessTokenManager>());
            services.AddSingleton<IAccessTokenManager<Auth.IOneDriveDriveType>, AccessTokenManager<Auth.IOneDriveDriveType>>();
            services.AddSingleton(sp => new DriveSpaceAccess.DriveSpaceClient(sp.GetRequiredService<IAccessTokenManager<Auth.IOneDriveDriveType>>(),
                sp.GetRequiredService<IDriveRequestor<Auth.IOneDriveDriveType>>(), sp.GetRequiredService<Auth.AccessTokenManager>()));
            // IDriveClient and IDriveSpaceClient both give the one DriveSpaceClient.
            services.AddSingleton<IDriveClient<Auth.IOneDriveDriveType>>(sp => sp.GetRequiredService<DriveSpaceAccess.DriveSpaceClient>());
            services.AddSingleton<IDriveSpaceClient>(sp => sp.GetRequiredService<DriveSpaceAccess.DriveSpaceClient>());
            driveTypeByName["MSOneDrive"] = typeof(Auth.IOneDriveDriveType);

            // Nextcloud (AppCaching)
            services.AddSingleton<App.Caching.TenantUrlProvider>();
            services.AddSingleton<App.Caching.DriveFileMapper>();
            services.AddSingleton<IDriveRequestor<App.Caching.INextcloudDrive>, App.Caching.PageCacheProvider>();
            services.AddSingleton<IAccessTokenManagerProvider<App.Caching.INextcloudDrive>>(sp => new App.Caching.DriveTokenManagerProvider(
                sp.GetRequiredService<HttpClient>(), sp.GetRequiredService<IAccessTokenStorage>(), sp.GetRequiredService<App.Caching.TenantUrlProvider>()));
            services.AddSingleton<IAccessTokenManager<App.Caching.INextcloudDrive>, AccessTokenManager<App.Caching.INextcloudDrive>>();
            services.AddSingleton<IDriveClient<App.Caching.INextcloudDrive>>(sp => new App.Caching.DriveDefinition(
                sp.GetRequiredService<IAccessTokenManager<App.Caching.INextcloudDrive>>(), sp.GetRequiredService<IDriveRequestor<App.Caching.INextcloudDrive>>(),
                sp.GetRequiredService<App.Caching.TenantUrlProvider>()));
            driveTypeByName[App.Caching.INextcloudDrive.ProviderName] = typeof(App.Caching.INextcloudDrive);

            // Google (GoogleDrive): the API address is the setting GOOGLE_API_BASE; the client id and secret
            // are those stored on the Settings screen (CertificateLocator), else the settings
            // CustomGoogleClientId / CustomGoogleClientSecret. Read at each sign-in.
            services.AddKeyedSingleton<HttpClient>(GoogleDrive.IGoogleDrive.GoogleDriveName, (_, _) =>
                new HttpClient(new GoogleDrive.GoogleApiBaseHandler(Environment.GetEnvironmentVariable(GoogleDrive.GoogleApiBaseHandler.SettingName))));
            services.AddSingleton<IDriveFileEntityMapper<GoogleDrive.IGoogleDrive>, GoogleDrive.GoogleDriveFileMapper>();
            services.AddSingleton<IFilePermissionEntityMapper<GoogleDrive.IGoogleDrive>, GoogleDrive.GoogleFilePermissionMapper>();
            services.AddSingleton<IConnectionMapper<GoogleDrive.IGoogleDrive>, GoogleDrive.GoogleConnectionMapper>();
            // This is transient, so the client id and secret are read again each time a token
            // provider is requested. Task.Run keeps the blocking wait off any synchronization
            // context.
            services.AddTransient<IAccessTokenManagerProvider<GoogleDrive.IGoogleDrive>>(sp =>
            {
                // The configuration value is only the fallback. With the prefix,
                // CustomGoogleClientId comes from SELSAVIA_CustomGoogleClientId.
                string Setting(string key) => Task.Run(() => sp.GetRequiredService<CertificateLocator>()
                    .GetSettingOrDefaultAsync(key, sp.GetRequiredService<IConfiguration>()[key])).GetAwaiter().GetResult();
                return new GoogleDrive.GoogleAccessTokenManagerProvider(sp.GetRequiredKeyedService<HttpClient>(GoogleDrive.IGoogleDrive.GoogleDriveName),
                    Setting("CustomGoogleClientId"), Setting("CustomGoogleClientSecret"), sp.GetRequiredService<IAccessTokenStorage>());
            });
            services.AddSingleton<IDriveRequestor<GoogleDrive.IGoogleDrive>>(sp => new GoogleDrive.GoogleDriveRequestor(
                sp.GetRequiredService<IDriveFileEntityMapper<GoogleDrive.IGoogleDrive>>(), sp.GetRequiredService<IFilePermissionEntityMapper<GoogleDrive.IGoogleDrive>>(),
                sp.GetRequiredService<IDriveFileEntityChildrensMapper>(), sp.GetRequiredService<IConnectionMapper<GoogleDrive.IGoogleDrive>>(),
                sp.GetRequiredKeyedService<HttpClient>(GoogleDrive.IGoogleDrive.GoogleDriveName)));
            // This is transient like the provider above. A singleton here would hold the first id
            // and secret for the life of the process.
            services.AddTransient<IAccessTokenManager<GoogleDrive.IGoogleDrive>, AccessTokenManager<GoogleDrive.IGoogleDrive>>();
            services.AddTransient<IDriveClient<GoogleDrive.IGoogleDrive>, GoogleDrive.GoogleDriveClient>();
            driveTypeByName[GoogleDrive.IGoogleDrive.GoogleDriveName] = typeof(GoogleDrive.IGoogleDrive);

            // Nextcloud gateway (NextcloudGateway). A client's approval request is published on the message bus,
            // where the screens show it (NextcloudClientApprovalPopupViewModel).
            services.AddSingleton(_ => NuageGatewaySettings.FromEnvironment());
            // Grants are kept in a Nextcloud folder under the app data root, not in the profile
            // data folder that holds the tokens.
            services.AddSingleton<IGatewayGrantStore>(_ => new NextcloudClientStore(Path.Combine(ProfilePathProvider.GetAppDataRootPath(), "Nextcloud")));
            services.AddSingleton<INuageRelay, NuageRelay>();
            // The account list is a function, so the gateway settings are read each time it is
            // called.
            services.AddSingleton<IClientApproval>(sp => new ClientApproval(
                () => [new GatewayAccount(sp.GetRequiredService<NuageGatewaySettings>().StorageLogin, sp.GetRequiredService<NuageGatewaySettings>().StorageLogin)],
                request => sp.GetRequiredService<IMessageBus>().Publish(request)));
            // These are method groups, not instances. FileManager and ICryptToolProvider are
            // resolved when ProtectedContent calls them, not when it is built.
            services.AddSingleton<IProtectedContent>(sp => new ProtectedContent(sp.GetRequiredService<FileManager>,
                sp.GetRequiredService<ICryptToolProvider>, sp.GetRequiredService<ILogger<ProtectedContent>>()));
            // This is a singleton that App2 disposes when the application exits.
            services.AddSingleton(sp => new NextcloudConnector(sp.GetRequiredService<NuageGatewaySettings>(), sp.GetRequiredService<IClientApproval>(),
                sp.GetRequiredService<INuageRelay>(), sp.GetRequiredService<IProtectedContent>(),
                sp.GetRequiredService<IGatewayGrantStore>(), sp.GetRequiredService<ILogger<NextcloudGateway>>()));
        }
    }
}
