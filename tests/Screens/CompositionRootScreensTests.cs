using App.Providers;
using BRADENOR.Models;
using BRADENOR.ViewModels;
using BRADENOR.ViewModels.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.Screens;

public class CompositionRootScreensTests
{
    /// <summary>
    /// Every screen and routed popup is registered, and so is each service its constructor takes,
    /// so the container can make each once its services can be made (most read hidden texts as
    /// they are built, which stops them here).
    /// </summary>
    [Fact]
    public void EveryScreen_AndWhatItTakes_IsRegistered()
    {
        var isService = CompositionRoot.Build().GetRequiredService<IServiceProviderIsService>();
        Type[] screens =
        [
            typeof(MainWindowViewModel), typeof(IMainWindowViewModel), typeof(UserArrayViewModel), typeof(IUserArrayViewModel),
            typeof(SettingsViewModel), typeof(ISettingsViewModel), typeof(ContactViewModel), typeof(IContactViewModel),
            typeof(GroupsViewModel), typeof(IGroupsViewModel), typeof(PairedSessionsViewModel), typeof(IPairedSessionsViewModel),
            typeof(NextcloudClientsViewModel), typeof(INextcloudClientsViewModel), typeof(BridgePopupViewModel), typeof(IBridgePopupViewModel),
            typeof(AlertViewModel), typeof(ModalErrorViewModel), typeof(ModalSuccessViewModel), typeof(CertifRequestSentPopupViewModel),
            typeof(AccountCertificationRequiredPopupViewModel), typeof(CertificationInformationPopupViewModel), typeof(ChangePasswordPopupViewModel),
            typeof(PlatformTrustPopupViewModel), typeof(PairingCodePopupViewModel), typeof(NextcloudClientApprovalPopupViewModel),
            typeof(NextcloudClientConnectPopupViewModel), typeof(Func<UserConnection, ListFileViewModel>), typeof(INavigationService)
        ];
        var taken = screens.Where(t => !t.IsInterface && !t.IsGenericType)
            .SelectMany(t => t.GetConstructors().Single().GetParameters().Select(p => p.ParameterType));

        Assert.Equal([], screens.Concat(taken).Distinct().Where(t => !isService.IsService(t)).Select(t => t.Name));
    }
}
