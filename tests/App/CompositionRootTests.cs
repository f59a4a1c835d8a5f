using App.Configuration;
using App.Providers;
using BRADENOR.Models;
using BRADENOR.Services.Bridge;
using BRADENOR.Services.KeyUpgrades;
using BrireBex.Core.Client;
using BrireBex.Core.Storage;
using Microsoft.Extensions.DependencyInjection;
using SELSAVIA.Requestor.Requestor;
using Xunit;

namespace Tests.App;

public class CompositionRootTests
{
    [Fact]
    public void TheServicesTheScreensTake_AreRegistered()
    {
        // IsService answers from the registrations without creating anything, so services that
        // fail when built still count.
        var isService = CompositionRoot.Build().GetRequiredService<IServiceProviderIsService>();
        Type[] taken =
        [
            typeof(FilePathProvider), typeof(ISettingsStore), typeof(IMessageBus), typeof(Crypto.IKeyRing), typeof(IUserDataService),
            typeof(ConnectivityMonitor), typeof(IBackgroundService), typeof(IHttpRequestor), typeof(IAccountManager), typeof(FileDialogService),
            typeof(AppServiceProvider), typeof(IAppSettings), typeof(CertificateLocator), typeof(CsrService), typeof(IRequestAuthenticator),
            typeof(IEnumerable<IKeyUpgrade>), typeof(IGroupService), typeof(IPolicyEngine), typeof(LocalizationManager), typeof(ITokenStorage),
            typeof(IContactManager), typeof(IDriveClientProvider), typeof(IAccessTokenStorage), typeof(FileManager), typeof(INotificationService),
            typeof(IBridgeServerService), typeof(IBridgeClientService), typeof(BridgeClientFactory), typeof(IDeviceRegistry)
        ];
        // Compared as a list of names, so a failure names each type that is not registered.
        Assert.Equal([], taken.Where(t => !isService.IsService(t)).Select(t => t.Name));
    }
}
